using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class DataPointRights : DataAccessObject, IDataPointRights
    {
        /// <summary>
        /// Get all DataPoints Rights
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("DataPointRights");
        }

        /// <summary>
        /// Insert new right
        /// </summary>
        /// <param name="nObjectType">Security object type</param>
        /// <param name="nObjectId">Security object Id</param>
        /// <param name="nDataPoint">Data point enum</param>
        /// <param name="bShowTABView">Has rights</param>
        /// <param name="bEncounterNotes">Has encounter rights</param>
        /// <returns>returns number of rows</returns>
        public int Insert(int nObjectType, int nObjectId, int nDataPoint, bool bShowTABView, bool bAddAbility, bool bEditAbility, bool bDeleteAbility, bool bEncounterNotes, bool bAddToSystemAbility)
        {
            // Existing rights for the same object type, object id and data point are removed
            // first, so each combination keeps at most one row and Insert acts as a replace.
            Delete(nObjectType, nObjectId, nDataPoint);

            string strSQL = "INSERT INTO DataPointRights (ObjectType, ObjectId, DataPoint, ShowTABView, AddAbility, EditAbility, DeleteAbility, EncounterNotes, AddToSystemAbility) VALUES (?objecttype,?objectid,?datatype,?showtabview,?addability,?editability,?deleteability,?encounternotes,?addtosystemability)";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?objecttype", nObjectType},
                {"?objectid", nObjectId},
                {"?datatype", nDataPoint}, 
                {"?showtabview", bShowTABView},
                {"?addability", bAddAbility},
                {"?editability", bEditAbility},
                {"?deleteability", bDeleteAbility},
                {"?encounternotes", bEncounterNotes},
                {"?addtosystemability", bAddToSystemAbility}
            };

            // The delete and insert run as separate statements, so if the insert fails the earlier
            // rights for this combination stay deleted.
            int nRowsChanged = Client.Execute(strSQL, parameters);
            // Both caches are refreshed after the write so later calls to Get read the new rights
            // and not a stale copy.
            Client.DataSetCaching.Update("DataPointRights");
            // The cache client may be absent, in which case only the data set cache is updated.
            Client.CacheClient?.ClearCache("DataPointRights");
            return nRowsChanged;
        }

        /// <summary>
        /// Deletes rights for a given data point and a given object type and Id
        /// </summary>
        /// <param name="nObjectType">Securoty object type</param>
        /// <param name="nObjectId">Securit object Id</param>
        /// <param name="nDataPoint">Data point</param>
        private void Delete(int nObjectType, int nObjectId, int nDataPoint)
        {
            string strSQL = "DELETE FROM DataPointRights WHERE ObjectType=?objecttype AND ObjectId=?objectid AND DataPoint=?datatype";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                {"?objecttype", nObjectType},
                {"?objectid", nObjectId},
                {"?datatype", nDataPoint}
            };

            Client.Execute(strSQL, parameters);
        }

    }
}
