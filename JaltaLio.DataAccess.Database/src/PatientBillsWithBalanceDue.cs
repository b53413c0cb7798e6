/*
 * Stores, for each user, which patient bills with a balance due are selected, as rows of user,
 * bill and selected flag. InsertAll replaces the logged-in user's whole set, and
 * GetUnselectedByUserId reads back that user's bills flagged 0.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillsWithBalanceDue : DataAccessObject, IPatientBillsWithBalanceDue
    {
        public DataSet GetUnselectedByUserId()
        {
            string sql = "SELECT patientbillid, selected FROM patientbillswithbalancedue WHERE userid=?userid AND selected = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", Client.LoggedUserId);
            return Client.GetDataSet(sql, parameters);
        }


        /// <summary>
        /// Takes any user id, while the other methods use the logged-in user.
        /// </summary>
        public void DeleteByUserId(int nUserId)
        {
            string sql = "DELETE FROM patientbillswithbalancedue WHERE userid = ?userid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", nUserId);
            Client.Execute(sql, parameters);
        }


        /// <summary>
        /// Keys are bill ids and values their selected flags: {17:1, 42:0} leaves two rows, and
        /// only bill 42 is later returned as unselected. An empty dictionary just clears the user's
        /// rows.
        /// </summary>
        public void InsertAll(Dictionary<int, int> dirSelected)
        {
            // Clearing first stops a repeated save from duplicating rows.
            DeleteByUserId(Client.LoggedUserId);
            foreach (KeyValuePair<int, int> idChecked in dirSelected)
            {
                Insert(Client.LoggedUserId, idChecked.Key, idChecked.Value);
            }
        }


        private void Insert(int nUserId, int nPatientBillId, int nSelected)
        {
            string sql = "INSERT INTO patientbillswithbalancedue (userid, patientbillid, selected) VALUES (?userid, ?patientbillid, ?selected);";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", nUserId);
            parameters.Add("?patientbillid", nPatientBillId);
            parameters.Add("?selected", nSelected);
            Client.Execute(sql, parameters);
        }

    }
}
