using System.Data;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Read-only list of religions; it has no write methods.
    /// </summary>
    public class Religion : DataAccessObject, IReligion  {
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_RELIGION); } 
    }
}
