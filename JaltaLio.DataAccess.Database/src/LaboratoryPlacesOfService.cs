/*
 * Stores laboratory places of service. Get reads the whole table by name through Client, and
 * GetIdByAddress looks up an id by address. After each insert or update, the table's cached data
 * set is refreshed, and when a cache client is set its entry for the table is cleared.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
    /// <summary>Class providing data access operations for LaboratoryPlacesOfService.</summary>
    public class LaboratoryPlacesOfService : DataAccessObject, ILaboratoryPlacesOfService {

        /// <summary>
        /// Gets the Laboratory Places Of Service.
        /// </summary>
        /// <returns></returns>
        public DataSet Get() {
            return Client.GetDataSetByName("LaboratoryPlacesOfService");
        }

        /// <summary>
        /// Writes twelve columns. Update below sets only seven, so LaboratoryId, Country,
        /// AddressTypeId, OtherGeographic and County keep the values given here.
        /// </summary>
        public int Insert(int nLaboratoryId, string strName, string strAddress, string strCity, string strState, string strZip, string strPhone, bool bDisabled, string strCountry, string strAddressTypeId, string strOtherGeographic, string strCounty) {
            const string sSql = @"INSERT INTO LaboratoryPlacesOfService (LaboratoryId, Name, Address, City, State, Zip, Phone, Disabled, Country, AddressTypeId, OtherGeographic, County) VALUES (?LaboratoryId, ?Name, ?Address, ?City, ?State, ?Zip, ?Phone, ?Disabled, ?country, ?addressTypeId, ?otherGeographic, ?county)";
            var parms = new Dictionary<string, object> { { "?LaboratoryId", nLaboratoryId }, { "?Name", strName }, { "?Address", strAddress }, { "?City", strCity }, { "?State", strState }, { "?Zip", strZip }, { "?Phone", strPhone }, { "?Disabled", bDisabled }, { "?country", strCountry }, { "?addressTypeId", strAddressTypeId }, { "?otherGeographic", strOtherGeographic }, { "?county", strCounty } };
            var nRet = Client.Execute(sSql, parms);
            Client.DataSetCaching.Update("LaboratoryPlacesOfService");
            // The null-conditional call skips clearing when no cache client is set.
            Client.CacheClient?.ClearCache("LaboratoryPlacesOfService");
            return nRet;
        }

        public void Update(int nLaboratoryPlaceOfServiceId, string strName, string strAddress, string strCity, string strState, string strZip, string strPhone, bool bDisabled) {
            const string sSql = @"UPDATE LaboratoryPlacesOfService SET Name = ?Name, Address = ?Address, City = ?City, State = ?State, Zip = ?Zip, Phone = ?Phone, Disabled = ?Disabled WHERE LaboratoryPlaceOfServiceId = ?LaboratoryPlaceOfServiceId";
            var parms = new Dictionary<string, object> { { "?Name", strName }, { "?Address", strAddress }, { "?City", strCity }, { "?State", strState }, { "?Zip", strZip }, { "?Phone", strPhone }, { "?Disabled", bDisabled }, { "?LaboratoryPlaceOfServiceId", nLaboratoryPlaceOfServiceId } };
            Client.Execute(sSql, parms);
            Client.DataSetCaching.Update("LaboratoryPlacesOfService");
            Client.CacheClient?.ClearCache("LaboratoryPlacesOfService");
        }

        /// <summary>
        /// Matches Address, City, State and Zip exactly as given. Name and Phone play no part in
        /// the match.
        /// </summary>
        public int GetIdByAddress(string strAddress, string strCity, string strState, string strZip) {
            const string sSql = "SELECT LaboratoryPlaceOfServiceId from LaboratoryPlacesOfService Where Address = ?Address AND City = ?City AND State = ?State AND Zip = ?Zip";
            var parms = new Dictionary<string, object> { { "?Address", strAddress }, { "?City", strCity }, { "?State", strState }, { "?Zip", strZip } };
            return Client.GetValue<int>(sSql, parms);
        }
    }
}
