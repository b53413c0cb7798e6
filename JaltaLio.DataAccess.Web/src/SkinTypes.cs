/*
 * Returns the whole "SkinTypes" data set by name through Client; there are no write methods.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SkinTypes : DataAccessObject, ISkinTypes
    {

        public DataSet Get()
        {
            return Client.GetDataSetByName("SkinTypes");
        }
    }
}
