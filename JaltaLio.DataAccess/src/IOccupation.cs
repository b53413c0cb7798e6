/*
 * Declares insert, update and delete of occupations, where Delete also takes a disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface IOccupation : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strDescription, bool bDisabled);
        void Update(int nOccupationId, string strDescription, bool bDisabled);
        void Delete(int nOccupationId, bool bDisabled);
    }
}
