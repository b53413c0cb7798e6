/*
 * Stores a patient's referrals to outside providers in the clinicalreferralsotherproviders table
 * through the shared Client. Rows are soft-deleted with a Deleted flag that patient-level reads
 * filter out. Unlike clinical products, these methods write no audit trail entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    public class ClinicalReferralsOtherProviders : DataAccessObject, IClinicalReferralsOtherProviders
    {

        /// <summary>
        /// Shapes rows for a list view. The date is formatted as mm/dd/yyyy, and City, State and
        /// Zip are joined into a single City column. MySQL's CONCAT yields NULL for that column
        /// when any of its parts is NULL. Referrals on the same day are ordered newest Id first.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strCommand = @"SELECT Id,  
                                 DATE_FORMAT(Date,'%m/%d/%Y') as Date,
                                 ReferredTo,
                                 Phone,
                                 Address,
                                 CONCAT(City, ', ', State, Zip ) as City,
                                 Reason
                            FROM clinicalreferralsotherproviders 
                            WHERE Deleted = 0 
                            AND PatientId=?PatientId 
                            ORDER BY DATE(Date) DESC, Id DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?PatientId"] = nPatientId;
            return Client.GetDataSet(strCommand, parameters);
        }

        /// <summary>
        /// Returns full rows for the patient's live referrals, most recent first.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            string strCommand = @"SELECT * FROM clinicalreferralsotherproviders WHERE Deleted = 0 AND PatientId=?PatientId ORDER BY Date Desc";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?patientid"] = nPatientId;
            return Client.GetDataSet(strCommand, parameters);
        }

        /// <summary>
        /// Looks up a row by Id alone, so soft-deleted referrals are returned too.
        /// </summary>
        public DataRow GetById(int Id)
        {
            string strCommand = @"SELECT * FROM clinicalreferralsotherproviders WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["?Id"] = Id;
            return Client.GetDataRow(strCommand, parameters);
        }

        /// <summary>
        /// Records the logged-in user and the server time as the creator. The value Execute returns
        /// is passed back as the new id.
        /// </summary>
        public int Insert(int PatientId, DateTime Date, string ReferredTo, string Phone, string Address, string City, string State, string Zip, string Reason)
        {
            string strCommand = @"INSERT INTO clinicalreferralsotherproviders (PatientId, Date, ReferredTo, Phone, Address, City, State, Zip, Reason, CreateUserId, CreateDate) VALUES (?PatientId, ?Date, ?ReferredTo, ?Phone, ?Address, ?City, ?State, ?Zip, ?Reason, ?CreateUserId, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?PatientId"] = PatientId;
            parameters["?Date"] = Date;
            parameters["?ReferredTo"] = ReferredTo;
            parameters["?Phone"] = Phone;
            parameters["?Address"] = Address;
            parameters["?City"] = City;
            parameters["?State"] = State;
            parameters["?Zip"] = Zip;
            parameters["?Reason"] = Reason;
            parameters["?CreateUserId"] = Client.LoggedUserId;
            int nLastId = Client.Execute(strCommand, parameters);
            return nLastId;

        }

        /// <summary>
        /// Rewrites every editable field but leaves PatientId and the creator and delete stamps
        /// unchanged.
        /// </summary>
        public void Update(int Id, DateTime Date, string ReferredTo, string Phone, string Address, string City, string State, string Zip, string Reason)
        {
            string strCommand = @"UPDATE clinicalreferralsotherproviders SET Date = ?Date, ReferredTo = ?ReferredTo, Phone = ?Phone, Address = ?Address, City = ?City, State = ?State, Zip = ?Zip, Reason = ?Reason WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?Id"] = Id;
            parameters["?Date"] = Date;
            parameters["?ReferredTo"] = ReferredTo;
            parameters["?Phone"] = Phone;
            parameters["?Address"] = Address;
            parameters["?City"] = City;
            parameters["?State"] = State;
            parameters["?Zip"] = Zip;
            parameters["?Reason"] = Reason;
            Client.Execute(strCommand, parameters);
        }


        /// <summary>
        /// Sets Deleted and stamps the deleting user and time. The row stays readable through
        /// GetById.
        /// </summary>
        public void Delete(int Id)
        {
            string strCommand = @"UPDATE clinicalreferralsotherproviders SET Deleted = ?Deleted, DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE Id=?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters["?Id"] = Id;
            parameters["?Deleted"] = true;
            parameters["?DeletedUserId"] = Client.LoggedUserId;
            Client.Execute(strCommand, parameters);
        }
    }
}
