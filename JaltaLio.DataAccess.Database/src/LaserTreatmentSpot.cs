/*
 * Maintains the laser treatment spot lookup list. Reads come from Client.GetDataSetByName by table
 * name. Each insert or update writes the row first and then refreshes the cached copies:
 * DataSetCaching is updated, and the optional CacheClient, skipped when null, clears its entry for
 * the same name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class LaserTreatmentSpot : DataAccessObject, ILaserTreatmentSpot
    {
        #region Public Methods
        public DataSet Get()
        {
            return Client.GetDataSetByName("LaserTreatmentSpot");
        }

        /// <summary>
        /// Returns the id from Client.Execute. The cache refresh runs only after the insert, so an
        /// insert that throws leaves both caches untouched.
        /// </summary>
        public int Insert(string strLabel, int nOrderNum, bool bDisabled)
        {
            const string SQL = @"INSERT INTO LaserTreatmentSpot (Label, OrderNum, Disabled) VALUES (?label,?ordernum,?disabled)";

            Dictionary<string, object> parameters
                = new() { { "?label", strLabel }, { "?ordernum", nOrderNum }, { "?disabled", bDisabled } };

            int iLaserTreatmentSpotId = Client.Execute(SQL, parameters);

            Client.DataSetCaching.Update("LaserTreatmentSpot");
            Client.CacheClient?.ClearCache("LaserTreatmentSpot");

            return iLaserTreatmentSpotId;
        }

        /// <summary>
        /// Rewrites all three editable fields at once, then refreshes both caches the same way
        /// Insert does.
        /// </summary>
        public void Update(int nLaserTreatmentSpotId, string strLabel, int nOrderNum, bool bDisabled)
        {
            const string SQL = @"UPDATE LaserTreatmentSpot SET Label=?label, OrderNum=?ordernum, Disabled=?disabled WHERE LaserTreatmentSpotId=?lasertreatmentspotid";

            Dictionary<string, object> parameters
                = new() { { "?label", strLabel }, { "?ordernum", nOrderNum }, { "?disabled", bDisabled }, { "?lasertreatmentspotid", nLaserTreatmentSpotId } };

            Client.Execute(SQL, parameters);

            Client.DataSetCaching.Update("LaserTreatmentSpot");
            Client.CacheClient?.ClearCache("LaserTreatmentSpot");
        }
        #endregion
    }
}
