/*
 * Returns the "ListImmSubstanceRefusal" data set, looked up by name through the inherited Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ListImmSubstanceRefusal : DataAccessObject, IListImmSubstanceRefusal
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ListImmSubstanceRefusal");
        }
    }
}
