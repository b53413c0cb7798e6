namespace JaltaLio.DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    /// <summary>
    /// Patient tasks, which can also track fax state. Tracing attributes tie each call to a task
    /// and a patient id.
    /// </summary>
    public interface ITasks : IDataAccessObject
    {
        /// <summary>
        /// Inserts a new record into Tasks table
        /// </summary>
        /// <returns>new unique id</returns>
        [TracingParameterSet(TracingParameter.CurrentTaskId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, string strCategory, string strMethod, int nPriority, string strNotes,
            int nAssignedTo, DateTime dtStart, DateTime dtDeadline, string strEnteredBy, int nApptId, bool bMarkAsCompleted);

        /// <summary>
        /// Updates a record into Tasks table
        /// </summary>
        /// <param name="nTaskId">unique id</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nTaskId, string strCategory, string strMethod, int nPriority, string strNotes,
            int nAssignedTo, DateTime dtStart, DateTime dtDeadline, string strEnteredBy);

        /// <summary>
        /// Deletes a record by using the specified taskid from Tasks table
        /// </summary>
        /// <param name="nTaskId">unique id</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nTaskId);

        /// <summary>
        /// Retrieves a record by using the specified taskid from Tasks table
        /// </summary>
        /// <param name="nTaskId">unique id</param>
        DataRow GetById(int nTaskId);

        /// <summary>
        /// Updates the priority and deadline of the specified Task with the id provided
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        /// <param name="nPriority">the priority to be assigned.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        void UpdatePriorityDeadline(int nTaskId, int nPriority, DateTime dtDeadline, int nFaxId);

        /// <summary>
        /// Marks the specified Task as viewed
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsViewed(int nTaskId);

        /// <summary>
        /// Marks the specified Task as completed
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsCompleted(int nPatientId, int nTaskId);

        /// <summary>
        /// Marks the fax of the specified Task as failed
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateFaxFailed(int nPatientId, int nTaskId);

        /// <summary>
        /// Marks the fax of the specified Task as canceled
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateFaxCanceled(int nPatientId, int nTaskId);

        /// <summary>
        /// Marks the specified Task as cleared
        /// </summary>
        /// <param name="nTaskId">The id of the task to be updated.</param>
        [TracingParameterReplace(TracingParameter.CurrentTaskId, "nTaskId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsCleared(int nPatientId, int nTaskId);

        /// <summary>
        /// Retrieves the task id using the fax_id provided
        /// </summary>
        int GetIdByFaxId(int nFaxId);

        /// <summary>
        /// Gets all the pending tasks
        /// </summary>
        DataSet GetAllAsPending();

        /// <summary>
        /// Gets the list of tasks assigned to the specified user
        /// </summary>
        DataSet GetByAssignedToUserForListView(bool bFilterByUser, int nStatus, int nTaskDateRange);

        /// <summary>
        /// Gets the list of tasks of the specified patient
        /// </summary>
        DataSet GetByPatientForListView(int nPatientId);
    }


}
