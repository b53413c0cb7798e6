/*
 * Declares the disposable client that holds tracing state: an enable flag, user, application name,
 * simulation id, a per-TracingParameter value store, and one accessor per tracing object.
 */
using System;
 

namespace JaltaLio.Tracing
{
    public interface ITracingClient : IDisposable  
    {        
        bool Enabled { get; }
        
        string User { get; set; }

        int SimulationId { get; set; }
        string ApplicationName { get; set; }
        
        /// <summary>
        /// Get-only, unlike SimulationId, so callers cannot assign it through this interface.
        /// </summary>
        int SessionId { get; }

        Object GetParameter(TracingParameter tracingParameter);
        Object GetParameter(TracingParameter tracingParameter, int index);
        void SetParameter(TracingParameter tracingParameter, Object value);
        void ResetParameter(TracingParameter tracingParameter);

        ISessions Sessions { get; }
        ISessionsDetails SessionsDetails { get; }
        ISimulations Simulations { get; }
        ISimulationsHistory SimulationsHistory { get; }
        ITracingVersions TracingVersions { get; }
    }
}
