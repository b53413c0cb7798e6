/*
 * Insert posts to CareCreditNightlyBatch/Insert with null in place of a parameter dictionary and
 * returns the int result; no cache is cleared.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class CareCreditNightlyBatch : DataAccessObject, ICareCreditNightlyBatch
    {
        public int Insert()
        {
            int Output = this.Client.Execute<int>("CareCreditNightlyBatch/Insert", "POST", null);
            return Output;
        }
    }
}
