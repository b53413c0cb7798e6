/*
 * Stores labeled laser treatment types, each tied to an image id and a disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface ILaserTreatmentType : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, int nImageId, bool bDisabled);
        void Update(int nLaserTreatmentTypeId, string strLabel, int nImageId, bool bDisabled);
    }
}
