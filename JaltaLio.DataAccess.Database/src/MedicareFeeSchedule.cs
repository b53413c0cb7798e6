/*
 * Loads the whole shared MedicareFeeSchedule table as a DataSet through the Client's by-name
 * lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicareFeeSchedule : DataAccessObject, IMedicareFeeSchedule
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}MedicareFeeSchedule");
        }
    }
}
