/*
 * Lists the document template ids linked to one package from the cached link rows. The ids are
 * sorted ascending and returned as integers. The list is empty when the package has no links.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class PackageDocumentTemplates
    {
        public static List<int> GetDocumentTemplateIdByPackageId(this IPackageDocumentTemplates obj, int nPackageId)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["PackageId"]) == nPackageId
                    orderby row["DocumentTemplateId"]
                    select Convert.ToInt32(row["DocumentTemplateId"])).ToList();
        }
    }
}
