/*
 * Builds the combo-box DataSet of enabled secondary ID types, sorted by code then description,
 * with each label formed as "Code: Description"; for example, code X and description Y give "X:
 * Y".
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class SecondaryIDType
    {
		public static DataSet GetForComboBox(this ISecondaryIDType obj)
		{
			return DataAccessCacheExtensions.ToDataSet(DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Code"]).ThenBy(row => row["Description"]).Select(row => new
			{
				SecondaryIdTypeId = Convert.ToInt32(row["SecondaryIdTypeId"]),
				Description = string.Format("{0}: {1}", row["Code"], row["Description"])
			}));
		}
	}
}
