namespace JaltaLio.DataAccess.Web
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Common;
    using DataAccess;

    /// <inheritdoc />
    /// <summary>
    /// </summary>
    /// <seealso cref="T:JaltaLio.DataAccess.Web.ITasks" />
    public class Tasks : DataAccessObject, ITasks
    {
        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strCategory"></param>
        /// <param name="strMethod"></param>
        /// <param name="nPriority"></param>
        /// <param name="strNotes"></param>
        /// <param name="nAssignedTo"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtDeadline"></param>
        /// <param name="strEnteredBy"></param>
        /// <param name="nApptId"></param>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new int Insert(int nPatientId, string strCategory, string strMethod, int nPriority, string strNotes,
            int nAssignedTo, DateTime dtStart, DateTime dtDeadline, string strEnteredBy, int nApptId, bool bMarkAsCompleted)
        {
            // Every argument is sent as a named entry, and the dictionary keys are the parameter
            // names the service matches on, so renaming a key changes the request even when the C#
            // parameter keeps its name.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "strCategory", strCategory },
                { "strMethod", strMethod },
                { "nPriority", nPriority },
                { "strNotes", strNotes },
                { "nAssignedTo", nAssignedTo },
                { "dtStart", dtStart },
                { "dtDeadline", dtDeadline },
                { "strEnteredBy", strEnteredBy },
                { "nApptId", nApptId },
                { "bMarkAsCompleted", bMarkAsCompleted }
            };

            // The service returns the new task's id as an int. A failure raised inside
            // Client.Execute propagates to the caller, and no local state is changed first.
            return Client.Execute<int>("Tasks", "POST", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        /// <param name="strCategory"></param>
        /// <param name="strMethod"></param>
        /// <param name="nPriority"></param>
        /// <param name="strNotes"></param>
        /// <param name="nAssignedTo"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtDeadline"></param>
        /// <param name="strEnteredBy"></param>
        public new void Update(int nPatientId, int nTaskId, string strCategory, string strMethod, int nPriority,
            string strNotes, int nAssignedTo, DateTime dtStart, DateTime dtDeadline, string strEnteredBy)
        {
            // Update sends the same fields as Insert plus nTaskId, but it has no bMarkAsCompleted,
            // so completion is changed only through UpdateAsCompleted.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nTaskId", nTaskId },
                { "strCategory", strCategory },
                { "strMethod", strMethod },
                { "nPriority", nPriority },
                { "strNotes", strNotes },
                { "nAssignedTo", nAssignedTo },
                { "dtStart", dtStart },
                { "dtDeadline", dtDeadline },
                { "strEnteredBy", strEnteredBy }
            };

            // PUT on the base "Tasks" route is the full update. The narrower status changes below
            // use their own sub-routes.
            Client.Execute("Tasks", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        public new void Delete(int nPatientId, int nTaskId)
        {
            // Delete identifies the task by both the patient and the task id, and both are sent.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nTaskId", nTaskId } };

            Client.Execute("Tasks", "DELETE", parameters);
        }


        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nTaskId"></param>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataRow GetById(int nTaskId)
        {
            // GetById sends only the task id, without the patient id that Delete and the status
            // updates require.
            var parameters = new Dictionary<string, object> { { "nTaskId", nTaskId } };

            // The result comes back as a single DataRow rather than a DataSet.
            return Client.GetDataRow("Tasks", "GET", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nTaskId"></param>
        /// <param name="nPriority"></param>
        /// <param name="dtDeadline"></param>
        /// <param name="nFaxId"></param>
        public new void UpdatePriorityDeadline(int nTaskId, int nPriority, DateTime dtDeadline, int nFaxId)
        {
            // nFaxId travels with the priority and deadline change, so this call also carries the
            // fax link for the task.
            var parameters = new Dictionary<string, object>
            {
                { "nTaskId", nTaskId },
                { "nPriority", nPriority },
                { "dtDeadline", dtDeadline },
                { "nFaxId", nFaxId }
            };

            // This sub-route changes only priority, deadline and fax id, leaving the other task
            // fields as they are.
            Client.Execute("Tasks/UpdatePriorityDeadline", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nTaskId"></param>
        public new void UpdateAsViewed(int nTaskId)
        {
            // Only the task id is sent; the service decides who viewed it.
            var parameters = new Dictionary<string, object> { { "nTaskId", nTaskId } };

            Client.Execute("Tasks/UpdateAsViewed", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        public new void UpdateAsCompleted(int nPatientId, int nTaskId)
        {
            // Completion takes the patient id as well as the task id, like Delete.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nTaskId", nTaskId } };

            Client.Execute("Tasks/UpdateAsCompleted", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        public new void UpdateFaxFailed(int nPatientId, int nTaskId)
        {
            // The fax status routes (failed, canceled) take the same patient and task pair as the
            // other status changes.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nTaskId", nTaskId } };

            Client.Execute("Tasks/UpdateFaxFailed", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        public new void UpdateFaxCanceled(int nPatientId, int nTaskId)
        {
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nTaskId", nTaskId } };

            Client.Execute("Tasks/UpdateFaxCanceled", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nTaskId"></param>
        public new void UpdateAsCleared(int nPatientId, int nTaskId)
        {
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId }, { "nTaskId", nTaskId } };

            // Clearing is its own route and is separate from completion.
            Client.Execute("Tasks/UpdateAsCleared", "PUT", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nFaxId"></param>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new int GetIdByFaxId(int nFaxId)
        {
            // This reverses the fax link, looking up a task id from the fax id stored through
            // UpdatePriorityDeadline.
            var parameters = new Dictionary<string, object> { { "nFaxId", nFaxId } };

            // The int comes straight from the service; this method does not check for a missing
            // task.
            return Client.Execute<int>("Tasks/GetIdByFaxId", "GET", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetAllAsPending()
        {
            // An empty dictionary is still passed, because the GET overload used here takes a
            // parameter set.
            var parameters = new Dictionary<string, object>();

            return Client.GetDataSet("Tasks/GetAllAsPending", "GET", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="bFilterByUser"></param>
        /// <param name="nStatus"></param>
        /// <param name="nTaskDateRange"></param>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetByAssignedToUserForListView(bool bFilterByUser, int nStatus, int nTaskDateRange)
        {
            // nStatus and nTaskDateRange are forwarded unchanged, and their meaning is set by the
            // service. bFilterByUser switches the per-user filter.
            var parameters = new Dictionary<string, object>
            {
                { "bFilterByUser", bFilterByUser },
                { "nStatus", nStatus },
                { "nTaskDateRange", nTaskDateRange }
            };

            return Client.GetDataSet("Tasks/GetByAssignedToUserForListView", "GET", parameters);
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetByPatientForListView(int nPatientId)
        {
            // The patient list view is keyed only on the patient id.
            var parameters = new Dictionary<string, object> { { "nPatientId", nPatientId } };

            return Client.GetDataSet("Tasks/GetByPatientForListView", "GET", parameters);
        }
    }
}
