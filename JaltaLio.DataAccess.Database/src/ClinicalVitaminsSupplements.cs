/*
 * Reads and writes a patient's vitamin and supplement entries in the ClinicalVitaminsSupplements
 * table through the shared Client. Deletes only stamp DeletedUserId and DeletedDate, so the reads
 * filter on DeletedUserId = 0. Two marker descriptions, 'Up to date' and 'None Indicated', are
 * kept in step with the real entries. After an insert, edit or delete, UpdateUpToDateActive leaves
 * an 'Up to date' row active only if it is the patient's most recent row. Insert switches 'None
 * Indicated' rows off when a real entry is added, and the edit and delete paths re-check them
 * through UpdateNoneIndicatedIfNeeded. Insert, Update, UpdateEntryDate and Delete write a clinical
 * audit trail record, while the Fullscript purchase and plan-level delete methods do not.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalVitaminsSupplements : DataAccessObject, IClinicalVitaminsSupplements
    {
        public DataRow GetById(int nId)
        {
            // Looks up by primary key alone, with no DeletedUserId filter, so a soft-deleted row
            // is still returned.
            const string strInstruction = "SELECT * FROM ClinicalVitaminsSupplements WHERE Id = ?Id";

            var parameters = new Dictionary<string, object>
            {
                { "?Id", nId }
            };

            return Client.GetDataRow(strInstruction, parameters);
        }

        public DataSet GetByPatientIdForListView(int nPatientId)
        {
            // FullscriptStatus is blank for the two marker rows. For other rows it depends on the
            // purchased quantity: NULL becomes 0 and gives 'Recommended', while 3 gives
            // 'Purchased'. Active rows sort first, then the newest entry date, with Id breaking
            // ties.
            const string strInstruction = @"SELECT 
                            cvs.Id, DATE_FORMAT(cvs.EntryDate,'%m/%d/%Y') AS EntryDate, cvs.Description AS Description, cvs.Brand AS Brand, 
                            cvs.Instructions AS Instructions, IFNULL(cvs.FullscriptQuantityRecommended, '') AS FullscriptQuantityRecommended, 
                            IFNULL(cvs.FullscriptQuantityPurchased, '') AS FullscriptQuantityPurchased, 
                            IF(cvs.Description = 'None Indicated' OR cvs.Description = 'Up to date', 
                                '', 
                                IF(IFNULL(cvs.FullscriptQuantityPurchased, 0) > 0, 'Purchased', 'Recommended')
                            ) AS FullscriptStatus, 
                            cvs.Active AS Active
                        FROM ClinicalVitaminsSupplements AS cvs
                        WHERE cvs.PatientId = ?PatientId AND 
                            cvs.DeletedUserId = 0
                        ORDER BY cvs.Active DESC, cvs.EntryDate DESC, cvs.Id DESC";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strInstruction, parameters, 30, null, null, new string[] { "ClinicalVitaminsSupplements" });
        }

        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Returns at most six active, non-deleted rows labelled as 'date - description'.
            // DATE(EntryDate) drops the time of day, so entries on the same day are ordered by Id,
            // newest first.
            const string strInstruction = @"SELECT CAST(Id AS SIGNED) AS Id, 
                                 CONCAT(DATE_FORMAT(Entrydate,'%m/%d/%Y'), ' - ', Description) AS Description
                          FROM ClinicalVitaminsSupplements
                          WHERE PatientId = ?PatientId 
                            AND DeletedUserId = 0 
                            AND Active = 1 
                          ORDER BY DATE(EntryDate) DESC, Id DESC LIMIT 6";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strInstruction, parameters);
        }

        public DataSet GetByPatientId(int nPatientId, bool bActiveOnly, bool bIncludeNoneIndicated)
        {
            // The base query returns active, non-deleted rows and excludes both marker
            // descriptions; the flags below loosen it by removing text.
            string strInstruction = @"SELECT * FROM ClinicalVitaminsSupplements 
                            WHERE PatientId = ?PatientId 
                                AND DeletedUserId = 0 
                                AND Active = 1 
                                AND Description != 'Up to date' 
                                AND Description != 'None Indicated'
                            ORDER BY DATE(EntryDate) DESC, Id DESC";

            // The Replace only works while the search text matches the SQL literal character for
            // character. If the query is reformatted, the filter silently stays in place.
            if (!bActiveOnly)
            {
                strInstruction = strInstruction.Replace("AND Active = 1", "");
            }

            // 'Up to date' rows stay excluded in every combination. For example, bActiveOnly =
            // false with bIncludeNoneIndicated = true returns active and inactive rows, including
            // 'None Indicated', but no 'Up to date' rows.
            if (bIncludeNoneIndicated)
            {
                strInstruction = strInstruction.Replace("AND Description != 'None Indicated'", "");
            }

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strInstruction, parameters);
        }

        private int GetMostRecentIdByPatientId(int nPatientId)
        {
            // Picks the non-deleted row with the latest entry day, using the highest Id within
            // that day. Marker rows count too, which is how UpdateUpToDateActive tells whether an
            // 'Up to date' row is the newest.
            const string strCommand = "SELECT Id FROM ClinicalVitaminsSupplements WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY DATE(EntryDate) DESC, Id DESC LIMIT 1";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strCommand, parameters);
        }

        public int GetIdByFullscriptId(string strFullscriptClinicId, string strFullscriptTreatmentPlanId, string strFullscriptVariantId, int nPatientId)
        {
            // A row is identified by all four keys together: clinic, treatment plan, variant and
            // patient. Only non-deleted rows match.
            const string strInstruction = @"
                SELECT Id 
                FROM ClinicalVitaminsSupplements 
                WHERE FullscriptClinicId = ?FullscriptClinicId 
                    AND FullscriptTreatmentPlanId = ?FullscriptTreatmentPlanId 
                    AND FullscriptVariantId = ?FullscriptVariantId 
                    AND PatientId = ?PatientId 
                    AND DeletedUserId = 0";

            var dictionary = new Dictionary<string, object>
            {
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?FullscriptTreatmentPlanId", strFullscriptTreatmentPlanId },
                { "?FullscriptVariantId", strFullscriptVariantId },
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strInstruction, dictionary);
        }

        public int Insert(int nPatientId,
                          DateTime dtEntryDate,
                          bool bActive,
                          string strDescription,
                          string strBrand,
                          string strInstructions,
                          string strFullscriptClinicId,
                          string strFullscriptTreatmentPlanId,
                          string strFullscriptVariantId,
                          int? nFullscriptQuantityRecommended)
        {
            const string strInstruction = @"INSERT INTO ClinicalVitaminsSupplements (PatientId, EntryDate, Active, Description, Brand, Instructions, CreatedDate, CreatedUserId, FullscriptClinicId, FullscriptTreatmentPlanId, FullscriptVariantId, FullscriptQuantityRecommended)
                        VALUES (?PatientId, ?EntryDate, ?Active, ?Description, ?Brand, ?Instructions, NOW(), ?CreatedUserId, ?FullscriptClinicId, ?FullscriptTreatmentPlanId, ?FullscriptVariantId, ?FullscriptQuantityRecommended)";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?EntryDate", dtEntryDate },
                { "?Active", bActive },
                { "?Description", strDescription },
                { "?Brand", strBrand },
                { "?Instructions", strInstructions },
                { "?CreatedUserId", Client.LoggedUserId },
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?FullscriptTreatmentPlanId", strFullscriptTreatmentPlanId },
                { "?FullscriptVariantId", strFullscriptVariantId },
                { "?FullscriptQuantityRecommended", nFullscriptQuantityRecommended }
            };

            // Execute's return value is used as the new row's Id, both for the audit record and as
            // this method's result.
            int nNewId = Client.Execute(strInstruction, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitaminsSupplements, nNewId, (int)Actions.ActionAdd);

            // Runs after the insert so the new row is included in the most-recent check. A newer
            // supplement therefore deactivates any 'Up to date' row, and a new 'Up to date' row
            // becomes the active one.
            UpdateUpToDateActive(nPatientId);

            // Adding a real entry turns off every 'None Indicated' row for the patient. Adding a
            // marker row leaves them as they are.
            if (strDescription != "None Indicated" && strDescription != "Up to date")
            {
                UpdateNoneIndicatedActive(nPatientId, false);
            }

            return nNewId;
        }

        public int InsertNoneIndicated(int nPatientId)
        {
            // Uses the server clock for the entry date and blanks for the text and Fullscript
            // fields. The row goes through Insert, so it gets the same audit record and marker
            // updates.
            return Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), true, "None Indicated", "", "", "", "", "", null);
        }

        public int InsertUpToDate(int nPatientId)
        {
            return Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), true, "Up to date", "", "", "", "", "", null);
        }

        public void Update(int nId, int nPatientId, DateTime dtEntryDate, bool bActive, string strDescription, string strBrand, string strInstructions, int? nFullscriptQuantityRecommended)
        {
            // The Fullscript clinic, plan and variant ids and the purchased quantity are not
            // changed here. PatientId is used only for the audit record and the marker updates.
            const string strInstruction = @"UPDATE ClinicalVitaminsSupplements SET EntryDate = ?EntryDate, Active = ?Active, Description = ?Description, Brand = ?Brand, 
                        Instructions = ?Instructions, FullscriptQuantityRecommended = ?FullscriptQuantityRecommended
                        WHERE Id = ?Id";

            var parameters = new Dictionary<string, object>
            {
                { "?EntryDate", dtEntryDate },
                { "?Active", bActive },
                { "?Description", strDescription },
                { "?Brand", strBrand },
                { "?Instructions", strInstructions },
                { "?FullscriptQuantityRecommended", nFullscriptQuantityRecommended },
                { "?Id", nId }
            };

            Client.Execute(strInstruction, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitaminsSupplements, nId, (int)Actions.ActionEdit);

            // The entry date or active flag may have changed, so the 'Up to date' marker and the
            // 'None Indicated' state are both recalculated from the stored rows.
            UpdateUpToDateActive(nPatientId);

            UpdateNoneIndicatedIfNeeded(nPatientId);
        }

        public void UpdateNoneIndicated(int nPatientId, int nId, DateTime dtEntryDate)
        {
            // Unlike UpdateUpToDate, this does not run UpdateNoneIndicatedIfNeeded afterwards.
            // Only the 'Up to date' marker is recalculated.
            UpdateEntryDate(nPatientId, nId, dtEntryDate);
            UpdateUpToDateActive(nPatientId);
        }

        public void UpdateUpToDate(int nPatientId, int nId, DateTime dtEntryDate)
        {
            UpdateEntryDate(nPatientId, nId, dtEntryDate);
            UpdateUpToDateActive(nPatientId);
            UpdateNoneIndicatedIfNeeded(nPatientId);
        }

        private void UpdateEntryDate(int nPatientId, int nId, DateTime dtEntryDate)
        {
            const string strInstruction = @"UPDATE ClinicalVitaminsSupplements SET EntryDate = ?EntryDate WHERE Id = ?Id";

            var parameters = new Dictionary<string, object>
            {
                { "?EntryDate", dtEntryDate },
                { "?Id", nId }
            };

            Client.Execute(strInstruction, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitaminsSupplements, nId, (int)Actions.ActionEdit);
        }

        public void AddFullscriptQuantityPurchased(int nId, int nFullscriptQuantityPurchased)
        {
            // IFNULL treats a missing quantity as 0, so purchases add up. For example, NULL + 3
            // stores 3, and a later call with 2 stores 5. This change writes no audit record.
            const string strInstruction = @"UPDATE ClinicalVitaminsSupplements SET FullscriptQuantityPurchased = IFNULL(FullscriptQuantityPurchased, 0) + ?FullscriptQuantityPurchased WHERE Id = ?Id";

            var parameters = new Dictionary<string, object>
            {
                { "?FullscriptQuantityPurchased", nFullscriptQuantityPurchased },
                { "?Id", nId }
            };

            Client.Execute(strInstruction, parameters);
        }

        private void UpdateUpToDateActive(int nPatientId)
        {
            int nMostRecentId = GetMostRecentIdByPatientId(nPatientId);

            // The comparison (Id = ?MostRecentId) sets Active to 1 for that one row and to 0 for
            // every other 'Up to date' row of the patient. If the most recent row is a real entry,
            // every 'Up to date' row becomes inactive.
            const string strCommand = "UPDATE ClinicalVitaminsSupplements SET Active = (Id = ?MostRecentId) WHERE PatientId = ?PatientId AND Description = 'Up to date'";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?MostRecentId", nMostRecentId }
            };

            Client.Execute(strCommand, parameters);
        }

        private void UpdateNoneIndicatedActive(int nPatientId, bool bActive)
        {
            // The description is compared in lower case, so any capitalisation of 'None Indicated'
            // matches.
            string strInstruction = "UPDATE ClinicalVitaminsSupplements SET Active = ?Active WHERE PatientId = ?PatientId AND LOWER(Description) = 'none indicated'";

            if(bActive == true)
            {
                // Reactivating also stamps the current time as the entry date by inserting it
                // before WHERE, giving 'SET Active = ?Active , EntryDate = NOW() WHERE'. This
                // relies on WHERE appearing exactly once in the statement.
                strInstruction = strInstruction.Replace("WHERE", ", EntryDate = NOW() WHERE");
            }

            var parameters = new Dictionary<string, object>
            {
                { "?Active", bActive },
                { "?PatientId", nPatientId }
            };

            Client.Execute(strInstruction, parameters);
        }

        private void UpdateNoneIndicatedIfNeeded(int nPatientId)
        {
            // Row 0 holds the count of non-deleted rows that are active or described as none
            // indicated. Row 1 holds the count of active 'None Indicated' rows. Each query in the
            // UNION ALL is an ungrouped COUNT and yields one row, so Rows[1] exists whenever the
            // table is returned.
            DataTable dataTable = GetCountToUpdateNoneIndicatedIfNeeded(nPatientId);

            // A first count of 0 leaves everything unchanged.
            if (dataTable != null && dataTable.Rows.Count > 0 && Convert.ToInt32(dataTable.Rows[0][1]) > 0)
            {
                if (Convert.ToInt32(dataTable.Rows[0][1]) > 1) //There are other, active vitamins, supplements because this count is greater than the none indicated count
                {
                    if (Convert.ToInt32(dataTable.Rows[1][1]) > 0) //There is an active, none indicated vitamins, supplements
                    {
                        UpdateNoneIndicatedActive(nPatientId, false); //Set the none indicated to not active
                    }
                }
                else if (Convert.ToInt32(dataTable.Rows[1][1]) == 0) //There are no other, active vitamins, supplements and there is no active, none indicated vitamins, supplements
                {
                    UpdateNoneIndicatedActive(nPatientId, true); //Set the none indicated to active and update the entry date
                }
            }
        }

        private DataTable GetCountToUpdateNoneIndicatedIfNeeded(int nPatientId)
        {
            /*
                Run a query that returns 2 count rows
                One will contain the number of active or none indicated vitamins, supplements
                Another will contain a count of active, none indicated vitamins, supplements
            */

            const string strInstruction = @"SELECT 'VitaminsSupplements' AS Description, COUNT(Id) FROM ClinicalVitaminsSupplements WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND (Active = 1 OR LOWER(Description) = 'none indicated')
                           UNION ALL
                          SELECT 'VitaminsSupplements None Indicated Active' AS Description, COUNT(Id) FROM ClinicalVitaminsSupplements WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Active = 1 AND LOWER(Description) = 'none indicated'";

            var parameters = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId }
            };

            return Client.GetDataTable(strInstruction, parameters);
        }

        public void Delete(int nId, int nPatientId)
        {
            // This is a soft delete: the row stays in the table and is hidden from reads that
            // require DeletedUserId = 0.
            const string strInstruction = @"UPDATE ClinicalVitaminsSupplements SET DeletedDate = NOW(), DeletedUserId = ?DeletedUserId WHERE Id = ?Id";

            var parameters = new Dictionary<string, object>
            {
                { "?DeletedUserId", Client.LoggedUserId },
                { "?Id", nId }
            };

            Client.Execute(strInstruction, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitaminsSupplements, nId, (int)Actions.ActionDelete);

            // The deleted row no longer counts as most recent, so the 'Up to date' marker and the
            // 'None Indicated' state are recalculated from the rows that remain.
            UpdateUpToDateActive(nPatientId);

            UpdateNoneIndicatedIfNeeded(nPatientId);
        }

        public void DeleteByFullscriptTreatmentPlanId(string strFullscriptClinicId, string strFullscriptTreatmentPlanId, List<int> nClinicalVitaminsSupplementIds)
        {
            // Soft-deletes every row of the given Fullscript clinic and treatment plan whose Id is
            // not in the supplied list, so the listed rows are the ones kept.
            const string strInstruction = @"
                UPDATE ClinicalVitaminsSupplements SET 
                    DeletedDate = NOW(), 
                    DeletedUserId = ?DeletedUserId 
                WHERE FullscriptClinicId = ?FullscriptClinicId
                    AND FullscriptTreatmentPlanId = ?FullscriptTreatmentPlanId
                    AND Id NOT IN (??Id)";

            // The list is passed as a single value under the ??Id name that the NOT IN clause
            // refers to. No audit record or marker update follows this delete.
            var parameters = new Dictionary<string, object>
            {
                { "?DeletedUserId", Client.LoggedUserId },
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?FullscriptTreatmentPlanId", strFullscriptTreatmentPlanId },
                { "??Id", nClinicalVitaminsSupplementIds }
            };

            Client.Execute(strInstruction, parameters);
        }
    }
}
