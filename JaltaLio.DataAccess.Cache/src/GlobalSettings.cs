/*
 * Reads and writes the global settings held in the cached settings table behind IGlobalSettings.
 * Each getter calls GetById, which looks up the row with key 1 in the cached table, and converts
 * one column of it, turning a missing row into false, 0 or an empty string. Each Update...IfNeeded
 * helper first reads the current value, either through one of these getters or by reading the row
 * itself, and calls the matching obj.Update... method only when an argument differs. No helper
 * keeps a row between calls, so every comparison uses whatever the cache holds at the moment it is
 * called.
 */
using JaltaLio.DataAccess.Cache;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Extension helpers over the cached global settings row. Getters read one column from the row
    /// returned by GetById and fall back to false, 0 or an empty string when there is no row.
    /// Update...IfNeeded helpers compare the new values with the cached ones and call the matching
    /// obj.Update... method only when a value differs, so an unchanged save does not write to the
    /// database.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// The DataRow indexer throws when a column is absent. Call this before GetCustomerIdById
        /// wherever the schema may not have the column yet.
        /// </summary>
        public static bool ExistsCustomerIdColumn(this IGlobalSettings obj)
        {
            // A null row means no cached settings. In that case the && in the next line returns
            // false before Table is touched.
            DataRow row = GetById(obj);
            // DataColumnCollection.Contains ignores case when it matches names. That is why the
            // lowercase name here finds the same column that other methods would read in mixed
            // case.
            return (row != null && row.Table.Columns.Contains("customerid"));
        }

        /// <summary>
        /// Assumes the customerid column exists; see ExistsCustomerIdColumn.
        /// </summary>
        public static int GetCustomerIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // Convert.ToInt32 accepts any IConvertible column type, so short, long or decimal
            // storage also works. A long outside the int range throws OverflowException, and a
            // DBNull throws instead of reading as 0.
            return row != null ? Convert.ToInt32(row["customerid"]) : 0;
        }

        /// <summary>
        /// Projects every cached row, not only the row with key 1, into a new table with five fixed
        /// columns. An empty cache gives a table with no rows. A DBNull in a bool column throws,
        /// while string columns become "".
        /// </summary>
        public static DataTable GetJaltaLioVariables(this IGlobalSettings obj)
        {
            // Select is lazy. A missing column or a DBNull in one of the bool columns therefore
            // only surfaces when ToDataTable enumerates the rows, not when this line runs. The
            // lowercase names match the mixed-case columns other methods read, because DataRow
            // lookups ignore case.
            return DataAccessCacheObject.GetCacheDataRows(obj).Select(row => new
            {
                emergencyaccessenabled = Convert.ToBoolean(row["emergencyaccessenabled"]),
                timeclockenabled = Convert.ToBoolean(row["timeclockenabled"]),
                documenttemplatecache = Convert.ToBoolean(row["documenttemplatecache"]),
                licensekey = row["licensekey"].ToString(),
                serverdirectory = row["serverdirectory"].ToString(),
            }).ToDataTable();
        }

        /// <summary>
        /// Convert.ToString maps DBNull to "", so a null column and a missing row both read as an
        /// empty string.
        /// </summary>
        public static string GetTextNowAutoResponseMessage(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // The string.Empty fallback matters to UpdateTextNowAutoResponseMessageIfNeeded, which
            // compares its argument against this result. Returning null here would change which
            // arguments cause a write.
            return row != null ? Convert.ToString(row["TextNowAutoResponseMessage"]) : string.Empty;
        }

        /// <summary>
        /// Single-value helpers like this one compare against the getter, and the getter returns 0
        /// or false when there is no row. So with no row, passing the default value does not write,
        /// while any other value does.
        /// </summary>
        public static void UpdateEmergencyAccessRoleIfNeeded(this IGlobalSettings obj, int nRoleId)
        {
            // For example, a cached EmergencyAccessRoleId of 3 with nRoleId 3 skips the write. An
            // nRoleId of 4 calls UpdateEmergencyAccessRole(4).
            if (GetEmergencyAccessRoleIdById(obj) != nRoleId)
            {
                obj.UpdateEmergencyAccessRole(nRoleId);
            }
        }

        /// <summary>
        /// Multi-value helpers like this one read the row themselves and do nothing at all when
        /// there is no row, not even for non-default values. DateTime equality compares ticks only
        /// and ignores Kind, so a UTC and a local value with the same ticks count as equal.
        /// </summary>
        public static void UpdateSendingTimeIfNeeded(this IGlobalSettings obj,
        DateTime dtSendingTimeFrom,DateTime dtSendingTimeTo)
        {
            // One lookup serves both columns, so the two comparisons read the same DataRow object
            // rather than doing two separate cache lookups.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // A DBNull in either column makes Convert.ToDateTime throw instead of forcing a
                // write.
                if (Convert.ToDateTime(row["SendingTimeFrom"]) != dtSendingTimeFrom ||
                    Convert.ToDateTime(row["SendingTimeTo"]) != dtSendingTimeTo)
                {
                    // Both times are sent even when only one of them differs. The callee always
                    // receives the full pair.
                    obj.UpdateSendingTime(dtSendingTimeFrom, dtSendingTimeTo);
                }
            }
        }

        /// <summary>
        /// Compares against the ChargesDiagnoseProcedureAddToClinical flag. With no row the cached
        /// value reads false, so passing false writes nothing and passing true always calls
        /// UpdateDiagnosesAndProceduresToCLinicalInfo.
        /// </summary>
        public static void UpdateDiagnosesAndProceduresToCLinicalInfoIfNeeded(this IGlobalSettings obj, bool bAddAutomatically)
        {
            if (GetChargesDiagnoseProcedureAddToClinicalById(obj) != bAddAutomatically)
            {
                obj.UpdateDiagnosesAndProceduresToCLinicalInfo(bAddAutomatically);
            }
        }

        /// <summary>
        /// Compares against the ExportImageAsJPEG column. Like the other single-flag helpers that
        /// go through a getter, it cannot tell a missing row from a stored false.
        /// </summary>
        public static void UpdateExportImageAsJPEGIfNeeded(this IGlobalSettings obj, bool bExportImageAsJPEG)
        {
            if (GetExportImageAsJPEGById(obj) != bExportImageAsJPEG)
            {
                obj.UpdateExportImageAsJPEG(bExportImageAsJPEG);
            }
        }

        /// <summary>
        /// The getter reads UsePrePrintedEnvelope. A DBNull there throws from Convert.ToBoolean
        /// before any comparison is made.
        /// </summary>
        public static void UpdateUsePrePrintedEnvelopeIfNeeded(this IGlobalSettings obj, bool bUsePrePrintedEnvelope)
        {
            if (GetUsePrePrintedEnvelopeById(obj) != bUsePrePrintedEnvelope)
            {
                obj.UpdateUsePrePrintedEnvelope(bUsePrePrintedEnvelope);
            }
        }

        /// <summary>
        /// Compares against the DefaultProviderFromAppt column. The argument is only written when
        /// it differs from that cached flag.
        /// </summary>
        public static void UpdateDefaultProviderFromAppointmentIfNeeded(this IGlobalSettings obj, bool bDefaultProviderFromAppt)
        {
            if (GetDefaultProviderFromApptById(obj) != bDefaultProviderFromAppt)
            {
                obj.UpdateDefaultProviderFromAppointment(bDefaultProviderFromAppt);
            }
        }

        /// <summary>
        /// Compares against the DefaultFacilityFromAppt column. It follows the same rule as the
        /// provider variant above: an unchanged flag causes no call.
        /// </summary>
        public static void UpdateDefaultFacilityFromAppointmentIfNeeded(this IGlobalSettings obj, bool bDefaultFacilityFromAppt)
        {
            if (GetDefaultFacilityFromApptById(obj) != bDefaultFacilityFromAppt)
            {
                obj.UpdateDefaultFacilityFromAppointment(bDefaultFacilityFromAppt);
            }
        }

        /// <summary>
        /// Sends the button flag and all eight section colours through UpdateSectionColors when any
        /// one of them differs from the cached row. When there is no row it does nothing at all.
        /// </summary>
        public static void UpdateSectionColorsIfNeeded(this IGlobalSettings obj,
            bool bUseColoredButtons, string strWorkflowColor, string strPatientsColor,
            string strSchedulingColor, string strPrescriptionsColor, string strPhotoShootColor,
            string strDiagnosticsColor, string strChargesColor, string strAdministrationColor)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // String comparisons are ordinal and case-sensitive, so "Red" and "red" trigger a
                // write. Convert.ToString turns DBNull into an empty string, so a null column
                // counts as equal to "" and as different from a null argument.
                if (Convert.ToBoolean(row["UseColoredButtons"]) != bUseColoredButtons ||
                    Convert.ToString(row["WorkflowColor"]) != strWorkflowColor ||
                    Convert.ToString(row["PatientsColor"]) != strPatientsColor ||
                    Convert.ToString(row["SchedulingColor"]) != strSchedulingColor ||
                    Convert.ToString(row["PrescriptionsColor"]) != strPrescriptionsColor ||
                    Convert.ToString(row["PhotoShootColor"]) != strPhotoShootColor ||
                    Convert.ToString(row["DiagnosticsColor"]) != strDiagnosticsColor ||
                    Convert.ToString(row["ChargesColor"]) != strChargesColor ||
                    Convert.ToString(row["AdministrationColor"]) != strAdministrationColor)
                {
                    // The arguments go out in the same order as the parameter list. Eight of them
                    // are strings, so swapping two would still compile and would store each colour
                    // in the wrong section.
                    obj.UpdateSectionColors(bUseColoredButtons, strWorkflowColor, strPatientsColor,
                        strSchedulingColor, strPrescriptionsColor, strPhotoShootColor,
                        strDiagnosticsColor, strChargesColor, strAdministrationColor);
                }
            }
        }

        /// <summary>
        /// The tuple holds (document storage id, metadata storage id). Both are 0 when there is no
        /// row, and both are written together if either one differs.
        /// </summary>
        public static void UpdateDefaultStorageIdsIfNeeded(this IGlobalSettings obj,
            int nDefaultDocumentStorageLocationId, int nDefaultMetaDataStorageLocationId)
        {
            // GetDefaultStorageLocationIdsById returns a new tuple on every path. Item1 and Item2
            // can therefore be read without a null check.
            Tuple<int, int> tuple = GetDefaultStorageLocationIdsById(obj); ;
            // For example, a cached (4, 7) with arguments (4, 9) differs on Item2, so
            // UpdateDefaultStorageIds receives both 4 and 9. With no row the cached pair is (0,
            // 0), so passing (0, 0) writes nothing.
            if (tuple.Item1 != nDefaultDocumentStorageLocationId || tuple.Item2 != nDefaultMetaDataStorageLocationId)
            {
                obj.UpdateDefaultStorageIds(nDefaultDocumentStorageLocationId, nDefaultMetaDataStorageLocationId);
            }
        }

        /// <summary>
        /// Compares against DefaultCheckInApptFlowId. With no row the cached id reads 0, so only a
        /// non-zero id causes a write.
        /// </summary>
        public static void UpdateDefaultCheckInApptFlowIdIfNeeded(this IGlobalSettings obj, int nApptFlowStatusId)
        {
            if (GetDefaultCheckInApptFlowIdById(obj) != nApptFlowStatusId)
            {
                obj.UpdateDefaultCheckInApptFlowId(nApptFlowStatusId);
            }
        }

        /// <summary>
        /// Compares against DefaultProviderId. For example, a cached 12 with nProviderId 12 skips
        /// the call, and 15 calls UpdateDefaultProviderId(15).
        /// </summary>
        public static void UpdateDefaultProviderIdIfNeeded(this IGlobalSettings obj, int nProviderId)
        {
            if (GetDefaultProviderIdById(obj) != nProviderId)
            {
                obj.UpdateDefaultProviderId(nProviderId);
            }
        }

        /// <summary>
        /// Compares against DefaultFacilityId. This getter has no fallback to the service facility
        /// default, unlike the product facility helper below.
        /// </summary>
        public static void UpdateDefaultFacilityIdIfNeeded(this IGlobalSettings obj, int nFacilityId)
        {
            if (GetDefaultFacilityIdById(obj) != nFacilityId)
            {
                obj.UpdateDefaultFacilityId(nFacilityId);
            }
        }

        /// <summary>
        /// The getter runs with its default flag, so with no row the comparison is against the
        /// service facility default, not 0.
        /// </summary>
        public static void UpdateDefaultProductFacilityIdIfNeeded(this IGlobalSettings obj, int nFacilityId)
        {
            // For example, with no row and a service facility default of 2, passing 2 writes
            // nothing while passing 0 calls UpdateDefaultProductFacilityId(0).
            if (GetDefaultProductFacilityIdById(obj) != nFacilityId)
            {
                obj.UpdateDefaultProductFacilityId(nFacilityId);
            }
        }

        /// <summary>
        /// Compares against DefaultTreatmentPathwayId. It reads 0 when there is no row, so passing
        /// 0 on an empty cache writes nothing.
        /// </summary>
        public static void UpdateDefaultTreatmentPathwayIdIfNeeded(this IGlobalSettings obj, int nTreatmentPathwayId)
        {
            if (GetDefaultTreatmentPathwayIdById(obj) != nTreatmentPathwayId)
            {
                obj.UpdateDefaultTreatmentPathwayId(nTreatmentPathwayId);
            }
        }

        /// <summary>
        /// GetCustomerIdById indexes the customerid column directly. Where ExistsCustomerIdColumn
        /// returns false, this helper throws from the DataRow indexer before any update is
        /// attempted.
        /// </summary>
        public static void UpdateCustomerIdIfNeeded(this IGlobalSettings obj, int nCustomerId)
        {
            if (GetCustomerIdById(obj) != nCustomerId)
            {
                obj.UpdateCustomerId(nCustomerId);
            }
        }

        /// <summary>
        /// Flag and key are written together when either one differs. Nothing is written when there
        /// is no row.
        /// </summary>
        public static void UpdateSureScriptsIfNeeded(this IGlobalSettings obj, bool bSureScriptsEnable, string strSureScriptsKey)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The || short-circuits, so when the enable flag differs the key column is not
                // read at all. For example, a cached false with bSureScriptsEnable true writes
                // both values no matter what key is stored.
                if (Convert.ToBoolean(row["SureScriptsEnable"]) != bSureScriptsEnable ||
                    Convert.ToString(row["SureScriptsKey"]) != strSureScriptsKey)
                {
                    obj.UpdateSureScripts(bSureScriptsEnable, strSureScriptsKey);
                }
            }
        }

        public static void UpdateApptReminderSettingsIfNeeded(this IGlobalSettings obj, string EmailFrom, string EmailDisplayName, string SMTPUserName,
        string SMTPPort, string SMTPServer, int SMTPEnableSsl, string SMTPPassword, int nReminderActionReferToFriendTemplateId,
        bool bIncludeConfirmedAppointments)
        {
            // One row lookup serves all nine comparisons below. With no row the method returns
            // without calling UpdateApptReminderSettings, whatever the arguments are.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // Any one of the nine fields differing rewrites all of them in a single call. A
                // DBNull in an int or bool column throws here instead of being treated as changed.
                if (Convert.ToString(row["EmailFrom"]) != EmailFrom ||
                    Convert.ToString(row["EmailDisplayName"]) != EmailDisplayName ||
                    Convert.ToString(row["SMTPUserName"]) != SMTPUserName ||
                    Convert.ToString(row["SMTPPort"]) != SMTPPort ||
                    Convert.ToString(row["SMTPServer"]) != SMTPServer ||
                    Convert.ToInt32(row["SMTPEnableSsl"]) != SMTPEnableSsl ||
                    Convert.ToString(row["SMTPPassword"]) != SMTPPassword ||
                    Convert.ToInt32(row["ReminderActionReferToFriendTemplateId"]) != nReminderActionReferToFriendTemplateId ||
                    Convert.ToBoolean(row["ApptReminderIncludeConfirmedAppointments"]) != bIncludeConfirmedAppointments)
                {
                    // SMTPEnableSsl is an int, not a bool. It is compared with the column
                    // converted by Convert.ToInt32, so the caller has to pass the same numbering
                    // the column stores for a match to skip the write.
                    obj.UpdateApptReminderSettings(EmailFrom, EmailDisplayName, SMTPUserName,
                            SMTPPort, SMTPServer, SMTPEnableSsl, SMTPPassword,
                            nReminderActionReferToFriendTemplateId, bIncludeConfirmedAppointments);
                }
            }
        }


        /// <summary>
        /// With no row the getter returns an empty string, so an empty message is not written,
        /// while a null message still compares unequal and triggers a write.
        /// </summary>
        public static void UpdateTextNowAutoResponseMessageIfNeeded(this IGlobalSettings obj, string strTextNowAutoResponseMessage)
        {
            // The comparison is ordinal, so a message that differs from the cached one only by
            // trailing spaces or line endings still calls UpdateTextNowAutoResponseMessage.
            if (GetTextNowAutoResponseMessage(obj) != strTextNowAutoResponseMessage)
            {
                obj.UpdateTextNowAutoResponseMessage(strTextNowAutoResponseMessage);
            }
        }

        /// <summary>
        /// With no row the enable flag is never written, unlike helpers that compare through a
        /// getter returning false.
        /// </summary>
        public static void UpdateCblPathEnableIfNeeded(this IGlobalSettings obj, bool bEnable)
        {
            DataRow row = GetById(obj);
            // The null check and the comparison share one condition. The && stops before the
            // indexer runs when the row is missing.
            if (row != null && Convert.ToBoolean(row["CblPathEnabled"]) != bEnable)
            {
                // Only the CblPathEnabled flag is sent here. The path elements are written
                // separately by UpdateCblPathElementsIfNeeded.
                obj.UpdateCblPathEnable(bEnable);
            }
        }

        /// <summary>
        /// All eight values are sent together when any one of them differs.
        /// </summary>
        public static void UpdateCblPathElementsIfNeeded(this IGlobalSettings obj,
        string strCblPathClientId, string strCblPathClientName, string strCblPathDirectory,
        string strCblPathResultsDirectory, int nCblPathProcessingID, int nCblPathDefaultUserForResults,
        int CBLPathOutgoingHL7MessageServerId, int CBLPathIncomingHL7MessageServerId)
        {
            // With no row the whole group is skipped, so none of the eight values can be saved
            // until the settings row exists in the cache.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The comparisons read ProcessingID before ResultsDirectory, unlike the parameter
                // order. That changes only which column is read first, not whether a write
                // happens.
                if (Convert.ToString(row["CblPathClientId"]) != strCblPathClientId ||
                    Convert.ToString(row["CblPathClientName"]) != strCblPathClientName ||
                    Convert.ToString(row["CblPathDirectory"]) != strCblPathDirectory ||
                    Convert.ToInt32(row["CblPathProcessingID"]) != nCblPathProcessingID ||
                    Convert.ToString(row["CblPathResultsDirectory"]) != strCblPathResultsDirectory ||
                    Convert.ToInt32(row["CblPathDefaultUserForResults"]) != nCblPathDefaultUserForResults ||
                    Convert.ToInt32(row["CBLPathOutgoingHL7MessageServerId"]) != CBLPathOutgoingHL7MessageServerId ||
                    Convert.ToInt32(row["CBLPathIncomingHL7MessageServerId"]) != CBLPathIncomingHL7MessageServerId)
                {
                    // The arguments are forwarded in parameter order, and both HL7 server ids
                    // travel with the string settings. Changing only one server id therefore still
                    // resends every CblPath value.
                    obj.UpdateCblPathElements(strCblPathClientId, strCblPathClientName,
                        strCblPathDirectory, strCblPathResultsDirectory, nCblPathProcessingID,
                        nCblPathDefaultUserForResults, CBLPathOutgoingHL7MessageServerId,
                        CBLPathIncomingHL7MessageServerId);
                }
            }
        }


        public static void UpdateLabCorpEnableIfNeeded(this IGlobalSettings obj, bool bEnable)
        {
            DataRow row = GetById(obj);
            // Reads LabCorpEnabled only when a row exists. A stored true with bEnable false calls
            // UpdateLabCorpEnable(false), and with no row nothing is written.
            if (row != null && Convert.ToBoolean(row["LabCorpEnabled"]) != bEnable)
            {
                obj.UpdateLabCorpEnable(bEnable);
            }
        }

        /// <summary>
        /// All fifteen values are sent together when any one of them differs. Keep the argument
        /// order here in step with UpdateLabCorpElements.
        /// </summary>
        public static void UpdateLabCorpElementsIfNeeded(this IGlobalSettings obj,
        string strLabCorpCustomerSiteId, string strLabCorpCustomerIdNumber,
        string strLabCorpCustomerName, string strLabCorpOrdersDirectory,
        string strLabCorpResultsDirectory, int nLabCorpConnectingMethod, int nLabCorpProcessingID,
        string strLabCorpCustomerAddress, string strLabCorpCustomerCity,
        string strLabCorpCustomerState, string strLabCorpCustomerZip,
        string strLabCorpCustomerPhone, int nLabCorpDefaultUserForResults,
        int LabCorpOutgoingHL7MessageServerId, int LabCorpIncomingHL7MessageServerId)
        {
            // Fifteen columns are read from this single row. A DBNull in any of the int columns
            // throws from Convert.ToInt32 rather than counting as a change.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The comparisons run in parameter order and stop at the first difference. Columns
                // after the first changed one are not converted, so a DBNull further down only
                // throws when every earlier value matches.
                if (Convert.ToString(row["LabCorpCustomerSiteId"]) != strLabCorpCustomerSiteId ||
                    Convert.ToString(row["LabCorpCustomerIdNumber"]) != strLabCorpCustomerIdNumber ||
                    Convert.ToString(row["LabCorpCustomerName"]) != strLabCorpCustomerName ||
                    Convert.ToString(row["LabCorpOrdersDirectory"]) != strLabCorpOrdersDirectory ||
                    Convert.ToString(row["LabCorpResultsDirectory"]) != strLabCorpResultsDirectory ||
                    Convert.ToInt32(row["LabCorpConnectingMethod"]) != nLabCorpConnectingMethod ||
                    Convert.ToInt32(row["LabCorpProcessingID"]) != nLabCorpProcessingID ||
                    Convert.ToString(row["LabCorpCustomerAddress"]) != strLabCorpCustomerAddress ||
                    Convert.ToString(row["LabCorpCustomerCity"]) != strLabCorpCustomerCity ||
                    Convert.ToString(row["LabCorpCustomerState"]) != strLabCorpCustomerState ||
                    Convert.ToString(row["LabCorpCustomerZip"]) != strLabCorpCustomerZip ||
                    Convert.ToString(row["LabCorpCustomerPhone"]) != strLabCorpCustomerPhone ||
                    Convert.ToInt32(row["LabCorpDefaultUserForResults"]) != nLabCorpDefaultUserForResults ||
                    Convert.ToInt32(row["LabCorpOutgoingHL7MessageServerId"]) != LabCorpOutgoingHL7MessageServerId ||
                    Convert.ToInt32(row["LabCorpIncomingHL7MessageServerId"]) != LabCorpIncomingHL7MessageServerId)
                {
                    // The address, city, state, zip and phone strings sit between the processing
                    // id and the default user. If the order of the columns or parameters changes,
                    // this call and the comparison above must change together.
                    obj.UpdateLabCorpElements(strLabCorpCustomerSiteId, strLabCorpCustomerIdNumber,
                        strLabCorpCustomerName, strLabCorpOrdersDirectory,
                        strLabCorpResultsDirectory, nLabCorpConnectingMethod,
                        nLabCorpProcessingID,
                        strLabCorpCustomerAddress, strLabCorpCustomerCity,
                        strLabCorpCustomerState, strLabCorpCustomerZip,
                        strLabCorpCustomerPhone, nLabCorpDefaultUserForResults,
                            LabCorpOutgoingHL7MessageServerId,
                            LabCorpIncomingHL7MessageServerId);
                }
            }
        }


        public static void UpdateDPathEnableIfNeeded(this IGlobalSettings obj, bool bEnable)
        {
            DataRow row = GetById(obj);
            // Reads DPathEnabled only when a row exists. A missing row leaves the flag unwritten,
            // whatever bEnable is.
            if (row != null && Convert.ToBoolean(row["DPathEnabled"]) != bEnable)
            {
                obj.UpdateDPathEnable(bEnable);
            }
        }

        /// <summary>
        /// All eight values are sent together when any one of them differs.
        /// </summary>
        public static void UpdateDPathElementsIfNeeded(this IGlobalSettings obj,
        string strDPathClientName, string strDPathAccountNumber, string strDPathOrdersDirectory,
        string strDPathResultsDirectory, int nDPathProcessingID, int nDPathDefaultUserForResults,
            int DPathOutgoingHL7MessageServerId, int DPathIncomingHL7MessageServerId)
        {
            // With no row none of the DPath values are written. That differs from the single-id
            // helpers, which treat a missing row as 0.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // For example, if only DPathAccountNumber changes, the first comparison matches,
                // the second differs, and evaluation stops there. UpdateDPathElements then
                // receives all eight values.
                if (Convert.ToString(row["DPathClientName"]) != strDPathClientName ||
                    Convert.ToString(row["DPathAccountNumber"]) != strDPathAccountNumber ||
                    Convert.ToString(row["DPathOrdersDirectory"]) != strDPathOrdersDirectory ||
                    Convert.ToString(row["DPathResultsDirectory"]) != strDPathResultsDirectory ||
                    Convert.ToInt32(row["DPathProcessingID"]) != nDPathProcessingID ||
                    Convert.ToInt32(row["DPathDefaultUserForResults"]) != nDPathDefaultUserForResults ||
                    Convert.ToInt32(row["DPathOutgoingHL7MessageServerId"]) != DPathOutgoingHL7MessageServerId ||
                    Convert.ToInt32(row["DPathIncomingHL7MessageServerId"]) != DPathIncomingHL7MessageServerId)
                {
                    // The eight values are forwarded in parameter order. The two HL7 server ids
                    // come last, matching the comparison above.
                    obj.UpdateDPathElements(strDPathClientName, strDPathAccountNumber,
                        strDPathOrdersDirectory, strDPathResultsDirectory, nDPathProcessingID,
                        nDPathDefaultUserForResults, DPathOutgoingHL7MessageServerId,
                        DPathIncomingHL7MessageServerId);
                }
            }
        }

        public static void UpdateForceStickyNoteRemainOpenIfNeeded(this IGlobalSettings obj, bool bval)
        {
            DataRow row = GetById(obj);
            // Compares against ForceStickyNoteRemainOpen on the row itself, not through a getter.
            // So this flag is never written when the row is missing.
            if (row != null && Convert.ToBoolean(row["ForceStickyNoteRemainOpen"]) != bval)
            {
                obj.UpdateForceStickyNoteRemainOpen(bval);
            }
        }

        public static void UpdateTaskShowIconForOnlyNewAlertsIfNeeded(this IGlobalSettings obj, bool bChecked)
        {
            // This goes through the getter, which returns false with no row. Passing true
            // therefore writes even on an empty cache, unlike the sticky-note helper above.
            if (GetTaskShowIconForOnlyNewAlertsById(obj) != bChecked)
            {
                obj.UpdateTaskShowIconForOnlyNewAlerts(bChecked);
            }
        }

        /// <summary>
        /// All three values are written together when any one of them differs.
        /// </summary>
        public static void UpdatePhrConnectionStringsIfNeeded(this IGlobalSettings obj, string strPhrUserName, string strPhrPassword, string strPhrUrl)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // Convert.ToString never returns null, so a null argument always counts as
                // different. Passing null for the user name, password or url therefore calls
                // UpdatePhrConnectionStrings on every save.
                if (Convert.ToString(row["PhrUserName"]) != strPhrUserName ||
                    Convert.ToString(row["PhrPassword"]) != strPhrPassword ||
                    Convert.ToString(row["PhrUrl"]) != strPhrUrl)
                {
                    obj.UpdatePhrConnectionStrings(strPhrUserName, strPhrPassword, strPhrUrl);
                }
            }
        }

        /// <summary>
        /// All four values are written together when any one of them differs.
        /// </summary>
        public static void UpdateMyfaxSettingsIfNeeded(this IGlobalSettings obj, string MyFaxBillingCode, string MyFaxFrom,
        int MyFaxWorkFlowDocumentViewId, int MyFaxCoverPageDocumentTemplateId)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The two string values and the two int ids are compared in parameter order. A
                // DBNull in either id column throws rather than forcing a write.
                if (Convert.ToString(row["MyFaxBillingCode"]) != MyFaxBillingCode ||
                    Convert.ToString(row["MyFaxFrom"]) != MyFaxFrom ||
                    Convert.ToInt32(row["MyFaxWorkFlowDocumentViewId"]) != MyFaxWorkFlowDocumentViewId ||
                    Convert.ToInt32(row["MyFaxCoverPageDocumentTemplateId"]) != MyFaxCoverPageDocumentTemplateId)
                {
                    // All four values are resent even if only the cover page template id changed.
                    obj.UpdateMyfaxSettings(MyFaxBillingCode, MyFaxFrom, MyFaxWorkFlowDocumentViewId,
                            MyFaxCoverPageDocumentTemplateId);
                }
            }
        }

        public static void UpdateDefaultCultureIdIfNeeded(this IGlobalSettings obj, int nCultureId)
        {
            // Compares against the CultureId column through GetCultureIdById. With no row that
            // reads 0, so passing 0 writes nothing.
            if (GetCultureIdById(obj) != nCultureId)
            {
                obj.UpdateDefaultCultureId(nCultureId);
            }
        }

        public static void UpdateEnableTimeClockIfNeeded(this IGlobalSettings obj, bool bEnableTimeClock)
        {
            // Reads EnableTimeClock, a separate column from the TimeClockEnabled flag that
            // UpdatePracticeOperationsOthersIfNeeded compares. Each helper writes only through its
            // own Update call.
            if (GetEnableTimeClockById(obj) != bEnableTimeClock)
            {
                obj.UpdateEnableTimeClock(bEnableTimeClock);
            }
        }

        /// <summary>
        /// All four values are written together when any one of them differs.
        /// </summary>
        public static void UpdateDirectIntegrationsIfNeeded(this IGlobalSettings obj,
            bool bCanfieldEnabled, bool bCanfieldSyncPatientsAuto,
            string strCanfieldUsername, string strCanfieldPassword)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The two flags are compared before the user name and password. A changed enable
                // flag short-circuits the rest and writes all four.
                if (Convert.ToBoolean(row["CanfieldEnabled"]) != bCanfieldEnabled ||
                    Convert.ToBoolean(row["CanfieldSyncPatientsAuto"]) != bCanfieldSyncPatientsAuto ||
                    Convert.ToString(row["CanfieldUsername"]) != strCanfieldUsername ||
                    Convert.ToString(row["CanfieldPassword"]) != strCanfieldPassword)
                {
                    obj.UpdateDirectIntegrations(bCanfieldEnabled, bCanfieldSyncPatientsAuto,
                            strCanfieldUsername, strCanfieldPassword);
                }
            }
        }

        /// <summary>
        /// All thirteen values are written together when any one of them differs. Keep the argument
        /// order in step with UpdatePracticeOperationsOthers.
        /// </summary>
        public static void UpdatePracticeOperationsOthersIfNeeded(this IGlobalSettings obj, bool bEmergencyAccessEnabled,
        bool bTimeClockEnabled, bool bGiftCardValidationEnabled,
        int nAppendToNameDocument, bool bImportTiffAsScannedDocument,
        bool bChartIdBasedInternalId, bool bPatientNumberBasedInternalId, bool bChartIDInBlueBar,
        string strPhotoNOWDirectory, string strPhotoNOWDefaultTab, bool bDisableVisualStylesInHeader,
        bool bClinicalRecordsRequiredOnNewDate, bool bAcceptGratuityEnabled)
        {
            // With no row this group of thirteen values is never written, even when every argument
            // differs from its default.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // Eleven flags, one int and two strings are read from this row. Each has to
                // convert without a DBNull for a call with unchanged values to skip the write.
                if (Convert.ToBoolean(row["EmergencyAccessEnabled"]) != bEmergencyAccessEnabled ||
                    Convert.ToBoolean(row["TimeClockEnabled"]) != bTimeClockEnabled ||
                    Convert.ToBoolean(row["GiftCardValidationEnabled"]) != bGiftCardValidationEnabled ||
                    Convert.ToInt32(row["AppendToNameDocument"]) != nAppendToNameDocument ||
                    Convert.ToBoolean(row["ImportTiffAsScannedDocument"]) != bImportTiffAsScannedDocument ||
                    Convert.ToBoolean(row["ChartIdBasedInternalId"]) != bChartIdBasedInternalId ||
                    Convert.ToBoolean(row["PatientNumberBasedInternalId"]) != bPatientNumberBasedInternalId ||
                    Convert.ToBoolean(row["ChartIDInBlueBar"]) != bChartIDInBlueBar ||
                    Convert.ToString(row["PhotoNOWDirectory"]) != strPhotoNOWDirectory ||
                    Convert.ToString(row["PhotoNOWDefaultTab"]) != strPhotoNOWDefaultTab ||
                    Convert.ToBoolean(row["DisableVisualStylesInHeader"]) != bDisableVisualStylesInHeader ||
                    Convert.ToBoolean(row["ClinicalRecordsRequiredOnNewDate"]) != bClinicalRecordsRequiredOnNewDate ||
                    Convert.ToBoolean(row["AcceptGratuityEnabled"]) != bAcceptGratuityEnabled)
                {
                    // The arguments are forwarded in the same order as the comparisons above. Most
                    // of them are bools, so swapping two adjacent flags would still compile.
                    obj.UpdatePracticeOperationsOthers(bEmergencyAccessEnabled, bTimeClockEnabled, bGiftCardValidationEnabled,
                        nAppendToNameDocument, bImportTiffAsScannedDocument, bChartIdBasedInternalId, bPatientNumberBasedInternalId,
                        bChartIDInBlueBar, strPhotoNOWDirectory, strPhotoNOWDefaultTab, bDisableVisualStylesInHeader,
                        bClinicalRecordsRequiredOnNewDate, bAcceptGratuityEnabled);
                }
            }
        }

        public static void UpdateCMS1500AccountNoIfNeeded(this IGlobalSettings obj, int nCMS1500AccountNo)
        {
            // Compares against the CMS1500AccountNo column, which reads 0 with no row. An account
            // number of 0 is then never sent.
            if (GetCMS1500AccountNoById(obj) != nCMS1500AccountNo)
            {
                obj.UpdateCMS1500AccountNo(nCMS1500AccountNo);
            }
        }

        public static void UpdateDisablePaymentDateCalendarIfNeeded(this IGlobalSettings obj, bool bDisablePaymentDateCalendar)
        {
            // Compares against DisablePaymentDateCalendar through its getter, so with no row
            // passing true writes and passing false does not.
            if (GetDisablePaymentDateCalendarById(obj) != bDisablePaymentDateCalendar)
            {
                obj.UpdateDisablePaymentDateCalendar(bDisablePaymentDateCalendar);
            }
        }

        public static void UpdateENSAccountDefaultIfNeeded(this IGlobalSettings obj, int nENSAccountId)
        {
            // Passing -1 makes the getter read the cached column; a non-negative argument would
            // just be returned unchanged and compared with itself.
            if (GetDefaultEnsAccountIdById(obj, -1) != nENSAccountId)
            {
                // For example, a cached DefaultEnsAccountId of 8 with nENSAccountId 8 skips the
                // call. Passing 9 calls UpdateENSAccountDefault(9).
                obj.UpdateENSAccountDefault(nENSAccountId);
            }
        }

        /// <summary>
        /// All sixteen award values and flags are written together when any one of them differs.
        /// </summary>
        public static void UpdateAwardPointsIfNeeded(this IGlobalSettings obj,
        double nAwardProcedurePoints, double nAwardproductspoints,
        double nAwardorPoints, double nAwardAnesthesiaPoints, double nAwardAssistantPoints,
        double nAwardRecoveryPoints, double nReferralAwardPointsValue,
        bool bUseAwardProcedurePoints, bool bUseAwardproductspoints,
        bool bUseAwardorPoints, bool bUseAwardAnesthesiaPoints, bool bUseAwardAssistantPoints,
        bool bUseAwardRecoveryPoints, bool bUseReferral, bool bAccrueIfPointsUsed, double valueAwardPoint)
        {
            // Sixteen columns are read from this one row. With no row the award settings are left
            // untouched.
            DataRow row = GetById(obj);
            if (row != null)
            {
                // Doubles are compared exactly, so a value that was rounded differently on its way
                // through the UI counts as changed. For example, 0.1 + 0.2 is not equal to 0.3.
                if (Convert.ToDouble(row["AwardProcedurePoints"]) != nAwardProcedurePoints ||
                    Convert.ToDouble(row["Awardproductspoints"]) != nAwardproductspoints ||
                    Convert.ToDouble(row["AwardorPoints"]) != nAwardorPoints ||
                    Convert.ToDouble(row["AwardAnesthesiaPoints"]) != nAwardAnesthesiaPoints ||
                    Convert.ToDouble(row["AwardAssistantPoints"]) != nAwardAssistantPoints ||
                    Convert.ToDouble(row["AwardRecoveryPoints"]) != nAwardRecoveryPoints ||
                    Convert.ToDouble(row["ReferralAwardPointsValue"]) != nReferralAwardPointsValue ||
                    Convert.ToBoolean(row["useAwardProcedurePoints"]) != bUseAwardProcedurePoints ||
                    Convert.ToBoolean(row["useAwardproductspoints"]) != bUseAwardproductspoints ||
                    Convert.ToBoolean(row["useAwardorPoints"]) != bUseAwardorPoints ||
                    Convert.ToBoolean(row["useAwardAnesthesiaPoints"]) != bUseAwardAnesthesiaPoints ||
                    Convert.ToBoolean(row["useAwardAssistantPoints"]) != bUseAwardAssistantPoints ||
                    Convert.ToBoolean(row["useAwardRecoveryPoints"]) != bUseAwardRecoveryPoints ||
                    Convert.ToBoolean(row["UseReferral"]) != bUseReferral ||
                    Convert.ToBoolean(row["AccrueIfPointsUsed"]) != bAccrueIfPointsUsed ||
                    Convert.ToDouble(row["valueAwardPoint"]) != valueAwardPoint)
                {
                    // The seven point values come first, then the eight flags, then
                    // valueAwardPoint last. This matches the comparison order, with
                    // valueAwardPoint checked at the end.
                    obj.UpdateAwardPoints(nAwardProcedurePoints, nAwardproductspoints,
                    nAwardorPoints, nAwardAnesthesiaPoints, nAwardAssistantPoints,
                    nAwardRecoveryPoints, nReferralAwardPointsValue,
                    bUseAwardProcedurePoints, bUseAwardproductspoints,
                    bUseAwardorPoints, bUseAwardAnesthesiaPoints, bUseAwardAssistantPoints,
                    bUseAwardRecoveryPoints, bUseReferral, bAccrueIfPointsUsed, valueAwardPoint);
                }
            }
        }

        public static void UpdateFacilityDiscountReasonIdIfNeeded(this IGlobalSettings obj, int nFacilityDiscountReasonId)
        {
            // Compares against FacilityDiscountReasonId, which reads 0 with no row.
            if (GetFacilityDiscountReasonIdById(obj) != nFacilityDiscountReasonId)
            {
                obj.UpdateFacilityDiscountReasonId(nFacilityDiscountReasonId);
            }
        }

        public static void UpdateConsultCreditAsDiscountIfNeeded(this IGlobalSettings obj, bool bConsultCreditAsDiscount)
        {
            // Compares against ConsultCreditAsDiscount through its getter. Passing false on an
            // empty cache writes nothing.
            if (GetConsultCreditAsDiscountById(obj) != bConsultCreditAsDiscount)
            {
                obj.UpdateConsultCreditAsDiscount(bConsultCreditAsDiscount);
            }
        }

        public static void UpdateAutoCloseCashDrawerIfNeeded(this IGlobalSettings obj, bool bAutoCloseCashDrawer)
        {
            // Compares against AutoCloseCashDrawer through its getter. The call happens only when
            // the flag differs.
            if (GetAutoCloseCashDrawerById(obj) != bAutoCloseCashDrawer)
            {
                obj.UpdateAutoCloseCashDrawer(bAutoCloseCashDrawer);
            }
        }

        public static void UpdatePatientDocumentViewForPhotoSerachIfNeeded(this IGlobalSettings obj, int nPatientDocumentViewId)
        {
            // The method and column names keep the spelling PatientDocumentViewForPhotoSerach. The
            // column lookup in the getter must use that exact name, since DataRow lookups ignore
            // case but not spelling.
            if (GetPatientDocumentViewForPhotoSerachById(obj) != nPatientDocumentViewId)
            {
                obj.UpdatePatientDocumentViewForPhotoSerach(nPatientDocumentViewId);
            }
        }
        public static void UpdateDocumentHeaderDefaultIfNeeded(this IGlobalSettings obj, int nDefaultDocumentHeaderId)
        {
            // Compares against DefaultDocumentHeaderId, which reads 0 with no row.
            if (GetDefaultDocumentHeaderIdById(obj) != nDefaultDocumentHeaderId)
            {
                obj.UpdateDocumentHeaderDefault(nDefaultDocumentHeaderId);
            }
        }

        public static void UpdateUseDocumentHeadersFromIfNeeded(this IGlobalSettings obj, int nUseDocumentHeadersFrom)
        {
            // The getter clamps negatives to 0, so passing a negative value that is already stored
            // still compares unequal and writes again on every call.
            if (GetUseDocumentHeadersFromById(obj) != nUseDocumentHeadersFrom)
            {
                obj.UpdateUseDocumentHeadersFrom(nUseDocumentHeadersFrom);
            }
        }

        public static void UpdateAutoSkipStepsWithoutConsentIfNeeded(this IGlobalSettings obj, bool bAutoSkipSteps)
        {
            // Compares against the autoskipstepswithoutconsent column through its getter.
            if (GetAutoSkipStepsWithoutConsentById(obj) != bAutoSkipSteps)
            {
                obj.UpdateAutoSkipStepsWithoutConsent(bAutoSkipSteps);
            }
        }

        public static void UpdateDefaultEmailApptConfirmReasonIdIfNeeded(this IGlobalSettings obj, int nApptConfirmReasonId)
        {
            // The email reason id is compared with DefaultReminderActionApptConfirmId, not with
            // DefaultApptReasonConfirmId. The helper name and the column name differ, and the
            // getter decides which column is read.
            if (GetDefaultReminderActionApptConfirmIdById(obj) != nApptConfirmReasonId)
            {
                obj.UpdateDefaultEmailApptConfirmReasonId(nApptConfirmReasonId);
            }
        }

        public static void UpdateDefaultTextApptConfirmReasonIdIfNeeded(this IGlobalSettings obj, int nApptConfirmReasonId)
        {
            // The text reason id is compared with DefaultTextReminderActionApptConfirmId through
            // its getter.
            if (GetDefaultTextReminderActionApptConfirmIdById(obj) != nApptConfirmReasonId)
            {
                obj.UpdateDefaultTextApptConfirmReasonId(nApptConfirmReasonId);
            }
        }

        public static void UpdateDefaultApptConfirmReasonIdIfNeeded(this IGlobalSettings obj, int nApptConfirmReasonId)
        {
            // Compares against DefaultApptReasonConfirmId, which is a separate column from the
            // email and text reminder ids above.
            if (GetDefaultApptReasonConfirmIdById(obj) != nApptConfirmReasonId)
            {
                obj.UpdateDefaultApptConfirmReasonId(nApptConfirmReasonId);
            }
        }

        public static void UpdateDefaultApptCancelReasonIdIfNeeded(this IGlobalSettings obj, int nApptCancelReasonId)
        {
            // Compares against DefaultApptReasonCancelId, which reads 0 with no row.
            if (GetDefaultApptReasonCancelIdById(obj) != nApptCancelReasonId)
            {
                obj.UpdateDefaultApptCancelReasonId(nApptCancelReasonId);
            }
        }
        public static void UpdateCreateInvoicePromptOnCancelNoShowIfNeeded(this IGlobalSettings obj, bool bCreateInvoicePromptOnCancelNoShow)
        {
            // Compares against CreateInvoicePromptOnCancelNoShow through its getter, which reads
            // false with no row.
            if (GetCreateInvoicePromptOnCancelNoShowById(obj) != bCreateInvoicePromptOnCancelNoShow)
            {
                obj.UpdateCreateInvoicePromptOnCancelNoShow(bCreateInvoicePromptOnCancelNoShow);
            }
        }

        public static bool GetAcceptGratuityEnabled(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // This reads the same AcceptGratuityEnabled column that
            // UpdatePracticeOperationsOthersIfNeeded compares, and returns false when there is no
            // row.
            return (row != null && Convert.ToBoolean(row["AcceptGratuityEnabled"]));
        }


        /// <summary>
        /// Returns 0 when there is no row; UpdateEmailServerIdIfNeeded compares against this.
        /// </summary>
        public static int GetEmailServerIdCache(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["EmailServerId"]) : 0;
        }

        public static void UpdateEmailServerIdIfNeeded(this IGlobalSettings obj, int nEmailServerId)
        {
            // For example, with no row the cached id reads 0, so passing 0 skips the call and
            // passing 3 calls UpdateEmailServerId(3).
            if (GetEmailServerIdCache(obj) != nEmailServerId)
            {
                obj.UpdateEmailServerId(nEmailServerId);
            }
        }

        /// <summary>
        /// All four image ids are written together when any one of them differs.
        /// </summary>
        public static void UpdateDefaultMaleFemaleImagesIfNeeded(this IGlobalSettings obj,
            int nDefaultMaleInjectableImageId, int nDefaultFemaleInjectableImageId, int nDefaultMaleLaserTreatmentImageId,
            int nDefaultFemaleLaserTreatmentImageId)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The male and female injectable ids are checked before the laser ids. Any
                // difference sends all four.
                if (Convert.ToInt32(row["DefaultMaleInjectableImageId"]) != nDefaultMaleInjectableImageId ||
                    Convert.ToInt32(row["DefaultFemaleInjectableImageId"]) != nDefaultFemaleInjectableImageId ||
                    Convert.ToInt32(row["DefaultMaleLaserTreatmentImageId"]) != nDefaultMaleLaserTreatmentImageId ||
                    Convert.ToInt32(row["DefaultFemaleLaserTreatmentImageId"]) != nDefaultFemaleLaserTreatmentImageId)
                {
                    obj.UpdateDefaultMaleFemaleImages(nDefaultMaleInjectableImageId, nDefaultFemaleInjectableImageId,
                            nDefaultMaleLaserTreatmentImageId, nDefaultFemaleLaserTreatmentImageId);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no row; the matching update helper compares against this.
        /// </summary>
        public static bool GetCareCreditEnableQuickScreenByIdCache(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["CareCreditEnableQuickScreen"]));
        }

        public static void UpdateCareCreditEnableQuickScreenIfNeeded(this IGlobalSettings obj, bool bCareCreditEnableQuickScreen)
        {
            // With no row the cached flag reads false, so only passing true causes a write.
            if (GetCareCreditEnableQuickScreenByIdCache(obj) != bCareCreditEnableQuickScreen)
            {
                obj.UpdateCareCreditEnableQuickScreen(bCareCreditEnableQuickScreen);
            }
        }

        /// <summary>
        /// Reads only the MyFaxAPIEnabled flag; GetMyFaxEnabledById also accepts the MyFaxEnabled
        /// flag.
        /// </summary>
        public static bool GetMyFaxAPIEnabledById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // This is false whenever MyFaxAPIEnabled is false or the row is missing, even if
            // MyFaxEnabled is set.
            return (row != null && Convert.ToBoolean(row["MyFaxAPIEnabled"]));
        }

        #region Cache Part
        /// <summary>
        /// Fetches the single settings row from the cached table by primary-key value 1. Rows.Find
        /// needs a primary key on the cached table, otherwise it throws. Returns null when the
        /// table is missing or empty, or when no row has key 1. Every getter below turns a null row
        /// into false, 0 or an empty string.
        /// </summary>
        public static DataRow GetById(this IGlobalSettings obj)
        {
            // Nothing here remembers a row between calls. Each getter and each update helper calls
            // this lookup again.
            DataTable dt = DataAccessCacheObject.GetCacheDataTable(obj);
            // The Count check returns null for an empty table before Find is called.
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(1) : null;
        }

        public static int GetEmergencyAccessRoleIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // Reads EmergencyAccessRoleId. UpdateEmergencyAccessRoleIfNeeded compares against this
            // value, including its 0 fallback.
            return row != null ? Convert.ToInt32(row["EmergencyAccessRoleId"]) : 0;
        }

        public static bool GetUsePrePrintedEnvelopeById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["UsePrePrintedEnvelope"]));
        }

        public static bool GetChargesDiagnoseProcedureAddToClinicalById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["ChargesDiagnoseProcedureAddToClinical"]));
        }

        public static bool GetExportImageAsJPEGById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["ExportImageAsJPEG"]));
        }

        public static bool GetDefaultFacilityFromApptById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // Reads DefaultFacilityFromAppt. The && keeps the indexer from running on a null row.
            return (row != null && Convert.ToBoolean(row["DefaultFacilityFromAppt"]));
        }

        public static bool GetDefaultProviderFromApptById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["DefaultProviderFromAppt"]));
        }

        public static int GetDefaultCheckInApptFlowIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultCheckInApptFlowId"]) : 0;
        }

        public static int GetDefaultProviderIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultProviderId"]) : 0;
        }

        public static int GetDefaultFacilityIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultFacilityId"]) : 0;
        }

        /// <summary>
        /// When there is no settings row, this falls back to the service facility default unless
        /// bGetOnlyFromGlobalSettings is set, in which case it returns 0. A stored row always wins,
        /// even when its value is 0.
        /// </summary>
        public static int GetDefaultProductFacilityIdById(this IGlobalSettings obj, bool bGetOnlyFromGlobalSettings = false)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // A stored 0 is returned as is, so the service facility default is consulted only
                // when the row itself is missing.
                return Convert.ToInt32(row["DefaultProductFacilityId"]);
            }
            else if (!bGetOnlyFromGlobalSettings)
            {
                // This is the only getter in the class that reads outside the settings row. It
                // goes through obj.Client.ServiceFacilities, and only when no row exists and the
                // flag is unset.
                return ServiceFacilities.GetDefaultId(obj.Client.ServiceFacilities);
            }
            return 0;
        }

        public static int GetDefaultTreatmentPathwayIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultTreatmentPathwayId"]) : 0;
        }

        public static string GetDocumentHeaderById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToString(row["DocumentHeader"]) : "";
        }

        public static bool GetTaskShowIconForOnlyNewAlertsById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["TaskShowIconForOnlyNewAlerts"]));
        }

        public static bool GetEnforceStatesById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["EnforceStates"]));
        }

        /// <summary>
        /// Faxing counts as enabled when either the MyFaxEnabled or the MyFaxAPIEnabled flag is
        /// set.
        /// </summary>
        public static bool GetMyFaxEnabledById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            if (row != null)
            {
                // The || short-circuits, so MyFaxAPIEnabled is read only when MyFaxEnabled is
                // false. A DBNull in it then throws only in that case.
                if (Convert.ToBoolean(row["MyFaxEnabled"]) || Convert.ToBoolean(row["MyFaxAPIEnabled"]))
                {
                    return true;
                }
            }
            return false;
        }

        public static int GetCultureIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["CultureId"]) : 0;
        }

        public static bool GetEnableTimeClockById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["EnableTimeClock"]));
        }

        public static int GetCMS1500AccountNoById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["CMS1500AccountNo"]) : 0;
        }

        public static bool GetDisablePaymentDateCalendarById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["DisablePaymentDateCalendar"]));
        }

        /// <summary>
        /// Values of -1 or below mean "read from the cache" (0 when there is no row). Any value of
        /// 0 or above is returned as given. For example, 5 returns 5 and -1 returns the stored id.
        /// </summary>
        public static int GetDefaultEnsAccountIdById(this IGlobalSettings obj, int nDefaultEnsAccountId)
        {
            // The test is <= -1, so any negative value reads the cache. For example, -5 behaves
            // like -1.
            if (nDefaultEnsAccountId <= -1)
            {
                DataRow row = GetById(obj);
                return row != null ? Convert.ToInt32(row["DefaultEnsAccountId"]) : 0;
            }
            else
            {
                return nDefaultEnsAccountId;
            }
        }

        public static int GetFacilityDiscountReasonIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["FacilityDiscountReasonId"]) : 0;
        }

        public static bool GetConsultCreditAsDiscountById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["ConsultCreditAsDiscount"]));
        }

        public static bool GetAutoCloseCashDrawerById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["AutoCloseCashDrawer"]));
        }

        public static int GetPatientDocumentViewForPhotoSerachById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["PatientDocumentViewForPhotoSerach"]) : 0;
        }

        public static int GetDefaultDocumentHeaderIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultDocumentHeaderId"]) : 0;
        }

        public static int GetUseDocumentHeadersFromById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // Negative stored values are clamped to 0. For example, -1 reads as 0 and 2 reads as
            // 2. The column is converted twice, so a DBNull throws either way.
            return row != null ? (Convert.ToInt32(row["UseDocumentHeadersFrom"]) >= 0 ?
                                            Convert.ToInt32(row["UseDocumentHeadersFrom"]) : 0) : 0;
        }

        public static int GetDefaultCarrierIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultCarrierId"]) : 0;
        }

        public static bool GetAutoSkipStepsWithoutConsentById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // The lowercase column name still matches a mixed-case column, because DataRow lookups
            // by name ignore case.
            return (row != null && Convert.ToBoolean(row["autoskipstepswithoutconsent"]));
        }

        public static int GetDefaultApptReasonConfirmIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // UpdateDefaultApptConfirmReasonIdIfNeeded compares against this value, with 0 when
            // there is no row.
            return row != null ? Convert.ToInt32(row["DefaultApptReasonConfirmId"]) : 0;
        }

        public static int GetDefaultReminderActionApptConfirmIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultReminderActionApptConfirmId"]) : 0;
        }

        public static int GetDefaultTextReminderActionApptConfirmIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultTextReminderActionApptConfirmId"]) : 0;
        }

        public static int GetDefaultReminderReferToFriendTemplateIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultReminderReferToFriendTemplateId"]) : 0;
        }

        public static int GetDefaultApptReasonCancelIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["DefaultApptReasonCancelId"]) : 0;
        }

        public static double GetValueAwardPointById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // The 0 fallback is an int literal widened to double. With no row the result is 0.0.
            return row != null ? Convert.ToDouble(row["valueAwardPoint"]) : 0;
        }

        public static int GetJaltaLioReminderServiceVersionById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // The column is read as an int, and it is 0 when there is no row. A DBNull in the
            // column throws.
            return row != null ? Convert.ToInt32(row["JaltaLioReminderServiceVersion"]) : 0;
        }

        public static int GetMyFaxCoverPageDocumentTemplateIdById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return row != null ? Convert.ToInt32(row["MyFaxCoverPageDocumentTemplateId"]) : 0;
        }

        /// <summary>
        /// Both ids stay 0 when there is no row, which keeps the tuple non-null for the caller.
        /// </summary>
        public static Tuple<int, int> GetDefaultStorageLocationIdsById(this IGlobalSettings obj)
        {
            int nDefaultDocumentStorageLocationId = 0;
            int nDefaultMetaDataStorageLocationId = 0;
            DataRow row = GetById(obj);
            if (row != null)
            {
                // Both columns are converted only after the row is known to exist. A DBNull in the
                // first one throws before the second is read.
                nDefaultDocumentStorageLocationId = Convert.ToInt32(row["defaultdocumentstoragelocationid"]);
                nDefaultMetaDataStorageLocationId = Convert.ToInt32(row["defaultmetadatastoragelocationid"]);
            }
            return new Tuple<int, int>(nDefaultDocumentStorageLocationId, nDefaultMetaDataStorageLocationId);
        }

        public static bool GetEventTypeRemindersSentErrorsUpdated(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["EventTypeRemindersSentErrorsUpdated"]));
        }

        public static bool GetEventTypeRemindersInserted(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            return (row != null && Convert.ToBoolean(row["EventTypeRemindersInserted"]));
        }


        public static string GetRemServiceServerId(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // The id is returned as text without parsing. An empty string covers both a missing
            // row and a DBNull column.
            return row != null ? Convert.ToString(row["RemServiceServerId"]) : string.Empty;
        }

        public static bool GetCreateInvoicePromptOnCancelNoShowById(this IGlobalSettings obj)
        {
            DataRow row = GetById(obj);
            // UpdateCreateInvoicePromptOnCancelNoShowIfNeeded compares against this result, so a
            // missing row and a stored false look the same.
            return (row != null && Convert.ToBoolean(row["CreateInvoicePromptOnCancelNoShow"]));
        }
        #endregion
    }
}
