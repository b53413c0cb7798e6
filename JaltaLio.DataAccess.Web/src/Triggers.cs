using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Sends patient, appointment and charge events to the service as POSTs to "Triggers/&lt;event
    /// name&gt;". These calls clear no cache and return nothing; a failed call is reported only if
    /// Client.Execute throws.
    /// </summary>
    public class Triggers : DataAccessObject, ITriggers
    {
		/// <summary>
		/// Raise only after the patient record exists, since the service receives nothing but the
		/// id.
		/// </summary>
		public void PatientCreated(int nPatientId)
		{
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientCreated", "POST", nQueryStrings);
        }

        public void PatientEdited(int nPatientId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientEdited", "POST", nQueryStrings);
        }

        public void PatientDeleted(int nPatientId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientDeleted", "POST", nQueryStrings);
        }

        /// <summary>
        /// The appointment events send both the patient id and the appointment id, in that order of
        /// arguments.
        /// </summary>
        public void AppointmentCreated(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCreated", "POST", nQueryStrings);
        }

        public void AppointmentEdited(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentEdited", "POST", nQueryStrings);
        }

        public void AppointmentDeleted(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentDeleted", "POST", nQueryStrings);
        }

        public void AppointmentConfirmed(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentConfirmed", "POST", nQueryStrings);
        }

        public void AppointmentCheckedIn(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCheckedIn", "POST", nQueryStrings);
        }

        public void AppointmentCheckedOut(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCheckedOut", "POST", nQueryStrings);
        }

        public void AppointmentCancelled(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCancelled", "POST", nQueryStrings);
        }

        /// <summary>
        /// Sends no parameters; the event refers to no single record.
        /// </summary>
        public void MasterFileEditedTouchMD()
        {
            Client.Execute("Triggers/MasterFileEditedTouchMD", "POST");
        }

        public void ChargeCreated(int nPatientId, int nPatientChargeId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nPatientChargeId", nPatientChargeId}
			};

            Client.Execute("Triggers/ChargeCreated", "POST", nQueryStrings);
        }

        public void PatientUndeleted(int nPatientId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientUndeleted", "POST", nQueryStrings);
        }

        /// <summary>
        /// The Clear* events undo the matching state events, such as AppointmentConfirmed, and take
        /// the same two ids.
        /// </summary>
        public void AppointmentClearConfirm(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearConfirm", "POST", nQueryStrings);
        }

        public void AppointmentClearCancel(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCancel", "POST", nQueryStrings);
        }

        public void AppointmentNoShow(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentNoShow", "POST", nQueryStrings);
        }

        public void AppointmentClearNoShow(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearNoShow", "POST", nQueryStrings);
        }

        public void AppointmentUndeleted(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentUndeleted", "POST", nQueryStrings);
        }

        public void AppointmentClearCheckedIn(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCheckedIn", "POST", nQueryStrings);
        }

        public void AppointmentClearCheckedOut(int nPatientId, int nApptId)
        {
            var nQueryStrings = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCheckedOut", "POST", nQueryStrings);
        }

        /// <summary>
        /// Sends no parameters, like MasterFileEditedTouchMD.
        /// </summary>
        public void MasterFileEditedDravaRen()
        {
            Client.Execute("Triggers/MasterFileEditedDravaRen", "POST");
        }
    }
}
