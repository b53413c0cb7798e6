using System;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Globals for usage in all C# files and even simple Transact-SQL script
    /// </summary>
    public class ChargeTypes
    {
        public ChargeTypes()
        {
        }

        /// <summary>
        /// Procedure — Items billed when a Procedure (in this connotation, basically something that is not a surgery) is created that are to be included on "a" superbill.
        /// </summary>
        public static int Procedure = 5;

        /// <summary>
        /// Product — Items billed when a Product  is sold to complete a procedure
        /// </summary>
        public static int Product = 6;

        /// <summary>
        /// OR Fee — a chargemap item or direct charge to be billed
        /// </summary>
        public static int ORFee = 7;

        /// <summary>
        /// Anesthesia— a chargemap item or direct charge that will be viewable by the anesthesiologist
        /// </summary>
        public static int Anesthesia = 8;

        /// <summary>
        /// Recovery— a chargemap item or direct charge that will be viewable by the RN
        /// </summary>
        public static int Recovery = 9;

        /// <summary>
        /// Consignment — items that are used by the patient. "Filaflex for a consult" will be billed as a consignment, or a redo of a levitation        
        /// </summary>
        public static int Consignment = 10;

        /// <summary>
        /// Assistant — an optional item on a Surgery Bill that indicates the presence of a second professional such as the physician's assistant
        /// </summary>
        public static int Assistant = 11;

        /// <summary>
        /// Gift Certificate — a chargemap item of this type will show up in the home even if there is no gift certificate, but will show a warning if the GC is not on last
        /// </summary>
        public static int GiftCertificate = 25;

        /// <summary>
        /// Membership
        /// </summary>
        public static int Membership = 40;

        /// <summary>
        /// Package — a sales package sold from a quote
        /// </summary>
        public static int Package = 12;
    }
}
