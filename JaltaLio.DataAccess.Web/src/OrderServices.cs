/*
 * Wraps order-service operations as calls through the inherited Client. Each method packs its
 * arguments into a string-keyed dictionary and passes it to Client with a route under
 * OrderServices and an HTTP verb. The three update methods send PUT and return nothing, and the
 * two readers send GET and return the DataSet that Client.GetDataSet yields. The class holds no
 * state of its own, and its methods need no call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderServices : DataAccessObject, IOrderServices
    {
        /// <summary>
        /// Sends all eighteen fields in one PUT, so every field must be supplied even when only one
        /// changes. The clinical-reminder values travel alongside bClinicalReminderChanged in the
        /// same request.
        /// </summary>
        public void Update(int nPatientId, int nOrderServiceId, string strServiceName, string strServiceDetails, int nResultTimeUnits, int nResultTimeType, int nServiceId, DateTime dtDeadline, int nLoincId, string strInstructions, string strIndications, bool bActive, bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus)
        {
            // Keys repeat the parameter names exactly. A key spelled differently changes what the
            // request carries, and the compiler will not catch it.
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nPatientId", nPatientId },
                { "nOrderServiceId", nOrderServiceId },
                { "strServiceName", strServiceName },
                { "strServiceDetails", strServiceDetails },
                { "nResultTimeUnits", nResultTimeUnits },
                { "nResultTimeType", nResultTimeType },
                { "nServiceId", nServiceId },
                { "dtDeadline", dtDeadline },
                { "nLoincId", nLoincId },
                { "strInstructions", strInstructions },
                { "strIndications", strIndications },
                { "bActive", bActive },
                { "bClinicalReminderChanged", bClinicalReminderChanged },
                { "nPatientClinicalReminderId", nPatientClinicalReminderId },
                { "dateClinicalReminderDueDate", dateClinicalReminderDueDate },
                { "nClinicalReminderUserId", nClinicalReminderUserId },
                { "strClinicalReminderSummary", strClinicalReminderSummary },
                { "strStatus", strStatus }
};
            // Unlike the template and lookup classes, none of the writes in this class clear a
            // CacheClient entry.
            Client.Execute("OrderServices", "PUT", parameterDictionary);
        }

        public void UpdateReceived(int nOrderServiceId)
        {
	        Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
	        {
		        { "nOrderServiceId", nOrderServiceId }
	        };
	        Client.Execute("OrderServices/UpdateReceived", "PUT", parameterDictionary);
        }

        /// <summary>
        /// Sends the whole list under one key in a single PUT, instead of one UpdateReceived call
        /// per id. The list object itself goes into the dictionary, so its form on the wire is up
        /// to Client.
        /// </summary>
        public void UpdateReceivedByList(List<int> nOrderServiceIds)
        {
	        Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
	        {
		        { "nOrderServiceIds", nOrderServiceIds }
	        };
	        Client.Execute("OrderServices/UpdateReceivedByList", "PUT", parameterDictionary);
        }

        public DataSet GetForListview(int nOrderView)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderView", nOrderView }
            };
            // The DataSet is returned as Client produces it, with no check on its tables or rows.
            DataSet dataSet = Client.GetDataSet("OrderServices/GetForListview", "GET", parameterDictionary); return dataSet;
        }

        public DataSet GetByOrderId(int nOrderId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderId", nOrderId }
            };
            DataSet dataSet = Client.GetDataSet("OrderServices/GetByOrderId", "GET", parameterDictionary); return dataSet;
        }
    }
}
