/*
 * Stores packages and their cost settings. Get returns the whole table through the named data set
 * "Packages", and GetPackageNameById runs a direct query for one name. Every write runs its
 * statement through Client, then refreshes the named data set and clears the cache entry of the
 * same name. The three update methods overwrite progressively larger sets of columns, each
 * including the name and description. A caller's choice of method therefore decides which cost
 * fields stay as they are.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Packages : DataAccessObject, IPackages
    {
        #region IPackages Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("Packages");
        }

        /// <summary>
        /// Creates a package with only its type and name. Description and the cost columns get
        /// whatever the table supplies until one of the update methods sets them. Returns whatever
        /// Client.Execute reports.
        /// </summary>
        public int Insert(int nPackageType, string strPackageName)
        {
            string sQuery = "INSERT INTO Packages (PackageType, PackageName) VALUES (?packagetype,?name)";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                    {
                                                        {"?packagetype", nPackageType},
                                                        {"?name", strPackageName}
                                                    };

            int nResult = Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("Packages");
            Client.CacheClient?.ClearCache("Packages");
            return nResult;
        }

        /// <summary>
        /// Name and description are always written together, so a caller that wants to keep one
        /// must pass its current value. The cost settings are not touched.
        /// </summary>
        public void Update(int nPackageId, string strName, string strDescription)
        {
            string sQuery = "UPDATE Packages SET PackageName=?name, Description=?description WHERE PackageId=?id";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                    {
                                                        {"?name", strName},
                                                        {"?description", strDescription},
                                                        {"?id", nPackageId}
                                                    };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("Packages");
            Client.CacheClient?.ClearCache("Packages");
        }

        /// <summary>
        /// Same as Update, plus the UsePackageCosts flag. The individual cost amounts and their own
        /// flags are left unchanged.
        /// </summary>
        public void UpdateUsePackageCosts(int nPackageId, string strName, string strDescription, bool bUsePackageCosts)
        {
            string sQuery = "UPDATE Packages SET PackageName=?name, Description=?description, UsePackageCosts=?usepackagecosts WHERE PackageId=?id";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                    {
                                                        {"?name", strName},
                                                        {"?description", strDescription},
                                                        {"?usepackagecosts", bUsePackageCosts},
                                                        {"?id", nPackageId}
                                                    };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("Packages");
            Client.CacheClient?.ClearCache("Packages");
        }

        /// <summary>
        /// Writes every editable column in one statement: name, description, the UsePackageCosts
        /// flag, the OR and anesthesia amounts with their use flags, PackageClass, ProcedureCost
        /// and proceduresinpackage. Every argument is written, so a caller cannot keep any of these
        /// values without reading them first and passing them back.
        /// </summary>
        public void UpdateDetails(int nPackageId, string strName, string strDescription, bool bUsePackageCosts, double dORCost, double dAnesthesiaCost, bool bUseORCosts, bool bUseAnesthesiaCosts, int iPackageClass, double dProcedureCost, int proceduresInPackage)
        {
            string sQuery = "UPDATE Packages SET PackageName=?name, Description=?description, UsePackageCosts=?usepackagecosts, ORCost=?orcost, AnesthesiaCost=?anesthesiacost, UsePackageORCosts=?useorcosts, UsePackageAnesthesiaCost=?useanesthesiacosts, PackageClass=?packageclass, ProcedureCost=?procedurecost, proceduresinpackage=?proceduresinpackage WHERE PackageId=?id";
            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                    {
                                                        {"?name", strName},
                                                        {"?description", strDescription},
                                                        {"?usepackagecosts", bUsePackageCosts},
                                                        {"?orcost", dORCost},
                                                        {"?anesthesiacost", dAnesthesiaCost},
                                                        {"?useorcosts", bUseORCosts},
                                                        {"?useanesthesiacosts", bUseAnesthesiaCosts},
                                                        {"?packageclass", iPackageClass},
                                                        {"?procedurecost", dProcedureCost},
                                                        {"?proceduresinpackage", proceduresInPackage},
                                                        {"?id", nPackageId}
                                                    };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("Packages");
            Client.CacheClient?.ClearCache("Packages");
        }

        /// <summary>
        /// Deletes only the package row. Its product links and document template links are cleared
        /// by PackageProducts.DeleteByPackageId and PackageDocumentTemplates.DeleteByPackageId.
        /// </summary>
        public void Delete(int nPackageID)
        {
            string sQuery = "DELETE FROM Packages WHERE PackageId=?packageid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?packageid", nPackageID}
                                                        };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("Packages");
            Client.CacheClient?.ClearCache("Packages");
        }

        /// <summary>
        /// Queries the table directly for a single name instead of going through the named data set
        /// used by Get. The value comes back typed as a string through Client.GetValue.
        /// </summary>
        public string GetPackageNameById(int nId)
        {
            string sQuery = "SELECT PackageName FROM Packages WHERE PackageId=?packageid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                        {
                                                            {"?packageid", nId}
                                                        };

            return Client.GetValue<string>(sQuery, aParams);
        }

        #endregion
    }
}
