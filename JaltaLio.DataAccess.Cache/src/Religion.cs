/*
 * Supplies the religion combo box: enabled cached religion rows, sorted by Name and projected to
 * id and Name pairs in a DataSet.
 */
using System;
using System.Data;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class Religion
	{
		public static DataSet GetForComboBox(this IReligion obj)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => !Convert.ToBoolean(row["Disabled"]))
				.OrderBy(row => row["Name"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["ReligionId"]),
					Name = Convert.ToString(row["Name"])
				})
				.ToDataSet();
		}
	}
}
