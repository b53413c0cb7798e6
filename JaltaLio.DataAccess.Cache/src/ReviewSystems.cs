/*
 * Lists review systems from the cache sorted by SystemName, with disabled ones included and
 * flagged. It also finds one by id through the cached table's primary key, returning null when the
 * table is missing or empty or has no such row.
 */
using System;
using System.Data;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class ReviewSystems
	{
		public static DataSet GetForListView(this IReviewSystems obj)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.OrderBy(row => row["SystemName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["reviewsystemid"]),
					Name = Convert.ToString(row["systemname"]),
					Disabled = Convert.ToBoolean(row["disabled"])
				})
				.ToDataSet();
		}
 
		public static DataRow GetById(this IReviewSystems obj, int id)
		{
			DataTable data = DataAccessCacheObject.GetCacheDataTable(obj);
			if (data != null && data.Rows.Count > 0)
			{
				return data.Rows.Find(id);
			}
 
			return null;
		}
	}
}
