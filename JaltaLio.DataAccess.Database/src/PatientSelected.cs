namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Records which patient is currently selected in each `System`, along with the user who
    /// selected it and when.
    /// </summary>
    public class PatientSelected : DataAccessObject, IPatientSelected
    {
        /// <summary>
        /// Gets Patient information by its id
        /// </summary>
        /// <param name="nPatientId" >PatientId</param>
        /// <returns>returns DataRow with patient information</returns>
        public DataRow GetByPatientId(int nPatientId)
        {
            // A patient can be selected in more than one system; LIMIT 1 returns just one of them,
            // in no defined order. Returns null when the patient is not selected anywhere.
            string strSql = "SELECT `System` FROM PatientSelected WHERE PatientId = ?PatientId LIMIT 1";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?PatientId", nPatientId}
            };

            return this.Client.GetDataRow(strSql, dictParams);
        }

        /// <summary>
        /// Inserts patient's information to the PatientSelected table
        /// </summary>
        /// <param name="nPatientId" >PatientId</param>
        /// <param name="strSystem" >system</param>
        public void Insert(int nPatientId, string strSystem)
        {
            // Clearing the system's rows first keeps one selected patient per system, as long as
            // rows are written only through this method.
            this.Delete(strSystem);

            string strSql = "INSERT INTO PatientSelected (PatientId, `System`, UserId, SelectedDateTime) VALUES (?PatientId, ?System, ?UserId, NOW())";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?PatientId", nPatientId}
                ,{"?System", strSystem}
                ,{"?UserId", this.Client.LoggedUserId}
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Deletes patient information from the PatientSelected table by its system
        /// </summary>
        /// <param name="strSystem" >system</param>
        public void Delete(string strSystem)
        {
            string strSql = "DELETE FROM PatientSelected WHERE `System` = ?System";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?System", strSystem}
            };

            this.Client.Execute(strSql, dictParams);
        }
    }
}
