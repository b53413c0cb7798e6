/*
 * Builds the patient alert list view from the cached rows. It hides alerts whose name contains
 * "Pathology", renames two stored names for display, and copies the results into a DataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class PatientAlert
    {
        public static DataSet GetForListView(this IPatientAlert obj)
        {
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToString(row["PatientAlertName"]).Contains("Pathology")
                    orderby row["PatientAlertName"]
                    select new
                    {
                        id = Convert.ToInt32(row["PatientAlertId"]),
                        name = Convert.ToString(row["PatientAlertName"]) == "diagnoses" ? "Problem List/Diagnosis" : (Convert.ToString(row["PatientAlertName"]) == "problem list" ? "Medical History" : Convert.ToString(row["PatientAlertName"])),
                        disabled = Convert.ToBoolean(row["PatientAlertCheck"])
                    }).ToDataSet();
        }
    }
}
