/*
 * Looks up and maintains HL7 practices, their link rows with partner practices, and the PelraTo
 * provider mappings. Lookups return a single value or row from Client. The upsert methods first
 * read the row by its key to choose between UPDATE and INSERT. The availability checks reject a
 * facility id that another practice already uses for the same partner, and these are the ids by
 * which CreateMessage routes partner messages.
 */
using System;
using System.Linq;
using System.Data;

using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public partial class HL7
    {
        /// <summary>
        /// Skips disabled practices, unlike GetPracticeByMembershipUserName, so the id-based reads
        /// and writes do not match a disabled practice.
        /// </summary>
        private int GetPracticeIdByMembershipUserName(string strMembershipUserName)
        {
            string strQuery =
            @"
                SELECT Id FROM HL7.Practices WHERE MembershipUserName = ?MembershipUserName AND Disabled = 0
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MembershipUserName", strMembershipUserName}
            };

            return Client.GetValue<int>(strQuery, parameters);
        }
        private DataRow GetPracticeByMembershipUserName(string strMembershipUserName)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.Practices WHERE MembershipUserName = ?MembershipUserName
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MembershipUserName", strMembershipUserName}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Matches only third-party practices, by the application id that appears in message
        /// headers or is passed by callers.
        /// </summary>
        private int GetPracticeIdByThirdPartyId(string strThirdPartyId)
        {
            string strQuery =
            @"
                SELECT Id FROM HL7.Practices WHERE ThirdParty = 1 AND ThirdPartyAppId = ?ThirdPartyId
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?ThirdPartyId", strThirdPartyId}
            };

            return Client.GetValue<int>(strQuery, parameters);
        }
        /// <summary>
        /// Returns the row form of the lookup above; CreateMessage uses it as the default receiver.
        /// </summary>
        private DataRow GetPracticeByThirdPartyId(string strThirdPartyId)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.Practices WHERE ThirdParty = 1 AND ThirdPartyAppId = ?ThirdPartyId
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?ThirdPartyId", strThirdPartyId}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Partner practices are found by their fixed names, the practiceCompass, practicePelraTo,
        /// practiceTouchMD and practiceDravaRen fields.
        /// </summary>
        private int GetPracticeIdByName(string strPracticeName)
        {
            string strQuery =
            @"
                SELECT Id FROM HL7.Practices WHERE Name = ?PracticeName
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeName", strPracticeName}
            };

            return Client.GetValue<int>(strQuery, parameters);
        }
        private DataRow GetPracticeByName(string strPracticeName)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.Practices WHERE Name = ?PracticeName
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeName", strPracticeName}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        private DataRow GetPracticeById(int nid)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.Practices WHERE Id = ?Id
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Id", nid}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        private string GetPracticeThirdPartyAppIdByName(string strPracticeName)
        {
            string strQuery =
            @"
                SELECT ThirdPartyAppId FROM HL7.Practices WHERE Name = ?PracticeName
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeName", strPracticeName}
            };

            return Client.GetValue<string>(strQuery, parameters);
        }

        /// <summary>
        /// Key of the link table: one row per practice and partner pair, which
        /// AddOrUpdatePracticeThirdParty relies on when choosing between UPDATE and INSERT.
        /// </summary>
        private DataRow GetPracticeThirdPartyByPracticeId(int nPracticeId, int nThirdPartyPracticeId)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.PracticeThirdParties WHERE PracticeId = ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Reverse lookup from a partner's facility id to the link row, which tells CreateMessage
        /// which practice a facility belongs to.
        /// </summary>
        private DataRow GetPracticeThirdPartyByThirdPartyId(int nThirdPartyPracticeId, string strThirdPartyFacilityId)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.PracticeThirdParties WHERE ThirdPartyPracticeId = ?ThirdPartyPracticeId AND ThirdPartyFacilityId = ?ThirdPartyFacilityId
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?ThirdPartyFacilityId", strThirdPartyFacilityId}
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        private string GetPracticeThirdPartyFacilityIdByPracticeId(int practiceId, int thirdPartyPracticeId)
        {
            //Any conection can be returned with an updated thirdPartyPracticeId and FacilityId param, so Facility Id and IDs are handled this way for Pelrato 6.1 release.
            return Convert.ToString(GetPracticeThirdPartyByPracticeId(practiceId, thirdPartyPracticeId)["ThirdPartyFacilityId"]);
        }
        private string GetPracticeThirdPartyFacilityIdsByPracticeId(int practiceId, int thirdPartyPracticeId)
        {
            return Convert.ToString(GetPracticeThirdPartyByPracticeId(practiceId, thirdPartyPracticeId)["ThirdPartyFacilityIds"]);
        }

        /// <summary>
        /// True when no other practice's link row with this partner uses strFacilityId. The
        /// caller's own row is excluded by PracticeId !=, so re-saving an unchanged id passes. It
        /// also returns true when the partner practice does not exist, and the AddOrUpdate methods
        /// then skip the write anyway. Example: practice 7 asks for X while practice 9 holds X for
        /// the same partner, which gives false.
        /// </summary>
        private bool IsPracticeThirdPartyFacilityAvailable(string strIntegrationName, int nPracticeId, string strFacilityId)
        {
            int nThirdPartyPracticeId = GetPracticeIdByName(strIntegrationName);

            if (nThirdPartyPracticeId > 0)
            {
                string strQuery =
                @"
                    SELECT * FROM HL7.PracticeThirdParties WHERE PracticeId != ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId AND FacilityId = ?FacilityId
                    ";
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                     {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?FacilityId", strFacilityId }
                };

                return Client.GetDataTable(strQuery, parameters).Rows.Count < 1;
            }
            else
                return true;
        }
        /// <summary>
        /// Applies the same test to ThirdPartyFacilityId instead of FacilityId.
        /// </summary>
        private bool IsPracticeThirdPartyAvailable(string strIntegrationName, int nPracticeId, string strThirdPartyId)
        {
            int nThirdPartyPracticeId = GetPracticeIdByName(strIntegrationName);

            if (nThirdPartyPracticeId > 0)
            {
                string strQuery =
                @"
                    SELECT * FROM HL7.PracticeThirdParties WHERE PracticeId != ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId AND ThirdPartyFacilityId = ?ThirdPartyFacilityId
                ";
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?ThirdPartyFacilityId", strThirdPartyId}
                };

                return Client.GetDataTable(strQuery, parameters).Rows.Count < 1;
            }
            else
                return true;
        }
        /// <summary>
        /// Upserts the link row for the (practice, partner) pair, as an UPDATE when it exists and
        /// an INSERT otherwise, with the same parameters either way. bSaveDFTToChargeCapture
        /// defaults to false, so only the PelraTo path can store true.
        /// </summary>
        private void AddOrUpdatePracticeThirdParty(int nPracticeId, int nThirdPartyPracticeId, bool bEnabled, string strFacilityId, string strThirdPartyFacilityId, string strThirdPartyFacilityIds, bool bSaveDFTToChargeCapture = false)
        {
            string strQuery = "";

            if (GetPracticeThirdPartyByPracticeId(nPracticeId, nThirdPartyPracticeId) != null)
                strQuery = @"UPDATE HL7.PracticeThirdParties SET Enabled = ?Enabled, FacilityId = ?FacilityId, ThirdPartyFacilityId = ?ThirdPartyFacilityId, ThirdPartyFacilityIds = ?ThirdPartyFacilityIds, SaveDFTToChargeCapture = ?SaveDFTToChargeCapture  WHERE PracticeId = ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId";
            else
                strQuery = @"INSERT INTO HL7.PracticeThirdParties (PracticeId, ThirdPartyPracticeId, Enabled, FacilityId, ThirdPartyFacilityId, ThirdPartyFacilityIds, SaveDFTToChargeCapture) values (?PracticeId, ?ThirdPartyPracticeId, ?Enabled, ?FacilityId, ?ThirdPartyFacilityId, ?ThirdPartyFacilityIds, ?SaveDFTToChargeCapture)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Enabled", bEnabled}, {"?FacilityId", strFacilityId}, {"?ThirdPartyFacilityId", strThirdPartyFacilityId}, {"?ThirdPartyFacilityIds", strThirdPartyFacilityIds}, {"?SaveDFTToChargeCapture", bSaveDFTToChargeCapture}, {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Returns only enabled mappings, turned into PracticeThirdPartyProvider objects for
        /// GetConfig.
        /// </summary>
        private PracticeThirdPartyProvider[] GetPelraToProviders(int nPracticeId, int nPelraToPracticeId)
        {
            string strQuery =
            @"
                SELECT * FROM HL7.PracticeThirdPartyProviders WHERE PracticeId = ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId AND Disabled = 0
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nPelraToPracticeId }
            };

            return Client.GetDataTable(strQuery, parameters).AsEnumerable()
                           .ToArray()
                           .Select(row => new PracticeThirdPartyProvider
                           {
                               Id = Convert.ToInt32(row["Id"]),
                               PracticeId = Convert.ToInt32(row["PracticeId"]),
                               ThirdPartyPracticeId = Convert.ToInt32(row["ThirdPartyPracticeId"]),
                               ProviderId = Convert.ToInt32(row["ProviderId"]),
                               FacilityId = Convert.ToString(row["FacilityId"]),
                               ThirdPartyFacilityId = Convert.ToString(row["ThirdPartyFacilityId"]),
                               Disabled = Convert.ToBoolean(row["Disabled"])
                           })
              .ToArray();
        }
        /// <summary>
        /// Finds the enabled provider mapping for a partner facility and our facility, used to
        /// route inbound PelraTo messages.
        /// </summary>
        private DataRow GetPracticeThirdPartyProvidersByFacilityId(int nThirdPartyPracticeId, string strThirdPartyFacilityId, string strFacilityId)
        {
            string strQuery =
           @"SELECT * 
                          FROM HL7.PracticeThirdPartyProviders 
                          WHERE Disabled = 0
                            AND ThirdPartyPracticeId = ?ThirdPartyPracticeId
                            AND ThirdPartyFacilityId = ?ThirdPartyFacilityId
                            AND FacilityId = ?FacilityId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?ThirdPartyFacilityId", strThirdPartyFacilityId}, {"?FacilityId", strFacilityId}
                };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Used for messages bound to PelraTo: the sender's mapping with PelraTo for the given
        /// partner facility.
        /// </summary>
        private DataRow GetPracticeThirdPartyProvidersByPracticeId(int nPracticeId, int nThirdPartyPracticeId, string strThirdPartyFacilityId)
        {
            string strQuery =
           @"SELECT * 
                          FROM HL7.PracticeThirdPartyProviders 
                          WHERE Disabled = 0
                            AND PracticeId = ?PracticeId
                            AND ThirdPartyPracticeId = ?ThirdPartyPracticeId
                            AND ThirdPartyFacilityId = ?ThirdPartyFacilityId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?ThirdPartyFacilityId", strThirdPartyFacilityId}
                };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Matches disabled rows too, so the upsert below updates a disabled mapping instead of
        /// adding a second row for the same provider.
        /// </summary>
        private DataRow GetPracticeThirdPartyProvidersByProviderId(int nPracticeId, int nThirdPartyPracticeId, int nProviderId)
        {
            string strQuery =
           @"SELECT * FROM HL7.PracticeThirdPartyProviders WHERE PracticeId = ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId AND ProviderId = ?ProviderId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"?PracticeId", nPracticeId}, {"?ThirdPartyPracticeId", nThirdPartyPracticeId}, {"?ProviderId", nProviderId}
                };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Keyed by practice, partner and provider. The same parameter set serves both statements.
        /// </summary>
        private void AddOrUpdatePracticeThirdPartyProviders(int PracticeId, int ThirdPartyPracticeId, int ProviderId, string FacilityId, string ThirdPartyFacilityId, bool Disabled)
        {
            string strQuery = "";

            if (GetPracticeThirdPartyProvidersByProviderId(PracticeId, ThirdPartyPracticeId, ProviderId) != null)
                strQuery = @"UPDATE HL7.PracticeThirdPartyProviders SET FacilityId = ?FacilityId, ThirdPartyFacilityId = ?ThirdPartyFacilityId, Disabled = ?Disabled WHERE PracticeId = ?PracticeId AND ThirdPartyPracticeId = ?ThirdPartyPracticeId AND ProviderId = ?ProviderId";
            else
                strQuery = @"INSERT INTO HL7.PracticeThirdPartyProviders (PracticeId, ThirdPartyPracticeId, ProviderId, FacilityId, ThirdPartyFacilityId, Disabled) values (?PracticeId, ?ThirdPartyPracticeId, ?ProviderId, ?FacilityId, ?ThirdPartyFacilityId, ?Disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeId", PracticeId}, {"?ThirdPartyPracticeId", ThirdPartyPracticeId}, {"?ProviderId", ProviderId}, {"?FacilityId", FacilityId}, {"?ThirdPartyFacilityId", ThirdPartyFacilityId}, {"?Disabled", Disabled}
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// GetSentMessagesByThirdParty reads this as the highest message id to list for a partner.
        /// </summary>
        private int GetPracticeLastMessageIdByPracticeId(int nPracticeId)
        {
            string strQuery =
           @"
                SELECT LastMessageId FROM HL7.PracticeLastIds WHERE PracticeId = ?PracticeId
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?PracticeId", nPracticeId}
            };

            return Client.GetValue<int>(strQuery, parameters);
        }
    }
}
