/*
 * Declares the ICareCreditNightlyBatchRequests data access type, which adds no members to
 * DataAccessObject.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class CareCreditNightlyBatchRequests : DataAccessObject, ICareCreditNightlyBatchRequests
    {
    }
}
