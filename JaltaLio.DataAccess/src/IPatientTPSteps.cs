/*
 * Declares the data access for the steps of a patient treatment plan. It covers listing steps by
 * plan, stage and step type, and listing active pathways. It also covers reading one step or its
 * assigned user, inserting a step, and changing a step's status, order, cleared state or assigned
 * user. Every write carries a TracingParameterReplace for CurrentPatientTreatmentPlanId.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientTPSteps : IDataAccessObject
    //! \endcond
    {
        /// <summary>
        /// The stage id and step type are passed together with a flag for displaying by stage.
        /// </summary>
        DataSet GetByPatientTreatmentPlanIdForListView(int nPatientTreatmentPlanId, int nTreatmentStageId, int nStageStepsType, bool bDisplayByStage);


        /// <summary>
        /// Takes no arguments.
        /// </summary>
        DataSet GetAllTreatmentPathwayActive();


        DataRow GetById(int nPatientTPStepID);


        int GetAssignedToUserIdById(int nPatientTPStepID);

        [TracingParameterSet(TracingParameter.CurrentPatientTreatmentPlanId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanID")]
        int Insert(int nPatientTreatmentPlanId, int nTreatmentStepId, int nAssignedUserId, DateTime dtAction);


        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTPStepID")]
        void Update(int nPatientTPStepID, int nStatus);


        /// <summary>
        /// Addresses a step by plan id and treatment step id, not by nPatientTPStepID.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanId")]
        void UpdateOrder(int nPatientTreatmentPlanId, int nTreatmentStepId, int nOrderNum);


        /// <summary>
        /// Takes only the plan id and no step id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTreatmentPlanID")]
        void UpdateCleared(int nPatientTreatmentPlanId);

        [TracingParameterReplace(TracingParameter.CurrentPatientTreatmentPlanId, "nPatientTPStepID")]
        void UpdateAssignedToUserId(int nPatientTPStepID, int nAssignedToUserId);
    }
}
