/*
 * Declares per-session detail records: reads and a count keyed by session id, and three Insert
 * overloads (URL with method, query text, or a TracingParameter with an index) that each return an
 * int. It also declares a completion update that carries request and response sizes.
 */
using System.Data;
using System.Collections.Generic;
 

namespace JaltaLio.Tracing
{
    public interface ISessionsDetails : ITracingObject
    {
        DataSet GetAllBySessionId(int nSessionId);
        DataSet GetBySessionId(int nSessionId);
        DataSet GetTotalsBySessionId(int nSessionId);
        DataSet GetDetailsBySessionId(int nSessionId, bool bShowErrosOnly);

        int CountAllBySessionId(int nSessionId);
        
        int Insert(string strUrl, string strMethod, Dictionary<string, object> dictParameters, int nQueryTimeout, int executeType);
        int Insert(string strQuery, Dictionary<string, object> dictParameters, int nQueryTimeout, int executeType);
        int Insert(TracingParameter tracingParameter, int index);
        
        void UpdateAsCompleted(int nId, int nRequestSize, int nRequestSizeSent, int nResponseSize, int nResponseSizeReceived, string strResult = "", bool bError = false);
    }
}
