/*
 * Stores and reads a patient's family members in the PatientFamily table, sending each
 * parameterised query through the shared Client. Insert, Update and Delete each follow their write
 * with Client.HL7Messages.CreateADTMessagesForMyJaltaLio for the owning patient. Update and Delete
 * find that patient through GetPatientIdById, which reads the row via GetById. DeleteByPatientId
 * removes all rows for a patient and skips the message step. GetByPatientForListView returns
 * formatted text columns for display, while GetByPatientId returns the raw rows.
 */
namespace JaltaLio.DataAccess.Database
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;

    #endregion

    /// <summary>
    /// Summary description for PatientFamily.
    /// </summary>
    public class PatientFamily : DataAccessObject, IPatientFamily
    {
        /// <summary>
        /// Adds one family member for nPatientId and hands the value from Client.Execute back to
        /// the caller as the new row's id, after the patient's ADT messages are created.
        /// </summary>
        public int Insert(int nPatientId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            const string strQuery = "INSERT INTO " +
                                    "PatientFamily " +
                                    "(PatientId, FamilyMember, DOB, Relationship, ReleaseResults, Comments) " +
                                    "VALUES (?patientid,?familymember,?dob,?relationship,?releaseresults,?comments)";

            var dictParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId},
                {"?familymember", strFamilyMember},
                {"?dob", dtDOB},
                {"?relationship", strRelationship},
                {"?releaseresults", bReleaseResults},
                {"?comments", strComments}
            };

            int iId = Client.Execute(strQuery, dictParams);

            // This runs after the insert, so message generation sees the new family member.
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return iId;
        }

        /// <summary>
        /// Rewrites every editable column of one row; PatientId is not in the SET list, so a family
        /// member cannot be moved to another patient here.
        /// </summary>
        public void Update(int nFamilyMemberId, string strFamilyMember, DateTime dtDOB, string strRelationship, bool bReleaseResults, string strComments)
        {
            const string strQuery = "UPDATE " +
                                    "PatientFamily " +
                                    "SET FamilyMember=?familymember, " +
                                    "DOB=?dob, " +
                                    "Relationship=?relationship, " +
                                    "ReleaseResults=?releaseresults, " +
                                    "Comments=?comments " +
                                    "WHERE FamilyMemberId=?familymemberid";

            var dictParams = new Dictionary<string, object>
            {
                {"?familymember", strFamilyMember},
                {"?dob", dtDOB},
                {"?relationship", strRelationship},
                {"?releaseresults", bReleaseResults},
                {"?comments", strComments},
                {"?familymemberid", nFamilyMemberId}
            };

            Client.Execute(strQuery, dictParams);

            // The row still exists after an update, so its patient id can be read back now; if no
            // row matches, this yields 0 and messages are requested for patient 0.
            int iPatientId = GetPatientIdById(nFamilyMemberId);
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(iPatientId);
        }

        /// <summary>
        /// Returns the owning PatientId of one family member, or 0 when GetById finds no row.
        /// </summary>
        public int GetPatientIdById(int nFamilyMemberId)
        {
            int iPatientId = 0;

            DataRow row = GetById(nFamilyMemberId);

            if (row != null)
            {
                iPatientId = Convert.ToInt32(row["PatientId"]);
            }

            return iPatientId;
        }

        public void Delete(int nFamilyMemberId)
        {
            const string strQuery = "DELETE FROM " +
                                    "PatientFamily " +
                                    "WHERE FamilyMemberId=?familymemberid";

            var dictParams = new Dictionary<string, object>
            {
                {"?familymemberid", nFamilyMemberId}
            };

            // This must be read before the DELETE runs, because once the row is gone GetById finds
            // nothing and the id would come back as 0.
            int iPatientId = GetPatientIdById(nFamilyMemberId);

            Client.Execute(strQuery, dictParams);

            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(iPatientId);
        }

        public DataRow GetById(int nFamilyMemberId)
        {
            const string strQuery = "SELECT * FROM PatientFamily " +
                                    "WHERE FamilyMemberId=?familymemberid";

            var dictParams = new Dictionary<string, object>
            {
                {"?familymemberid", nFamilyMemberId}
            };

            return Client.GetDataRow(strQuery, dictParams);
        }

        /// <summary>
        /// A dob in year 1900 is shown as '---' and any other date as month/day/year, so 1985-03-07
        /// becomes '03/07/1985'; ReleaseResults reads 'No' for 0 and 'Yes' for any other value.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {

            const string strQuery = @"
                SELECT 
	                FamilyMemberId,
	                FamilyMember,
	                IF(YEAR(dob)!=1900, DATE_FORMAT(dob, '%m/%d/%Y'), '---') AS DOB,
	                Relationship,
	                IF(releaseresults=0, 'No', 'Yes') AS ReleaseResults,
	                Comments
                FROM PatientFamily 
                WHERE PatientId=?patientid 
                ORDER BY FamilyMember;";

            var dictParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataSet(strQuery, dictParams);
        }

        public DataTable GetByPatientId(int nPatientId)
        {
            const string strQuery = "SELECT * FROM " +
                                    "PatientFamily " +
                                    "WHERE PatientId=?patientid";

            var dictParams = new Dictionary<string, object>
            {
                {"?patientid", nPatientId}
            };

            return Client.GetDataTable(strQuery, dictParams);
        }

        /// <summary>
        /// Removes every family row for the patient in one statement; unlike Delete, it does not
        /// look up the patient or create ADT messages.
        /// </summary>
        public void DeleteByPatientId(int nPatientId)
        {
            const string strQuery = "DELETE FROM PatientFamily WHERE PatientId = ?nPatientId;";

            var dictParams = new Dictionary<string, object>
            {
                {"?nPatientId", nPatientId}
            };

            Client.Execute(strQuery, dictParams);
        }
    }
}
