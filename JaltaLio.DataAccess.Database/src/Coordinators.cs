/*
 * Maintains coordinator records, each linking a person's name, contact details and address to an
 * application user id, with a Disabled flag and optional notes. Reads go through the cached
 * Coordinators data set or through direct lookups by coordinator id or user id, and Exists builds
 * on GetById. Insert, Update and UpdateNotes run their SQL through Client.Execute, then refresh
 * DataSetCaching and clear CacheClient under the name Coordinators. That is the name Get reads, so
 * the next Get reflects the write.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Coordinators : DataAccessObject, ICoordinators
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Coordinators");
        }

        /// <summary>
        /// Finds the coordinator whose UserId equals the currently logged-in user. The method takes
        /// no argument, so its answer depends on Client.LoggedUserId at call time.
        /// </summary>
        public int GetIdByUserId()
        {
            const string strSQL = "SELECT CoordinatorId FROM Coordinators WHERE UserId = ?UserId";
            var dicParams = new Dictionary<string, object> { { "?UserId", Client.LoggedUserId } };

            return Client.GetValue<int>(strSQL, dicParams);
        }

        /// <summary>
        /// The reverse of GetIdByUserId for any coordinator id: it returns the application user id
        /// stored on that coordinator row.
        /// </summary>
        public int GetUserIdById(int id)
        {
            const string strSQL = "SELECT UserId FROM Coordinators WHERE CoordinatorId = ?CoordinatorId";
            var dicParams = new Dictionary<string, object> { { "?CoordinatorId", id } };

            return Client.GetValue<int>(strSQL, dicParams);
        }

        /// <summary>
        /// Returns the full row through Client.GetDataRow; Exists treats a null result as meaning
        /// no such coordinator.
        /// </summary>
        public DataRow GetById(int id)
        {
            const string strSQL = "SELECT * FROM Coordinators WHERE coordinatorid = ?coordinatorid";
            var dicParams = new Dictionary<string, object> { { "?coordinatorid", id } };

            return Client.GetDataRow(strSQL, dicParams);
        }

        /// <summary>
        /// Adds one coordinator and returns the count Execute reports, not the new CoordinatorId.
        /// The parameter order differs from the column order: strAltWkPhone, strHomePhone and
        /// strCellPhone reach altworkphone, homephone and cellphone by placeholder name. Adding a
        /// field therefore means touching the signature, the column list, the VALUES list and the
        /// dictionary together. nCoordinatorUserId is stored as UserId, the value GetIdByUserId
        /// later matches against.
        /// </summary>
        public int Insert(string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nCoordinatorUserId, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax)
        {

            const string strSQL = "INSERT INTO Coordinators (Suffix, Title, FirstName, Middle, LastName, Email, External_Id, Disabled, UserId, address, city, state, zip, zip4, phone, cellphone, homephone, altworkphone, fax) VALUES (?suffix,?title,?firstname,?middle,?lastname,?email,?externalid,?disabled,?userid, ?address, ?city, ?state, ?zip, ?zip4, ?phone, ?cellphone, ?homephone, ?altworkphone, ?fax)";
            var dicParams = new Dictionary<string, object> {
                    {"?suffix", strSuffix},
                    {"?title", strTitle},
                    {"?firstname", strFirstName},
                    {"?middle", strMiddle},
                    {"?lastname", strLastName},
                    {"?email", strEmail},
                    {"?externalid", strExternalId},
                    {"?disabled", bDisabled},
                    {"?userid", nCoordinatorUserId},
                    {"?address", strAddress},
                    {"?city", strCity},
                    {"?state", strState},
                    {"?zip", strZip},
                    {"?zip4", strZip4},
                    {"?phone", strPhone},
                    {"?cellphone", strCellPhone},
                    {"?homephone", strHomePhone},
                    {"?altworkphone", strAltWkPhone},
                    {"?fax", strFax}
                };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Coordinators");
            // ClearCache runs only when a CacheClient is configured, while the DataSetCaching
            // update happens in every case.
            Client.CacheClient?.ClearCache("Coordinators");

            return nAffected;
        }

        /// <summary>
        /// Overwrites every column of the row, including Disabled and UserId, so callers must pass
        /// the current values for fields they don't intend to change. Notes are left untouched;
        /// UpdateNotes is the method that writes them.
        /// </summary>
        public void Update(int nCoordinatorID, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nCoordinatorUserId, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax)
        {
            const string strSQL = "UPDATE Coordinators SET Suffix=?suffix, Title=?title, FirstName=?firstname, Middle=?middle, LastName=?lastname, Email=?email, External_Id=?externalid, Disabled=?disabled, UserId=?userid, address=?address, city=?city, state=?state, zip=?zip, zip4=?zip4, phone=?phone, cellphone=?cellphone, homephone=?homephone, altworkphone=?altworkphone, fax=?fax WHERE CoordinatorId=?coordinatorid";
            var dicParams = new Dictionary<string, object> {
                    {"?suffix", strSuffix},
                    {"?title", strTitle},
                    {"?firstname", strFirstName},
                    {"?middle", strMiddle},
                    {"?lastname", strLastName},
                    {"?email", strEmail},
                    {"?externalid", strExternalId},
                    {"?disabled", bDisabled},
                    {"?userid", nCoordinatorUserId},
                    {"?coordinatorid", nCoordinatorID},
                    {"?address", strAddress},
                    {"?city", strCity},
                    {"?state", strState},
                    {"?zip", strZip},
                    {"?zip4", strZip4},
                    {"?phone", strPhone},
                    {"?cellphone", strCellPhone},
                    {"?homephone", strHomePhone},
                    {"?altworkphone", strAltWkPhone},
                    {"?fax", strFax}
                };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Coordinators");
            Client.CacheClient?.ClearCache("Coordinators");
        }

        /// <summary>
        /// Performs the same full-row overwrite as Update and also writes the notes column,
        /// replacing any existing notes with whatever strNotes holds.
        /// </summary>
        public void UpdateNotes(int nCoordinatorID, string strSuffix, string strTitle, string strFirstName, string strMiddle, string strLastName, string strEmail, string strExternalId, bool bDisabled, int nCoordinatorUserId, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strAltWkPhone, string strHomePhone, string strCellPhone, string strFax, string strNotes)
        {
            const string strSQL = "UPDATE Coordinators SET Suffix=?suffix, Title=?title, FirstName=?firstname, Middle=?middle, LastName=?lastname, Email=?email, External_Id=?externalid, Disabled=?disabled, UserId=?userid, address=?address, city=?city, state=?state, zip=?zip, zip4=?zip4, phone=?phone, cellphone=?cellphone, homephone=?homephone, altworkphone=?altworkphone, fax=?fax, notes=?notes WHERE CoordinatorId=?coordinatorid";
            var dicParams = new Dictionary<string, object> {
                    {"?suffix", strSuffix},
                    {"?title", strTitle},
                    {"?firstname", strFirstName},
                    {"?middle", strMiddle},
                    {"?lastname", strLastName},
                    {"?email", strEmail},
                    {"?externalid", strExternalId},
                    {"?disabled", bDisabled},
                    {"?userid", nCoordinatorUserId},
                    {"?coordinatorid", nCoordinatorID},
                    {"?address", strAddress},
                    {"?city", strCity},
                    {"?state", strState},
                    {"?zip", strZip},
                    {"?zip4", strZip4},
                    {"?phone", strPhone},
                    {"?cellphone", strCellPhone},
                    {"?homephone", strHomePhone},
                    {"?altworkphone", strAltWkPhone},
                    {"?fax", strFax},
                    {"?notes", strNotes},
                };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("Coordinators");
            Client.CacheClient?.ClearCache("Coordinators");
        }

        /// <summary>
        /// Runs a full SELECT * through GetById and returns true whenever a row comes back, so
        /// disabled coordinators also count as existing.
        /// </summary>
        public bool Exists(int nCoordinatorId)
        {
            if (GetById(nCoordinatorId) != null)
                return true;

            return false;
        }
    }
}
