using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TreatmentStage
    {
        /// <summary>
        /// With bShowDisabled false, only enabled stages remain. Here disabled comes back as a
        /// bool, not as "yes"/"no" text.
        /// </summary>
        public static DataSet GetForListView(this ITreatmentStage obj, bool bShowDisabled)
        {
            return
                obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Label"]).Select(row => new
                {
                    treatmentStageId = Convert.ToInt32(row["treatmentstageid"]),
                    label = Convert.ToString(row["label"]),
                    name = Convert.ToString(row["name"]),
                    disabled = Convert.ToBoolean(row["disabled"])
                }).
                ToDataSet();
        }

        public static DataSet GetForComboBox(this ITreatmentStage obj)
        {
            return
                obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Label"]).Select(row => new
                {
                    treatmentStageId = Convert.ToInt32(row["treatmentstageid"]),
                    label = Convert.ToString(row["label"])
                }).
                ToDataSet();
        }

        /// <summary>
        /// Also keeps the stage whose id is passed, even if it is disabled, so a stage that is
        /// already chosen still appears in the list.
        /// </summary>
        public static DataSet GetForComboBoxById(this ITreatmentStage obj, int nTreatmentStageId)
        {
            return
                obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"]) || Convert.ToInt32(row["TreatmentStageId"]) == nTreatmentStageId).OrderBy(row => row["Label"]).Select(row => new
                {
                    treatmentStageId = Convert.ToInt32(row["treatmentstageid"]),
                    label = Convert.ToString(row["label"])
                }).
                ToDataSet();
        }

        public static DataRow GetById(this ITreatmentStage obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            // Find needs a primary key on the cached table. A null or empty table gives null
            // without calling Find.
            if ((table != null) && (table.Rows.Count > 0))
                return table.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// A disabled stage counts as not existing, so this returns false for it.
        /// </summary>
        public static bool ExistsById(this ITreatmentStage obj, int nTreatmentStageId)
        {
            return
                (from row in obj.GetCacheDataRows()
                 where !Convert.ToBoolean(row["Disabled"]) && Convert.ToInt32(row["TreatmentStageId"]) == nTreatmentStageId
                       select Convert.ToInt32(row["TreatmentStageId"])).Count() > 0;
        }
    }
}
