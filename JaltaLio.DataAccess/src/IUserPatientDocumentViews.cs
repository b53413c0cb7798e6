/*
 * Declares an ordered list of document views per user patient id, where delete, insert and both
 * moves take the view id and its order number.
 */
namespace JaltaLio.DataAccess
{
    public interface IUserPatientDocumentViews : IDataAccessObject, IDataAccessCacheObject
    {
        void Delete(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum);
        int Insert(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum);
        void MoveUp(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum);
        void MoveDown(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum);
    }
}
