/*
 * Extension methods on IPharmacies that read the cached pharmacy rows. Some shape the rows into
 * DataSets for a list view or a combo box. Others find one row by name, city and address, by
 * NCPDPID, by name, or by primary key. Each Get...Id or Get...ById wrapper calls its matching row
 * lookup and turns a missing row into 0, or into an empty string for the NCPDPID. The scans take
 * the first match in cache order.
 */
namespace JaltaLio.DataAccess.Cache {
	using System;
	using System.Data;
	using System.Linq;

	public static class Pharmacies {
		public static DataSet GetForListView(this IPharmacies obj, string strFilter) {
			// The filter is lowered once here, and each name is lowered before the test, so the
			// match ignores case. A null or empty filter keeps every row.
			if (!String.IsNullOrEmpty(strFilter)) {
				strFilter = strFilter.ToLower();
			}

			return (from row in obj.GetCacheDataRows().Where(row => {
				// This is a substring test: for example, the filter "MAIN" finds "Central Main
				// Pharmacy".
				return (String.IsNullOrEmpty(strFilter) || Convert.ToString(row["PharmName"]).ToLower().Contains(strFilter));
			}).OrderBy(row => row["PharmName"]).ThenBy(row => row["PharmCity"]).ThenBy(row => row["PharmLocation"])
					select new {
						code = Convert.ToInt32(row["PharmacyId"]),
						title = Convert.ToString(row["PharmName"]),
						title2 = "",
						title3 = "",
						title4 = "",
						title5 = "",
						title6 = Convert.ToString(row["PharmAddress"]),
						title7 = Convert.ToString(row["PharmCity"]),
						title8 = Convert.ToString(row["PharmLocation"]),
						title9 = "",
						title10 = "",
						title11 = Convert.ToString(row["PharmPhone"]),
						title12 = Convert.ToString(row["PharmFax"]),
						title13 = "",
					}).ToDataSet();
		}

		public static int GetIdByNameAndCity(this IPharmacies obj, string strPharmName, string strPharmCity, string strPharmAddress) {
			var row = obj.GetByNameAndCity(strPharmName, strPharmCity, strPharmAddress);

			if (row != null) {
				return Convert.ToInt32(row["PharmacyId"]);
			}		
			
			return 0;
		}

		public static DataRow GetByNameAndCity(this IPharmacies obj, string strPharmName, string strPharmCity, string strPharmAddress) {
			// All three fields must match exactly, including case. Unlike GetByName, disabled
			// pharmacies are not skipped.
			return obj.GetCacheDataRows().Where(
				row => Convert.ToString(row["PharmName"]) == strPharmName && Convert.ToString(row["PharmCity"]) == strPharmCity && Convert.ToString(row["PharmAddress"]) == strPharmAddress
			).FirstOrDefault();
		}

		public static DataSet GetForComboBox(this IPharmacies obj, int nPharmacyId) {
			return (from row in obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["PharmacyId"]) == nPharmacyId)
					select new {
						// Name joins the pharmacy name and the city, for example "Central,
						// Springfield".
						Id = Convert.ToInt32(row["PharmacyId"]),
						Name = string.Format("{0}, {1}",
							Convert.ToString(row["PharmName"]),
							Convert.ToString(row["PharmCity"])
						),
					}).ToDataSet();
		}

		public static int GetIdByNCPDPID(this IPharmacies obj, string strNCPDPID) {
			var row = obj.GetByNCPDPID(strNCPDPID);

			if (row != null) {
				return Convert.ToInt32(row["PharmacyId"]);
			}

			return 0;
		}

		public static DataRow GetByNCPDPID(this IPharmacies obj, string strNCPDPID) {
			return obj.GetCacheDataRows().Where(
				 row => Convert.ToString(row["NCPDPID"]) == strNCPDPID
			 ).FirstOrDefault();
		}

		public static DataRow GetById(this IPharmacies obj, int id) {
			var table = obj.GetCacheDataTable();

			if (table != null && table.Rows.Count > 0) {
				// Rows.Find searches on the primary key, so the cached table must have one. It
				// returns null when no row has this id.
				return table.Rows.Find(id);
			}
			
			return null;
		}

		public static string GetNCPDPIDById(this IPharmacies obj, int id) {
			var row = obj.GetById(id);

			if(row != null) {
				return Convert.ToString(row["NCPDPID"]);
			}

			return "";
		}

		public static int GetIdByName(this IPharmacies obj, string strPharmName) {
			var row = obj.GetByName(strPharmName);

			if (row != null) {
				return Convert.ToInt32(row["PharmacyId"]);
			}

			return 0;
		}

		public static DataRow GetByName(this IPharmacies obj, string strPharmName) {
			// Disabled pharmacies are skipped here, so a disabled name gives null and GetIdByName
			// returns 0.
			return obj.GetCacheDataRows().Where(
				row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["PharmName"]) == strPharmName
			).FirstOrDefault();
		}
	}
}
