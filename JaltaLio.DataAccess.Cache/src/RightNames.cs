/*
 * Builds the list of right names from the cached rows, hiding rights that do not apply.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
 
namespace JaltaLio.DataAccess.Cache
{
	public static class RightNames
	{
		/// <summary>
		/// When roles is true, rights flagged NotAvailableForRoles are hidden. Each feature flag
		/// that is false hides the rights with the exact names checked for it; for example,
		/// bEnableTimeClock false hides "Back Office - Time Clock". Rights that pass these checks
		/// are sorted by RightName.
		/// </summary>
		public static DataSet GetForListView(this IRightNames obj, bool roles, bool bIsNewLookNowEnabled, bool bCompassIntegration, bool bEnableTimeClock, bool bHasSmsService)
		{
			return DataAccessCacheObject.GetCacheDataRows(obj)
				.Where(row =>
					!(roles && Convert.ToBoolean(row["NotAvailableForRoles"]))
						&& (bIsNewLookNowEnabled || (Convert.ToString(row["rightname"]) != "Workflow - Document Workflow - New Look Now" && Convert.ToString(row["rightname"]) != "Patients - Patient Documents - New Look Now Quick Order"))
						&& (bCompassIntegration || Convert.ToString(row["rightname"]) != "Back Office - People / Places - Insurance Plans")
						&& (bEnableTimeClock || Convert.ToString(row["rightname"]) != "Back Office - Time Clock" )
						&& (bHasSmsService || Convert.ToString(row["rightname"]) != "Workflow - Task List - Incoming Text Messaging" )
				)
				.OrderBy(row => row["RightName"])
				.Select(row => new
				{
					id = Convert.ToInt32(row["rightnameid"]),
					Name = Convert.ToString(row["rightname"])
				})
				.ToDataSet();
		}
	}
}
