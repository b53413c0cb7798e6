/*
 * Queues integration events as rows in the Triggers table and later replays the pending rows
 * through Client.HL7. The public event methods call Insert with a trigger type and the ids that
 * event needs. Most patient and appointment events also post to Client.IntegrationsInterface
 * straight away with a status word, so that side does not wait for Run. Run reads every
 * unprocessed row, sends it by type to the matching HL7 method together with one shared config and
 * the row id, and then flags the row as processed. DeleteProcessed later purges processed rows
 * that are older than a given number of days.
 */
using System;
using System.Collections.Generic;
using System.Data;


using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// A Triggers row carries up to four ids: PatientId, PatientAppointmentId, PatientChargeId and
    /// PatientBillId. Each trigger type fills only the ids it uses and stores 0 for the rest, so
    /// the reads in Run always find a number.
    /// </summary>
    [DataAccessObject("Triggers")]
    public class Triggers : DataAccessObject, ITriggers
    {
        /// <summary>
        /// Processes the pending rows one at a time. A row is marked processed only after its HL7
        /// handler returns. If a handler throws, the loop stops, that row and any later ones stay
        /// pending, and the next Run picks them up again.
        /// </summary>
        public void Run()
        {
            // The config is fetched once per run and passed to every handler, so a config change
            // takes effect only on the next Run.
            var config = Client.HL7.GetConfig();

            var dataSet = GetPending();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                // Ids a trigger type does not use come back as 0 because Insert writes 0 for them.
                // For example, a PatientCreated row yields PatientAppointmentId 0, which the
                // PatientCreated case never passes on.
                var nId = Convert.ToInt32(row[ "Id" ]);
                var createdDate = Convert.ToDateTime(row[ "CreatedDate" ]);
                // The stored integer is cast straight to the enum. A number with no case below
                // falls through the switch with no handler, but the row is still marked processed
                // at the end of the iteration.
                var type = (TriggerType) Convert.ToInt32(row[ "Type" ]);
                var nPatientId = Convert.ToInt32(row[ "PatientId" ]);
                var nPatientApptId = Convert.ToInt32(row[ "PatientAppointmentId" ]);
                var nPatientChargeId = Convert.ToInt32(row[ "PatientChargeId" ]);
                var nPatientBillId = Convert.ToInt32(row[ "PatientBillId" ]);
                // Each case passes only the ids its type fills. Patient cases get the patient id,
                // appointment cases add the appointment id, ChargeCreated adds the charge id, and
                // PatientBillPaid adds the bill id. Master-file and export cases get just the row
                // id nId.
                switch (type)
                {
                    case TriggerType.PatientCreated:
                        Client.HL7.PatientCreated(config, nId, nPatientId);
                        break;

                    case TriggerType.PatientEdited:
                        Client.HL7.PatientEdited(config, nId, nPatientId);
                        break;

                    case TriggerType.PatientDeleted:
                        Client.HL7.PatientDeleted(config, nId, nPatientId);
                        break;

                    case TriggerType.AppointmentCreated:
                        Client.HL7.AppointmentCreated(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentEdited:
                        Client.HL7.AppointmentEdited(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentDeleted:
                        Client.HL7.AppointmentDeleted(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentConfirmed:
                        Client.HL7.AppointmentConfirmed(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentCheckedIn:
                        Client.HL7.AppointmentCheckedIn(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentCheckedOut:
                        Client.HL7.AppointmentCheckedOut(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentCancelled:
                        Client.HL7.AppointmentCancelled(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.MasterFileEditedTouchMD:
                        Client.HL7.MasterFileEditedTouchMD(config, nId);
                        break;

                    case TriggerType.ChargeCreated:
                        Client.HL7.ChargeCreated(config, nId, nPatientId, nPatientChargeId);
                        break;

                    case TriggerType.PatientUndeleted:
                        Client.HL7.PatientUndeleted(config, nId, nPatientId);
                        break;

                    case TriggerType.AppointmentClearConfirm:
                        Client.HL7.AppointmentClearConfirm(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentClearCancel:
                        Client.HL7.AppointmentClearCancel(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentNoShow:
                        Client.HL7.AppointmentNoShow(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentClearNoShow:
                        Client.HL7.AppointmentClearNoShow(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentUndeleted:
                        Client.HL7.AppointmentUndeleted(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentClearCheckedIn:
                        Client.HL7.AppointmentClearCheckedIn(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.AppointmentClearCheckedOut:
                        Client.HL7.AppointmentClearCheckedOut(config, nId, nPatientId, nPatientApptId);
                        break;

                    case TriggerType.MasterFileEditedDravaRen:
                        Client.HL7.MasterFileEditedDravaRen(config, nId);
                        break;

                    case TriggerType.PatientBillPaid:
                        Client.HL7.PatientBillPaid(config, nId, nPatientId, nPatientBillId);
                        break;

                    case TriggerType.ExportAllPatientsCompass:
                        Client.HL7.ExportAllPatientsCompass(config, nId);
                        break;

                    case TriggerType.ExportAllPatientsDravaRen:
                        Client.HL7.ExportAllPatientsDravaRen(config, nId);
                        break;

                    case TriggerType.ExportAllPatientsPelraTo:
                        Client.HL7.ExportAllPatientsPelraTo(config, nId);
                        break;

                    case TriggerType.ExportAllPatientsTouchMD:
                        Client.HL7.ExportAllPatientsTouchMD(config, nId);
                        break;

                    case TriggerType.ExportActivePatientsCompass:
                        Client.HL7.ExportActivePatientsCompass(config, nId);
                        break;

                    case TriggerType.ExportActivePatientsDravaRen:
                        Client.HL7.ExportActivePatientsDravaRen(config, nId);
                        break;

                    case TriggerType.ExportActivePatientsPelraTo:
                        Client.HL7.ExportActivePatientsPelraTo(config, nId);
                        break;

                    case TriggerType.ExportActivePatientsTouchMD:
                        Client.HL7.ExportActivePatientsTouchMD(config, nId);
                        break;
                }

                // Runs after the handler, so a row counts as done only once its handler has
                // returned without an exception.
                UpdateAsProcessed(nId);
                // Client is left with ReadOnly set to true after each row, once that row's
                // processed flag has been written.
                Client.ReadOnly = true;
            }
        }

        /// <summary>
        /// Queues one PatientBillPaid trigger for each row that
        /// Client.PatientBills.GetPatientBillsPaid returns. That query's result set decides which
        /// bills qualify, and each call inserts a fresh row for every bill it lists.
        /// </summary>
        public void CreatePatientBillPaidTriggers()
        {
            var dataSet = Client.PatientBills.GetPatientBillsPaid();
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                var nPatientId = Convert.ToInt32(row[ "PatientId" ]);
                var nPatientBillId = Convert.ToInt32(row[ "PatientBillId" ]);
                // Goes through the private PatientBillPaid method, which is the only path that
                // fills the PatientBillId column.
                PatientBillPaid(nPatientId, nPatientBillId);
            }
        }

        private DataSet GetPending()
        {
            // Selects only rows whose Processed flag is false. There is no ORDER BY, so rows
            // arrive in whatever order the database returns them.
            var ssql = "SELECT Id, CreatedDate, Type, PatientId, PatientAppointmentId, PatientChargeId,"
                        + " PatientBillId FROM Triggers WHERE !Processed";

            return Client.GetDataSet(ssql);
        }
        
        /// <summary>
        /// Writes the trigger row first and then posts to the integrations interface with the
        /// status "Created". If the post throws, the trigger row has already been inserted.
        /// </summary>
        public void PatientCreated(int nPatientId)
        {
            Insert(TriggerType.PatientCreated, nPatientId, 0, 0, 0);
            Client.IntegrationsInterface.PostPatient(nPatientId, "Created");
        }

        /// <summary>
        /// Equivalent to calling the overload with integrations set to true.
        /// </summary>
        public void PatientEdited(int nPatientId)
        {
            // there are some client for the practice edit/save,
            // including mescreenings edit&save that not need 
            // call integration method like pelrato
            PatientEdited(nPatientId, true);
        }

        /// <summary>
        /// Always inserts the PatientEdited trigger. The "Updated" post to the integrations
        /// interface happens only when integrations is true, so callers that pass false still get
        /// HL7 processing in Run.
        /// </summary>
        public void PatientEdited(int nPatientId, bool integrations)
        {
            Insert(TriggerType.PatientEdited, nPatientId, 0, 0, 0);

            if(integrations)
            {
                // if integrations is true means need call integration methoed
                Client.IntegrationsInterface.PostPatient(nPatientId, "Updated");
            }
        }

        /// <summary>
        /// The deleted and restored patient events follow the same pattern as PatientCreated,
        /// posting "Deleted" and "Restored" respectively.
        /// </summary>
        public void PatientDeleted(int nPatientId)
        {
            Insert(TriggerType.PatientDeleted, nPatientId, 0, 0, 0);
            Client.IntegrationsInterface.PostPatient(nPatientId, "Deleted");
        }

        /// <summary>
        /// Every appointment event stores the patient and appointment ids and then posts the
        /// appointment with a status word. Here the word is "Created"; the others use "Updated",
        /// "Deleted", "Confirmed", "CheckedIn", "CheckedOut", "Cancelled", "NoShowed" and
        /// "Restored".
        /// </summary>
        public void AppointmentCreated(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentCreated, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Created");
        }

        public void AppointmentEdited(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentEdited, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        public void AppointmentDeleted(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentDeleted, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Deleted");
        }

        public void AppointmentConfirmed(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentConfirmed, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Confirmed");
        }

        public void AppointmentCheckedIn(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentCheckedIn, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "CheckedIn");
        }

        public void AppointmentCheckedOut(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentCheckedOut, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "CheckedOut");
        }

        public void AppointmentCancelled(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentCancelled, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Cancelled");
        }

        /// <summary>
        /// Stores a row with every id set to 0 and makes no integrations post. Run hands such rows
        /// to HL7 with only the row id.
        /// </summary>
        public void MasterFileEditedTouchMD()
        {
            Insert(TriggerType.MasterFileEditedTouchMD, 0, 0, 0, 0);
        }

        /// <summary>
        /// Fills PatientChargeId, the third id argument to Insert. Unlike the patient and
        /// appointment events, it makes no integrations post.
        /// </summary>
        public void ChargeCreated(int nPatientId, int nPatientChargeId)
        {
            Insert(TriggerType.ChargeCreated, nPatientId, 0, nPatientChargeId, 0);
        }

        public void PatientUndeleted(int nPatientId)
        {
            Insert(TriggerType.PatientUndeleted, nPatientId, 0, 0, 0);
            Client.IntegrationsInterface.PostPatient(nPatientId, "Restored");
        }

        /// <summary>
        /// The clear-confirm, clear-cancel, clear-no-show, clear-checked-in and clear-checked-out
        /// events all post the generic status "Updated" rather than a status of their own.
        /// </summary>
        public void AppointmentClearConfirm(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentClearConfirm, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        public void AppointmentClearCancel(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentClearCancel, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        public void AppointmentNoShow(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentNoShow, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "NoShowed");
        }

        public void AppointmentClearNoShow(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentClearNoShow, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        public void AppointmentUndeleted(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentUndeleted, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Restored");
        }

        public void AppointmentClearCheckedIn(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentClearCheckedIn, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        public void AppointmentClearCheckedOut(int nPatientId, int nApptId)
        {
            Insert(TriggerType.AppointmentClearCheckedOut, nPatientId, nApptId, 0, 0);
            Client.IntegrationsInterface.PostAppointment(nPatientId, nApptId, "Updated");
        }

        /// <summary>
        /// The export requests only queue a row with all ids at 0. The export work happens in the
        /// matching HL7 method when Run reaches the row.
        /// </summary>
        public void ExportAllPatientsCompass()
        {
            Insert(TriggerType.ExportAllPatientsCompass, 0, 0, 0, 0);
        }

        public void ExportActivePatientsCompass()
        {
            Insert(TriggerType.ExportActivePatientsCompass, 0, 0, 0, 0);
        }

        public void ExportAllPatientsDravaRen()
        {
            Insert(TriggerType.ExportAllPatientsDravaRen, 0, 0, 0, 0);
        }

        public void ExportActivePatientsDravaRen()
        {
            Insert(TriggerType.ExportActivePatientsDravaRen, 0, 0, 0, 0);
        }

        public void ExportAllPatientsPelraTo()
        {
            Insert(TriggerType.ExportAllPatientsPelraTo, 0, 0, 0, 0);
        }

        public void ExportActivePatientsPelraTo()
        {
            Insert(TriggerType.ExportActivePatientsPelraTo, 0, 0, 0, 0);
        }

        public void ExportAllPatientsTouchMD()
        {
            Insert(TriggerType.ExportAllPatientsTouchMD, 0, 0, 0, 0);
        }

        public void ExportActivePatientsTouchMD()
        {
            Insert(TriggerType.ExportActivePatientsTouchMD, 0, 0, 0, 0);
        }

        public void MasterFileEditedDravaRen()
        {
            Insert(TriggerType.MasterFileEditedDravaRen, 0, 0, 0, 0);
        }

        /// <summary>
        /// Private, so bill-paid triggers are created only through CreatePatientBillPaidTriggers.
        /// The bill id goes into the fourth id argument of Insert.
        /// </summary>
        private void PatientBillPaid(int nPatientId, int nPatientBillId)
        {
            Insert(TriggerType.PatientBillPaid, nPatientId, 0, 0, nPatientBillId);
        }

        public void UpdateAsProcessed(int nId)
        {
            // Sets Processed and stamps ProcessedDate with the database clock. DeleteProcessed
            // later measures a row's age from that ProcessedDate.
            var ssql = "UPDATE Triggers SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?Id";
            var dictionary = new Dictionary<string, object>
                                 {
                                     {"?Id", nId}
                                 };

            Client.Execute(ssql, dictionary);
        }

        /// <summary>
        /// Stores the last patient id handled for one trigger row. It does not touch Processed, so
        /// the row stays pending.
        /// </summary>
        public void UpdateLastPatientIdProcessed(int nId, int nLastPatientIdProcessed)
        {
            var ssql = "UPDATE Triggers SET LastPatientIdProcessed = ?LastPatientIdProcessed WHERE Id = ?Id";
            var dictionary = new Dictionary<string, object>
                                 {
                                     {"?Id", nId},
                                     {"?LastPatientIdProcessed", nLastPatientIdProcessed}
                                 };

            Client.Execute(ssql, dictionary);
        }

        /// <summary>
        /// Deletes rows from the Triggers table of the named database rather than the connection's
        /// default. For example, with nDays 30 it removes processed rows whose ProcessedDate is
        /// more than 30 calendar days before today, counted with DATEDIFF on the date parts.
        /// </summary>
        public void DeleteProcessed(string strPracticeDataBaseName, int nDays)
        {
            // The database name cannot be sent as a parameter, so it is concatenated into the SQL
            // inside backticks. Any backtick in the name is doubled so it cannot end the quoted
            // identifier, and a null name becomes "".
            var ssql = "DELETE FROM `" + (strPracticeDataBaseName ?? "").Replace("`", "``") + "`.Triggers WHERE Processed = 1 AND DATEDIFF(Now(), ProcessedDate) > ?Days";
            var dictionary = new Dictionary<string, object> { { "?Days", nDays } };

            Client.Execute(ssql, dictionary);
        }

        /// <summary>
        /// The single writer of trigger rows, stamping CreatedDate with NOW(). The argument order
        /// is type, patient, appointment, charge and bill, and every public event method depends on
        /// that positional order.
        /// </summary>
        private void Insert(TriggerType triggerType, int nPatientId, int nApptId, int PatientChargeId, int nPatientBillId)
        {
            var ssql = "INSERT INTO Triggers (CreatedDate, Type, PatientId, PatientAppointmentId, PatientChargeId," +
                       " PatientBillId) VALUES (NOW(), ?Type, ?PatientId, ?PatientAppointmentId, ?PatientChargeId ," +
                       " ?PatientBillId)";

            var dictionary = new Dictionary<string, object>
                                 {
                                     {"?Type", triggerType},
                                     {"?PatientId", nPatientId},
                                     {"?PatientAppointmentId", nApptId},
                                     {"?PatientChargeId", PatientChargeId},
                                     {"?PatientBillId", nPatientBillId}
                                 };

            Client.Execute(ssql, dictionary);
        }
    }
}
