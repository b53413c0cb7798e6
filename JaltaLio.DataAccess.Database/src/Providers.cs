/*
 * Reads and writes rows of the Providers table through the inherited Client, returning DataSets,
 * single DataRows or scalar values. Lookups by id, name, user, appointment resource or external id
 * each run one parameterized query. Several accessors reuse GetById and return 0, false or an
 * empty string when no row comes back. Insert, Update and UpdateDetails write the row, refresh the
 * "Providers" entry in Client.DataSetCaching, clear it in Client.CacheClient, then send the
 * provider's name, specialty, gender, photo and disabled flag to Client.BookingServiceInterface.
 * Insert builds that notification from its arguments, while both updates go through
 * BookingServiceUpdate, which reads the saved row back first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Inherits Client from DataAccessObject; every method works on the Providers table, joined in
    /// places to the credential, photo and storage tables.
    /// </summary>
    public class Providers : DataAccessObject, IProviders
    {
        /// <summary>
        /// Returns the Providers data set by entity name rather than by SQL text; the write methods
        /// refresh and clear the cache entry under this same name after each change.
        /// </summary>
        public DataSet Get()
        {
            #region SqlEntityName
            string sql = "Providers";
            #endregion

            // The string passed here is an entity name, not a SQL statement.
            return Client.GetDataSetByName(sql);
        }

        /// <summary>
        /// Selects every column of one provider. GetApptResourceIdById,
        /// GetSupervisingProviderRequiredById, GetDocumentHeaderIdById, GetLicenseById, Exists and
        /// BookingServiceUpdate all read their values from this row, and each treats a null result
        /// as a missing provider.
        /// </summary>
        public DataRow GetById(int id)
        {
            #region SqlDataRowSelectById
            string sql = @"SELECT * 
                            FROM Providers
                            WHERE ProviderId = ?Id";
            // The ?Id key matches the placeholder in the SQL text, so the id is bound as a value
            // rather than spliced into the string.
            Dictionary<string,object> parametersDict = new Dictionary<string,object>{{"?Id", id}};
            #endregion

            return Client.GetDataRow(sql, parametersDict);
        }

        /// <summary>
        /// Lists only enabled providers (Disabled = 0) as id and display-name pairs, sorted by
        /// name.
        /// </summary>
        public DataSet GetForComboBoxAngular()
        {
            #region SqlDataSetSimpleQuerySelectCombobox
            string sql = "Select ProviderId, Provider FROM Providers WHERE Disabled = 0 ORDER BY Provider";
            #endregion

            return Client.GetDataSet(sql);
        }

        /// <summary>
        /// Keeps providers that are enabled and linked to a user. UserId &gt; 0 drops rows whose
        /// UserId is 0, negative or NULL, since a comparison with NULL is not true.
        /// </summary>
        public DataSet GetIncomeUsers()
        {
            #region SqlDataSetSimpleQuerySelect
            string sql = "SELECT UserId, Provider,  ProviderId, FirstName, LastName FROM Providers WHERE UserId > 0 AND Disabled = 0 ORDER BY Provider";
            #endregion

            return Client.GetDataSet(sql);
        }

        /// <summary>
        /// Uses the same enabled-only filter and sort as GetForComboBoxAngular, but also returns
        /// first name, last name and UserID, with no condition on UserId.
        /// </summary>
        public DataSet GetNotDisabled()
        {
            #region SqlDataSetSimpleQuerySelect
            string sql = "SELECT ProviderId, Provider, FirstName, LastName, UserID FROM Providers WHERE Disabled = 0 ORDER BY Provider";
            #endregion

            return Client.GetDataSet(sql);
        }

        /// <summary>
        /// Matches External_Id as a string; what comes back when no provider has that id depends on
        /// Client.GetValue&lt;int&gt;.
        /// </summary>
        public int GetIdByExternalId(string strExternalId)
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT ProviderId 
                            FROM Providers
                            WHERE External_Id = ?External_Id";

            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?External_Id", strExternalId } };

            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// Both names must match exactly as given. The arguments arrive last name first, but they
        /// are bound by key, so their order in the dictionary does not matter.
        /// </summary>
        public int GetIdByLastNameAndFirstName(string strLastName, string strFirstName)
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT ProviderId 
                            FROM Providers
                            WHERE FirstName = ?FirstName AND 
                                    LastName = ?LastName";

            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?FirstName", strFirstName }, { "?LastName", strLastName } };

            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// Returns the UserId linked to a provider, the reverse of GetIdByUserId.
        /// </summary>
        public int GetUserIdById(int id)
        {
            #region SqlDataRowSelectValue
            string sql = "SELECT UserId FROM Providers WHERE ProviderId = ?ProviderId";
            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ProviderId", id } };
            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// Picks the alphabetically first enabled provider name; LIMIT 1 keeps a single row, and no
        /// parameters are passed.
        /// </summary>
        public string GetFirstProviderName()
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT Provider
                            FROM Providers
                            WHERE Disabled = 0
                            ORDER BY Provider
                            LIMIT 1;";
            #endregion

            return Client.GetValue<string>(sql);
        }

        /// <summary>
        /// Unlike the other id lookups, this one skips disabled providers, so a user whose only
        /// provider row is disabled finds no match. It is visible only inside this assembly.
        /// </summary>
        internal int GetIdByUserId(int id)
        {
            #region SqlDataRowSelectValue
            string sql = "SELECT ProviderId FROM Providers WHERE UserId = ?UserId AND Disabled = 0";
            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?UserId", id } };
            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// Reads only the display name for one id, without loading the full row the way GetById
        /// does.
        /// </summary>
        public string GetNameById(int id)
        {
            #region SqlDataRowSelectValue
            string sql = "SELECT Provider FROM Providers WHERE ProviderId = ?ProviderId";
            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ProviderId", id } };
            #endregion

            return Client.GetValue<string>(sql, parametersDict);
        }

        /// <summary>
        /// Matches on the appointment resource column; GetIdByApptResourceId runs the same match
        /// but returns the id instead.
        /// </summary>
        public string GetNameByApptResourceId(int nApptResourceId)
        {
            #region SqlDataRowSelectValue
            string sql = "SELECT Provider FROM Providers WHERE ApptResourceId = ?ApptResourceId";
            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ApptResourceId", nApptResourceId } };
            #endregion            

            return Client.GetValue<string>(sql, parametersDict);
        }

        /// <summary>
        /// Adds one provider row and returns the value Client.Execute yields, which the rest of the
        /// method also uses as the new provider id. Unlike Update and UpdateDetails, it writes the
        /// two HL7 folder paths and their default flags. strState must not be null, because its
        /// Length is read before any SQL runs.
        /// </summary>
        public int Insert(string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail,
                            string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4,
                            string strPhone, string strFax, string strExternalId, bool bDisabled,
                            int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId,
                            string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone,
                            int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired,
                            string strHL7Outgoing, string strHL7Incoming, bool bHL7Outgoing, bool bHL7Incoming, string strGender)
        {
            // Values of up to three characters are upper-cased, so "ny" is stored as "NY"; a
            // longer value such as "Texas" (5 characters) is stored exactly as passed.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            #region SqlDataSetManipulate
            // The column list and the VALUES list pair up by position, so a new field must go at
            // the same place in both, with a matching key added to the dictionary below.
            string sql = @"INSERT INTO Providers (Provider, License, FirstName, Middle, LastName, Email, UPIN, Address, City, State, Zip, 
                                                    Zip4, Phone, Fax, External_Id, Disabled, UserId, ApptResourceId, defaultProcedureFacilityId, 
                                                    dafaultProductFacilityId, npi, taxid, DEA, CellPhone, HomePhone, AltWorkPhone,
                                                    ProviderCredentialId, SupervisingProviderID, SupervisingProviderRequired, 
                                                    HL7OutgoingFolder, HL7IncomingFolder, HL7OutgoingFolderDefault, HL7IncomingFolderDefault,
                                                    gender)
                            VALUES (?name,?license,?firstname,?middle,?lastname,?email,?upin,?address,?city,?state,?zip,?zip4,?phone,?fax,?externalid,
                                    ?disabled,?userid,?apptresourceid, ?defaultprocedurefacilityid, ?defaultproductfacilityid,
                                    ?npi, ?taxid, ?DEA, ?CellPhone, ?HomePhone, ?AltWorkPhone, ?ProviderCredentialId, ?SupervisingProviderID, ?SupervisingProviderRequired,
                                    ?HL7OutgoingFolder, ?HL7IncomingFolder, ?HL7OutgoingFolderDefault, ?HL7IncomingFolderDefault, ?gender
                                        )";
            // Values are typed dynamic so that strings, ints and bools share one dictionary; each
            // key must match a ?placeholder in the SQL.
            System.Collections.Generic.Dictionary<string, dynamic> parametersDict = new System.Collections.Generic.Dictionary<string, dynamic>
            {
                {"?name", strName}, 
                {"?license", strLicense}, 
                {"?firstname", strFirstName}, 
                {"?middle", strMiddle}, 
                {"?lastname", strLastName}, 
                {"?email", strEmail}, 
                {"?upin", strUPIN}, 
                {"?address", strAddress}, 
                {"?city", strCity}, 
                {"?state", strState}, 
                {"?zip", strZip}, 
                {"?zip4",strZip4},
                {"?phone", strPhone}, 
                {"?fax", strFax}, 
                {"?externalid", strExternalId}, 
                {"?disabled", bDisabled}, 
                {"?userid", nProviderUserId}, 
                {"?apptresourceid", nApptResourceId}, 
                {"?defaultprocedurefacilityid", nDeafultProcedureId}, 
                {"?defaultproductfacilityid", nDefaultProductFacilityId},
                {"?npi", strNpi},
                {"?taxid", strTaxID},
                {"?DEA", strDEA},
                {"?CellPhone", strCellPhone},
                {"?HomePhone", strHomePhone},
                {"?AltWorkPhone", strAltWorkPhone},
                {"?ProviderCredentialId", nProviderCredId},
                {"?SupervisingProviderID", nSupervisingProviderId},
                {"?SupervisingProviderRequired", bSupervisingProviderRequired},
                {"?HL7OutgoingFolder", strHL7Outgoing},
                {"?HL7IncomingFolder", strHL7Incoming},
                {"?HL7OutgoingFolderDefault", bHL7Outgoing},
                {"?HL7IncomingFolderDefault", bHL7Incoming},
                {"?gender", strGender}
            };
            #endregion

            // The returned value is kept as the new provider's id for the photo lookup, the
            // booking notification and the caller.
            int nId = Client.Execute(sql, parametersDict);

            // The cache refresh comes only after the write has run, so the refreshed "Providers"
            // entry can include the new row. CacheClient may be null, and ?. then skips the second
            // clear.
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");

            // A null, empty or whitespace-only name stops here. The row stays inserted and the
            // caches stay refreshed, but nothing is sent to the booking service.
            // BookingServiceUpdate stops on the same check.
            if (String.IsNullOrEmpty(Convert.ToString(strName)) || String.IsNullOrWhiteSpace(Convert.ToString(strName)))
            {
                return nId;
            }

            // Specialty and picture default to empty strings and are filled only when a credential
            // id or storage id above zero is present.
            int nStorageId = Client.ProviderPhotos.GetStorageIdByProviderId(nId);
            string strProviderSpecialty = "";
            string strProviderPicture = "";

            // A credential id of zero or less leaves the specialty empty without a lookup.
            if (nProviderCredId > 0)
            {
                strProviderSpecialty = Client.ProviderCredentials.GetDescriptionById(nProviderCredId);
            }

            if (nStorageId > 0)
            {
                // Removes the "ProviderPhotos/" segment wherever it appears in the stored path, so
                // "ProviderPhotos/p12.jpg" becomes "p12.jpg".
                strProviderPicture = Client.Storage.GetPathById(nStorageId).Replace("ProviderPhotos/", "");
            }

            // Sends the logged-in practice membership user name along with the provider's fields.
            // BookingServiceUpdate ends with the same call, using the same argument order.
            Client.BookingServiceInterface.InsertProviderRequest(Client.LoggedPracticeMembershipUserName, nId, strName, strLastName, strFirstName, strProviderSpecialty, strGender, strProviderPicture, bDisabled);

            return nId;
        }

        /// <summary>
        /// Overwrites the core columns of one provider, then refreshes the caches and pushes the
        /// saved row to the booking service. It leaves the HL7 folder columns unchanged, as well as
        /// the ENS, document header, notes, country and taxonomy columns. UpdateDetails writes
        /// those last five but not gender.
        /// </summary>
        public void Update(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail,
                            string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4,
                            string strPhone, string strFax, string strExternalId, bool bDisabled,
                            int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId,
                            string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone,
                            int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, string strGender)
        {
            // Applies the same state normalisation as Insert, with the same requirement that
            // strState is not null.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            #region SqlDataSetManipulate
            // The WHERE clause binds ?providerid, so only the row with that id changes. An id with
            // no row changes nothing, and BookingServiceUpdate then returns early on the null row.
            string sql = @"UPDATE Providers SET 
                            Provider=?name, 
                            License=?license, 
                            FirstName=?firstname, 
                            Middle=?middle, 
                            LastName=?lastname, 
                            Email=?email, 
                            UPIN=?upin, 
                            Address=?address, 
                            City=?city, 
                            State=?state, 
                            Zip=?zip, 
                            Zip4=?zip4, 
                            Phone=?phone, 
                            Fax=?fax, 
                            External_Id=?externalid, 
                            Disabled=?disabled, 
                            UserId=?userid, 
                            ApptResourceId=?apptresourceid, 
                            defaultProcedureFacilityId=?defaultprocedurefacilityid, 
                            dafaultProductFacilityId=?defaultproductfacilityid,
                            npi=?npi,
                            taxid=?taxid,
                            DEA=?DEA,
                            CellPhone=?CellPhone,
                            HomePhone=?HomePhone,
                            AltWorkPhone=?AltWorkPhone,
                            ProviderCredentialId=?ProviderCredentialId,
                            SupervisingProviderID=?SupervisingProviderID,
                            SupervisingProviderRequired=?SupervisingProviderRequired,
                            gender=?gender
                                            WHERE providerid = ?providerid";
            System.Collections.Generic.Dictionary<string, dynamic> parametersDict = new System.Collections.Generic.Dictionary<string, dynamic>
            {
                {"?providerid", nProviderId},
                {"?name", strName}, 
                {"?license", strLicense}, 
                {"?firstname", strFirstName}, 
                {"?middle", strMiddle}, 
                {"?lastname", strLastName}, 
                {"?email", strEmail}, 
                {"?upin", strUPIN}, 
                {"?address", strAddress}, 
                {"?city", strCity}, 
                {"?state", strState}, 
                {"?zip", strZip}, 
                {"?zip4",strZip4},
                {"?phone", strPhone}, 
                {"?fax", strFax}, 
                {"?externalid", strExternalId}, 
                {"?disabled", bDisabled}, 
                {"?userid", nProviderUserId}, 
                {"?apptresourceid", nApptResourceId}, 
                {"?defaultprocedurefacilityid", nDeafultProcedureId}, 
                {"?defaultproductfacilityid", nDefaultProductFacilityId},
                {"?npi", strNpi},
                {"?taxid", strTaxID},
                {"?DEA", strDEA},
                {"?CellPhone", strCellPhone},
                {"?HomePhone", strHomePhone},
                {"?AltWorkPhone", strAltWorkPhone},
                {"?ProviderCredentialId", nProviderCredId},
                {"?SupervisingProviderId", nSupervisingProviderId},
                {"?SupervisingProviderRequired", bSupervisingProviderRequired},
                {"?gender", strGender}
            };
            #endregion

            // The cache refresh and the booking call come after the write, so the row
            // BookingServiceUpdate reads back already holds the new values.
            Client.Execute(sql, parametersDict);
            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");
            BookingServiceUpdate(nProviderId);
        }            

        /// <summary>
        /// Writes the same columns as Update except gender, and adds ENSAccountID,
        /// DocumentHeaderID, Notes, countryid and TaxonomyId; the cache and booking steps
        /// afterwards are the same.
        /// </summary>
        public void UpdateDetails(int nProviderId, string strName, string strLicense, string strFirstName, string strMiddle, string strLastName, string strEmail,
                            string strUPIN, string strAddress, string strCity, string strState, string strZip, string strZip4,
                            string strPhone, string strFax, string strExternalId, bool bDisabled,
                            int nProviderUserId, int nApptResourceId, int nDeafultProcedureId, int nDefaultProductFacilityId,
                            string strNpi, string strTaxID, string strDEA, string strCellPhone, string strHomePhone, string strAltWorkPhone,
                            int nProviderCredId, int nSupervisingProviderId, bool bSupervisingProviderRequired, int nENSAccountID, int nDocumentHeaderID, string strNotes, int ncountryid, int nTaxonomyId)
        {
            // Applies the same three-character upper-casing as Insert and Update, with the same
            // requirement that strState is not null.
            if (strState.Length < 4)
            {
                strState = strState.ToUpper();
            }

            #region SqlDataSetManipulate
            string sql = @"UPDATE Providers SET 
                            Provider=?name, 
                            License=?license, 
                            FirstName=?firstname, 
                            Middle=?middle, 
                            LastName=?lastname, 
                            Email=?email, 
                            UPIN=?upin, 
                            Address=?address, 
                            City=?city, 
                            State=?state, 
                            Zip=?zip, 
                            Zip4=?zip4, 
                            Phone=?phone, 
                            Fax=?fax, 
                            External_Id=?externalid, 
                            Disabled=?disabled, 
                            UserId=?userid, 
                            ApptResourceId=?apptresourceid, 
                            defaultProcedureFacilityId=?defaultprocedurefacilityid, 
                            dafaultProductFacilityId=?defaultproductfacilityid,
                            npi=?npi,
                            taxid=?taxid,
                            DEA=?DEA,
                            CellPhone=?CellPhone,
                            HomePhone=?HomePhone,
                            AltWorkPhone=?AltWorkPhone,
                            ProviderCredentialId=?ProviderCredentialId,
                            SupervisingProviderID=?SupervisingProviderID,
                            SupervisingProviderRequired=?SupervisingProviderRequired,
                            ENSAccountID=?ENSAccountID,
                            DocumentHeaderID=?DocumentHeaderID,
                            Notes=?Notes,
                            countryid=?countryid,
                            TaxonomyId = ?taxonomyid
                                            WHERE providerid = ?providerid";
            System.Collections.Generic.Dictionary<string, dynamic> parametersDict = new System.Collections.Generic.Dictionary<string, dynamic>
            {
                {"?providerid", nProviderId},
                {"?name", strName},
                {"?license", strLicense},
                {"?firstname", strFirstName},
                {"?middle", strMiddle},
                {"?lastname", strLastName},
                {"?email", strEmail},
                {"?upin", strUPIN},
                {"?address", strAddress},
                {"?city", strCity},
                {"?state", strState},
                {"?zip", strZip},
                {"?zip4",strZip4},
                {"?phone", strPhone},
                {"?fax", strFax},
                {"?externalid", strExternalId},
                {"?disabled", bDisabled},
                {"?userid", nProviderUserId},
                {"?apptresourceid", nApptResourceId},
                {"?defaultprocedurefacilityid", nDeafultProcedureId},
                {"?defaultproductfacilityid", nDefaultProductFacilityId},
                {"?npi", strNpi},
                {"?taxid", strTaxID},
                {"?DEA", strDEA},
                {"?CellPhone", strCellPhone},
                {"?HomePhone", strHomePhone},
                {"?AltWorkPhone", strAltWorkPhone},
                {"?ProviderCredentialId", nProviderCredId},
                {"?SupervisingProviderId", nSupervisingProviderId},
                {"?SupervisingProviderRequired", bSupervisingProviderRequired},
                {"?ENSAccountID", nENSAccountID},
                {"?DocumentHeaderID", nDocumentHeaderID},
                {"?Notes", strNotes},
                {"?countryid", ncountryid},
                {"?taxonomyid", nTaxonomyId}
            };
            #endregion

            Client.Execute(sql, parametersDict);

            Client.DataSetCaching.Update("Providers");
            Client.CacheClient?.ClearCache("Providers");
            // BookingServiceUpdate reads gender from the stored row, and this statement does not
            // set gender, so the notification carries the gender already saved.
            BookingServiceUpdate(nProviderId);
        }


        /// <summary>
        /// Looks up the id by exact display name, the same column that GetFirstProviderName and
        /// GetForComboBoxAngular sort on.
        /// </summary>
        public int GetIdByName(string strProvider)
        {
            #region SqlDataSetSimpleQuerySelect
            string sql = "SELECT providerid FROM Providers WHERE provider = ?provider;";
            System.Collections.Generic.Dictionary<string, dynamic> parametersDict = new System.Collections.Generic.Dictionary<string, dynamic>
            {
                {"?provider",strProvider}
            };
            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// Returns 0 when the id has no row; otherwise it converts the ApptResourceId column of the
        /// full row from GetById.
        /// </summary>
        public int GetApptResourceIdById(int id)
        {
            DataRow dr = GetById(id);
            if (dr != null)
            {
                return Convert.ToInt32(dr["ApptResourceId"]);
            }
            return 0;
        }

        /// <summary>
        /// A missing provider reads as not requiring a supervising provider (false).
        /// </summary>
        public bool GetSupervisingProviderRequiredById(int id)
        {
            DataRow dr = GetById(id);
            if (dr != null)
            {
                return Convert.ToBoolean(dr["SupervisingProviderRequired"]);
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when the id has no row; otherwise it converts the DocumentHeaderId column of
        /// the row from GetById.
        /// </summary>
        public int GetDocumentHeaderIdById(int id)
        {
            DataRow dr = GetById(id);
            if (dr != null)
            {
                return Convert.ToInt32(dr["DocumentHeaderId"]);
            }
            return 0;
        }

        /// <summary>
        /// A missing provider yields an empty string. A NULL License column also comes out as an
        /// empty string, because Convert.ToString returns one for DBNull.
        /// </summary>
        public string GetLicenseById(int id)
        {
            DataRow dr = GetById(id);
            if (dr != null)
            {
                return Convert.ToString(dr["License"]);
            }
            return "";
        }

        /// <summary>
        /// Uses the same filter as GetNameByApptResourceId but returns ProviderId.
        /// </summary>
        public int GetIdByApptResourceId(int nApptResourceId)
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT ProviderId 
                            FROM Providers
                            WHERE ApptResourceId = ?ApptResourceId";
            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ApptResourceId", nApptResourceId } };

            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// The {SharedTablesPrefix} token sits in a plain, non-interpolated string, so the braces
        /// reach Client as written. Because the WHERE clause tests
        /// ProviderCredentials.CanPrescribe, a provider with no credential row, or with a
        /// credential that cannot prescribe, yields no row despite the LEFT JOIN.
        /// </summary>
        public bool GetRequiresSupervisingById(int nId)
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT RequireSupervising
                            FROM Providers
                            LEFT JOIN {SharedTablesPrefix}ProviderCredentials on Providers.ProviderCredentialId = ProviderCredentials.ProviderCredentialId
                            WHERE Providers.ProviderId = ?ProviderId
                              AND ProviderCredentials.CanPrescribe";

            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ProviderId", nId } };

            #endregion

            return Client.GetValue<bool>(sql, parametersDict);
        }

        /// <summary>
        /// Returns SupervisingProviderID only when the provider's credential both can prescribe and
        /// requires supervising. Any other provider yields no row, whatever its
        /// SupervisingProviderID column holds.
        /// </summary>
        public int GetSupervisingProviderIdById(int nId)
        {
            #region SqlDataRowSelectValue
            string sql = @"SELECT SupervisingProviderID
                            FROM Providers
                            LEFT JOIN {SharedTablesPrefix}ProviderCredentials ON Providers.ProviderCredentialId = ProviderCredentials.ProviderCredentialId
                            WHERE Providers.ProviderId = ?ProviderId
                              AND ProviderCredentials.CanPrescribe
                              AND ProviderCredentials.RequireSupervising";

            Dictionary<string, object> parametersDict = new Dictionary<string, object> { { "?ProviderId", nId } };

            #endregion

            return Client.GetValue<int>(sql, parametersDict);
        }

        /// <summary>
        /// The whole list goes in as one value under the ??Ids key inside IN(...); the result holds
        /// id and name pairs for the providers that match.
        /// </summary>
        public DataSet GetByIds(List<int> lstIds)
        {
            #region SqlDataSetSimpleQuerySelect
            string sql = @"SELECT ProviderId, Provider 
                            FROM Providers
                            WHERE ProviderId IN(??Ids);";
            System.Collections.Generic.Dictionary<string, dynamic> parametersDict = new System.Collections.Generic.Dictionary<string, dynamic>
            {
                {"??Ids", lstIds}
            };
            #endregion

            return Client.GetDataSet(sql, parametersDict);
        }

        /// <summary>
        /// Includes disabled providers and returns Disabled as a column. The LEFT JOINs keep
        /// providers without a credential or photo, and IFNULL turns their Specialty and PhotoPath
        /// into empty strings. A provider with several ProviderPhotos rows appears once per row.
        /// PhotoPath keeps the full stored path, unlike the trimmed path that Insert and
        /// BookingServiceUpdate send.
        /// </summary>
        public DataSet GetForBookingService()
        {
            #region SqlDataSetSimpleQuerySelect
            string sql = @"Select Providers.ProviderId, 
                            Provider, 
                            LastName, 
                            FirstName, 
                            IFNULL(providercredentials.Description, '') as Specialty, 
                            Gender as Sex, 
                            IFNULL(storage.path, '') as PhotoPath, 
                            Providers.Disabled
                        FROM Providers
                        LEFT JOIN {SharedTablesPrefix}providercredentials ON providers.providercredentialid = providercredentials.providercredentialid
                        LEFT JOIN ProviderPhotos ON Providers.providerid = ProviderPhotos.providerid
                        LEFT JOIN Storage ON Storage.Id = ProviderPhotos.StorageId
                        ORDER BY Providers.ProviderId";
            #endregion

            return Client.GetDataSet(sql);
        }

        /// <summary>
        /// Reads the saved row back and sends it to Client.BookingServiceInterface the same way
        /// Insert does. It returns without sending when the id has no row or its name is null,
        /// empty or whitespace. A NULL provider column counts as empty, because Convert.ToString
        /// returns an empty string for DBNull.
        /// </summary>
        public void BookingServiceUpdate(int nProviderId)
        {
            DataRow dr = GetById(nProviderId);

            if (dr == null)
            {
                return;
            }

            string strProviderName = Convert.ToString(dr["provider"]);

            if (String.IsNullOrEmpty(Convert.ToString(strProviderName)) || String.IsNullOrWhiteSpace(Convert.ToString(strProviderName)))
            {
                return;
            }

            // Every value from here on comes from the stored row rather than from a caller's
            // arguments, so any update path can call this with only the id.
            int nProviderCredId = Convert.ToInt32(dr["ProviderCredentialId"]);
            string strLastName = Convert.ToString(dr["lastname"]);
            string strFirtName = Convert.ToString(dr["firstname"]);
            string strGender = Convert.ToString(dr["gender"]);
            bool bDisabled = Convert.ToBoolean(dr["disabled"]);
            int nStorageId = Client.ProviderPhotos.GetStorageIdByProviderId(nProviderId);
            string strProviderSpecialty = "";
            string strProviderPicture = "";

            // A credential id of zero or less leaves the specialty empty without a lookup.
            if (nProviderCredId > 0)
            {
                strProviderSpecialty = Client.ProviderCredentials.GetDescriptionById(nProviderCredId);
            }

            if (nStorageId > 0)
            {
                // Uses the same trimming as Insert, so "ProviderPhotos/p12.jpg" is sent as
                // "p12.jpg".
                strProviderPicture = Client.Storage.GetPathById(nStorageId).Replace("ProviderPhotos/", "");
            }

            Client.BookingServiceInterface.InsertProviderRequest(Client.LoggedPracticeMembershipUserName, nProviderId, strProviderName, strLastName, strFirtName, strProviderSpecialty, strGender, strProviderPicture, bDisabled);
        }

        /// <summary>
        /// True only when GetById returns a row. Disabled providers still count as existing,
        /// because GetById does not filter on Disabled.
        /// </summary>
        public bool Exists(int nProviderId)
        {
            DataRow dr = GetById(nProviderId);

            if (dr != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one SwellPayload per enabled provider, ordered by ProviderId. Only ProviderId,
        /// ProviderName and StatusUpdatedAt come from the database; every other column is a fixed
        /// value written in the SQL text. Status and Timezone are copied from the arguments into
        /// each item.
        /// </summary>
        public List<SwellPayload> GetForSwell(string TimeZone, string Status)
        {
            #region SqlDataSetSimpleQuerySelect
            // StatusUpdatedAt comes from NOW() on the database clock, not the application's. The
            // fixed dates are strings that Convert.ToDateTime turns into DateTime values below.
            string sql = @"SELECT 
	                        99999999 AS ApptId, 
                            '' AS AppointmentType, 
                            NOW() AS StatusUpdatedAt,
                            '2000-01-01 00:00:00' AS StartTime, 
                            '2000-01-01 00:00:00' AS EndTime, 
                            '' AS Notes, 
                            Providers.ProviderId AS ProviderId, 
                            Providers.Provider AS ProviderName, 
                            0 AS PatientId, 
                            '' AS PatientName, 
	                        '' AS PatientMobilePhone, 
                            '0' AS PatientCountryCode, 
                            '' AS PatientEmail, 
                            0 AS LocationId, 
                            '' AS LocationName
                        FROM Providers
                        WHERE Providers.Disabled = 0
                        ORDER BY Providers.ProviderId;";
            #endregion

            // A query with no matching rows gives an empty list, not null.
            DataTable dtResult = Client.GetDataTable(sql);

            List<SwellPayload> lstSwellPayload = new List<SwellPayload>();

            foreach (DataRow dr in dtResult.Rows)
            {
                // Each field is read by its column alias, so renaming an alias in the SQL requires
                // the same change here.
                SwellPayload oSwellPayload = new SwellPayload()
                {
                    ApptId = Convert.ToInt32(dr["ApptId"]),
                    AppointmentType = Convert.ToString(dr["AppointmentType"]),
                    StatusUpdatedAt = Convert.ToDateTime(dr["StatusUpdatedAt"]),
                    Status = Status,
                    Timezone = TimeZone,
                    StartTime = Convert.ToDateTime(dr["StartTime"]),
                    EndTime = Convert.ToDateTime(dr["EndTime"]),
                    Notes = Convert.ToString(dr["Notes"]),
                    ProviderId = Convert.ToInt32(dr["ProviderId"]),
                    ProviderName = Convert.ToString(dr["ProviderName"]),
                    PatientId = Convert.ToInt32(dr["PatientId"]),
                    PatientName = Convert.ToString(dr["PatientName"]),
                    PatientMobilePhone = Convert.ToString(dr["PatientMobilePhone"]),
                    PatientCountryCode = Convert.ToString(dr["PatientCountryCode"]),
                    PatientEmail = Convert.ToString(dr["PatientEmail"]),
                    LocationId = Convert.ToInt32(dr["LocationId"]),
                    LocationName = Convert.ToString(dr["LocationName"])
                };

                lstSwellPayload.Add(oSwellPayload);
            }

            return lstSwellPayload;
        }
    }
}
