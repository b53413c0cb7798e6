/*
 * Returns the phone tree day rows whose deleteduserid is 0, as a DataSet of Dayweek and Beforeday
 * values.
 */
namespace JaltaLio.DataAccess.Cache {
	using System;
	using System.Data;
	using System.Linq;

	public static class PhoneTreeDays {
		public static DataSet GetPhoneTreeDays(this IPhoneTreeDays obj) {
			return (from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["deleteduserid"]) == 0)
					select new {
						Dayweek = Convert.ToString(row["Dayweek"]),
						Beforeday = Convert.ToInt32(row["Beforeday"])
					}).ToDataSet();
		}
	}
}
