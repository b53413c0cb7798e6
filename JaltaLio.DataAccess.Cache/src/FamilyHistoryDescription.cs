/*
 * Extension methods expose cached family history description rows as display data sets and as a
 * full table, and they look up an id from a label or a label from an id. GetDescriptionById goes
 * through GetById, while the other methods read the cached rows directly.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
	public static class FamilyHistoryDescription
	{
		public static DataSet GetForListView(this IFamilyHistoryDescription obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Label"])
						select new
						{
							Id = Convert.ToInt32(row["familyhistorydescriptionid"]),
							Label = Convert.ToString(row["label"]),
							Disabled = Convert.ToBoolean(row["disabled"]),
							SNOMED = Convert.ToString(row["snomed"]),
							SyncToMPN = Convert.ToBoolean(row["synctompn"]),
						};
			return query.ToDataSet();
		}
		public static DataSet GetForComboBox(this IFamilyHistoryDescription obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Label"])
						select new
						{
							Id = Convert.ToInt32(row["familyhistorydescriptionid"]),
							Label = Convert.ToString(row["label"]),
						};
			return query.ToDataSet();
		}
		public static DataRow GetById(this IFamilyHistoryDescription obj, int id)
		{
			var dt = DataAccessCacheObject.GetCacheDataTable(obj);
			if (dt != null && dt.Rows.Count > 0)
				return dt.Rows.Find(id);
			return null;
		}
		public static string GetDescriptionById(this IFamilyHistoryDescription obj, int id)
		{
			// An unknown id, or a missing or empty table, gives an empty string rather than null.
			var row = obj.GetById(id);
			if (row != null)
				return Convert.ToString(row["label"]);
			return string.Empty;
		}
		public static DataTable GetAll(this IFamilyHistoryDescription obj)
		{
			// Rows are passed on whole rather than projected to a few fields, sorted by label.
			return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["label"]).ToDataTable();
		}
		public static int GetIdByDescription(this IFamilyHistoryDescription obj, string strDescription)
		{
			// The match is exact and case-sensitive. With no match FirstOrDefault gives 0, and
			// with duplicate labels the first row in cache order wins.
			return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
					where Convert.ToString(row["label"]) == strDescription
					select Convert.ToInt32(row["familyhistorydescriptionid"])).FirstOrDefault();
		}
	}
}
