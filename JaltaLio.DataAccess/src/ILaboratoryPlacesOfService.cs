/*
 * Stores places of service for a laboratory. Insert takes twelve values, including the laboratory
 * id, country, address type, other geographic and county. Update takes only the name, address,
 * city, state, zip, phone and disabled fields, so this interface offers no way to change those
 * extra values later.
 */
namespace JaltaLio.DataAccess
{
    public interface ILaboratoryPlacesOfService : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nLaboratoryId, string strName, string strAddress, string strCity, string strState, string strZip, string strPhone, bool bDisabled, string strCountry, string strAddressTypeId, string strOtherGeographic, string strCounty);
        void Update(int nLaboratoryPlaceOfServiceId, string strName, string strAddress,
            string strCity, string strState, string strZip, string strPhone, bool bDisabled);
    }
}
