/*
 * Reads the IncomingLabResultsStructure table: Get returns it whole by name, and GetAll runs its
 * own query that leaves out disabled rows.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class IncomingLabResultsStructure : DataAccessObject, IIncomingLabResultsStructure
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(IncomingLabResultsStructure));
        }

        public DataTable GetAll()
        {
            // !Disabled keeps only the rows whose Disabled flag is false, and the result is
            // returned as a bare DataTable rather than a DataSet.
            string query = @"SELECT *
                            FROM IncomingLabResultsStructure
                            WHERE !Disabled";

            return Client.GetDataTable(query);
        }
    }
}
