/*
 * Reads and writes the Pharmacies table. Lookups return one PharmacyId or NCPDPID value, the
 * combo-box query returns one enabled pharmacy with NULLs turned into empty strings, and Get loads
 * the whole table by name through Client.GetDataSetByName. Insert and Update run their SQL first,
 * then refresh the "Pharmacies" entry in Client.DataSetCaching and, when a CacheClient exists,
 * clear it there too. That is the same name Get passes to GetDataSetByName.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Pharmacies : DataAccessObject, IPharmacies
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Pharmacies");
        }
        /// <summary>
        /// Looks for an exact NCPDPID match and has no Disabled filter, so disabled pharmacies are
        /// found as well.
        /// </summary>
        public int GetIdByNCPDPID(string strNCPDPID)
        {
            const string cQuery =
                @"SELECT PharmacyId 
                            FROM Pharmacies
                            WHERE NCPDPID = ?NCPDPID";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?NCPDPID", strNCPDPID }
            };

            return Client.GetValue<int>(cQuery, cParameters);
        }
        /// <summary>
        /// Name, city and address must all match exactly. Like the other lookups it ignores
        /// Disabled.
        /// </summary>
        public int GetIdByNameAndCity(string strPharmName, string strPharmCity, string strPharmAddress)
        {
            const string cQuery =
                @"SELECT PharmacyId 
                            FROM Pharmacies
                            WHERE PharmName = ?PharmName AND
                                    PharmCity = ?PharmCity AND
                                    PharmAddress = ?PharmAddress";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?PharmName", strPharmName },
                { "?PharmCity", strPharmCity },
                { "?PharmAddress", strPharmAddress }
            };

            return Client.GetValue<int>(cQuery, cParameters);
        }
        /// <summary>
        /// Matches on the name alone, so the query does not choose among pharmacies in different
        /// places that share a name. GetIdByNameAndCity is the narrower lookup.
        /// </summary>
        public int GetIdByName(string strPharmName)
        {
            const string cQuery =
                @"SELECT PharmacyId 
                            FROM Pharmacies
                            WHERE PharmName = ?PharmName";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?PharmName", strPharmName }
            };

            return Client.GetValue<int>(cQuery, cParameters);
        }
        /// <summary>
        /// The reverse of GetIdByNCPDPID: it reads the NCPDPID text for a PharmacyId through
        /// GetValue&lt;string&gt;.
        /// </summary>
        public string GetNCPDPIDById(int id)
        {
            const string cQuery =
                @"SELECT NCPDPID
                            FROM Pharmacies
                            WHERE PharmacyId = ?PharmacyId";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?PharmacyId", id }
            };

            return Client.GetValue<string>(cQuery, cParameters);
        }
        /// <summary>
        /// Returns the pharmacy only while Disabled = 0, so a disabled id gives a DataSet without
        /// rows. IFNULL makes name, address, city, phone and fax '' instead of NULL.
        /// </summary>
        public DataSet GetByPharmacyIdForComboBox(int nPharmacyId)
        {
            const string strQuery =
                @"SELECT 
                PharmacyId,   
                IFNULL(PharmName, '') AS Name,
                IFNULL(PharmAddress, '') AS Address,
                IFNULL(PharmCity, '') AS City,
                IFNULL(PharmPhone, '') AS Phone,
                IFNULL(PharmFax, '') AS Fax
                        FROM Pharmacies 
                        WHERE PharmacyId = ?nPharmacyId
                            AND Disabled = 0;";

            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?nPharmacyId", nPharmacyId }
            };

            return Client.GetDataSet(strQuery, cParameters);
        }
        /// <summary>
        /// Sets PharmLocation, which Update cannot change later, and leaves NCPDPID unset. The
        /// caches are refreshed only after Execute returns; if Execute throws, both caches stay as
        /// they were.
        /// </summary>
        public int Insert(string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled)
        {
            const string cQuery = "INSERT INTO Pharmacies (PharmName, PharmCity, PharmLocation, PharmAddress, PharmPhone, PharmFax, Disabled) VALUES (?name,?city,?location,?address,?phone,?fax,?disabled)";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?city", strCity },
                { "?location", strLocation },
                { "?address", strAddress },
                { "?phone", strPhone },
                { "?fax", strFax },
                { "?disabled", bDisabled },
            };

            int nResult = Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("Pharmacies");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("Pharmacies");
            return nResult;
        }
        /// <summary>
        /// Changes name, city, address, phone and fax only, so PharmLocation and Disabled keep
        /// their stored values.
        /// </summary>
        public void Update(int nPharmacyId, string strName, string strCity, string strAddress, string strPhone, string strFax)
        {
            const string cQuery = "UPDATE Pharmacies SET PharmName=?name, PharmCity=?city, PharmAddress=?address, PharmPhone=?phone, PharmFax=?fax WHERE PharmacyId=?id";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?city", strCity },
                { "?address", strAddress },
                { "?phone", strPhone },
                { "?fax", strFax },
                { "?id", nPharmacyId },
            };

            Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("Pharmacies");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("Pharmacies");
        }
    }
}
