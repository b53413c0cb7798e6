/*
 * Stores labeled injectable types, each tied to an image id and a disabled flag. Insert returns
 * the new id.
 */
namespace JaltaLio.DataAccess
{
    public interface IInjectableType : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, int nImageId, bool bDisabled);
        void Update(int nInjectableTypeId, string strLabel, int nImageId, bool bDisabled);
    }
}
