/*
 * No_Column is -1, outside the 0-based range, so it marks an absent column without colliding with
 * Concept at 0. The other values run 0 to 18 with no gaps, so adding at the end keeps existing
 * numbers.
 */
namespace JaltaLio.DataAccess
{
    public enum Marketing_Columns
    {
        No_Column = -1,
        Concept = 0,
        Patients = 1,
        Treatment_Pathways = 2, 
        Average_Age = 3,
        Inquiries = 4,
        Quotes_Num = 5,
        Quotes_Money = 6,
        Quotes_Money_Div_Num = 7,
        Quotes_Conversions_Num = 8,
        Quotes_Conversions_Money = 9,
        Quotes_Conversions_Money_Div_Num = 10,
        All = 11,
        MarketingTotals = 12,
        TreatmentStarts = 13,
        PatientAge = 14,
        QuotesAccepted = 15,
        QuoteTotals = 16,
        FinancialAccepted = 17,
        FinancialTotals = 18
    }
}
