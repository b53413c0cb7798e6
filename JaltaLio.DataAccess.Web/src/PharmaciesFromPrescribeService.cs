/*
 * Stores and looks up pharmacy records keyed by a pharmacy GUID string through Client, without
 * clearing any cache. Insert sends twenty-three fields with POST and returns the int that Execute
 * yields. The two lookups send only the GUID with GET: one returns a DataSet from the combo box
 * route and the other returns a single DataRow via GetDataRow.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PharmaciesFromPrescribeService : DataAccessObject, IPharmaciesFromPrescribeService
    {
        /// <summary>
        /// Several arguments are nullable. A null int?, DateTime? or string is boxed to a null
        /// object in the dictionary, so its key is still present but has no value.
        /// </summary>
        public int Insert(string strPharmacyGuid, int? nPharmacyId, string strStatus, string strNCPDP, string strStore, string strStoreName, string strAddress1, string strAddress2, string strTelephone1, string strTelephone2, string strFax, string strPhoneAlt1, string strPhoneAlt2, string strPhoneAlt3, string strPhoneAlt4, string strPhoneAlt5, string strCity, int? nStateId, string strZip, DateTime? dtTouchDate, string strStateAbbr, int? nTypeId, int? nDetailTypeId)
        {
            // The keys copy the parameter names exactly, including the numbered alternate phone
            // fields. A dictionary initializer throws ArgumentException on a repeated key, so a
            // duplicated name here would fail on every call.
            var param = new Dictionary<string, object> 
                    { 
                        { "strPharmacyGuid", strPharmacyGuid }, 
                        { "nPharmacyId", nPharmacyId }, 
                        { "strStatus", strStatus }, 
                        { "strNCPDP", strNCPDP }, 
                        { "strStore", strStore }, 
                        { "strStoreName", strStoreName }, 
                        { "strAddress1", strAddress1 }, 
                        { "strAddress2", strAddress2 }, 
                        { "strTelephone1", strTelephone1 }, 
                        { "strTelephone2", strTelephone2 }, 
                        { "strFax", strFax }, 
                        { "strPhoneAlt1", strPhoneAlt1 }, 
                        { "strPhoneAlt2", strPhoneAlt2 }, 
                        { "strPhoneAlt3", strPhoneAlt3 }, 
                        { "strPhoneAlt4", strPhoneAlt4 }, 
                        { "strPhoneAlt5", strPhoneAlt5 }, 
                        { "strCity", strCity }, 
                        { "nStateId", nStateId }, 
                        { "strZip", strZip }, 
                        { "dtTouchDate", dtTouchDate }, 
                        { "strStateAbbr", strStateAbbr }, 
                        { "nTypeId", nTypeId }, 
                        { "nDetailTypeId", nDetailTypeId }, 
                    };
            var result = Client.Execute<int>("PharmaciesFromPrescribeService", "POST", param);
            return result;
        }

        public DataSet GetByPharmacyGuidForComboBox(string strPharmacyGuid)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strPharmacyGuid", strPharmacyGuid }, 
                    };
            var result = Client.GetDataSet("PharmaciesFromPrescribeService/GetByPharmacyGuidForComboBox", "GET", param);
            return result;
        }

        public DataRow GetByPharmacyGuid(string strPharmacyGuid)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "strPharmacyGuid", strPharmacyGuid }, 
                    };
            // GetDataRow is used instead of GetDataSet, so callers get one row object rather than
            // a set of tables for this GUID.
            var result = Client.GetDataRow("PharmaciesFromPrescribeService/GetByPharmacyGuid", "GET", param);
            return result;
        }
    }
}
