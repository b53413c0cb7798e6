/*
 * Maps HL7 message servers to procedures, together with consent template, consent package and
 * treatment plan ids. Get reads the set by name, and Insert posts one mapping and returns the
 * Int32 the client gives back. Delete sends only a server id. After either write the named cache
 * entry is cleared when a cache client is present, using the same key Get reads by.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerProcedures : DataAccessObject, IHL7MessageServerProcedures, IDataAccessCacheObject
    {
        #region IHL7MessageServerProcedures Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServerProcedures");
        }

        public Int32 Insert(Int32 hl7messageserverid, Int32 procedureid, 
                            Int32 consentdocumenttemplateid, Int32 consentpackageid, 
                            Int32 treatmentplanid)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "procedureid", procedureid },
                { "consentdocumenttemplateid", consentdocumenttemplateid },
                { "consentpackageid", consentpackageid },
                { "treatmentplanid", treatmentplanid },
            };

            var insertedId = Client.Execute<Int32>("HL7MessageServerProcedures", "POST", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerProcedures");


            return insertedId;
        }

        /// <summary>
        /// Only the server id is sent, with no procedure id, so the request is not narrowed to one
        /// procedure.
        /// </summary>
        public void Delete(Int32 hl7messageserverid)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid }
            };

            Client.Execute("HL7MessageServerProcedures", "DELETE", parameters);


            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("HL7MessageServerProcedures");
        }

        #endregion
    }
}
