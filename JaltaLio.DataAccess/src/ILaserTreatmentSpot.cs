/*
 * Stores labeled laser treatment spots, each with an order number and a disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface ILaserTreatmentSpot : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, int nOrderNum, bool bDisabled);
        void Update(int nLaserTreatmentSpotId, string strLabel, int nOrderNum, bool bDisabled);
    }
}
