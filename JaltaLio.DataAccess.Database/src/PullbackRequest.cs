/*
 * Wraps a single settable string, referenceID, as the entire pullback request.
 */
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class PullbackRequest
    {
        public string referenceID { get; set; }
    }
}
