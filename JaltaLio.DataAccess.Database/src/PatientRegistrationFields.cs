/*
 * Keeps boolean settings in patientregistrationfields, each row identified by the three numbers
 * Field, Visibility and SystemType and holding a Value. GetAll returns every row, while Exists,
 * Insert and Update all take the same three numbers. The class does not combine them into one
 * call; a caller wanting to set a value checks Exists and then picks Insert or Update.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientRegistrationFields : DataAccessObject, IPatientRegistrationFields
    {
        /// <summary>
        /// The query has no parameters, so an empty dictionary is passed to satisfy the
        /// Client.GetDataSet signature.
        /// </summary>
        public DataSet GetAll()
        {
            string strQuery = @"SELECT * FROM patientregistrationfields";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                      };
            return Client.GetDataSet(strQuery, paramDic, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Adds a row with no existence check of its own; Exists is the separate step for that.
        /// Returns the result of Client.Execute.
        /// </summary>
        public int Insert(int nField, int nVisibility, int nSystemType, bool bValue)
        {
            const string strQuery = @"INSERT INTO patientregistrationfields(Field, Visibility, SystemType, Value) VALUES(?Field, ?Visibility, ?SystemType, ?Value)";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?Field", nField},
                                                          {"?Visibility", nVisibility},
                                                          {"?SystemType", nSystemType},
                                                          {"?Value", bValue}
                                                      };
            return Client.Execute(strQuery, paramDic);
        }
        /// <summary>
        /// Only Value is rewritten; the three numbers serve as the WHERE key. The result of Execute
        /// is discarded, so the caller cannot tell from this method whether any row matched.
        /// </summary>
        public void Update(int nField, int nVisibility, int nSystemType, bool bValue)
        {
            const string strQuery = @"UPDATE patientregistrationfields SET Value = ?Value WHERE Field = ?Field AND Visibility = ?Visibility AND SystemType = ?SystemType";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?Field", nField},
                                                          {"?Visibility", nVisibility},
                                                          {"?SystemType", nSystemType},
                                                          {"?Value", bValue}
                                                      };
            Client.Execute(strQuery, paramDic);
        }
        /// <summary>
        /// Counts rows with the given three numbers and reports true for one or more.
        /// </summary>
        public bool Exists(int nField, int nVisibility, int nSystemType)
        {
            const string strQuery = @"SELECT count(*) as count FROM patientregistrationfields WHERE Field = ?Field AND Visibility = ?Visibility AND SystemType = ?SystemType";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?Field", nField},
                                                          {"?Visibility", nVisibility},
                                                          {"?SystemType", nSystemType},
                                                      };
            return Client.GetValue<int>(strQuery, paramDic) > 0;
        }
    }
}
