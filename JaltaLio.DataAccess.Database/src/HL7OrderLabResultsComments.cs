/*
 * Returns the comment rows attached to one HL7 order lab result, as a DataSet holding each row's
 * id and comment text, through the shared Client.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7OrderLabResultsComments : DataAccessObject, IHL7OrderLabResultsComments
    {
        public DataSet GetForListView(int nHl7OrderLabResultsId)
        {
            const string sql = @"SELECT hl7orderlabresultscommentsid, comments
                                        FROM Hl7OrderLabResultsComments
                                        WHERE Hl7OrderLabResultsId = ?Hl7OrderLabResultsId;";
            var parms = new Dictionary<string, object> { { "?Hl7OrderLabResultsId", nHl7OrderLabResultsId } };

            return Client.GetDataSet(sql, parms, 30);
        }
    }
}
