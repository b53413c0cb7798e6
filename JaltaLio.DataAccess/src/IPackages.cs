/*
 * Declares the package data-access contract: create a package by type and name, edit its name,
 * description and cost settings, delete it, and read its name by id.
 */
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess
{
    public interface IPackages : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Insert sets only the type and name. The description comes from Update.
        /// </summary>
        int Insert(int nPackageType, string strPackageName);
        void Update(int nPackageId, string strName, string strDescription);
        void Delete(int nPackageID);
        void UpdateUsePackageCosts(int nPackageId, string strName, string strDescription, bool bUsePackageCosts);
        /// <summary>
        /// Takes the same name, description and package-cost flag as UpdateUsePackageCosts, plus
        /// the OR, anesthesia and procedure costs, their use flags, the package class and the
        /// procedure count.
        /// </summary>
        void UpdateDetails(int nPackageId, string strName, string strDescription, bool bUsePackageCosts, double dORCost, double dAnesthesiaCost, bool bUseORCosts, bool bUseAnesthesiaCosts, int iPackageClass, double dProcedureCost, int proceduresInPackage);
        string GetPackageNameById(int nId);
    }
}
