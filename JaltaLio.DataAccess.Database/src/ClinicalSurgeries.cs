/*
 * Reads and writes a patient's surgery records. Patient-level reads skip soft-deleted rows, where
 * DeletedUserId is not 0. Each read shapes its columns for a particular caller: list view, menu,
 * combo box, or raw rows. Insert and Update write the free-text fields, set CustomProcedures and
 * CustomDiagnosis to 1, log to the clinical audit trail, and then ask the HL7 component to create
 * ADT messages for the patient. UpdateIds, a separate call, stores the linked ids of facility,
 * provider and staff. Delete soft-deletes and audits, but creates no HL7 message.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalSurgeries : DataAccessObject, IClinicalSurgeries
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // The date is formatted as month/day/year and the time as 12-hour clock with AM/PM.
            // elapsedtimedays is always an empty string. The duration is returned as text.
            const string strQuery = @"SELECT csurgeryid,
                                DATE_FORMAT(surgerydate,'%m/%d/%Y') as surgerydate,
                                DATE_FORMAT(surgerydate,'%h:%i %p') AS Time,
                                '' AS elapsedtimedays,
                                reason,
                                facility,
                                provider,
                                anesthesiologist,
                                nurse,
                                coordinator,
                                refprovider,
                                comments,
                                CAST(surgeryduration as CHAR(10)) as surgeryduration
                            FROM ClinicalSurgeries
                            WHERE PatientId=?patientid
                            AND DeletedUserId=0
                            ORDER BY DATE(SurgeryDate) DESC, Reason, csurgeryid DESC;";
            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Keeps the 8 most recent surgeries. MySQL's CONCAT returns NULL if any part is NULL,
            // so a missing reason or provider leaves the label NULL.
            const string strQuery = @"SELECT csurgeryid, CONCAT(DATE_FORMAT(surgerydate,'%m/%d/%Y'), ' - ', reason, ' - ', provider) AS label FROM ClinicalSurgeries WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY SurgeryDate Desc, Reason LIMIT 8";
            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            // Builds its label from date, facility and reason, in that order, and applies no
            // limit. A NULL facility or reason makes the label NULL.
            const string strQuery = @"SELECT csurgeryid, CONCAT(DATE_FORMAT(surgerydate,'%m/%d/%Y'), ' - ', facility, ' - ', reason) AS label FROM clinicalsurgeries WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY surgerydate Desc";
            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetForComboBox(int nPatientId)
        {
            // Returns the raw id and surgery date, with no formatting or label, newest first.
            const string strQuery = @"SELECT 
							ClinicalSurgeries.csurgeryid, ClinicalSurgeries.surgerydate 
						FROM 
							ClinicalSurgeries 
						WHERE 
							PatientId=?nPatientId AND DeletedUserId=0 
						ORDER BY SurgeryDate Desc";
            var dic = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataSet GetByPatientId(int nPatientId)
        {
            const string strQuery = "SELECT * FROM ClinicalSurgeries WHERE patientid = ?patientid AND deleteduserid = 0 ORDER BY surgerydate DESC";
            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strQuery, dic);
        }

        public DataRow GetProvider(int nCSurgeryID)
        {
            // The LEFT JOIN gives the name from the providers table when providerid matches a row.
            // Otherwise IFNULL falls back to the free-text provider stored on the surgery.
            // Soft-deleted surgeries return no row.
            const string strQuery = @"SELECT 
							clinicalsurgeries.csurgeryid, clinicalsurgeries.providerid , IFNULL(providers.provider, clinicalsurgeries.provider) AS Provider
						FROM 
							clinicalsurgeries
							LEFT JOIN  providers ON (clinicalsurgeries.providerid  = providers.providerid)
						WHERE 
							clinicalsurgeries.csurgeryid = ?ncsurgeryid AND clinicalsurgeries.deleteduserid= 0";
            var dic = new Dictionary<string, object>
            {
                { "?ncsurgeryid", nCSurgeryID }
            };

            return Client.GetDataRow(strQuery, dic);
        }

        public DataRow GetById(int nCSurgeryID)
        {
            // Applies no DeletedUserId filter, so a soft-deleted surgery is still returned.
            const string strQuery = "SELECT * FROM ClinicalSurgeries WHERE CSurgeryId=?csurgeryid";
            var dic = new Dictionary<string, object>
            {
                { "?csurgeryid", nCSurgeryID }
            };

            return Client.GetDataRow(strQuery, dic);
        }

        public int GetLastIdByPatientId(int nPatientId)
        {
            // Picks the patient's most recent non-deleted surgery. When two share the same date
            // and time, Reason breaks the tie.
            string strQuery = "SELECT CSurgeryId FROM ClinicalSurgeries WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY SurgeryDate Desc, Reason LIMIT 1";
            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<int>(strQuery, dic);
        }

        public int Insert(int nPatientId, DateTime dtSurgery, string strFacility, string strProvider, string strAnesthesiologist, string strNurse, string strCoordinator, string strRefProvider, string strReason, string strComments, int nCRefProviderId, string strAnesthesiaType, int nSurgeryDuration)
        {
            // UserID records the logged-in user who created the row. CustomProcedures and
            // CustomDiagnosis are always set to 1 on insert, as they are on update.
            string strQuery = "INSERT INTO ClinicalSurgeries (PatientId, SurgeryDate, Facility, Provider, Anesthesiologist, Nurse, Coordinator, RefProvider, Reason, Comments, CRefProviderId, AnesthesiaType, UserID, SurgeryDuration, CustomProcedures, CustomDiagnosis) VALUES (?patientid,?surgerydt,?facility,?provider,?anesthesiologist,?nurse,?coordinator,?refprovider,?reason,?comments,?crefproviderid,?anesthesiatype,?userid, ?surgeryDuration, 1, 1)";

            var dic = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?surgerydt", dtSurgery },
                { "?facility", strFacility },
                { "?provider", strProvider },
                { "?anesthesiologist", strAnesthesiologist },
                { "?nurse", strNurse },
                { "?coordinator", strCoordinator },
                { "?refprovider", strRefProvider },
                { "?reason", strReason },
                { "?comments", strComments },
                { "?crefproviderid", nCRefProviderId },
                { "?anesthesiatype", strAnesthesiaType },
                { "?userid", Client.LoggedUserId },
                { "?surgeryduration", nSurgeryDuration }
            };

            // The value Execute returns is used as the new record id for the audit trail and is
            // also returned to the caller.
            int nLastId = Client.Execute(strQuery, dic);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSurgeries, nLastId);

            // Runs after the audit entry, for every insert. The ADT messages are created for the
            // whole patient, not for this one surgery.
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return nLastId;
        }

        public void Update(int nPatientId, int nCSurgeryID, DateTime dtSurgery, string strFacility, string strProvider, string strAnesthesiologist, string strNurse, string strCoordinator, string strRefProvider, string strReason, string strComments, int nCRefProviderId, string strAnesthesiaType, int nSurgeryDuration)
        {
            // Overwrites every free-text field and sets CustomProcedures and CustomDiagnosis to 1
            // again. It does not change UserID or the linked ids that UpdateIds writes.
            string strQuery = "UPDATE ClinicalSurgeries SET SurgeryDate=?surgerydt, Facility=?facility, Provider=?provider, Anesthesiologist=?anesthesiologist, Nurse=?nurse, Coordinator=?coordinator, RefProvider=?refprovider, Reason=?reason, Comments=?comments, CRefProviderId=?crefproviderid, AnesthesiaType=?anesthesiatype, SurgeryDuration=?surgeryduration, CustomProcedures = 1, CustomDiagnosis = 1 WHERE CSurgeryId=?csurgeryid";

            var dic = new Dictionary<string, object>
            {
                { "?surgerydt", dtSurgery },
                { "?facility", strFacility },
                { "?provider", strProvider },
                { "?anesthesiologist", strAnesthesiologist },
                { "?nurse", strNurse },
                { "?coordinator", strCoordinator },
                { "?refprovider", strRefProvider },
                { "?reason", strReason },
                { "?comments", strComments },
                { "?crefproviderid", nCRefProviderId },
                { "?anesthesiatype", strAnesthesiaType },
                { "?csurgeryid", nCSurgeryID },
                { "?surgeryduration", nSurgeryDuration }
            };

            Client.Execute(strQuery, dic);
            // The edit is logged against nPatientId as given. The UPDATE itself selects the row
            // only by CSurgeryId.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSurgeries, nCSurgeryID, (int)Actions.ActionEdit);

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        /// <summary>
        /// Stores the linked facility, provider, anesthesiologist, nurse and coordinator ids for a
        /// surgery. It writes no audit trail entry and creates no HL7 messages, so callers pairing
        /// it with Insert or Update rely on those calls for both.
        /// </summary>
        public void UpdateIds(int nCSurgeryID, int nFacilityId, int nProviderId, int nAnesthesiologistId, int nNurseId, int nCoordinatorId)
        {
            string strQuery = "UPDATE ClinicalSurgeries SET FacilityId=?facilityid, ProviderId=?providerid, AnesthesiologistId=?anesthesiologistid, NurseId=?nurseid, CoordinatorId=?coordinatorid WHERE CSurgeryId=?csurgeryid";

            var dic = new Dictionary<string, object>
            {
                { "?facilityid", nFacilityId },
                { "?providerid", nProviderId },
                { "?anesthesiologistid", nAnesthesiologistId },
                { "?nurseid", nNurseId },
                { "?coordinatorid", nCoordinatorId },
                { "?csurgeryid", nCSurgeryID }
            };

            Client.Execute(strQuery, dic);
        }

        public void Delete(int nPatientId, int nCSurgeryID)
        {
            // This is a soft delete: it stamps the logged-in user and the current time.
            // Patient-level reads and GetProvider then skip the row, but GetById still returns it.
            const string strQuery = "UPDATE ClinicalSurgeries SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CSurgeryId = ?csurgeryid";
            var dic = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?csurgeryid", nCSurgeryID }
            };

            Client.Execute(strQuery, dic);
            // Only the audit entry follows. Unlike Insert and Update, no ADT messages are created
            // here.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalSurgeries, nCSurgeryID, (int)Actions.ActionDelete);
        }
    }
}
