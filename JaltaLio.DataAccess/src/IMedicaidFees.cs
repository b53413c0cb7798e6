/*
 * Returns a fee as a double for a procedure code, modifier, place of service and agency.
 */
namespace JaltaLio.DataAccess
{
    public interface IMedicaidFees : IDataAccessObject
    {
        double GetFeeByMedicaidAgencyId(string strProcCode, string strModifier, string strPlaceOfService, int nMedicaidAgencyId);
    }
}
