/*
 * Returns a fee as a double for a procedure code and place of service in a locality. Unlike the
 * Medicaid lookup, it takes no modifier.
 */
namespace JaltaLio.DataAccess
{
    public interface IMedicareFees : IDataAccessObject
    {
        double GetFeeBynMedicareLocalityId(string strProcCode, string strPlaceOfService, int nMedicareLocalityId);
    }
}
