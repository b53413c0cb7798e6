/*
 * Reads the DataPointRights set by name and posts new rights rows, clearing the client's cache
 * under that same name after each insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DataPointRights: DataAccessObject, IDataPointRights, IDataAccessObject, IDataAccessCacheObject
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("DataPointRights");
        }

        public Int32 Insert(Int32 nObjectType, Int32 nObjectId, Int32 nDataPoint, Boolean bShowTABView, Boolean bAddAbility, Boolean bEditAbility, Boolean bDeleteAbility, Boolean bEncounterNotes, Boolean bAddToSystemAbility)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nObjectType", nObjectType }, { "nObjectId", nObjectId }, { "nDataPoint", nDataPoint }, { "bShowTABView", bShowTABView }, { "bAddAbility", bAddAbility }, { "bEditAbility", bEditAbility }, { "bDeleteAbility", bDeleteAbility }, { "bEncounterNotes", bEncounterNotes }, { "bAddToSystemAbility", bAddToSystemAbility }};
            // Posts to the bare controller route with no action part; the Int32 in the reply is
            // returned unchanged after the cache step below.
            var result = this.Client.Execute<Int32>("DataPointRights", "POST", parameters);
            // Runs only after the POST returns, so an insert that throws leaves the cache as it
            // was; the null-conditional skips clearing when no cache client is set.
            this.Client.CacheClient?.ClearCache("DataPointRights", null);

            return result;
        }

    }
}
