/*
 * Selects enabled cached chart rows for one sex whose charttype equals either of two given types.
 * It returns their filename, charttype and the chartX/chartY and valueX/valueY integers as a
 * DataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Charts
    {
        
        public static DataSet GetBySexAndChartType(this ICharts obj, string sex, string chartType1, string chartType2)
        {
            // No sort is applied, so rows keep the order GetCacheDataRows yields; passing the same
            // value as both chart types filters on that one type.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["sex"]) == sex && (Convert.ToString(row["charttype"]) == chartType1 || Convert.ToString(row["charttype"]) == chartType2) && !Convert.ToBoolean(row["disabled"]))
                .Select(row => new
                {
                    filename = Convert.ToString(row["filename"]),
                    charttype = Convert.ToString(row["charttype"]),
                    chartX1 = Convert.ToInt32(row["chartX1"]),
                    chartY1 = Convert.ToInt32(row["chartY1"]),
                    chartX2 = Convert.ToInt32(row["chartX2"]),
                    chartY2 = Convert.ToInt32(row["chartY2"]),
                    valueX1 = Convert.ToInt32(row["valueX1"]),
                    valueY1 = Convert.ToInt32(row["valueY1"]),
                    valueX2 = Convert.ToInt32(row["valueX2"]),
                    valueY2 = Convert.ToInt32(row["valueY2"])
                }).ToDataSet();
        }
        
    }
}
