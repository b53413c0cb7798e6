/*
 * Reads and writes care plan records through Client, with list and single-row GETs, POST to
 * create, PUT to change and DELETE to remove, all on routes rooted at ClinicalCarePlans. The keys
 * use the parameters' plain names, without the type prefixes used in the allergy and complaint
 * classes.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class ClinicalCarePlans : DataAccessObject, IClinicalCarePlans
    {
        public DataSet GetByPatientForListView(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"nPatientId", nPatientId}
            };
            var result = Client.GetDataSet("ClinicalCarePlans/GetByPatientForListView", "GET", parameters);
            return result;
        }

        public DataRow GetById(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            var result = Client.GetDataRow("ClinicalCarePlans", "GET", parameters);
            return result;
        }

        /// <summary>
        /// Returns the scalar the POST yields as Int32; here the code field is sent under the key
        /// SNOMEDCode.
        /// </summary>
        public Int32 Insert(int PatientId, DateTime Date, string Goal, string Instruccions, string SNOMEDCode)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"PatientId", PatientId},
                    {"Date", Date},
                    {"Goal", Goal},
                    {"Instruccions", Instruccions},
                    {"SNOMEDCode", SNOMEDCode}
            };
            var result = Client.Execute<Int32>("ClinicalCarePlans", "POST", parameters, WebExecuteType.ExecuteScalar);
            return result;
        }

        /// <summary>
        /// Update sends its code field under the key SNOMED; keys are passed verbatim, so the
        /// spelling here decides what the service receives.
        /// </summary>
        public void Update(int Id, DateTime Date, string Goal, string Instruccions, string SNOMED)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id},
                    {"Date", Date},
                    {"Goal", Goal},
                    {"Instruccions", Instruccions},
                    {"SNOMED", SNOMED}
            };
            Client.Execute("ClinicalCarePlans", "PUT", parameters, WebExecuteType.ExecuteScalar);
        }

        /// <summary>
        /// Only the record ID is sent; no patient ID goes with the delete.
        /// </summary>
        public void Delete(int Id)
        {
            var parameters = new Dictionary<string, object>
            {
                    {"Id", Id}
            };
            Client.Execute("ClinicalCarePlans", "DELETE", parameters, WebExecuteType.ExecuteScalar);
        }
    }
}
