/*
 * Looks up rows of the shared loinc table for list views and by id, number or long common name,
 * binding every value as a parameter. The three list-view queries return DataSets, and GetNumById
 * builds on GetById. The category query joins OrderTemplate_Loincs, which is named without the
 * shared prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Loinc : DataAccessObject, ILoinc
    {
        /// <summary>
        /// This is a prefix match, so "123" becomes "123%". A null argument becomes "%" and matches
        /// every row, and any % or _ in the input keeps its LIKE meaning. GetByNameForListView
        /// works the same way on LONG_COMMON_NAME.
        /// </summary>
        public DataSet GetByNumForListView(string strLoincNumberStartsWith)
        {
            String query = @"SELECT LoincId, LOINC_NUM, LONG_COMMON_NAME as CommonName  FROM {SharedTablesPrefix}loinc WHERE LOINC_NUM LIKE ?LoincNumberStartsWith";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?LoincNumberStartsWith", strLoincNumberStartsWith + "%" } };
            return this.Client.GetDataSet(query, parameters);
        }

        public DataSet GetByNameForListView(string strCommonNameStartsWith)
        {
            String query = @"SELECT LoincId, LONG_COMMON_NAME as CommonName, LOINC_NUM FROM {SharedTablesPrefix}loinc WHERE LONG_COMMON_NAME LIKE ?CommonNameStartsWith";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?CommonNameStartsWith", strCommonNameStartsWith + "%" } };
            return this.Client.GetDataSet(query, parameters);
        }

        /// <summary>
        /// The WHERE on OrderTemplate_Loincs.CategoryId drops rows with no link, so only LOINCs in
        /// the category come back, in OrderNum order. IFNULL turns null numbers and names into
        /// empty strings.
        /// </summary>
        public DataSet GetByCategoryForListView(int nCategoryID)
        {
            String query = @"SELECT Loinc.LoincId AS LoincId, IFNULL( loinc.LOINC_NUM, '' ) AS LOINC_NUM, IFNULL( Loinc.LONG_COMMON_NAME, '' ) AS LONG_COMMON_NAME
                        FROM {SharedTablesPrefix}Loinc LEFT JOIN OrderTemplate_Loincs ON Loinc.LoincId = OrderTemplate_Loincs.LoincId
                        WHERE OrderTemplate_Loincs.CategoryId=?CategoryID
                        ORDER BY OrderTemplate_Loincs.OrderNum";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?CategoryID", nCategoryID } };
            return this.Client.GetDataSet(query, parameters);
        }

        public DataRow GetById(int nLoincId)
        {
            string query = "SELECT * FROM {SharedTablesPrefix}loinc WHERE LoincId = ?LoincId";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?LoincId", nLoincId } };
            
            return this.Client.GetDataRow(query, parameters);
        }

        public string GetNumById(int nLoincId)
        {
	        string strLoincNum = string.Empty;

	        // An unknown id gives no row, and the method returns an empty string. A null LOINC_NUM
	        // also converts to an empty string.
	        DataRow row = this.GetById(nLoincId);
	        if (row != null)
		        strLoincNum = Convert.ToString(row["LOINC_NUM"]);

            return strLoincNum;
        }

        public int GetIdByNumber(string number)
        {
            string query = "SELECT LoincId FROM {SharedTablesPrefix}loinc WHERE LOINC_NUM = ?number";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?number", number } };

            return this.Client.GetValue<int>(query, parameters);
        }

        public int GetIdByLongCommonName(string longCommonName)
        {
            string query = "SELECT LoincId FROM {SharedTablesPrefix}loinc WHERE Long_Common_Name = ?longCommonName";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?longCommonName", longCommonName } };

            return this.Client.GetValue<int>(query, parameters);
        }
    }
}
