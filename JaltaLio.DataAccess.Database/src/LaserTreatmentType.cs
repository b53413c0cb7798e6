/*
 * Reads and writes the LaserTreatmentType table. Each row holds a label, an ImageId and a Disabled
 * flag. Insert and Update bind every value as a parameter, and after the write they call
 * DataSetCaching.Update and CacheClient.ClearCache with the table name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class LaserTreatmentType : DataAccessObject, ILaserTreatmentType
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(LaserTreatmentType));
        }

        /// <summary>
        /// The value returned is whatever Client.Execute reports for the insert. The image id is
        /// stored as given, and nothing in this method checks it against Images.
        /// </summary>
        public int Insert(string strLabel, int nImageId, bool bDisabled)
        {
            string query = @"INSERT INTO LaserTreatmentType (Label, ImageId, Disabled) VALUES (?label,?imageid,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?label", strLabel },
                { "?imageid", nImageId },
                { "?disabled", bDisabled },
            };

            int value = Client.Execute(query, parameters);
            // The refresh runs only after Execute returns, so a failed insert skips both cache
            // calls.
            Client.DataSetCaching.Update(nameof(LaserTreatmentType));
            Client.CacheClient?.ClearCache(nameof(LaserTreatmentType));
            return value;
        }

        public void Update(int nLaserTreatmentTypeId, string strLabel, int nImageId, bool bDisabled)
        {
            // Label, ImageId and Disabled are all overwritten, so callers must pass the current
            // values of any fields they mean to keep.
            string query = @"UPDATE LaserTreatmentType SET Label=?label, ImageId=?imageid, Disabled=?disabled WHERE LaserTreatmentTypeId=?lasertreatmenttypeid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?label", strLabel },
                { "?imageid", nImageId },
                { "?disabled", bDisabled },
                { "?lasertreatmenttypeid", nLaserTreatmentTypeId },
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(LaserTreatmentType));
            Client.CacheClient?.ClearCache(nameof(LaserTreatmentType));
        }
    }
}
