/*
 * Stores sync records in the BookerSync table, keyed by location and type, holding a date range
 * and page position. GetByLocationAndType reads a record, and Insert creates one with ToDate set
 * to the database clock. Update moves the range and paging forward for the same location and type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BookerSync : DataAccessObject, IBookerSync
    {

        #region public methods

        /// <summary>
        /// Both values must match, so a location synced for several types has a separate record for
        /// each type.
        /// </summary>
        public DataRow GetByLocationAndType(int locationId, int type)
        {
            string qry = "SELECT * FROM BookerSync WHERE LocationId = ?locationId AND `type` = ?type";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?locationId", locationId},
                { "?type", type}
            };
            return Client.GetDataRow(qry, param);
        }

        public int Insert(int locationId, int type, DateTime fromDate, int pageNumber, int pageSize)
        {
            // ToDate is not a parameter: NOW() stamps it with the database server's current time
            // at insert.
            string qry = "INSERT INTO BookerSync (LocationId, `Type`, FromDate, ToDate, PageNumber, PageSize) VALUES (?locationId, ?type, ?fromDate, NOW(), ?pageNumber, ?pageSize)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?locationId", locationId},
                { "?type", type},
                { "?fromDate", fromDate},
                { "?pageNumber", pageNumber},
                { "?pageSize", pageSize}
            };
            return Client.Execute(qry, param);
        }

        /// <summary>
        /// Unlike Insert, this takes ToDate from the caller. Every row matching both locationId and
        /// type is overwritten, and nothing is returned.
        /// </summary>
        public void Update(int locationId, int type, DateTime fromDate, DateTime toDate, int pageNumber, int pageSize)
        {
            string qry = "UPDATE BookerSync SET FromDate = ?fromDate, ToDate = ?toDate, PageNumber = ?pageNumber, PageSize = ?pageSize WHERE LocationId = ?locationId AND `Type` = ?type";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?locationId", locationId},
                { "?type", type},
                { "?fromDate", fromDate},
                { "?toDate", toDate},
                { "?pageNumber", pageNumber},
                { "?pageSize", pageSize}
            };
            Client.Execute(qry, param);
        }

        #endregion


    }
}
