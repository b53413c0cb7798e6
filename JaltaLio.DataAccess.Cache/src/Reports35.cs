/*
 * Serves report definitions from the cache as extension methods on IReports35. It covers list and
 * combo-box DataSets, single-row lookups by id, name, or name and type, and scalar helpers that
 * return 0 or "" when no row matches. Rows with an empty ReportName are left out of every list.
 * GetNewName builds on GetIdByName to find a report name not yet in use.
 */
using System;
using System.Data;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class Reports35
	{
		/// <summary>
		/// Disabled reports are included and flagged. ReportType maps to a category label, and any
		/// code without one, such as 10, shows as "Unknown Type - 10".
		/// </summary>
		public static DataSet GetForListView(this IReports35 obj)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToString(row["ReportName"]) != "")
				.OrderBy(row => row["ReportName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["ReportId"]),
					Name = Convert.ToString(row["ReportName"]),
					Type = Convert.ToInt32(row["ReportType"]) == 1 ? "Patient" :
						   Convert.ToInt32(row["ReportType"]) == 2 ? "Treatment Pathways" :
						   Convert.ToInt32(row["ReportType"]) == 3 ? "Scheduling" :
						   Convert.ToInt32(row["ReportType"]) == 4 ? "Marketing" :
						   Convert.ToInt32(row["ReportType"]) == 5 ? "Inventory" :
						   Convert.ToInt32(row["ReportType"]) == 6 ? "Clinical" :
						   Convert.ToInt32(row["ReportType"]) == 7 ? "Data Tables" :
						   Convert.ToInt32(row["ReportType"]) == 8 ? "Financial" :
						   Convert.ToInt32(row["ReportType"]) == 9 ? "Custom" :
						   Convert.ToInt32(row["ReportType"]) == 11 ? "Insurance" :
						   $"Unknown Type - {Convert.ToInt32(row["ReportType"])}",
					Disabled = Convert.ToBoolean(row["Disabled"])
				})
				.ToDataSet();
		}
 
		public static DataSet GetForComboBox(this IReports35 obj, int nReportType)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["ReportName"]) != "" && Convert.ToInt32(row["ReportType"]) == nReportType)
				.OrderBy(row => row["ReportName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["ReportId"]),
					Name = Convert.ToString(row["ReportName"])
				})
				.ToDataSet();
		}

		/// <summary>
		/// Works like the previous overload but also keeps only ids found in reportIds.
		/// </summary>
		public static DataSet GetForComboBox(this IReports35 obj, int nReportType, int[] reportIds)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => 
					!Convert.ToBoolean(row["Disabled"]) 
					&& Convert.ToString(row["ReportName"]) != "" 
					&& Convert.ToInt32(row["ReportType"]) == nReportType 
					&& reportIds.Contains(Convert.ToInt32(row["ReportId"])))
				.OrderBy(row => row["ReportName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["ReportId"]),
					Name = Convert.ToString(row["ReportName"])
				}).ToDataSet();
		}

		/// <summary>
		/// Looks up the row by primary key through Rows.Find, giving null for a missing or empty
		/// table or an unknown id.
		/// </summary>
		public static DataRow GetById(this IReports35 obj, int id)
		{
			DataTable data = DataAccessCacheObject.GetCacheDataTable(obj);
			if (data != null && data.Rows.Count > 0)
			{
				return data.Rows.Find(id);
			}
 
			return null;
		}
 
		/// <summary>
		/// Returns the first row with exactly that name, whatever its type or disabled state, or
		/// null.
		/// </summary>
		public static DataRow GetByName(this IReports35 obj, string name)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToString(row["reportname"]) == name)
				.FirstOrDefault();
		}
 
		public static DataRow GetByNameAndType(this IReports35 obj, string name, int type)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row => Convert.ToString(row["reportname"]) == name && Convert.ToInt32(row["reporttype"]) == type)
				.FirstOrDefault();
		}
 
		/// <summary>
		/// 0 means no report has that name, and GetNewName relies on this.
		/// </summary>
		public static int GetIdByName(this IReports35 obj, string name)
		{
			DataRow row = GetByName(obj, name);
			if (row != null)
			{
				return Convert.ToInt32(row["reportid"]);
			}
 
			return 0;
		}
 
		public static int GetIdByNameAndType(this IReports35 obj, string name, int type)
		{
			DataRow row = GetByNameAndType(obj, name, type);
			if (row != null)
			{
				return Convert.ToInt32(row["reportid"]);
			}
 
			return 0;
		}
 
		public static int GetSubTypeById(this IReports35 obj, int id)
		{
			DataRow row = GetById(obj, id);
			if (row != null)
			{
				return Convert.ToInt32(row["reportsubtype"]);
			}
 
			return 0;
		}
 
		public static string GetNameById(this IReports35 obj, int id)
		{
			DataRow row = GetById(obj, id);
			if (row != null)
			{
				return Convert.ToString(row["reportname"]);
			}
 
			return "";
		}
 
		/// <summary>
		/// Appends a counter starting at 0 until no report has the name: if "Sales" and "Sales (0)"
		/// exist, the result is "Sales (1)". A name held by a report whose id is 0 counts as free,
		/// since only ids above 0 mean taken.
		/// </summary>
		public static string GetNewName(this IReports35 obj, string strName)
		{
			int i = 0;
			string strNewName = strName;
			while (GetIdByName(obj, strNewName) > 0)
			{
				strNewName = strName + " (" + i++ + ")";
			}
			return strNewName;
		}
	}
}
