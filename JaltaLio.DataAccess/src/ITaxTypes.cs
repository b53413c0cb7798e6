/*
 * Declares insert and update of tax types, each holding a label, a double value and a disabled
 * flag.
 */
namespace JaltaLio.DataAccess
{
    public interface ITaxTypes : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strLabel, double dValue, bool bDisabled);
        void Update(int nTaxTypeId, string strLabel, double dValue, bool bDisabled);
    }
}
