/*
 * Reports record events to the service. Each method posts to a fixed route under "Triggers/",
 * passing the verb as the string "POST" rather than an HttpMethods value. The payload holds only
 * ids. Patient events carry the patient id, appointment events carry the patient and appointment
 * ids, the charge event carries the patient and charge ids, and the two master-file events carry
 * none. The class keeps no state, and calls do not depend on each other. Events reach the service
 * in the order callers raise them.
 */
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
            // The key "nPatientId" must match the name the route expects. The same key is used by
            // every event that sends a patient.
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            // The route name is the event name, so renaming the method does not change what the
            // service receives.
            Client.Execute("Triggers/PatientCreated", "POST", parameters);
        }

        /// <summary>
        /// Sends the same single id as PatientCreated, with no field-level detail of what changed.
        /// </summary>
        public void PatientEdited(int nPatientId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientEdited", "POST", parameters);
        }

        /// <summary>
        /// Sends only the id. Callers cannot attach a reason or any other detail.
        /// </summary>
        public void PatientDeleted(int nPatientId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientDeleted", "POST", parameters);
        }

        /// <summary>
        /// The appointment events send both the patient id and the appointment id, in that order of
        /// arguments.
        /// </summary>
        public void AppointmentCreated(int nPatientId, int nApptId)
        {
            // Both ids go out under fixed keys. Swapping the arguments at a call site would send
            // each id under the wrong key with no error here.
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCreated", "POST", parameters);
        }

        /// <summary>
        /// Carries the same two ids as AppointmentCreated.
        /// </summary>
        public void AppointmentEdited(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentEdited", "POST", parameters);
        }

        /// <summary>
        /// AppointmentUndeleted posts the same ids to reverse this event.
        /// </summary>
        public void AppointmentDeleted(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentDeleted", "POST", parameters);
        }

        /// <summary>
        /// AppointmentClearConfirm reverses this event.
        /// </summary>
        public void AppointmentConfirmed(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentConfirmed", "POST", parameters);
        }

        /// <summary>
        /// AppointmentClearCheckedIn reverses this event.
        /// </summary>
        public void AppointmentCheckedIn(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCheckedIn", "POST", parameters);
        }

        /// <summary>
        /// AppointmentClearCheckedOut reverses this event.
        /// </summary>
        public void AppointmentCheckedOut(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCheckedOut", "POST", parameters);
        }

        /// <summary>
        /// AppointmentClearCancel reverses this event.
        /// </summary>
        public void AppointmentCancelled(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentCancelled", "POST", parameters);
        }

        /// <summary>
        /// Sends no parameters; the event refers to no single record.
        /// </summary>
        public void MasterFileEditedTouchMD()
        {
            // Calls the Execute overload without a parameter dictionary, so the request carries no
            // ids.
            Client.Execute("Triggers/MasterFileEditedTouchMD", "POST");
        }

        /// <summary>
        /// Sends the charge id as "nPatientChargeId" along with the patient id, but no appointment.
        /// </summary>
        public void ChargeCreated(int nPatientId, int nPatientChargeId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nPatientChargeId", nPatientChargeId}
			};

            Client.Execute("Triggers/ChargeCreated", "POST", parameters);
        }

        /// <summary>
        /// Reverses PatientDeleted with the same single-id payload.
        /// </summary>
        public void PatientUndeleted(int nPatientId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId}
			};

            Client.Execute("Triggers/PatientUndeleted", "POST", parameters);
        }

        /// <summary>
        /// The Clear* events undo the matching state events, such as AppointmentConfirmed, and take
        /// the same two ids.
        /// </summary>
        public void AppointmentClearConfirm(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearConfirm", "POST", parameters);
        }

        /// <summary>
        /// Reverses AppointmentCancelled.
        /// </summary>
        public void AppointmentClearCancel(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCancel", "POST", parameters);
        }

        /// <summary>
        /// AppointmentClearNoShow reverses this event.
        /// </summary>
        public void AppointmentNoShow(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentNoShow", "POST", parameters);
        }

        /// <summary>
        /// Reverses AppointmentNoShow.
        /// </summary>
        public void AppointmentClearNoShow(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearNoShow", "POST", parameters);
        }

        /// <summary>
        /// Reverses AppointmentDeleted.
        /// </summary>
        public void AppointmentUndeleted(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentUndeleted", "POST", parameters);
        }

        /// <summary>
        /// Reverses AppointmentCheckedIn.
        /// </summary>
        public void AppointmentClearCheckedIn(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCheckedIn", "POST", parameters);
        }

        /// <summary>
        /// Reverses AppointmentCheckedOut.
        /// </summary>
        public void AppointmentClearCheckedOut(int nPatientId, int nApptId)
        {
            var parameters = new Dictionary<string, object> {
				{"nPatientId", nPatientId},
				{"nApptId", nApptId}
			};

            Client.Execute("Triggers/AppointmentClearCheckedOut", "POST", parameters);
        }

        /// <summary>
        /// Sends no parameters, like MasterFileEditedTouchMD.
        /// </summary>
        public void MasterFileEditedDravaRen()
        {
            // Uses the same parameterless call as MasterFileEditedTouchMD; only the route differs.
            Client.Execute("Triggers/MasterFileEditedDravaRen", "POST");
        }
    }
}
