/*
 * Reads and writes tax types. Reads of the full list go through a named dataset. Every write
 * refreshes that named dataset and clears the matching entry in the optional cache client, so
 * later calls to Get see the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
	public class TaxTypes : DataAccessObject, ITaxTypes
	{
		public DataSet Get() {
            return Client.GetDataSetByName("TaxTypes");
        }
		
		/// <summary>
		/// Queries the table directly instead of going through the named dataset used by Get.
		/// </summary>
		public DataRow GetById(Int32 id) {
			String strQuery = "SELECT * FROM TaxTypes WHERE TaxTypeId = ?TaxTypeId";
			Dictionary<String, Object>parameters = new Dictionary<String, Object>
			{
				{"?TaxTypeId", id}
			};
			return Client.GetDataRow(strQuery, parameters);
		}

        public Int32 Insert(String strLabel, Double dValue, Boolean bDisabled) 
        {
			String strQry = "INSERT INTO taxtypes (Label, value, Disabled) VALUES (?label,?value,?disabled)";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>{
				{"?label", strLabel},
				{"?value", dValue},
				{"?disabled", bDisabled}
			};
			// The value Client.Execute returns is handed back as the new tax type id.
			Int32 nTaxTypeId = Client.Execute(strQry, parameters);
            
            Client.DataSetCaching.Update("TaxTypes");
            // CacheClient may be null, in which case only the dataset cache is refreshed.
            Client.CacheClient?.ClearCache("TaxTypes");

            return nTaxTypeId;
		}

        public void Update(Int32 nTaxTypeId, String strLabel, Double dValue, Boolean bDisabled) {
			String strQry = "UPDATE taxtypes SET Label=?label, value=?value, Disabled=?disabled WHERE taxtypeid=?taxtypeid";
			Dictionary<String, Object> parameters = new Dictionary<String, Object>{
				{"?label", strLabel},
				{"?value", dValue},
				{"?disabled", bDisabled},
				{"?taxtypeid", nTaxTypeId}
			};
			Client.Execute(strQry, parameters);

            Client.DataSetCaching.Update("TaxTypes");
            Client.CacheClient?.ClearCache("TaxTypes");
        }
	}
}
