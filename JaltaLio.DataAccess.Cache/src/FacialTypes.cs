/*
 * Extension methods turn cached facial type rows into data sets for a list view (all rows, by
 * label) or a combo box (only rows not disabled, by label), and look up one row by key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
	public static class FacialTypes
	{
		public static DataSet GetForListView(this IFacialTypes obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Label"])
						select new
						{
							FacialTypeId = Convert.ToInt32(row["facialtypeid"]),
							Label = Convert.ToString(row["label"]),
							Disabled = Convert.ToBoolean(row["disabled"]),
						};
			return query.ToDataSet();
		}
		public static DataSet GetForComboBox(this IFacialTypes obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["Label"])
						select new
						{
							FacialTypeId = Convert.ToInt32(row["facialtypeid"]),
							Label = Convert.ToString(row["label"]),
						};
			return query.ToDataSet();
		}
		public static DataRow GetById(this IFacialTypes obj, int id)
		{
			// Find needs a primary key on the table and gives null for an unknown id, the same
			// result as a missing or empty table.
			var dt = DataAccessCacheObject.GetCacheDataTable(obj);
			if (dt != null && dt.Rows.Count > 0)
				return dt.Rows.Find(id);
			return null;
		}
	}
}
