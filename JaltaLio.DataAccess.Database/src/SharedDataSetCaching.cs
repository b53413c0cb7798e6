/*
 * Records when named datasets were last modified in the shared datasetcaching table. Update
 * creates the row for a name if needed, stamps lastmodified with NOW(), and then does the same for
 * the "DataSetCaching" row. That row's timestamp therefore moves whenever any dataset is updated.
 * Names are matched after TRIM on both sides.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SharedDataSetCaching : DataAccessObject
    {
        public void Update(string strName)
        {
            if (!exists(strName))
            {
                insert(strName);
            }
            // Runs after the insert so a newly created row also gets its timestamp.
            update(strName);
            // Ends the recursion: Update("Orders") also updates "DataSetCaching", and that inner
            // call does not recurse again.
            if (strName != "DataSetCaching")
            {
                this.Update("DataSetCaching");
            }
        }

        private void insert(string strName)
        {
            string strSQL = "INSERT INTO {SharedTablesPrefix}datasetcaching (datasetname) VALUES (?datasetname)";
            Dictionary<string, object> lstParams = new Dictionary<string, object>() { { "?datasetname", strName } };
            Client.Execute(strSQL, lstParams);
        }

        private void update(string strName)
        {
            string strSQL = "UPDATE {SharedTablesPrefix}datasetcaching SET lastmodified = NOW() WHERE TRIM(datasetname) = TRIM(?datasetname)";
            Dictionary<string, object> lstParams = new Dictionary<string, object>() { { "?datasetname", strName } };
            Client.Execute(strSQL, lstParams);
        }

        public bool exists(string strName)
        {
            // Because of TRIM, "Orders " and "Orders" count as the same name.
            string strSQL = "SELECT COUNT(datasetid) FROM {SharedTablesPrefix}datasetcaching WHERE TRIM(datasetname) = TRIM(?datasetname)";
            Dictionary<string, object> lstParams = new Dictionary<string, object>() { { "?datasetname", strName } };
            return Client.GetValue<int>(strSQL, lstParams) > 0;
        }
    }
}
