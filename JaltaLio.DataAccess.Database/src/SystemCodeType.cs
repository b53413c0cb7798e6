/*
 * Exposes the "SystemCodeType" named data set through the inherited Client, with no write methods.
 */
using NodaTime;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    public class SystemCodeType : DataAccessObject, ISystemCodeType
    {
        #region Get Methods

        public DataSet Get()
        {
            return Client.GetDataSetByName("SystemCodeType");
        }

        #endregion Get Methods
    }
}
