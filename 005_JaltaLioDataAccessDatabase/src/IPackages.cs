using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for treatment packages and their name, description and cost settings.
    /// </summary>
    public interface IPackages : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(int nPackageType, string strPackageName);
        void Update(int nPackageId, string strName, string strDescription);
        void UpdateUsePackageCosts(int nPackageId, string strName, string strDescription, bool bUsePackageCosts);
        /// <summary>
        /// Writes every editable package field in one statement; the caller must pass every value,
        /// because none is left unchanged.
        /// </summary>
        void UpdateDetails(int nPackageId, string strName, string strDescription, bool bUsePackageCosts, double dORCost, double dAnesthesiaCost, bool bUseORCosts, bool bUseAnesthesiaCosts, int iPackageClass, double dProcedureCost, int proceduresInPackage);
        /// <summary>
        /// Deletes only the package row; its products and document templates are removed through
        /// their own DeleteByPackageId methods.
        /// </summary>
        void Delete(int nPackageID);
        string GetPackageNameById(int nId);
    }
}
