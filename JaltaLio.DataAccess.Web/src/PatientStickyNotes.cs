/*
 * Reads, replaces and removes one patient's sticky-note text through the inherited Client, keyed
 * only by patient id. All three calls share the "PatientStickyNotes" path family, and the verb
 * string chooses the action.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web {
    public class PatientStickyNotes : DataAccessObject, IPatientStickyNotes { 

        public string GetStickyNotesByPatientId(int nPatientId) {
            return Client.Execute<string>("PatientStickyNotes/GetStickyNotesByPatientId", "GET", new Dictionary<string, object> {
                { "nPatientId", nPatientId }
            });
        }

        /// <summary>
        /// The full text goes in one string, with no merging done on this side.
        /// </summary>
        public void Update(int nPatientId, string strStickyNotes) {
            Client.Execute("PatientStickyNotes", "PUT", new Dictionary<string, object> { 
                { "nPatientId", nPatientId },
                { "strStickyNotes", strStickyNotes }
            });
        }

        public void Delete(int nPatientId) {
            Client.Execute("PatientStickyNotes", "DELETE", new Dictionary<string, object> {
                { "nPatientId", nPatientId }
            });
        }
    }
}
