/*
 * Declares listing of images for one received SMS and lookup of an image's content storage id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface ISmsReceivedImages : IDataAccessObject
    {
        DataSet GetForListView(int nSmsReceivedId);
        int GetContentStorageIdById(int nId);
    }
}
