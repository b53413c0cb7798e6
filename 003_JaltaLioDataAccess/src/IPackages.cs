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
    }
}
