/*
 * Stores functional status entries for a patient: a date, a NoImpairment flag and six free-text
 * fields for seeing, hearing, walking, remembering, self-care and communicating. Entries are
 * listed, read, created, changed and removed through GET, POST, PUT and DELETE on the
 * ClinicalCognitiveFunctioningStatus route via Client. Each call builds its own dictionary of
 * plainly named keys, and no argument is checked or transformed before it is sent.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalCognitiveFunctioningStatus : DataAccessObject, IClinicalCognitiveFunctioningStatus
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalCognitiveFunctioningStatus/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataRow GetById(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            var result = Client.GetDataRow("ClinicalCognitiveFunctioningStatus", "GET", parameters);
            return result;
        }

        /// <summary>
        /// The six text fields are sent as given even when NoImpairment is true; nothing here
        /// clears or checks them, and a null string goes into the dictionary as null. The POST's
        /// scalar reply is returned as Int32.
        /// </summary>
        public Int32 Insert(int PatientId, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"PatientId", PatientId},
                    {"Date", Date},
                    {"NoImpairment", NoImpairment},
                    {"Seeing", Seeing},
                    {"Hearing", Hearing},
                    {"Walking", Walking},
                    {"Remembering", Remembering},
                    {"SelfCare", SelfCare},
                    {"Communicating", Communicating}
            };
            var result = Client.Execute<Int32>("ClinicalCognitiveFunctioningStatus", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Update mirrors Insert but replaces PatientId with the record Id, so this call cannot
        /// change which patient an entry belongs to.
        /// </summary>
        public void Update(int Id, DateTime Date, bool NoImpairment, string Seeing, string Hearing, string Walking, string Remembering, string SelfCare, string Communicating)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id},
                    {"Date", Date},
                    {"NoImpairment", NoImpairment},
                    {"Seeing", Seeing},
                    {"Hearing", Hearing},
                    {"Walking", Walking},
                    {"Remembering", Remembering},
                    {"SelfCare", SelfCare},
                    {"Communicating", Communicating}
            };
            Client.Execute("ClinicalCognitiveFunctioningStatus", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Deletes by record Id alone, and the method returns nothing to the caller.
        /// </summary>
        public void Delete(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            Client.Execute("ClinicalCognitiveFunctioningStatus", "DELETE", parameters, WebExecuteType.ExecuteScalar);
        }
    }
}
