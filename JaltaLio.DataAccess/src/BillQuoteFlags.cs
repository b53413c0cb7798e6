using System;
using System.Linq;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Globals for usage in all C# files and even simple Transact-SQL script
    /// </summary>
    public class BillQuoteFlags
    {
        public BillQuoteFlags()
        {
        }

        /// <summary>
        /// Bill — indicates the Bill is a "real" usable Bill, rather than a quote or sales package template from which the budgeting or layaway bills are created.
        /// </summary>
        public static Int32 Bill = 0;

        /// <summary>
        /// Quote — indicates the Bill is a quote, rather than a "real" bill created by dragging to the schedule, or a Sales Package Template from which layaway and Budgeting Bills are created.
        /// </summary>
        public static Int32 Quote = 1;

        /// <summary>
        /// Sales Package Template — indicates the Bill is a Sales Package Template and may then be used as a template to start a Layaway Sales Package or a Budgeting Sales package
        /// </summary>
        public static Int32 SalesPackage = 2;

        /// <summary>
        /// Invoice types (PatientBills.InvoiceType) an invoice made from a quote gets: 0 immediate sale, 1 non-medical,
        /// 2 surgery plan, 6 membership.
        /// </summary>
        public static Int32 Invoice = 0;
        public static Int32 Invoice_NonMedical = 1;
        public static Int32 PlasticSurgeryPlan = 2;
        public static Int32 NonMedicalInvoice_Membership = 6;
    }
}
