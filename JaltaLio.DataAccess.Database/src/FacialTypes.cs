/*
 * Reads and writes the FacialTypes lookup table through the inherited Client. After each write,
 * the dataset cache and, when present, the cache client are refreshed under the name
 * "FacialTypes", the same name Get loads by.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
#pragma warning disable 1591


    public class FacialTypes : DataAccessObject, IFacialTypes
    {
        #region IFacialTypes Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("FacialTypes");
        }

        public int Insert(string strLabel, bool bDisabled)
        {
            string strSQL = "INSERT INTO FacialTypes (Label, Disabled) VALUES (?label,?disabled)";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?label"] = strLabel;
            dicParameterValues["?disabled"] = bDisabled;
            // Hands back whatever Client.Execute reports; the cache refresh runs afterwards.
            int nResult = Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FacialTypes");
            // The null check makes the external cache optional, while the local dataset cache is
            // always updated.
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("FacialTypes");
            }

            return nResult;
        }

        /// <summary>
        /// Overwrites both the label and the disabled flag of one row; an unknown id updates
        /// nothing.
        /// </summary>
        public void Update(int nFacialTypeId, string strLabel, bool bDisabled)
        {
            string strSQL = "UPDATE FacialTypes SET Label=?label, Disabled=?disabled WHERE FacialTypeId=?facialtypeid";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?label"] = strLabel;
            dicParameterValues["?disabled"] = bDisabled;
            dicParameterValues["?facialtypeid"] = nFacialTypeId;
            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("FacialTypes");
            Client.CacheClient?.ClearCache("FacialTypes");
        }

        #endregion
    }
#pragma warning restore 1591
}
