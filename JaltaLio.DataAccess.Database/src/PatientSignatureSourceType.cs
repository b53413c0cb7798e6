namespace JaltaLio.DataAccess.Database
{
    using System.Data;

    /// <summary>
    /// Read-only lookup of signature source types, fetched by table name through the client.
    /// </summary>
    public class PatientSignatureSourceType : DataAccessObject, IPatientSignatureSourceType, IDataAccessCacheObject
    {
        /// <summary>
        /// Get DataSet by using PatientSignatureSourceType
        /// </summary>
        /// <returns>Returns DataSet</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PatientSignatureSourceType");
        }
    }
}
