/*
 * Reads, adds, edits and soft-deletes phone communications recorded against a patient
 * pre-certification, each as one parameterized SQL statement run through Client. Insert, Update
 * and Delete all stamp Client.LoggedUserId into the row. Delete does not remove the row but sets
 * deleteddate and deleteduserid, and GetByPreCertificationId hides those rows by requiring
 * deleteduserid to be 0. GetByCommunicationId applies no such filter, so it still returns a
 * soft-deleted communication by id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientPreCertificationCommunications : DataAccessObject, IPatientPreCertificationCommunications
    {
        /// <summary>
        /// Return the non-deleted communications of a pre-certification
        /// </summary>
        ///<returns>DataSet</returns>
        public DataSet GetByPreCertificationId(int nPreCertificationId)
        {
            // Soft-deleted rows are excluded through deleteduserid=0; this depends on Delete
            // writing a non-zero user id.
            string sSql = "SELECT patientprecertificationcommunicationid, communicationdate, spokewith, phonenumber, conversation FROM PatientPreCertificationCommunications "
                + "WHERE patientprecertificationid=?precertificationid AND deleteduserid=0 "
                + "ORDER BY patientprecertificationid";
            var dctParams = new Dictionary<string, object> { { "?precertificationid", nPreCertificationId } };
            return Client.GetDataSet(sSql, dctParams);
        }

        public DataRow GetByCommunicationId(int nCommunicationId)
        {
            // No deleteduserid filter here, so a communication removed by Delete is still
            // returned.
            string sSql = "SELECT communicationdate, spokewith, phonenumber, conversation FROM PatientPreCertificationCommunications WHERE PatientPrecertificationCommunicationId=?communicationid";
            var dctParams = new Dictionary<string, object> { { "?communicationid", nCommunicationId } };
            return Client.GetDataRow(sSql, dctParams);
        }

       
        public int Insert(DateTime communitacionDate, string conversation, string spokeWith, string phoneNumber, int nPatientPreCertificationId)
        {
            // The userid column records the user logged in at insert time, not a value supplied by
            // the caller.
            string sSql = "INSERT INTO patientprecertificationcommunications (patientprecertificationid, communicationdate, conversation, spokewith, phonenumber,userid) " +
                "VALUES(?nPatientPreCertificationId, ?communitacionDate, ?conversation, ?spokeWith, ?phoneNumber, ?nUserId)";
            var dctParams = new Dictionary<string, object>
            {
                { "?nPatientPreCertificationId", nPatientPreCertificationId },
                { "?communitacionDate", communitacionDate},
                { "?conversation", conversation},
                { "?spokeWith", spokeWith},
                { "?phoneNumber", phoneNumber},
                { "?nUserId", Client.LoggedUserId}
            };
            // Returns whatever Client.Execute reports for the insert.
            return Client.Execute(sSql, dctParams);
        }


        public void Update(DateTime communitacionDate, string conversation, string spokeWith, string phoneNumber, int nPatientPreCertificationCommunicationId)
        {
            // Overwrites userid with the current user, so after an edit the row names the last
            // editor rather than the creator.
            string sSql = "UPDATE patientprecertificationcommunications SET  communicationdate=?communitacionDate, conversation=?conversation, spokewith=?spokeWith, phonenumber=?phoneNumber,userid=?nUserId " +
                "WHERE patientprecertificationcommunicationid=?nPatientPreCertificationCommunicationId";
            var dctParams = new Dictionary<string, object>
            {
                { "?nPatientPreCertificationCommunicationId", nPatientPreCertificationCommunicationId },
                { "?communitacionDate", communitacionDate},
                { "?conversation", conversation},
                { "?spokeWith", spokeWith},
                { "?phoneNumber", phoneNumber},
                { "?nUserId", Client.LoggedUserId}
            };
            Client.Execute(sSql, dctParams);
        }

        public void Delete(int nCommunicationId)
        {
            // Marks the row deleted instead of removing it, with the time taken from the database
            // clock via NOW(). If Client.LoggedUserId were 0, deleteduserid would stay 0 and
            // GetByPreCertificationId would keep listing the row.
            string sSql = "UPDATE PatientPreCertificationCommunications SET deleteddate = NOW(), deleteduserid = ?nUserId WHERE patientprecertificationcommunicationid = ?nCommunicationId";
            var dctParams = new Dictionary<string, object>
            {
                { "?nCommunicationId", nCommunicationId },
                { "?nUserId", Client.LoggedUserId}
            };
            Client.Execute(sSql, dctParams);
        }
    }
}
