/*
 * Stores and reads the links between patient appointments and appointment resources in the
 * PatientApptResources table. All SQL goes through the inherited Client, with each "?name"
 * placeholder bound from a dictionary. The read methods return the linked resources with their
 * details, their bare ids, or whether one pair exists. Update rebuilds an appointment's whole set
 * of links: it clears them, adds the provider's resource, then adds the assigned resources,
 * checking HasByPatientApptId before each Insert.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientApptResources : DataAccessObject, IPatientApptResources
    {
        #region Events
        #endregion

        #region Public Properties
        #endregion

        #region Private Methods
        #region Query Methods
        #endregion

        #region Non-Query Methods
        #endregion
        #endregion

        #region Protected Methods
        #region Query Methods
        #endregion

        #region Non-Query Methods
        #endregion
        #endregion

        #region Public Methods
        #region Query Methods
        /// <summary>
        /// The argument is matched against PatientApptId, and the WHERE join pairs each link with
        /// its ApptResources row to give id, name, type and external id.
        /// </summary>
        public DataSet GetByApptId(int nApptId)
        {
            const string query = "SELECT apptresources.apptresourceid,resourcename, resourcetype, externalid " +
                                 " FROM PatientApptResources, ApptResources " +
                                 "WHERE ApptResources.ApptResourceId = PatientApptResources.ApptResourceId " +
                                 "and PatientApptId=?apptid";

            var dictionary = new Dictionary<string, object> { { "?apptid", nApptId } };

            return  Client.GetDataSet(query, dictionary);
        }

        /// <summary>
        /// Reads only the first table of the result, and returns an empty list when GetDataSet
        /// gives null.
        /// </summary>
        public List<int> GetIdsByPatientApptId(int nPatientApptId)
        {
            var lLlist = new List<int>();
            var query = "SELECT ApptResourceId FROM PatientApptResources WHERE PatientApptId=?patientapptid";
            var dictionary = new Dictionary<string, object> { { "?patientapptid", nPatientApptId } };

            var dataSet = Client.GetDataSet(query, dictionary);

            if (dataSet != null)
            {
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // Convert.ToInt32 throws on a DBNull value in the column.
                    lLlist.Add(System.Convert.ToInt32(dataRow["ApptResourceId"]));
                }
            }

            return lLlist;
        }

        /// <summary>
        /// Counts matching link rows, so two or more copies of the same pair also give true.
        /// </summary>
        public bool HasByPatientApptId(int nPatientApptId, int nApptResourceId)
        {
            const string query = "SELECT COUNT(ApptResourceId) AS COUNT FROM PatientApptResources WHERE PatientApptId=?patientapptid AND ApptResourceId=?apptresourceidid";
            var dictionary = new Dictionary<string, object> { 
                { "?patientapptid", nPatientApptId },
                { "?apptresourceidid", nApptResourceId }
            };

            var dataRow = Client.GetValue<int>(query, dictionary);
            return dataRow > 0;
        }
        #endregion

        #region Non-Query Methods
        /// <summary>
        /// Adds a link row without checking for an existing pair and returns Client.Execute's
        /// result; Update calls HasByPatientApptId first to avoid duplicates.
        /// </summary>
        public int Insert(int nPatientApptId, int nApptResourceId)
        {
            const string query = "INSERT INTO PatientApptResources (PatientApptId, ApptResourceId) " +
                                 "VALUES (?patientapptid,?apptresourceidid)";
            var dictionary = new Dictionary<string, object> { 
                { "?patientapptid", nPatientApptId },
                { "?apptresourceidid", nApptResourceId }
            };

            return Client.Execute(query, dictionary);
        }

        /// <summary>
        /// Removes every resource link of the appointment, not a single pair.
        /// </summary>
        public void Delete(int nPatientApptId)
        {
            const string query = "DELETE FROM PatientApptResources WHERE PatientApptId=?patientapptid";
            var dictionary = new Dictionary<string, object> { { "?patientapptid", nPatientApptId } };

            Client.Execute(query, dictionary);
        }

        /// <summary>
        /// The Delete must come first so the result is exactly the provider's resource plus the
        /// list; e.g. provider resource 5 and list [5, 7, 7] give delete all, insert 5, skip 5,
        /// insert 7, skip 7, leaving two rows.
        /// </summary>
        public void Update(int nAppointmentId, int nProviderId, List<int> listAssignedApptResourcesIds)
        {
            Delete(nAppointmentId);

            var bProviderInserted = false;

            // A provider id or mapped resource id of zero or less adds no provider link.
            if (nProviderId > 0)
            {
                var nApptResourceId = Client.Providers.GetApptResourceIdById(nProviderId);

                if (nApptResourceId > 0)
                {
                    if (!HasByPatientApptId(nAppointmentId, nApptResourceId))
                    {
                        Insert(nAppointmentId, nApptResourceId);
                        bProviderInserted = true;
                    }
                }
            }

            // With a null list, only the provider's resource, if any, is linked.
            if (listAssignedApptResourcesIds != null)
            {
                // An empty list never inserts anything.
                if (listAssignedApptResourcesIds.Count > 0 || !bProviderInserted)
                {
                    for (var i = 0; i < listAssignedApptResourcesIds.Count; i++)
                    {
                        if (!HasByPatientApptId(nAppointmentId, listAssignedApptResourcesIds[i]))
                        {
                            Insert(nAppointmentId, listAssignedApptResourcesIds[i]);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
