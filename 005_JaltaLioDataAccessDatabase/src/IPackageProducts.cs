using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public interface IPackageProducts : IDataAccessObject
    {
        // Methods
        DataSet Get();
        /// <summary>
        /// Returns the enabled products of one package, with manufacturer name and package cost,
        /// for display.
        /// </summary>
        DataSet GetForListView(int nPackageId);
        void DeleteByPackageId(int nPackageID);
    }
}
