using System.Data;
using System.Collections.Generic;
using System;

namespace JaltaLio.DataAccess.Database
{

    /// <summary>
    /// provides methods for interaquery with the providersservicesbylocation table 
    /// </summary>
    public class ProcedureFeesByLocation : DataAccessObject, IProcedureFeesByLocation
    {

        /// <summary>
        /// Gets a DataSet with all the ProcedureFeesByLocation rows
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        public DataSet Get()
        {
            // Cached DataSet, refreshed after Insert and Delete in this class.
            return Client.GetDataSetByName("ProcedureFeesByLocation");
        }

        /// <summary>
        /// Gets a the fee to charge to the patient in a service facility and with a given provider
        /// </summary>
        /// <param name="nProcedureId">JaltaLio procedure id</param>
        /// <param name="nProviderId">Provider id</param>
        /// <param name="nServiceFacilityId">Service Facility Id</param>
        /// <returns>Double. Fee to the patient.</returns>
        public double GetFeeToPatientByLocation(int nProcedureId, int nProviderId, int nServiceFacilityId)
        {
            // Fees are keyed by procedure, provider and facility together; no fallback to another
            // provider or facility is tried when there is no exact match.
            string strQuery = @"SELECT FeeToPatient FROM ProcedureFeesByLocation WHERE ProcedureId = ?ProcedureId AND ProviderId = ?ProviderId AND ServiceFacilityId = ?ServiceFacilityId";
            var dictionaryParameters = new Dictionary<string, object>() { { "?ProcedureId", nProcedureId }, { "?ProviderId",  nProviderId }, { "?ServiceFacilityId",nServiceFacilityId } };

            return Client.GetValue<double>(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Gets the Hours for procedure in a service facility and with a given provider
        /// </summary>
        /// <param name="nProcedureId">JaltaLio procedure id</param>
        /// <param name="nProviderId">Provider id</param>
        /// <param name="nServiceFacilityId">Service Facility Id</param>
        /// <returns>Double. Hours of the procedure.</returns>
        public double GetHoursByLocation(int nProcedureId, int nProviderId, int nServiceFacilityId)
        {
            // The same three-part key as the fee lookup, reading Hours instead.
            string strQuery = @"SELECT Hours FROM ProcedureFeesByLocation WHERE ProcedureId = ?ProcedureId AND ProviderId = ?ProviderId AND ServiceFacilityId = ?ServiceFacilityId";
            var dictionaryParameters = new Dictionary<string, object>() { { "?ProcedureId", nProcedureId }, { "?ProviderId", nProviderId }, { "?ServiceFacilityId", nServiceFacilityId } };

            return Client.GetValue<double>(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Inserts a new ProcedureFeesByLocation
        /// </summary>
        /// <param name="nProcedureID"></param>
        /// <param name="intLocationID"></param>
        /// <param name="intProviderID"></param>
        /// <param name="dblFeeToPatient"></param>
        /// <param name="bTax"></param>
        /// <param name="bDisabled"></param>
        /// <param name="dblHours"></param>
        public int Insert(int nProcedureID, int intProviderID, int intLocationID, double dblFeeToPatient, bool bTax, bool bDisabled, double dblHours)
        {
            // Parameter order is provider before location, and the columns must follow that order;
            // swapping the two ints in a call compiles silently.
            string strQuery = @"INSERT INTO ProcedureFeesByLocation 
                                    (ProcedureID, ProviderID, ServiceFacilityID, FeeToPatient, Tax, Disabled, hours) 
                                    VALUES 
                                    (?procedureid, ?providerid, ?servicefacilityid, ?feetopatient, ?tax, ?disabled, ?hours)";

            var dictionaryParameters = new Dictionary<string, object>() { { "?procedureid", nProcedureID }, { "?providerid", intProviderID }, { "?servicefacilityid", intLocationID }, { "?feetopatient", dblFeeToPatient }, { "?tax", bTax }, { "?disabled", bDisabled }, { "?hours", dblHours } };
            var result = Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureFeesByLocation");
            Client.CacheClient?.ClearCache("ProcedureFeesByLocation");
            return result;
        }

        /// <summary>
        /// Hard deletes a ProcedureFeesByLocation row
        /// </summary>
        /// <param name="nProcedureID">Procedure Id</param>
        public void Delete(int nProcedureID)
        {
            // Removes every fee row for the procedure across all providers and facilities, not a
            // single row.
            string strQuery = @"DELETE FROM procedurefeesbylocation WHERE ProcedureID=?procedureID";

            var dictionaryParameters = new Dictionary<string, object>() { { "?procedureID", nProcedureID } };

            Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureFeesByLocation");
            Client.CacheClient?.ClearCache("ProcedureFeesByLocation");
        }

    }

}
