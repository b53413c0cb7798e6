/*
 * Turns practice events into calls to the HL7 partner clients, and holds the shared helpers those
 * clients use to read values out of DataSets. Each trigger method loads one DataSet of related
 * tables with a multi-statement query and passes it to each enabled partner in a fixed order, so
 * an exception from one partner stops the partners after it. The static constructor reads the
 * storage key prefixes once for the message-file methods. The static helpers turn missing tables,
 * rows, nulls and DBNull into fixed defaults and map status and insurance codes between forms.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlTypes;
using System.Configuration;

using System.Collections.Generic;

using JaltaLio.Tracing;

using JaltaLio.Cda;
using JaltaLio.HL7;


namespace JaltaLio.DataAccess.Database
{
    public partial class HL7 : DataAccessObject, IHL7
    {
        /// <summary>
        /// Names of the partner practice rows in HL7.Practices. Lookups, routing checks and config
        /// saves all find partners by these names, and the GetConfig query repeats the same literal
        /// values.
        /// </summary>
        private string practiceCompass = "JaltaLio_Compass";
        private string practicePelraTo = "JaltaLio_PelraTo";
        private string practiceTouchMD = "JaltaLio_TouchMD";
        private string practiceDravaRen = "JaltaLio_MML";
        private string practiceSolutionReach = "JaltaLio_SolutionReach";

        /// <summary>
        /// Shared by all instances. They are set once in the static constructor and form the first
        /// part of every message and response file path.
        /// </summary>
        static string prefixMessagesKey;
        static string prefixResponsesKey;

        /// <summary>
        /// Runs once, before the class is first used. A missing app setting leaves its prefix null.
        /// </summary>
        static HL7()
        {
            prefixMessagesKey             = ConfigurationManager.AppSettings["JaltaLio.Storage.Amazon.PrefixHL7MessagesKey"];
            prefixResponsesKey            = ConfigurationManager.AppSettings["JaltaLio.Storage.Amazon.PrefixHL7ResponsesKey"];

        }

        #region Trigger Export to Third Party
        /// <summary>
        /// Sends a new patient to TouchMD, PelraTo and DravaRen when each is enabled. Compass
        /// receives patient creates through ChargeCreated and the Compass exports instead.
        /// </summary>
        public void PatientCreated(Config config, int nTriggerId, int nPatientId)
        {
            // Loaded once and shared by every partner call below.
            DataSet patientData             = getPatientData(nTriggerId, nPatientId);
            
            if (config.TouchMDEnabled)
                Client.HL7TouchMD.PatientCreated(config, patientData);

            // No provider mapping is written before this PelraTo call, unlike on the appointment
            // path.
            if (config.PelraToEnabled)
                Client.HL7PelraTo.PatientCreated(config, patientData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.PatientCreated(config, patientData);
        }		
        /// <summary>
        /// Edits go to TouchMD, Compass, PelraTo and DravaRen in that order; an exception from one
        /// partner stops the partners after it from being notified.
        /// </summary>
        public void PatientEdited(Config config, int nTriggerId, int nPatientId)
        {
            DataSet patientData             = getPatientData(nTriggerId, nPatientId);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.PatientEdited(config, patientData);

            // Compass gets an edit only for a patient who already had a charge sent, as
            // PatientProcessCompass checks.
            if (config.CompassEnabled)
                PatientProcessCompass(config, patientData, true);

            if (config.PelraToEnabled)
                Client.HL7PelraTo.PatientEdited(config, patientData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.PatientEdited(config, patientData);
        }
        public void PatientDeleted(Config config, int nTriggerId, int nPatientId)
        {
            DataSet patientData             = getPatientData(nTriggerId, nPatientId);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.PatientDeleted(config, patientData);

            // As in PatientEdited, Compass hears of a deletion only for a patient with a sent
            // charge.
            if (config.CompassEnabled)
                PatientProcessCompass(config, patientData, false);

            if (config.PelraToEnabled)
                Client.HL7PelraTo.PatientDeleted(config, patientData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.PatientDeleted(config, patientData);
        }
        /// <summary>
        /// Every appointment event runs the PelraTo provider step first, because it records the
        /// appointment's provider before TouchMD and DravaRen are notified.
        /// </summary>
        public void AppointmentCreated(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            // For PelraTo the appointment is not sent as such; AppointmentProcessPelraTo sends a
            // patient edit that carries the appointment's provider.
            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentCreated(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentCreated(config, appointmentData);
        }	
        /// <summary>
        /// Uses the same order as AppointmentCreated: the PelraTo patient edit first, then TouchMD
        /// and DravaRen with the appointment data.
        /// </summary>
        public void AppointmentEdited(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentEdited(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentEdited(config, appointmentData);
        }
        /// <summary>
        /// Even for a deletion, PelraTo receives a patient edit carrying the appointment's
        /// provider, sent before TouchMD and DravaRen get the deletion.
        /// </summary>
        public void AppointmentDeleted(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentDeleted(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentDeleted(config, appointmentData);
        }
        /// <summary>
        /// A confirmation follows the same path: the PelraTo provider step, then the TouchMD and
        /// DravaRen confirmation calls.
        /// </summary>
        public void AppointmentConfirmed(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentConfirmed(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentConfirmed(config, appointmentData);
        }
        /// <summary>
        /// On check-in the PelraTo provider step runs first, so the patient's recorded PelraTo
        /// provider becomes this appointment's provider.
        /// </summary>
        public void AppointmentCheckedIn(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentCheckedIn(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentCheckedIn(config, appointmentData);
        }
        /// <summary>
        /// On check-out the PelraTo provider step again comes first, then TouchMD and DravaRen
        /// receive the check-out.
        /// </summary>
        public void AppointmentCheckedOut(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentCheckedOut(config, appointmentData);


            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentCheckedOut(config, appointmentData);
        }		
        /// <summary>
        /// A cancellation also updates the patient's PelraTo provider before TouchMD and DravaRen
        /// are told.
        /// </summary>
        public void AppointmentCancelled(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData         = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentCancelled(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentCancelled(config, appointmentData);
        }
        /// <summary>
        /// Sends full lists of reference data, not one patient's rows, to TouchMD, together with
        /// the trigger id.
        /// </summary>
        public void MasterFileEditedTouchMD(Config config, int nTriggerId)
        {
            DataSet dataSet             = getMasterFileData(nTriggerId);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.MasterFileEdited(config, dataSet, nTriggerId);
        }
        #endregion

        #region Issue Trigger Export
        /// <summary>
        /// For Compass, a charge is sent as a patient create followed by the charge itself, both
        /// built from the same charge DataSet, whose provider and facility come from the charge.
        /// </summary>
        public void ChargeCreated(Config config, int nTriggerId, int nPatientId, int nPatientChargeId)
        {
            DataSet dataSet = getPatientChargeData(nTriggerId, nPatientId, nPatientChargeId);

            if (config.CompassEnabled)
            {
                Client.HL7Compass.PatientCreated(config, dataSet);
                Client.HL7Compass.ChargeCreated(config, dataSet);
            }
        }
        #endregion

        #region Undeleted
        /// <summary>
        /// Only TouchMD and DravaRen hear about an undelete; Compass and PelraTo are not notified.
        /// </summary>
        public void PatientUndeleted(Config config, int nTriggerId, int nPatientId)
        {
            DataSet patientData = getPatientData(nTriggerId, nPatientId);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.PatientUndeleted(config, patientData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.PatientUndeleted(config, patientData);
        }
        #endregion

        /// <summary>
        /// Clearing a confirmation runs the PelraTo provider step first, then the TouchMD and
        /// DravaRen calls.
        /// </summary>
        public void AppointmentClearConfirm(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentClearConfirm(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentClearConfirm(config, appointmentData);
        }
        /// <summary>
        /// Clearing a cancellation follows the same order as the other appointment events.
        /// </summary>
        public void AppointmentClearCancel(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentClearCancel(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentClearCancel(config, appointmentData);
        }

        /// <summary>
        /// A no-show also sends PelraTo a patient edit with the appointment's provider before
        /// TouchMD and DravaRen are notified.
        /// </summary>
        public void AppointmentNoShow(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentNoShow(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentNoShow(config, appointmentData);
        }

        /// <summary>
        /// Clearing a no-show follows the same three-step order.
        /// </summary>
        public void AppointmentClearNoShow(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentClearNoShow(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentClearNoShow(config, appointmentData);
        }

        /// <summary>
        /// An undeleted appointment records its provider for PelraTo first, then goes to TouchMD
        /// and DravaRen.
        /// </summary>
        public void AppointmentUndeleted(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentUndeleted(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentUndeleted(config, appointmentData);
        }

        /// <summary>
        /// Clearing a check-in follows the same order as the other appointment events.
        /// </summary>
        public void AppointmentClearCheckedIn(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentClearCheckedIn(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentClearCheckedIn(config, appointmentData);
        }

        /// <summary>
        /// Clearing a check-out follows the same order.
        /// </summary>
        public void AppointmentClearCheckedOut(Config config, int nTriggerId, int nPatientId, int nApptId)
        {
            DataSet appointmentData = getAppointmentData(nTriggerId, nPatientId, nApptId);

            if (config.PelraToEnabled)
                AppointmentProcessPelraTo(config, nTriggerId, nPatientId, appointmentData);

            if (config.TouchMDEnabled)
                Client.HL7TouchMD.AppointmentClearCheckedOut(config, appointmentData);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.AppointmentClearCheckedOut(config, appointmentData);
        }

        /// <summary>
        /// The same shape as MasterFileEditedTouchMD, but gated on DravaRen.
        /// </summary>
        public void MasterFileEditedDravaRen(Config config, int nTriggerId)
        {
            DataSet dataSet = getMasterFileData(nTriggerId);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.MasterFileEdited(config, dataSet, nTriggerId);
        }
        #region Trigger Export to Third Party
        /// <summary>
        /// Only DravaRen is told of a paid bill, using the bill's provider and its payment lines.
        /// </summary>
        public void PatientBillPaid(Config config, int nTriggerId, int nPatientId, int nPatientBiilId)
        {
            DataSet patientData = getPatientBiilPaidData(nTriggerId, nPatientId, nPatientBiilId);

            if (config.DravaRenEnabled)
                Client.HL7DravaRen.PatientBillPaid(config, patientData);
        }
        #endregion

        #region Compass Export Data Ininitally
        /// <summary>
        /// Sends each patient id selected by the trigger to Compass as a create, one at a time.
        /// After each send the trigger's last processed patient id is saved, so if a send throws,
        /// the saved id is that of the last patient sent before it. Nothing happens when the id set
        /// is null or has no rows.
        /// </summary>
        public void ExportAllPatientsCompass(Config config , int nTriggerId)
        {
            if (config.CompassEnabled)
            {
                DataSet exportIds = Client.Patients.GetIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        // The data is loaded per patient with the export trigger's id, so its
                        // Triggers table holds that trigger's creation time.
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7Compass.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }
        #endregion
        #region Compass Export Data Ininitally
        /// <summary>
        /// Runs the same loop as the full Compass export, over the trigger's active patient ids.
        /// </summary>
        public void ExportActivePatientsCompass(Config config, int nTriggerId)
        {
            if (config.CompassEnabled)
            {
                DataSet exportIds = Client.Patients.GetActiveIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7Compass.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Same loop as the Compass export, sending to DravaRen instead.
        /// </summary>
        public void ExportAllPatientsDravaRen(Config config, int nTriggerId)
        {
            if (config.DravaRenEnabled)
            {
                DataSet exportIds = Client.Patients.GetIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7DravaRen.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Active-patient variant of the DravaRen export.
        /// </summary>
        public void ExportActivePatientsDravaRen(Config config, int nTriggerId)
        {
            if (config.DravaRenEnabled)
            {
                DataSet exportIds = Client.Patients.GetActiveIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7DravaRen.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Bulk export to PelraTo as patient creates; no provider mapping is written here, unlike
        /// the appointment path.
        /// </summary>
        public void ExportAllPatientsPelraTo(Config config, int nTriggerId)
        {
            if (config.PelraToEnabled)
            {
                DataSet exportIds = Client.Patients.GetIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7PelraTo.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Active-patient variant of the PelraTo export.
        /// </summary>
        public void ExportActivePatientsPelraTo(Config config, int nTriggerId)
        {
            if (config.PelraToEnabled)
            {
                DataSet exportIds = Client.Patients.GetActiveIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7PelraTo.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same loop as the Compass export, sending each selected patient to TouchMD as a
        /// create.
        /// </summary>
        public void ExportAllPatientsTouchMD(Config config, int nTriggerId)
        {
            if (config.TouchMDEnabled)
            {
                DataSet exportIds = Client.Patients.GetIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7TouchMD.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Active-patient variant of the TouchMD export, with the same progress saving after each
        /// send.
        /// </summary>
        public void ExportActivePatientsTouchMD(Config config, int nTriggerId)
        {
            if (config.TouchMDEnabled)
            {
                DataSet exportIds = Client.Patients.GetActiveIdsToExportToThirdParty(nTriggerId);
                if (exportIds != null && exportIds.Tables.Count > 0 && exportIds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in exportIds.Tables[0].Rows)
                    {
                        DataSet patientData = getPatientData(nTriggerId, Convert.ToInt32(row["PatientId"]));
                        Client.HL7TouchMD.PatientCreated(config, patientData);
                        Client.Triggers.UpdateLastPatientIdProcessed(nTriggerId, Convert.ToInt32(row["PatientId"]));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the provider from the appointment data, records it as this patient's PelraTo
        /// provider, then sends PelraTo a patient edit built from freshly read patient data.
        /// </summary>
        public void AppointmentProcessPelraTo(Config config, int nTriggerId, int nPatientId, DataSet dataSet)
        {
            // The provider comes from the first row of the appointment's providers table. A
            // missing table, row or value, or text that is not a number, gives 0, and then nothing
            // is sent to PelraTo.
            int providerId = getInt(getString(getValue(dataSet, "providers", "providerid", 0)));
            if (providerId > 0)
            {
                // The mapping is written before the patient data is reloaded, because
                // getPatientData reads TriggersPelraToPatientProviders back into the set it
                // returns.
                Client.TriggersPelraToPatientProviders.Replace(nPatientId, providerId);
                // The appointment data set is replaced with patient data, since the PelraTo edit
                // needs the patient tables such as insurance and addresses.
                dataSet = getPatientData(nTriggerId, nPatientId);
                // The provider id is passed directly as well as through the reloaded
                // TriggersPelraToPatientProviders table.
                Client.HL7PelraTo.PatientEdited(config, dataSet, providerId);
            }
        }

        /// <summary>
        /// Reads HasPatientChargeSent from the patient DataSet. A missing value gives null, which
        /// Convert.ToBoolean turns into false, so nothing is sent.
        /// </summary>
        public void PatientProcessCompass(Config config, DataSet dataSet, bool bIsEdited)
        {

            //check if the patient charges get sent to Compass
            if (Convert.ToBoolean(getValue(dataSet, "TriggersCompassPatientCharges", "HasPatientChargeSent", 0)))
            {
                if (bIsEdited)
                    Client.HL7Compass.PatientEdited(config, dataSet);
                else
                    Client.HL7Compass.PatientDeleted(config, dataSet);
            }
        }

        /// <summary>
        /// Loads 27 result sets in one call and names them with tableNames by position. Any
        /// statement added, removed or moved must be matched in the name list at the same place.
        /// Most tables hold the patient's own rows, and lookups such as races or languages are
        /// filtered to the values the patient uses.
        /// </summary>
        private DataSet getPatientData(int nTriggerId, int nPatientId)
        {
            // Computed results: CoordinationOfBenefits is 'CO' when more than one policy has an
            // expiry year of 1900 or earlier or expires today or later, and 'IN' otherwise, so two
            // current policies give 'CO' and one gives 'IN'. PatientAppointmentsLastVisit lists
            // checked-in, uncancelled, undeleted past appointments newest first, so row 0 is the
            // last visit. HasPatientChargeSent counts charges whose SentDate year is after 2000.
            string strQuery =
           @"
                SELECT patientid, lastname, firstname, dob, DeathDate FROM Patients WHERE PatientId = ?patientId;
                SELECT patientid, patientnumber, middleinitial,NickName, title, sex, language, maritalstatus, RefSourceObjId, RefSourceDetail, email, SSN FROM PatientPersonalInfo WHERE PatientId = ?patientId;
                SELECT patientid, address, apt, city, state, zip, zip4, homephone, cell, homephoneintl, cellintl FROM PatientPresentAddress WHERE PatientId = ?patientId;
                SELECT patientid, phone, phoneintl, ext, Address,City,State, Zip, Zip4,Occupation, EmployeeStatus, Employer FROM PatientEmployerAddress WHERE PatientId = ?patientId;
                SELECT raceId, description, RaceValue, CompassCode FROM {SharedTablesPrefix}races WHERE raceId IN (SELECT RaceId FROM PatientRaces WHERE PatientId = ?patientId);
                SELECT PatientLanguageId, Language, ISO_Code639_2b FROM {SharedTablesPrefix}patientlanguages WHERE Language IN (SELECT language FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT MaritalStatusId, Name, Code FROM {SharedTablesPrefix}MaritalStatus WHERE Name IN (SELECT maritalstatus FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT ethnicValue, description, CompassCode FROM Ethnics WHERE description IN (SELECT ethnicity FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT refsourceid, label FROM refsource WHERE refsourceid IN (SELECT RefSourceId FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT procedurecategoryid, name FROM ProcedureCategories WHERE procedurecategoryid IN (SELECT procedurecategoryid FROM PatientProceduresOfInterest2 WHERE PatientId = ?patientId);
                SELECT CreatedDate FROM Triggers WHERE Id = ?triggerId;
                SELECT providerid, external_Id, firstname, middle, lastname, npi FROM providers WHERE ProviderId IN (SELECT MainProviderId FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT referringdoctorid, firstname, middle, lastname, npi FROM referringdoctors WHERE referringdoctorid IN (SELECT referringdoctorid FROM clinicalotherproviders WHERE cotherproviderid IN (SELECT cotherproviderid FROM patientpersonalinfo WHERE PatientId = ?patientId));
                SELECT servicefacilityid, external_Id, name FROM servicefacilities WHERE servicefacilityid IN (SELECT MainFacilityId FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT InsuranceId, PatientInsuranceId, InsuranceType, InsuredType, Code, Company,Address,City,State,Zip,Zip4,Phone,InsGroup,GroupName,EffectiveDt,ExpiresDt,iLastname,iFirstname,iMiddleInitial,iRelationship,iDob,iAddress,iApt,iCity,iState,iZip,iZip4,Policy,Sex, iEmployerAddress,iEmployerCity,iEmployerState,iEmployerZip,iEmployerZip4,iSsn,iEmployer, iEmployerPhone, iHomePhone, EmployeeStatus FROM PatientInsurance WHERE PatientId = ?patientId ORDER BY InsuranceType, EffectiveDt;
                SELECT InsurancePlanId, IngenixPlanId, PlanClassificationId FROM InsurancePlans WHERE InsurancePlanId IN (SELECT InsuranceId FROM PatientInsurance WHERE PatientId = ?patientId);
                SELECT InsurancePlanClassificationId, Code, Description FROM {SharedTablesPrefix}ListInsurancePlanClassifications WHERE InsurancePlanClassificationId IN (SELECT PlanClassificationId FROM InsurancePlans WHERE InsurancePlanId IN (SELECT InsuranceId FROM PatientInsurance WHERE PatientId = ?patientId));
                SELECT IF(IFNULL(COUNT(PatientInsuranceId), 0) > 1, 'CO', 'IN') AS CoordinationOfBenefits FROM PatientInsurance WHERE PatientId = ?PatientId AND ( YEAR(ExpiresDt) <= 1900 OR DATE(ExpiresDt) >= NOW());
                SELECT PatientInsuranceTypeId, Description, Code FROM {SharedTablesPrefix}ListPatientInsuranceTypes WHERE PatientInsuranceTypeId IN (SELECT InsuranceType FROM PatientInsurance WHERE PatientId = ?patientId);                
                SELECT LastName,FirstName,MiddleInitial,Address,Apt,City,State,Zip,Zip4,HomePhone,Cell,DOB,Sex,RelationShip,SSN,Employer,EmployerAddress,EmployerCity,EmployerState,EmployerZip,EmployerZip4,EmployerPhone,Ext1,EmployeeStatus,Occupation FROM PatientRespParty WHERE PatientId=?patientid;
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientPresentAddress WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientEmployerAddress WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientRespParty WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT employercountry FROM PatientRespParty WHERE PatientId=?patientid);
                SELECT ApptDate FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1 AND PatientId=?patientid AND ApptDate <= NOW() ORDER BY ApptDate Desc;
                SELECT ProviderId FROM TriggersPelraToPatientProviders WHERE PatientId = ?patientid;
                SELECT (COUNT(patientchargeid) > 0) AS HasPatientChargeSent FROM PatientCharges WHERE PatientId = ?patientId AND YEAR(PatientCharges.SentDate) > 2000;
                ";
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?triggerId", nTriggerId },
			        {"?patientId", nPatientId}
			    };
            
	        // Partner code reads tables by these names, e.g. PatientProcessCompass reads
	        // TriggersCompassPatientCharges and the PelraTo path reads
	        // TriggersPelraToPatientProviders.
	        return Client.GetDataSet(strQuery, parameters, 30,
                tableNames: new string[] {
                    "Patients", "PatientPersonalInfo", "PatientPresentAddress", "PatientEmployerAddress", "races", "patientlanguages", "MaritalStatus", "Ethnics", "refsource", "ProcedureCategories", "Triggers", "Providers", "referringdoctors", "servicefacilities", "PatientInsurance", "InsurancePlans", "ListInsurancePlanClassifications", "CoordinationOfBenefits", "ListPatientInsuranceTypes", "PatientRespParty", "PatientPresentAddressCountryCode", "PatientEmployerCountryCode", "PatientRespPartyCountryCode", "PatientRespPartyEmployerCountryCode" ,"PatientAppointmentsLastVisit", "TriggersPelraToPatientProviders",
                    "TriggersCompassPatientCharges" });
        }

        /// <summary>
        /// Loads 16 result sets, named by position as in getPatientData. Here the provider and
        /// facility are those of the appointment, matched by the provider and facility names stored
        /// on it, and the appointment row and its event type are added.
        /// </summary>
        private DataSet getAppointmentData(int nTriggerId, int nPatientId, int nApptId)
        {
            string strQuery =
           @"
                SELECT patientid, lastname, firstname, dob, DeathDate FROM Patients WHERE PatientId = ?patientId;
                SELECT patientid, patientnumber, middleinitial, title, sex, language, maritalstatus, RefSourceObjId, RefSourceDetail, email FROM PatientPersonalInfo WHERE PatientId = ?patientId;
                SELECT patientid, address, apt, city, state, zip, zip4, homephone, cell, homephoneintl, cellintl FROM PatientPresentAddress WHERE PatientId = ?patientId;
                SELECT patientid, phone, phoneintl, ext FROM PatientEmployerAddress WHERE PatientId = ?patientId;
                SELECT raceId, description FROM {SharedTablesPrefix}races WHERE raceId IN (SELECT RaceId FROM PatientRaces WHERE PatientId = ?patientId);
                SELECT PatientLanguageId, Language FROM {SharedTablesPrefix}patientlanguages WHERE Language IN (SELECT language FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT MaritalStatusId, Name FROM {SharedTablesPrefix}MaritalStatus WHERE Name IN (SELECT maritalstatus FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT ethnicValue, description FROM Ethnics WHERE description IN (SELECT ethnicity FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT refsourceid, label FROM refsource WHERE refsourceid IN (SELECT RefSourceId FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT procedurecategoryid, name FROM ProcedureCategories WHERE procedurecategoryid IN (SELECT procedurecategoryid FROM PatientProceduresOfInterest2 WHERE PatientId = ?patientId);
                SELECT CreatedDate FROM Triggers WHERE Id = ?triggerId;
                SELECT providerid, firstname, middle, lastname, npi FROM providers WHERE provider IN (SELECT provider FROM patientappointments WHERE ApptId = ?apptId);
                SELECT referringdoctorid, firstname, middle, lastname, npi FROM referringdoctors WHERE referringdoctorid IN (SELECT referringdoctorid FROM clinicalotherproviders WHERE cotherproviderid IN (SELECT cotherproviderid FROM patientpersonalinfo WHERE PatientId = ?patientId));
                SELECT servicefacilityid, name FROM servicefacilities WHERE name IN (SELECT facility FROM patientappointments WHERE ApptId = ?apptId);
                SELECT apptid, apptdate, reason, confirmeduserid, confirmed, checkedin, checkintime, checkedout, checkouttime, cancelled, canceltime, DeletedUserId, DeletedDate FROM patientappointments WHERE ApptId = ?apptId;
                SELECT eventtypeid, name FROM eventtype WHERE eventtypeid IN (SELECT eventtypeid FROM patientappointments WHERE ApptId = ?apptId);
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?triggerId", nTriggerId },
			        {"?patientId", nPatientId},
                    {"?apptId", nApptId},
			    };

            return Client.GetDataSet(strQuery, parameters, 30,
                tableNames: new string[] {
                    "Patients", "PatientPersonalInfo", "PatientPresentAddress", "PatientEmployerAddress", "races", "patientlanguages", "MaritalStatus", "Ethnics", "refsource", "ProcedureCategories", "Triggers", "providers", "referringdoctors", "servicefacilities", "patientappointments", "eventtype" });
        }

        /// <summary>
        /// Loads 12 whole reference lists that are not tied to a patient. Only procedure categories
        /// flagged ProcedureOfInterest are included, and the Triggers row gives the trigger's
        /// creation time.
        /// </summary>
        private DataSet getMasterFileData(int nTriggerId)
        {
            string strQuery =
            @"
                SELECT eventtypeid, name FROM eventtype;
                SELECT procedurecategoryid, name FROM ProcedureCategories WHERE ProcedureOfInterest;
                SELECT providerid, firstname, middle, lastname, npi FROM providers;
                SELECT referringdoctorid, firstname, middle, lastname, npi FROM referringdoctors;
                SELECT servicefacilityid, name FROM servicefacilities;
                SELECT raceId, description FROM {SharedTablesPrefix}races;
                SELECT PatientLanguageId, Language FROM {SharedTablesPrefix}patientlanguages;
                SELECT MaritalStatusId, Name FROM {SharedTablesPrefix}MaritalStatus;
                SELECT ethnicValue, description FROM Ethnics;
                SELECT refsourceid, label FROM refsource;
                SELECT phototagid, name FROM PhotoTags;
                SELECT CreatedDate FROM Triggers WHERE Id = ?triggerId;
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?triggerId", nTriggerId }
			    };

            return Client.GetDataSet(strQuery, parameters, 30,
                tableNames: new string[] {
                    "eventtype", "ProcedureCategories", "providers", "referringdoctors", "servicefacilities", "races", "patientlanguages", "MaritalStatus", "Ethnics", "refsource", "PhotoTags", "Triggers" });            
        }

        /// <summary>
        /// Loads 26 result sets, named by position. The content matches getPatientData, except that
        /// the provider and facility are the charge's, the charge header and its procedure lines
        /// are added, and the visit, provider-mapping and charge-sent tables are left out.
        /// </summary>
        private DataSet getPatientChargeData(int nTriggerId, int nPatientId, int nPatientChargeId)
        {
            // In the charge header, each diagnosis version becomes 'I10' when stored as '10' and
            // 'I9' otherwise, and PatientType 0 becomes 'I' while any other value becomes 'O'.
            // Each procedure line's Amount is units times price, so 2 units at 50 give 100.
            string strQuery =
           @"
                SELECT patientid, lastname, firstname, dob, DeathDate FROM Patients WHERE PatientId = ?patientId;
                SELECT patientid, patientnumber, middleinitial,NickName, title, sex, language, maritalstatus, RefSourceObjId, RefSourceDetail, email, SSN FROM PatientPersonalInfo WHERE PatientId = ?patientId;
                SELECT patientid, address, apt, city, state, zip, zip4, homephone, cell, homephoneintl, cellintl FROM PatientPresentAddress WHERE PatientId = ?patientId;
                SELECT patientid, phone, phoneintl, ext, Address,City,State, Zip, Zip4,Occupation, EmployeeStatus, Employer FROM PatientEmployerAddress WHERE PatientId = ?patientId;
                SELECT raceId, description, RaceValue, CompassCode FROM {SharedTablesPrefix}races WHERE raceId IN (SELECT RaceId FROM PatientRaces WHERE PatientId = ?patientId);
                SELECT PatientLanguageId, Language, ISO_Code639_2b FROM {SharedTablesPrefix}patientlanguages WHERE Language IN (SELECT language FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT MaritalStatusId, Name, Code FROM {SharedTablesPrefix}MaritalStatus WHERE Name IN (SELECT maritalstatus FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT ethnicValue, description, CompassCode FROM Ethnics WHERE description IN (SELECT ethnicity FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT refsourceid, label FROM refsource WHERE refsourceid IN (SELECT RefSourceId FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT procedurecategoryid, name FROM ProcedureCategories WHERE procedurecategoryid IN (SELECT procedurecategoryid FROM PatientProceduresOfInterest2 WHERE PatientId = ?patientId);
                SELECT CreatedDate FROM Triggers WHERE Id = ?triggerId;
                SELECT providerid, external_Id, firstname, middle, lastname, npi FROM providers WHERE providerid IN (SELECT providerid FROM PatientCharges WHERE PatientChargeId = ?PatientChargeId);
                SELECT referringdoctorid, firstname, middle, lastname, npi FROM referringdoctors WHERE referringdoctorid IN (SELECT referringdoctorid FROM clinicalotherproviders WHERE cotherproviderid IN (SELECT cotherproviderid FROM patientpersonalinfo WHERE PatientId = ?patientId));
                SELECT servicefacilityid, external_Id, name FROM servicefacilities WHERE servicefacilityid IN (SELECT procfacilityid FROM PatientCharges WHERE PatientChargeId = ?PatientChargeId);
                SELECT units, (units * price) As Amount, modifier1, modifier2, modifier3, modifier4, proccode, diagnosis FROM PatientChargeProcedures WHERE PatientChargeId = ?patientchargeid ORDER BY PatientChargeProcedureId;                
                SELECT patientchargeid, patientid, chargename, chargedate, diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8, CONCAT('I', IF(diagcode1icdversion = '10', '10', '9')) as diagcode1icdversion, CONCAT('I', IF(diagcode2icdversion = '10', '10', '9')) as diagcode2icdversion, 
                       CONCAT('I', IF(diagcode3icdversion = '10', '10', '9')) as diagcode3icdversion, CONCAT('I', IF(diagcode4icdversion = '10', '10', '9')) as diagcode4icdversion, CONCAT('I', IF(diagcode5icdversion = '10', '10', '9')) as diagcode5icdversion, CONCAT('I', IF(diagcode6icdversion = '10', '10', '9')) as diagcode6icdversion, 
                       CONCAT('I', IF(diagcode7icdversion = '10', '10', '9')) as diagcode7icdversion, CONCAT('I', IF(diagcode8icdversion = '10', '10', '9')) as diagcode8icdversion, IF(PatientType = 0,'I','O') As PatientType FROM PatientCharges WHERE PatientChargeId = ?PatientChargeId;
                SELECT InsuranceId, PatientInsuranceId, InsuranceType, InsuredType, Code, Company,Address,City,State,Zip,Zip4,Phone,InsGroup,GroupName,EffectiveDt,ExpiresDt,iLastname,iFirstname,iMiddleInitial,iRelationship,iDob,iAddress,iApt,iCity,iState,iZip,iZip4,Policy,Sex, iEmployerAddress,iEmployerCity,iEmployerState,iEmployerZip,iEmployerZip4,iSsn,iEmployer, iEmployerPhone, iHomePhone, EmployeeStatus FROM PatientInsurance WHERE PatientId = ?patientId ORDER BY InsuranceType, EffectiveDt;
                SELECT InsurancePlanId, IngenixPlanId, PlanClassificationId FROM InsurancePlans WHERE InsurancePlanId IN (SELECT InsuranceId FROM PatientInsurance WHERE PatientId = ?patientId);
                SELECT InsurancePlanClassificationId, Code, Description FROM {SharedTablesPrefix}ListInsurancePlanClassifications WHERE InsurancePlanClassificationId IN (SELECT PlanClassificationId FROM InsurancePlans WHERE InsurancePlanId IN (SELECT InsuranceId FROM PatientInsurance WHERE PatientId = ?patientId));
                SELECT IF(IFNULL(COUNT(PatientInsuranceId), 0) > 1, 'CO', 'IN') AS CoordinationOfBenefits FROM PatientInsurance WHERE PatientId = ?PatientId AND ( YEAR(ExpiresDt) <= 1900 OR DATE(ExpiresDt) >= NOW());
                SELECT PatientInsuranceTypeId, Description, Code FROM {SharedTablesPrefix}ListPatientInsuranceTypes WHERE PatientInsuranceTypeId IN (SELECT InsuranceType FROM PatientInsurance WHERE PatientId = ?patientId);                
                SELECT LastName,FirstName,MiddleInitial,Address,Apt,City,State,Zip,Zip4,HomePhone,Cell,DOB,Sex,RelationShip,SSN,Employer,EmployerAddress,EmployerCity,EmployerState,EmployerZip,EmployerZip4,EmployerPhone,Ext1,EmployeeStatus,Occupation FROM PatientRespParty WHERE PatientId=?patientid;
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientPresentAddress WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientEmployerAddress WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT country FROM PatientRespParty WHERE PatientId=?patientid);
                SELECT iso3166alpha2 AS CountryCode FROM Countries WHERE Country IN (SELECT employercountry FROM PatientRespParty WHERE PatientId=?patientid);
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?triggerId", nTriggerId },
			        {"?patientId", nPatientId},
                    {"?PatientChargeId", nPatientChargeId}
			    };

            return Client.GetDataSet(strQuery, parameters, 30,
                tableNames: new string[] {
                    "Patients", "PatientPersonalInfo", "PatientPresentAddress", "PatientEmployerAddress", "races", "patientlanguages", "MaritalStatus", "Ethnics", "refsource", "ProcedureCategories", "Triggers", "providers", "referringdoctors", "servicefacilities", "PatientChargeProcedures", "PatientCharges", "PatientInsurance", "InsurancePlans", "ListInsurancePlanClassifications", "CoordinationOfBenefits", "ListPatientInsuranceTypes", "PatientRespParty", "PatientPresentAddressCountryCode", "PatientEmployerCountryCode", "PatientRespPartyCountryCode", "PatientRespPartyEmployerCountryCode" });
        }

        /// <summary>
        /// Reads a paid bill for DravaRen; only rows with BillQuoteFlag 0 are taken as the
        /// payment lines.
        /// </summary>
        private DataSet getPatientBiilPaidData(int nTriggerId, int nPatientId, int nPatientBillId)
        {
            string strQuery =
           @"
                SELECT patientid, lastname, firstname, dob, DeathDate FROM Patients WHERE PatientId = ?patientId;
                SELECT patientid, patientnumber, middleinitial,NickName, title, sex, language, maritalstatus, RefSourceObjId, RefSourceDetail, email, SSN FROM PatientPersonalInfo WHERE PatientId = ?patientId;
                SELECT patientid, address, apt, city, state, zip, zip4, homephone, cell, homephoneintl, cellintl FROM PatientPresentAddress WHERE PatientId = ?patientId;
                SELECT patientid, phone, phoneintl, ext, Address,City,State, Zip, Zip4,Occupation, EmployeeStatus, Employer FROM PatientEmployerAddress WHERE PatientId = ?patientId;
                SELECT raceId, description, RaceValue, CompassCode FROM {SharedTablesPrefix}races WHERE raceId IN (SELECT RaceId FROM PatientRaces WHERE PatientId = ?patientId);
                SELECT PatientLanguageId, Language, ISO_Code639_2b FROM {SharedTablesPrefix}patientlanguages WHERE Language IN (SELECT language FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT MaritalStatusId, Name, Code FROM {SharedTablesPrefix}MaritalStatus WHERE Name IN (SELECT maritalstatus FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT ethnicValue, description, CompassCode FROM Ethnics WHERE description IN (SELECT ethnicity FROM PatientPersonalInfo WHERE PatientId = ?patientId);
                SELECT CreatedDate FROM Triggers WHERE Id = ?triggerId;
                SELECT providerid, external_Id, firstname, middle, lastname, npi FROM providers WHERE providerid IN (SELECT ProviderId FROM PatientBills WHERE PatientBillId = ?PatientBillId);
                SELECT Patientchargedetailid, Totalamount, ReceivedDate FROM PatientChargeDetail WHERE Patientbillquoteid = ?PatientBillId AND BillQuoteFlag = 0;
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?triggerId", nTriggerId },
			        {"?patientId", nPatientId},
                    {"?PatientBillId", nPatientBillId}
			    };

            // Eleven result sets, with the names in the same order as the statements.
            return Client.GetDataSet(strQuery, parameters, 30,
                tableNames: new string[] {
                    "Patients", "PatientPersonalInfo", "PatientPresentAddress", "PatientEmployerAddress", "races", "patientlanguages", "MaritalStatus", "Ethnics", "Triggers", "providers", "PatientChargeDetail"});
        }

        /// <summary>
        /// Returns the row at the given index of the named table, or null when the DataSet, table
        /// or row is missing. For example, row 1 of a one-row table gives null.
        /// </summary>
        public static DataRow getDataRow(DataSet dataSet, string table, int row)
        {
            if (dataSet != null && dataSet.Tables.Contains(table) && dataSet.Tables[table].Rows.Count > row)
                return dataSet.Tables[table].Rows[row];
            else
                return null;
        }
        /// <summary>
        /// Returns null only when the DataSet, table, column or row is missing. A database null
        /// comes back as DBNull, which getString and the converters below turn into their defaults.
        /// </summary>
        public static object getValue(DataSet dataSet, string table, string column, int row = 0)
        {
            if (dataSet != null && dataSet.Tables.Contains(table) && dataSet.Tables[table].Columns.Contains(column) && dataSet.Tables[table].Rows.Count > row)
                return dataSet.Tables[table].Rows[row][column];
            else
                return null;
        }
        /// <summary>
        /// Finds the first row of fromTable whose fromColumn equals columnId and returns its
        /// columnName value. For example, ('races', 'raceId', '3', 'description') gives the
        /// description of race 3. columnId is placed into the filter expression as written, so it
        /// must be a literal the expression can compare, such as a number. Returns null when
        /// anything is missing or no row matches.
        /// </summary>
        public static object getValueById(DataSet dataSet, string fromTable, string fromColumn, string columnId, string columnName)
        {
            if (dataSet != null && dataSet.Tables.Contains(fromTable) && dataSet.Tables[fromTable].Columns.Contains(fromColumn) && dataSet.Tables[fromTable].Rows.Count > 0 && !string.IsNullOrEmpty(columnId))
            {
                DataRow row = dataSet.Tables[fromTable].Select(string.Format("{0} = {1}", fromColumn, columnId)).FirstOrDefault();

                if (row != null)
                    return row[columnName];
            }
            return null;
        }
        /// <summary>
        /// Returns null for both null and DBNull, so callers need only one check.
        /// </summary>
        public static string getString(object value)
        {
            if (value != null && value != DBNull.Value)
                return Convert.ToString(value);
            else
                return null;
        }
        /// <summary>
        /// A missing value becomes a fixed year-1900 value, which getNullableDateTime treats as no
        /// date.
        /// </summary>
        public static DateTime getDateTime(object value)
        {
            if (value != null && value != DBNull.Value)
                return Convert.ToDateTime(value);
            else
                return new DateTime(1900, 1, 1);
        }
        /// <summary>
        /// Returns null unless the year is after 1900. The fallback from getDateTime and any
        /// placeholder date in 1900 or earlier therefore read as empty.
        /// </summary>
        public static DateTime? getNullableDateTime(object value)
        {
            if (value != null && value != DBNull.Value)
            {
                if (Convert.ToDateTime(value).Year > 1900)
                    return Convert.ToDateTime(value);
            }
            return null;
        }
        /// <summary>
        /// Returns null whenever valueIf is false, whatever the value holds.
        /// </summary>
        public static DateTime? getNullableDateTimeIf(object value, bool valueIf)
        {
            if (valueIf)
                return getNullableDateTime(value);
            else
                return null;
        }
        /// <summary>
        /// False for null or DBNull; otherwise Convert.ToBoolean, which also accepts stored
        /// numbers, with 0 giving false and any other number true.
        /// </summary>
        public static bool getBoolean(object value)
        {
            return (value != null && value != DBNull.Value) && Convert.ToBoolean(value);
        }

        /// <summary>
        /// Returns 0 for null, empty, non-numeric or out-of-range text: "12" gives 12, "abc" gives
        /// 0, and a number too large for int gives 0.
        /// </summary>
        public static int getInt(string value)
        {
            if (value != null && value.Length > 0)
                try{ return int.Parse(value); }
                catch (Exception) { }
            return 0;
        }

        /// <summary>
        /// Maps a stored employee status code to its text, e.g. '1' to 'Full-Time' and 'F' to 'Full
        /// Time Student'. Codes that are not listed give ''.
        /// </summary>
        public static string GetEmployeeStatusText(string strEmployeeStatus)
        {
            switch (strEmployeeStatus)
            {
                case "9": //Unknown
                    return "Unknown";
                case "F":
                    return "Full Time Student";
                case "P":
                    return "Part Time Student";
                case "1":
                    return "Full-Time";
                case "2":
                    return "Part-Time";
                case "3":
                    return "Not Employed";
                case "4":
                    return "Self Employed";
                case "5":
                    return "Retired";
                case "6":
                    return "Active Duty Military";
                default:
                    return "";
            }

        }

        /// <summary>
        /// Maps status text back to a code. Any text that is not listed, including '', gives '9'.
        /// </summary>
        public static string GetEmployeeStatusByText(string strEmployeeStatusText)
        {
            switch (strEmployeeStatusText) //values are changed by Android API project also, so make sure this functions match with that one.
            {
                case "Unknown": //Unknown
                    return "9";
                case "Full Time Student":
                    return "F";
                case "Part Time Student":
                    return "P";
                case "Full Time Employed":
                    return "1";
                case "Part Time Employed":
                    return "2";
                case "Not Employed":
                    return "3";
                case "Self Employed":
                    return "4";
                case "Retired":
                    return "5";
                case "Active Military":
                    return "6";
                default:
                    return "9";
            }

        }

        /// <summary>
        /// Maps codes and a few words to status text through a chain of separate ifs, each able to
        /// overwrite the last; anything unmatched is returned as given. For example, '1' gives
        /// 'Full-Time', '6' or 'Military' gives 'Active Duty Military', '7', '8' and 'disabled'
        /// give 'Unknown', and 'X' stays 'X'. The word matches ignore case.
        /// </summary>
        public static string getSCMEmployeeStatus(string strEmployeeStatus)
        {
            string strStatus = strEmployeeStatus;
            if (strEmployeeStatus == "1")
            {
                strStatus = "Full-Time";
            }
            if (strEmployeeStatus == "6" || strEmployeeStatus.ToLower() == "military")
            {
                strStatus = "Active Duty Military";
            }

            //EmployeeStatus column from Patientpersonalinfo is being used in scm currently. Adding part time also
            if (strEmployeeStatus == "2")
            {
                strStatus = "Part-Time";
            }
            if (strEmployeeStatus == "5")
            {
                strStatus = "Retired";
            }
            if (strEmployeeStatus == "4")
            {
                strStatus = "Self Employed";
            }
            if (strEmployeeStatus == "3" || strEmployeeStatus.ToLower() == "unemployed")
            {
                strStatus = "Not Employed";
            }
            if (strEmployeeStatus == "7")
            {
                strStatus = "Unknown";
            }
            if (strEmployeeStatus == "8" || strEmployeeStatus.ToLower() == "disabled")
            {
                strStatus = "Unknown";
            }
            return strStatus;
        }

        /// <summary>
        /// Maps the insured type to a priority: 'P' gives 1, 'S' gives 2, 'T' gives 3, and anything
        /// else gives ''.
        /// </summary>
        public static string GetCoordinationOfBenefitsPriority(string strInsuredType)
        {
            switch (strInsuredType)
            {
                case "P":
                    return "1";
                case "S":
                    return "2";
                case "T":
                    return "3";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Joins a zip and its extension into one string. Exactly 5 digits followed by exactly 4
        /// digits gives the 9 digits together. A missing or malformed extension leaves just the 5
        /// digits, and a zip that is not exactly 5 digits gives ''.
        /// </summary>
        public static string getZip9(string strZip, string strZip4)
        {
            string strZip9 = "";
            if (strZip != null && System.Text.RegularExpressions.Regex.IsMatch(strZip, @"^\d{5}$"))
            {
                strZip9 = strZip;
                if (strZip4 != null && System.Text.RegularExpressions.Regex.IsMatch(strZip4, @"^\d{4}$"))
                {
                    strZip9 += strZip4;
                }
            }
            return strZip9;
        }

    }
}
