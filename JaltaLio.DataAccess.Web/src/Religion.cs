/*
 * Returns the full Religion set from the web client by its resource name.
 */
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    public class Religion : DataAccessObject, IReligion  {
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_RELIGION); } 
    }
}
