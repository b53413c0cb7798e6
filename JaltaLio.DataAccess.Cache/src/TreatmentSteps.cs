/*
 * Looks up cached treatment-step rows, by primary key or by exact name, and shapes them into
 * id/text records for list and combo controls, which ToDataSet turns into a DataSet. The list-view
 * projection calls getTreatmentStepType to turn each row's numeric steptype into a display label,
 * so both rely on the same 0–19 code table. Every method reads whatever the ITreatmentSteps cache
 * currently returns and writes nothing back.
 */
using System.Data;
using System.Linq;
using System;

namespace JaltaLio.DataAccess.Cache
{
    public static class TreatmentSteps
    {
        public static DataRow GetById(this ITreatmentSteps obj, int id)
        {
            // Rows.Find searches by the table's primary key, so the cached table must have one. A
            // null or empty table short-circuits to null, and an id with no matching row also
            // yields null.
            var dtResults = obj.GetCacheDataTable();
            if (dtResults != null && dtResults.Rows.Count > 0)
            {
                return dtResults.Rows.Find(id);
            }
            return null;
        }

        public static DataRow GetByName(this ITreatmentSteps obj, string strStepName)
        {
            // The match is an ordinal, case-sensitive string equality on stepname. When several
            // rows share the name, the first in cache order wins, and no match returns null.
            var dtResults = obj.GetCacheDataRows().Where(row => Convert.ToString(row["stepname"]) == strStepName);
            return dtResults.FirstOrDefault();
        }

        /// <summary>
        /// For ListView Population.
        /// </summary>
        public static DataSet GetForListView(this ITreatmentSteps obj, bool bShowDisabled)
        {
            // With bShowDisabled true, every row passes and disabled ones come through flagged by
            // strikeout. With false they are dropped, so strikeout is false on every record. The
            // query is deferred and only runs when ToDataSet enumerates it.
            var rowResults = obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"]))
                                               .OrderBy(row => row["StepName"])
                                               .Select(row => new
                                               {
                                                   id = Convert.ToInt32(row["treatmentstepid"]),
                                                   text = Convert.ToString(row["stepname"]),
                                                   subitem = obj.getTreatmentStepType(Convert.ToInt32(row["steptype"])),
                                                   strikeout = Convert.ToBoolean(row["Disabled"])
                                               });
            return rowResults.ToDataSet();
        }

        /// <summary>
        /// For ComboBox Population.
        /// </summary>
        public static DataSet GetForComboBox(this ITreatmentSteps obj)
        {
            // Unlike GetForListView there is no switch: disabled steps are always excluded, and
            // only id and text are projected.
            var rowResults = obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]))
                                               .OrderBy(row => row["StepName"])
                                               .Select(row => new
                                               {
                                                   id = Convert.ToInt32(row["treatmentstepid"]),
                                                   text = Convert.ToString(row["stepname"])
                                               });
            return rowResults.ToDataSet();
        }


        public static string getTreatmentStepType(this ITreatmentSteps obj, int nStepType)
        {
            // Codes 0 through 19 have fixed labels; for example, steptype 7 gives "Schedule Next
            // Appointment". Any other value, such as 20 or -1, falls through to "Unknown" rather
            // than throwing.
            switch (nStepType)
            {
                case 0:
                    return "Manual Step";
                case 1:
                    return "Print Check-In Documents";
                case 2:
                    return "Give Educational Handouts";
                case 3:
                    return "Print Check-Out Documents";
                case 4:
                    return "Prescribe Medications";
                case 5:
                    return "Create Encounter Note";
                case 6:
                    return "Create Referral Letter";
                case 7:
                    return "Schedule Next Appointment";
                case 8:
                    return "Schedule Procedure Date";
                case 9:
                    return "Print Treatment Pathway Documents";
                case 10:
                    return "Print Quote Documents";
                case 11:
                    return "Create Email Document";
                case 12:
                    return "Email Check-In Documents";
                case 13:
                    return "Email Treatment Pathway Documents";
                case 14:
                    return "Email Quote Documents";
                case 15:
                    return "Create Consent Forms";
                case 16:
                    return "Email Clinical Summary";
                case 17:
                    return "MxRelease Clinical Summary";
                case 18:
                    return "Send Text";
                case 19:
                    return "Send Cancellation Email";
                default:
                    return "Unknown";
            }
        }
    }
}
