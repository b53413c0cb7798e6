/*
 * Records a deleted photo by its file extension and looks up the storage id for a record id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDeletedPhotos : IDataAccessObject
    {
        [TracingParameterSet(TracingParameter.CurrentDeletedPhotoId)]
        int Insert(
            string strExtension
        );
        int GetStorageIdById(int nId);
    }
}
