/*
 * Writes the individual field values of an incoming lab result. Insert adds one value per field,
 * stamped with the database's current time. Update re-links a contiguous block of value rows to a
 * given lab result by their id range.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class IncomingLabResultValues : DataAccessObject, IIncomingLabResultValues
    {
        #region IIncomingLabResultValues Members

        public int Insert(int nLabResultId, int nFieldId, string strValue)
        {
            // NOW() stamps Date on the database server, so the client's clock plays no part.
            const string sql = "INSERT INTO IncomingLabResultValues (LabResultId, FieldId, Value, Date) VALUES (?labResultId, ?fieldId, ?value, NOW())";
            var parameters = new Dictionary<string, object>
            {
                {"?labResultId", nLabResultId},
                {"?fieldId", nFieldId},
                {"?value", strValue}
            };
            return Client.Execute(sql, parameters);
        }

        public void Update(int labResultId, int firstId, int lastId)
        {
            // BETWEEN includes both ends. firstId 10 and lastId 14 re-links every row with Id 10
            // through 14, including rows other callers may have inserted in that range. If firstId
            // is greater than lastId, no rows match.
            const string sql = "UPDATE IncomingLabResultValues SET LabResultId = ?labResultId WHERE Id BETWEEN ?firstId AND ?lastId";
            var parameters = new Dictionary<string, object>
            {
                {"?labResultId", labResultId},
                {"?firstId", firstId},
                {"?lastId", lastId}
            };
            Client.Execute(sql, parameters);
        }

        #endregion
    }
}
