/*
 * Extension methods on IUserProviders that answer provider questions for a user from cached data
 * rows. Most methods first call GetProviderIdsByUserId to collect the provider ids linked to the
 * user in this object's own cached rows. They then filter the cached rows of obj.Client.Providers
 * against that list, order them by provider name and project id/name pairs into a DataSet.
 * GetUniqueProviders given a non-blank name skips the user lookup and matches by name instead.
 */
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class UserProviders {
        /// <summary>
        /// Returns only providers assigned to the user; bShowDisabled true also keeps providers
        /// whose "disabled" column is true.
        /// </summary>
        public static System.Data.DataSet GetMainProvidersByUserId(this IUserProviders obj,  int nUserId, bool bShowDisabled) {
            var listProviderIds = GetProviderIdsByUserId(obj, nUserId);              
            return DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                .Where((row) => {
                    // Example: the user is assigned ids {3, 7} and provider 7 is disabled; with
                    // bShowDisabled false only provider 3 passes.
                    return (bShowDisabled || !Convert.ToBoolean(row["disabled"])) && listProviderIds.Contains(Convert.ToInt32(row["providerid"]));
                })
                .OrderBy(row => row["provider"])
                .Select(row => new { ProviderId = Convert.ToInt32(row["providerid"]), Provider = Convert.ToString(row["provider"]) })
                .ToDataSet();
        }

        /// <summary>
        /// bAssigned true returns the user's assigned providers; false returns the complement,
        /// every cached provider not linked to the user. Disabled providers are not filtered in
        /// either case.
        /// </summary>
        public static System.Data.DataSet GetByUserId(this IUserProviders obj, int nUserId, bool bAssigned) {
            var listProviderIds = GetProviderIdsByUserId(obj, nUserId);
            return DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                .Where((row) => {
                    return bAssigned ? listProviderIds.Contains(Convert.ToInt32(row["providerid"])) : !listProviderIds.Contains(Convert.ToInt32(row["providerid"]));
                })
                .OrderBy(row => row["provider"])
                .Select(row => new { ProviderId = Convert.ToInt32(row["providerid"]), Provider = Convert.ToString(row["provider"]) })
                .ToDataSet();
        }

        /// <summary>
        /// The result columns are ordered Provider then ProviderId, the reverse of the other
        /// methods.
        /// </summary>
        public static System.Data.DataSet GetUniqueProviders(this IUserProviders obj, int nUserId, string strProvider) {
            if (strProvider != null && strProvider.Trim().Length > 0)
            {
                return DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    .Where((row) => {
                        // A non-blank name ignores nUserId and returns enabled providers whose
                        // name equals strProvider exactly. The name is compared as passed,
                        // untrimmed and case-sensitive, so " Acme" does not match "Acme".
                        return !Convert.ToBoolean(row["Disabled"]) && Convert.ToString(row["Provider"]) == strProvider;
                    })
                     .OrderBy(row => row["provider"])
                    .Select(row => new { Provider = Convert.ToString(row["provider"]), ProviderId = Convert.ToInt32(row["providerid"]) })
                    .ToDataSet();
            }
            else
            {
                // A null or whitespace-only name falls back to the enabled providers assigned to
                // the user.
                var listProviderIds = GetProviderIdsByUserId(obj, nUserId);

                return DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    .Where((row) => {
                        return !Convert.ToBoolean(row["Disabled"]) && listProviderIds.Contains(Convert.ToInt32(row["providerid"]));
                    })
                     .OrderBy(row => row["provider"])
                    .Select(row => new { Provider = Convert.ToString(row["provider"]), ProviderId = Convert.ToInt32(row["providerid"]) })
                    .ToDataSet();
            }
        }

        /// <summary>
        /// True only when nProviderId is in the user's assigned list and also exists among the
        /// cached provider rows. The disabled flag is not checked.
        /// </summary>
        public static bool IsMyProvider(this IUserProviders obj, int nUserId, int nProviderId) {
            var listProviderIds = GetProviderIdsByUserId(obj, nUserId);

            var res = DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                .Where(row => {
                    return listProviderIds.Contains(Convert.ToInt32(row["providerid"])) && Convert.ToInt32(row["providerid"]) == nProviderId;
                })
                .OrderBy(row => row["provider"])
                .ToDataTable();

            // Returns false when no row matched, and also when ToDataTable gives back null.
            return res != null && res.Rows.Count > 0;
        }

        /// <summary>
        /// Reads the user-provider link rows and keeps duplicate ids. A user with no links yields
        /// an empty list, so the assigned-only queries return no rows for that user.
        /// </summary>
        private static List<int> GetProviderIdsByUserId(this IUserProviders obj, int nUserId) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                    .Where(row => Convert.ToInt32(row["UserId"]) == nUserId)
                    .Select(row => Convert.ToInt32(row["ProviderId"]))
                    .ToList();
        }
    }
}
