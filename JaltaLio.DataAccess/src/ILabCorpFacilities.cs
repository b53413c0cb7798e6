/*
 * Keeps a list of lab facility names, with insert, rename and delete by id.
 */
namespace JaltaLio.DataAccess
{
    public interface ILabCorpFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strFacility);
        void Update(int nLabCorpFacilityId, string strFacility);
        void Delete(int nLabCorpFacilityId);
    }
}
