/*
 * Reads and writes a patient's present address and phone numbers through Client, with every call
 * keyed by nPatientId. Updates come at several widths. Update puts all eleven address and phone
 * strings, and UpdateInfo puts the domestic subset. UpdateChanged adds a carrier id and a bool
 * array, and each single-field method puts one value to its own sub-route. Reads return a DataRow,
 * a cell-number string or a bool. The class keeps no fields, so each call is independent of the
 * others.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    public class PatientPresentAddress : DataAccessObject, IPatientPresentAddress
    {
        #region IPatientPresentAddress Members

        public DataRow GetByPatientId(int nPatientId, bool bCountryCode = false)
        {
            // bCountryCode defaults to false and is always put in the dictionary. A caller who
            // omits it still sends the key, with the value false.
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "bCountryCode", bCountryCode } };
            return Client.GetDataRow("PatientPresentAddress/GetByPatientId", "GET", dic);
        }

        public string GetPatientCellNumber(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            // This overload sends only nPatientId. The two-argument overload below uses the same
            // route with an added formatted key.
            return Client.Execute<string>("PatientPresentAddress/GetPatientCellNumber", "GET", dic);
        }

        public void Update(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strCountry, string strHomePhoneIntl, string strCellIntl)
        {
            // Null strings are stored as null dictionary values, since Dictionary accepts null
            // values. No field is trimmed or validated here.
            var dic = new Dictionary<string, object> { { "strAddress", strAddress }, { "strApt", strApt }, { "strCity", strCity }, { "strState", strState }, { "strZip", strZip }, { "strZip4", strZip4 }, { "strHomePhone", strHomePhone }, { "strCell", strCell }, { "strCountry", strCountry }, { "strHomePhoneIntl", strHomePhoneIntl }, { "strCellIntl", strCellIntl }, { "nPatientId", nPatientId } };
            Client.Execute("PatientPresentAddress", "PUT", dic);
        }

        public void UpdateChanged(int nPatientId, string strAddress, string strApt, string strCity, string strState,
                                  string strZip, string strZip4, string strHomePhone, string strCell,
                                  string strCountry, string strHomePhoneIntl, string strCellIntl, int carrier, bool[] changed)
        {
            // changed is sent as the caller's array. Nothing here checks its length or contents
            // against the eleven string fields sent with it.
            var dic = new Dictionary<string, object>
            {
                {"strAddress", strAddress},
                {"strApt", strApt},
                {"strCity", strCity},
                {"strState", strState},
                {"strZip", strZip},
                {"strZip4", strZip4},
                {"strHomePhone", strHomePhone},
                {"strCell", strCell},
                {"strCountry", strCountry},
                {"strHomePhoneIntl", strHomePhoneIntl},
                {"strCellIntl", strCellIntl},
                {"carrier", carrier},
                {"changed", changed},
                {"nPatientId", nPatientId}
            };
            Client.Execute("PatientPresentAddress/UpdateChanged", "PUT", dic);
        }

        public void UpdateInfo(int nPatientId, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell)
        {
            // UpdateInfo omits strCountry, strHomePhoneIntl and strCellIntl, so this call carries
            // no values for them.
            var dic = new Dictionary<string, object> { { "strAddress", strAddress }, { "strApt", strApt }, { "strCity", strCity }, { "strState", strState }, { "strZip", strZip }, { "strZip4", strZip4 }, { "strHomePhone", strHomePhone }, { "strCell", strCell }, { "nPatientId", nPatientId } };
            Client.Execute("PatientPresentAddress/UpdateInfo", "PUT", dic);
        }

        public void UpdateAddress(int nPatientId, string strAddress)
        {
            // Each single-field update sends just the patient id and one value, to a sub-route
            // named after the method. For example, UpdateAddress goes to
            // PatientPresentAddress/UpdateAddress with keys nPatientId and strAddress.
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strAddress", strAddress } };
            Client.Execute("PatientPresentAddress/UpdateAddress", "PUT", dic);
        }

        public void UpdateApt(int nPatientId, string strApt)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strApt", strApt } };
            Client.Execute("PatientPresentAddress/UpdateApt", "PUT", dic);
        }

        public void UpdateCell(int nPatientId, string strCell)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strCell", strCell } };
            Client.Execute("PatientPresentAddress/UpdateCell", "PUT", dic);
        }

        public void UpdateHomePhone(int nPatientId, string strHomePhone)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strHomePhone", strHomePhone } };
            Client.Execute("PatientPresentAddress/UpdateHomePhone", "PUT", dic);
        }

        public void UpdateCity(int nPatientId, string strCity)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strCity", strCity } };
            Client.Execute("PatientPresentAddress/UpdateCity", "PUT", dic);
        }

        public void UpdateState(int nPatientId, string strState)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strState", strState } };
            Client.Execute("PatientPresentAddress/UpdateState", "PUT", dic);
        }

        public void UpdateZip(int nPatientId, string strZip)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "strZip", strZip } };
            Client.Execute("PatientPresentAddress/UpdateZip", "PUT", dic);
        }

        public void UpdateCarrier(int nPatientId, int nCarrierId)
        {
            // The carrier id goes under nCarrierId here. UpdateChanged sends its carrier value
            // under the key carrier instead.
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nCarrierId", nCarrierId } };
            Client.Execute("PatientPresentAddress/UpdateCarrier", "PUT", dic);
        }

        #endregion

        public bool IsTextPageAvailable(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            // The bool result comes from the generic Client.Execute<bool> on a GET that carries
            // only the patient id.
            return Client.Execute<bool>("PatientPresentAddress/IsTextPageAvailable", "GET", dic);
        }

        public void InsertIfNotExits(int nPatientId)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId } };
            // The method name and the route share this spelling, so renaming the method alone does
            // not change the route string that is sent.
            Client.Execute("PatientPresentAddress/InsertIfNotExits", "POST", dic);
        }

        public string GetPatientCellNumber(int nPatientId, bool formatted)
        {
            var dic = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "formatted", formatted } };
            // Here formatted is always present in the request. With the one-argument overload
            // above, the key is absent entirely rather than set to false.
            return Client.Execute<string>("PatientPresentAddress/GetPatientCellNumber", "GET", dic);
        }
    }
}
