/*
 * Keeps a local copy of drug rows in MedicationsFromPrescribeService. GetIdsById reads the stored
 * DrugIDs in pages ordered by id. Insert writes one drug row at a time with REPLACE, so the same
 * method both adds new drugs and overwrites ones already stored. Neither method touches the data
 * set cache or the cache client.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class MedicationsFromPrescribeService : DataAccessObject, IMedicationsFromPrescribeService
    {
        /// <summary>
        /// Keyset paging: pass the last DrugID of the previous page to get the next one. For stored
        /// ids 3, 5, 9 and 12, a call with 5 and 2 returns [9, 12]; the next call with 12 returns
        /// an empty array, which marks the end.
        /// </summary>
        public int[] GetIdsById(int nLastMedicationId, int maxItems)
        {
            var drugIds = new List<int>();
            // The strict > leaves out the id passed in, and ORDER BY makes LIMIT keep the lowest
            // ids first; a maxItems of 0 yields no rows, and starting from 0 reaches every
            // positive id.
            const string strProc = "SELECT DrugID FROM MedicationsFromPrescribeService WHERE DrugID > ?nLastId ORDER BY DrugID LIMIT ?maxItems";

            Dictionary<string, object> parameters = new Dictionary<string, object>
        {
                { "?nLastId", nLastMedicationId },
                { "?maxItems", maxItems },
            };

            var dataSet = Client.GetDataSet(strProc, parameters);
            // A null data set or one without tables gives an empty array, the same result as no
            // matching rows.
            if (dataSet != null && dataSet.Tables.Count >0)
            {
                foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                {
                    // Rows with a NULL DrugID fail the > test in SQL, so no DBNull reaches
                    // Convert.ToInt32 here.
                    drugIds.Add(Convert.ToInt32(row["DrugID"]));
                }
            }

            return drugIds.ToArray();
        }
        /// <summary>
        /// The name prefixes do not always match the types: strDrugSubID1 and strFormularyDrugID
        /// are nullable ints, and dtTouchDate is a string. Each value goes into the parameter
        /// dictionary as passed, with no conversion here.
        /// </summary>
        public void Insert(
            int nDrugID,
            int? strDrugSubID1,
            string strDrugName,
            string bDrugNameActive,
            int? nDrugRouteID,
            int? nDrugDosageFormID,
            string strStrength,
            string strStrengthUOM,
            string strRoute, string strDosageForm,
            string strGenericName,
            string strDosageFormOverride,
            string strDeaClassCode,
            string strDeaClassDescription,
            string strDeaMultiSourceCode,
            string strDeaMultiSourceDescription,
            string strDeaGenericNamedCode,
            string strDeaGenericNamedDescription,
            string strDeaLegendCode,
            string strDeaLegendDescription,
            string strGenericDeaGenericNamedCode,
            string strTheraputicCategory,
            string strDrugInfo,
            string strGenericDrugNameOverride,
            int? strFormularyDrugID,
            string strManufacturer,
            string strStatus,
            string dtTouchDate,
            string strDrugTypeID)
        {
            // REPLACE deletes any stored row with the same primary or unique key before inserting.
            // A call whose key matches a stored row therefore overwrites that whole row, and any
            // column not listed here gets its default rather than keeping its old value.
            const string strProc = "REPLACE MedicationsFromPrescribeService (\r\n" +
                            "                            DrugID, DrugSubID1, DrugNameID, DrugName, DrugNameActive, DrugRouteID, DrugDosageFormID, \r\n" +
                            "                            Strength, StrengthUOM, Route, DosageForm, GenericName, DosageFormOverride, DeaClassCode, DeaClassDescription, \r\n" +
                            "                            DeaMultiSourceCode, DeaMultiSourceDescription, DeaGenericNamedCode, DeaGenericNamedDescription, \r\n" +
                            "                            DeaLegendCode, DeaLegendDescription, GenericDeaGenericNamedCode, TheraputicCategory, DrugInfo, \r\n" +
                            "                            GenericDrugNameOverride, FormularyDrugID, Manufacturer, Status, TouchDate, DrugTypeID)\r\n" +
                            "                    VALUES (\r\n" +
                            "                            ?DrugID, ?DrugSubID1, ?DrugNameID, ?DrugName, ?DrugNameActive, ?DrugRouteID, ?DrugDosageFormID, \r\n" +
                            "                            ?Strength, ?StrengthUOM, ?Route, ?DosageForm, ?GenericName, ?DosageFormOverride, ?DeaClassCode, ?DeaClassDescription, \r\n" +
                            "                            ?DeaMultiSourceCode, ?DeaMultiSourceDescription, ?DeaGenericNamedCode, ?DeaGenericNamedDescription, \r\n" +
                            "                            ?DeaLegendCode, ?DeaLegendDescription, ?GenericDeaGenericNamedCode, ?TheraputicCategory, ?DrugInfo, \r\n" +
                            "                            ?GenericDrugNameOverride, ?FormularyDrugID, ?Manufacturer, ?Status, ?TouchDate, ?DrugTypeID)";

            // Each of the thirty placeholders in strProc has a key here with the same name; a
            // column added to the statement needs an entry here too.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?DrugID", nDrugID},
                { "?DrugSubID1", strDrugSubID1 },
                { "?DrugNameID", strDrugName },
                { "?DrugName", strDrugName },
                { "?DrugNameActive", bDrugNameActive },
                { "?DrugRouteID", nDrugRouteID },
                { "?DrugDosageFormID", nDrugDosageFormID },
                { "?Strength", strStrength },
                { "?StrengthUOM", strStrengthUOM },
                { "?Route", strRoute },
                { "?DosageForm", strDosageForm },
                { "?GenericName", strGenericName },
                { "?DosageFormOverride", strDosageFormOverride },
                { "?DeaClassCode", strDeaClassCode },
                { "?DeaClassDescription", strDeaClassDescription },
                { "?DeaMultiSourceCode", strDeaMultiSourceCode },
                { "?DeaMultiSourceDescription", strDeaMultiSourceDescription },
                { "?DeaGenericNamedCode", strDeaGenericNamedCode },
                { "?DeaGenericNamedDescription", strDeaGenericNamedDescription },
                { "?DeaLegendCode", strDeaLegendCode },
                { "?DeaLegendDescription", strDeaLegendDescription },
                { "?GenericDeaGenericNamedCode", strGenericDeaGenericNamedCode },
                { "?TheraputicCategory", strTheraputicCategory },
                { "?DrugInfo", strDrugInfo },
                { "?GenericDrugNameOverride", strGenericDrugNameOverride },
                { "?FormularyDrugID", strFormularyDrugID },
                { "?Manufacturer", strManufacturer },
                { "?Status", strStatus },
                { "?TouchDate", dtTouchDate },
                { "?DrugTypeID", strDrugTypeID },
            };

            // The result of Execute is discarded, so the caller learns nothing of whether a row
            // was added or replaced.
            Client.Execute(strProc, parameters);
        }
    }
}
