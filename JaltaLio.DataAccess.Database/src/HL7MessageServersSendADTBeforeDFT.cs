using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Access methods for HL7MessageServersSendADTBeforeDFT.
    /// </summary>
    public class HL7MessageServersSendADTBeforeDFT : DataAccessObject, IHL7MessageServersSendADTBeforeDFT
    {
        /// <summary>
        /// Gets the value in the column SentDFT from the row identified by the given parameters.
        /// </summary>
        /// <param name="hl7messageserverid"></param>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public Boolean GetSentDFTByPatientId(Int32 hl7messageserverid, Int32 nPatientId)
        {
            // The flag is looked up per server and patient pair; if no row exists, the result
            // depends on how GetValue maps a missing value to Boolean, and the caller treats that
            // result as "DFT not yet sent".
            return this.Client.GetValue<Boolean>("SELECT SentDFT FROM hl7messageserverssendadtbeforedft WHERE hl7messageserverid = ?hl7messageserverid AND PatientId = ?PatientId", new Dictionary<String, Object>()
            {
                { "?hl7messageserverid", hl7messageserverid },
                { "?PatientId", nPatientId}
            });
        }
    }
}
