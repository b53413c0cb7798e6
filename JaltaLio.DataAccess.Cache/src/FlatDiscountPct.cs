/*
 * Extension methods shape cached flat discount percentage rows for display and lookup, sorting by
 * the percentage value rather than by a label. Labels are built from that value, and
 * GetDiscountById reads the percentage through GetById.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
	public static class FlatDiscountPct
	{
		public static DataSet GetForListView(this IFlatDiscountPct obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["DiscountPct"])
						select new
						{
							DiscountPctId = Convert.ToInt32(row["discountpctid"]),
							Label = string.Format("{0}%", Convert.ToString(row["discountpct"])),
							Disabled = Convert.ToBoolean(row["disabled"]),
						};
			return query.ToDataSet();
		}
		public static DataSet GetForComboBox(this IFlatDiscountPct obj)
		{
			var query = from row in DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["DiscountPct"])
						select new
						{
							DiscountPctId = Convert.ToInt32(row["discountpctid"]),
							Label = string.Format("{0}%", Convert.ToString(row["discountpct"])),
						};
			return query.ToDataSet();
		}
		public static DataRow GetById(this IFlatDiscountPct obj, int id)
		{
			var dt = DataAccessCacheObject.GetCacheDataTable(obj);
			if (dt != null && dt.Rows.Count > 0)
				return dt.Rows.Find(id);
			return null;
		}
		public static double GetDiscountById(this IFlatDiscountPct obj, int id)
		{
			var row = obj.GetById(id);
			// An unknown id returns 0, so a missing entry reads the same as no discount.
			if (row != null)
				return Convert.ToDouble(row["discountpct"]);
			return 0;
		}
	}
}
