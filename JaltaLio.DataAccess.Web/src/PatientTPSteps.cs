/*
 * Reads and changes treatment-plan step rows through the inherited Client, keyed either by plan id
 * or by step id. Reads return a DataSet for lists, a DataRow for one step, or a bare int for the
 * assigned user. Writes go through Execute with POST or PUT. Dictionary keys are sent exactly as
 * written, so changing their spelling changes the argument name the Client receives. One example
 * is the capital "ID" in nPatientTPStepID.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class PatientTPSteps : DataAccessObject, IPatientTPSteps {
        /// <summary>
        /// The step id, stage steps type and stage flag travel alongside the plan id as given, with
        /// no checks here.
        /// </summary>
        public DataSet GetByPatientTreatmentPlanIdForListView(int nPatientTreatmentPlanId, int nPatientTPStepID, int nStageStepsType, bool bDisplayByStage) {
            return Client.GetDataSet("PatientTPSteps/GetByPatientTreatmentPlanIdForListView", "GET", new Dictionary<string, object> {
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nPatientTPStepID", nPatientTPStepID },
                { "nStageStepsType", nStageStepsType },
                { "bDisplayByStage", bDisplayByStage }
            });
        }

        /// <summary>
        /// An empty dictionary is passed rather than null, so the call carries no arguments.
        /// </summary>
        public DataSet GetAllTreatmentPathwayActive() {
            return Client.GetDataSet("PatientTPSteps/GetAllTreatmentPathwayActive", "GET", new Dictionary<string, object>());
        }

        public DataRow GetById(int nPatientTPStepID) {
            return Client.GetDataRow("PatientTPSteps", "GET", new Dictionary<string, object> {
                { "nPatientTPStepID", nPatientTPStepID }
            });
        }

        /// <summary>
        /// Only the int from Execute&lt;int&gt; comes back, not a row. The matching setter is
        /// UpdateAssignedToUserId, which takes the same step id.
        /// </summary>
        public int GetAssignedToUserIdById(int nPatientTPStepID) {
            return Client.Execute<int>("PatientTPSteps/GetAssignedToUserIdById", "GET", new Dictionary<string, object> {
                { "nPatientTPStepID", nPatientTPStepID }
            });
        }

        public int Insert(int nPatientTreatmentPlanId, int nTreatmentStepId, int nAssignedUserId, DateTime dtAction) {
            return Client.Execute<int>("PatientTPSteps", "POST", new Dictionary<string, object> {
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nTreatmentStepId", nTreatmentStepId },
                { "nAssignedUserId", nAssignedUserId },
                { "dtAction", dtAction }
            });
        }

        /// <summary>
        /// nStatus is forwarded as a raw int, and no range is checked here.
        /// </summary>
        public void Update(int nPatientTPStepID, int nStatus) {
            Client.Execute("PatientTPSteps", "PUT", new Dictionary<string, object> {
                { "nPatientTPStepID", nPatientTPStepID },
                { "nStatus", nStatus }
            });
        }

        /// <summary>
        /// The step is addressed by plan id and treatment step id together rather than by step id.
        /// </summary>
        public void UpdateOrder(int nPatientTreatmentPlanId, int nTreatmentStepId, int nOrderNum) {
            Client.Execute("PatientTPSteps/UpdateOrder", "PUT", new Dictionary<string, object> {
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "nTreatmentStepId", nTreatmentStepId },
                { "nOrderNum", nOrderNum }
            });
        }

        /// <summary>
        /// Only the plan id is sent, so this acts at plan level rather than on one step.
        /// </summary>
        public void UpdateCleared(int nPatientTreatmentPlanId) {
            Client.Execute("PatientTPSteps/UpdateCleared", "PUT", new Dictionary<string, object> {
                { "nPatientTreatmentPlanId", nPatientTreatmentPlanId }
            });
        }

        public void UpdateAssignedToUserId(int nPatientTPStepID, int nAssignedToUserId) {
            Client.Execute("PatientTPSteps/UpdateAssignedToUserId", "PUT", new Dictionary<string, object> {
                { "nPatientTPStepID", nPatientTPStepID },
                { "nAssignedToUserId", nAssignedToUserId }
            });
        }
    }
}
