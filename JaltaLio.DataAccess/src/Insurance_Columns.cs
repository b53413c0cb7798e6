/*
 * Numbers report columns 0 to 11: Concept first, then the activity columns, then Current and the
 * End_* ranges.
 */
namespace JaltaLio.DataAccess
{
    public enum Insurance_Columns
    {
        Concept = 0,
        Beginning_Ar = 1,
        Charges = 2,
        Payments = 3,
        Adjustments = 4,
        Refunds = 5,
        End_Ar = 6,
        Current = 7,
        End_31_60 = 8,
        End_61_90 = 9,
        End_91_120 = 10,
        End_120_More = 11,
    }
}
