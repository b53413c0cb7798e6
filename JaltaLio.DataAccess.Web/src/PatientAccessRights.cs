/*
 * Wraps the patient access-rights service. Each method packs its arguments into a dictionary and
 * passes it, with a route and an HTTP verb, to the inherited Client. Reads return a DataSet, a
 * DataRow or a list of ints. Insert, Update, Delete and GetById all use the bare
 * PatientAccessRights route and are told apart only by POST, PUT, DELETE or GET. No state is kept
 * between calls.
 */
namespace JaltaLio.DataAccess.Web
{
    using System.Collections.Generic;
    using System.Data;

    public class PatientAccessRights : DataAccessObject, IPatientAccessRights
    {
        #region SelectMethod

        public DataSet GetByPatientAndUserForListView(int nPatientId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            // Only the patient id is sent as an argument, and the DataSet the service returns is
            // passed back unchanged.
            return Client.GetDataSet("PatientAccessRights/GetByPatientAndUserForListView", "GET", dictArgs);
        }

        public DataSet GetByPatientAndRoleForListView(int nPatientId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            return Client.GetDataSet("PatientAccessRights/GetByPatientAndRoleForListView", "GET", dictArgs);
        }

        public DataSet GetByPatientAndRoleForComboBox(int nPatientId, int nSelectedRoleId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nSelectedRoleId", nSelectedRoleId }
            };
            // Both ids are passed exactly as given; this method does not check them for zero or
            // negative values.
            return Client.GetDataSet("PatientAccessRights/GetByPatientAndRoleForComboBox", "GET", dictArgs);
        }

        public DataRow GetById(int nPatientAccessRightId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAccessRightId", nPatientAccessRightId }
            };
            // The route is the same bare route the write methods use, so the GET verb alone makes
            // this a read of one row.
            return Client.GetDataRow("PatientAccessRights", "GET", dictArgs);
        }

        public List<int> GetObjectIdsById(int nPatientId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            // Despite the method's name, the argument is a patient id, and the reply is read
            // directly as a list of ints.
            return Client.Execute<List<int>>("PatientAccessRights/GetObjectIdsById", "GET", dictArgs);
        }

        #endregion

        #region HTTP Methods

        public int Insert(int nPatientId, int nObjectType, int nObjectId, int nLocked)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "nObjectType", nObjectType },
                { "nObjectId", nObjectId },
                { "nLocked", nLocked }
            };
            // The locked value is an int rather than a bool and is sent as is; the service's int
            // reply is returned unchanged.
            return Client.Execute<int>("PatientAccessRights", "POST", dictArgs);
        }

        /// <summary>
        /// Only the locked value can change: the patient, object type and object id set by Insert
        /// are not sent, so altering them needs a delete and a new insert.
        /// </summary>
        public void Update(int nPatientAccessRightId, int nLocked)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAccessRightId", nPatientAccessRightId },
                { "nLocked", nLocked }
            };
            Client.Execute("PatientAccessRights", "PUT", dictArgs);
        }

        public void Delete(int nPatientAccessRightId)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAccessRightId", nPatientAccessRightId }
            };
            Client.Execute("PatientAccessRights", "DELETE", dictArgs);
        }

        #endregion
    }
}
