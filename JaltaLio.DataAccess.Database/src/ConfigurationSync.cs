/*
 * Sends one category of local lookup data to a remote sync service over WCF: social history with
 * smoking statuses, medical conditions, family history, or referral sources with their items. The
 * request's table name picks the category. Sync finds the message server for the constant service
 * type, points the client at the URL and credentials in cloud configuration row 1, and resolves
 * the remote practice id from the membership user name. It then dispatches to one Synchronise
 * method. Each Synchronise method loads rows through a Get method that runs SQL via
 * Client.GetDataTable, sends them only when there are any, and then records a last-synced time on
 * that message server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ServiceModel;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.ConfigurationSync;
using JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Synchronizes configuration between PN and MPN upon request
    /// </summary>
    public class ConfigurationSync : DataAccessObject, IConfigurationSync
    {
        /// <summary>
        /// Synchronizes configuration between PN and MPN
        /// </summary>
        /// <param name="request">Information needed to sync configuration</param>
        public void Sync(ConfigurationSyncInputDto request)
        {
            const int mpnMessageType = 9; // MyJaltaLio
            // This id is handed to every Synchronise method and is the row on which the
            // last-synced timestamps are written.
            var mpnServerId = Client.HL7MessageServers.GetIdByServiceType(mpnMessageType);

            // The using block disposes the client when Sync ends, including when the dispatch
            // below rethrows.
            using (var synchService = new MyJaltaLioMyJaltaLioSyncServiceClient())
            {
                // get the web service URL from the JaltaLio Cloud configuration in the database
                var syncServiceUrl = "";
                // These empty defaults are only replaced when the cloud row exists; otherwise the
                // client keeps the endpoint and credentials it was constructed with.
                var webServicesUserName = "";
                var webServicesPassword = "";

                var pnCloudDetails = Client.JaltaLioCloud.GetById(1);

                // A null row skips the whole override, so no URL check happens and the sync runs
                // against the constructed endpoint.
                if (pnCloudDetails != null)
                {
                    // Convert.ToString turns a null or DBNull column into an empty string, so a
                    // missing URL reaches the emptiness check below rather than throwing here.
                    syncServiceUrl = Convert.ToString(pnCloudDetails["MyJaltaLioMyJaltaLioSyncServiceUrl"]);
                    webServicesUserName = Convert.ToString(pnCloudDetails["MembershipUserName"]);
                    webServicesPassword = Convert.ToString(pnCloudDetails["MembershipPassword"]);

                    // An empty URL ends the sync before any remote call is made; the user name and
                    // password are not checked and pass through even when empty.
                    if(string.IsNullOrEmpty(syncServiceUrl))
                    {
                        // throw an exception so somebody knows that this is not configured, because there's nothing else we can do here
                        throw new EndpointNotFoundException();
                    }

                    // redefine service endpoint with url saved in DB
                    synchService.Endpoint.Address = new EndpointAddress(new Uri(syncServiceUrl));
                    // These must be set before the first service call, because WCF no longer
                    // accepts credential changes once the channel has opened.
                    synchService.ClientCredentials.UserName.UserName = webServicesUserName;
                    synchService.ClientCredentials.UserName.Password = webServicesPassword;
                }

                // This throws if no practice matches the membership user name or if
                // MyJaltaLioPracticeId is null, because the lookup result is indexed and converted
                // directly.
                var myjaltaLioPracticeId = Convert.ToInt32(Client.Practices.GetByMembershipUserName(request.PracticeMembershipUserName)["MyJaltaLioPracticeId"]);

                // Only the dispatch is wrapped, so failures in the lookups above propagate without
                // the console output.
                try
                {
                    // Matching is exact and case-sensitive; any other value, including null,
                    // matches no case, and Sync returns without sending anything.
                    switch (request.Table)
                    {
                        case "SocialHistory":
                            SynchroniseSocialHistory(synchService, myjaltaLioPracticeId, mpnServerId);
                            break;
                        case "MedicalHistory":
                            SynchroniseMedicalHistory(synchService, myjaltaLioPracticeId, mpnServerId);
                            break;
                        case "FamilyHistory":
                            SynchroniseFamilyHistory(synchService, myjaltaLioPracticeId, mpnServerId);
                            break;
                        case "ReferralSource":
                            SynchroniseReferralSources(synchService, myjaltaLioPracticeId, mpnServerId);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The bare throw rethrows the same exception with its original stack trace
                    // after writing it to the console.
                    Console.WriteLine(ex);
                    throw;
                }

            }
        }

        /// <summary>
        /// Synchronise Social History
        /// </summary>
        /// <param name="syncServiceClient">The synclient</param>
        /// <param name="mypnPracticeId">The practice id</param>
        /// <param name="messageServerId">The message server</param>
        private void SynchroniseSocialHistory(MyJaltaLioMyJaltaLioSyncServiceClient syncServiceClient, int mypnPracticeId, int messageServerId)
        {
            // The remote update comes before the timestamp, so if the service call throws, the
            // last-synced time is left unchanged; an empty result causes neither.
            var descriptions = GetSocialHistoryDescriptions();

            if (descriptions.Any())
            {
                syncServiceClient.UpdateSocialHistoryDescriptions(mypnPracticeId, descriptions.ToArray());
                Client.HL7MessageServers.UpdateSocialHistoryDescriptionsLastSynched(messageServerId);

            }
        }

        /// <summary>
        /// Synchronise Medical History
        /// </summary>
        /// <param name="syncServiceClient">The synclient</param>
        /// <param name="mypnPracticeId">The practice id</param>
        /// <param name="messageServerId">The message server</param>
        private void SynchroniseMedicalHistory(MyJaltaLioMyJaltaLioSyncServiceClient syncServiceClient, int mypnPracticeId, int messageServerId)
        {
            // The result is a lazy projection over an already loaded table, so Any and ToArray
            // each run the conversions again but do not re-run the query.
            var descriptions = GetMedicalHistory();

            if (descriptions.Any())
            {
                // Disabled or unsynced problems are sent too, flagged through Disabled rather than
                // left out.
                syncServiceClient.UpdateMedicalConditions(mypnPracticeId, descriptions.ToArray());
                Client.HL7MessageServers.UpdateMedicalConditionsLastSynched(messageServerId);
            }
        }

        /// <summary>
        /// Synchronise Referral Source
        /// </summary>
        /// <param name="syncServiceClient">The synclient</param>
        /// <param name="mypnPracticeId">The practice id</param>
        /// <param name="messageServerId">The message server</param>
        private void SynchroniseReferralSources(MyJaltaLioMyJaltaLioSyncServiceClient syncServiceClient, int mypnPracticeId, int messageServerId)
        {
            var descriptions = GetReferralSources();

            if(descriptions.Any())
            { 
                syncServiceClient.UpdateReferralSources(mypnPracticeId, descriptions.ToArray());
            }
            // Items are read and sent even when there are no sources, and the reverse is also
            // true.
            var itemsDescriptions = GetReferralSourceItems();

            if (itemsDescriptions.Any())
            {
                syncServiceClient.UpdateReferralSourceItems(mypnPracticeId, itemsDescriptions.ToArray());
            }

            // One shared timestamp covers both lists and is written if either was non-empty; if
            // the second remote call throws after the first succeeds, no timestamp is written.
            if (descriptions.Any() || itemsDescriptions.Any())
            {
                Client.HL7MessageServers.UpdateMyJaltaLioReferralSourcesLastSynced(messageServerId);
            }
        }

        /// <summary>
        /// Synchronise Family History
        /// </summary>
        /// <param name="syncServiceClient">The synclient</param>
        /// <param name="mypnPracticeId">The practice id</param>
        /// <param name="messageServerId">The message server</param>
        private void SynchroniseFamilyHistory(MyJaltaLioMyJaltaLioSyncServiceClient syncServiceClient, int mypnPracticeId, int messageServerId)
        {
            var descriptions = GetFamilyHistory();

            if (descriptions.Any())
            {
                syncServiceClient.UpdateFamilyHistoryDescriptions(mypnPracticeId, descriptions.ToArray());
                Client.HL7MessageServers.UpdateFamilyHistoryDescriptionsLastSynched(messageServerId);
            }
        }

        /// <summary>
        /// Get Back social History
        /// </summary>
        /// <returns>The description</returns>
        private IEnumerable<SocialHistoryDescription> GetSocialHistoryDescriptions()
        {
            // Rows are grouped by the anonymous key of id, comments and label, which compares by
            // value. Each group becomes one description whose details are its smoking statuses
            // with an id above 0 and a non-blank label. This filter drops the placeholder that the
            // LEFT JOIN yields as id 0 and label ''. Example: id 3 with two statuses gives two
            // rows, which become one description with two details sorted by label. Id 5 with no
            // status gives one placeholder row and an empty Detail array. ToList keeps the
            // caller's Any and ToArray from regrouping.
            return GetSocialHistoryDescriptionsData().ToLookup(p => new { p.SocialHistoryDescriptionId, p.Comments, p.Label })
                                                       .Select(test => new SocialHistoryDescription
                                                          {
                                                              JaltaLioId = test.Key.SocialHistoryDescriptionId,
                                                              Comments = test.Key.Comments,
                                                              Detail = test
                                                                  .Where(t => t.SmokingStatusId > 0 && t.SmokingStatusLabel.Trim().Length > 0)
                                                                  .Select(p => new SocialHistoryDescriptionDetail
                                                                  {
                                                                      JaltaLioId = p.SmokingStatusId,
                                                                      Label = p.SmokingStatusLabel,
                                                                      Recode = p.Recode
                                                                  })
                                                                  .OrderBy(p => p.Label)
                                                                  .ToArray(),
                                                              Label = test.Key.Label
                                                          }).OrderBy(p => p.JaltaLioId).ToList();
        }

        /// <summary>
        /// Get Social History Descriptions
        /// </summary>
        /// <returns></returns>
        private IEnumerable<SocialHistoryDescriptionsDto> GetSocialHistoryDescriptionsData()
        {
            // The LEFT JOIN keeps descriptions with no statuses. Matching Disabled in the join,
            // together with the WHERE clause, lets only enabled statuses attach. IFNULL supplies 0
            // and '' so the conversions below never see DBNull in the status columns.
            const string sql = @"
                        SELECT SocialHistoryDescriptions.SocialHistoryDescriptionId,
                            SocialHistoryDescriptions.Label,
                            SocialHistoryDescriptions.Comments,
                            IFNULL(SmokingStatus.SmokingStatusId, 0) AS SmokingStatusId,
                            IFNULL(SmokingStatus.Label, '') AS SmokingStatusLabel,
                            IFNULL(SmokingStatus.Recode, '') AS Recode
                        FROM SocialHistoryDescriptions
                        LEFT JOIN SmokingStatus ON
                            SocialHistoryDescriptions.SocialHistoryDescriptionId = SmokingStatus.SocialHistoryDescriptionId AND
                            SocialHistoryDescriptions.Disabled = SmokingStatus.Disabled
                        WHERE SocialHistoryDescriptions.Disabled = false
                        ORDER BY SocialHistoryDescriptions.Label,
                                 IF(SmokingStatus.SocialHistoryDescriptionId IS null, '', SmokingStatus.Label)
                    ";

            // The query takes no parameters, so an empty dictionary is passed.
            var table = Client.GetDataTable(sql, new Dictionary<string, object>());

            // The projection is lazy; its conversions run when the caller groups the rows.
            return table.AsEnumerable().Select(r => new SocialHistoryDescriptionsDto
            {
                SocialHistoryDescriptionId = Convert.ToInt32(r["SocialHistoryDescriptionId"]),
                Label = Convert.ToString(r["Label"]),
                Comments = Convert.ToString(r["Comments"]),
                SmokingStatusId = Convert.ToInt32(r["SmokingStatusId"]),
                SmokingStatusLabel = Convert.ToString(r["SmokingStatusLabel"]),
                Recode = Convert.ToString(r["Recode"])
            });
        }

        /// <summary>
        /// Get MedicalCondition
        /// </summary>
        /// <returns></returns>
        private IEnumerable<MedicalCondition> GetMedicalHistory()
        {
            // All problems are read without a filter, and the Disabled flag is derived below.
            const string sql = @"
                        SELECT
                            ProblemId,
                            Problem,
                            SyncToMpn,
                            Disabled
                        FROM Problems
                        ORDER BY Problem
                    ";

            var table = Client.GetDataTable(sql, new Dictionary<string, object>());

            // Disabled is true when SyncToMpn is false or Disabled is true: SyncToMpn 1 with
            // Disabled 0 gives false, and SyncToMpn 0 gives true whatever Disabled is.
            return table.AsEnumerable().Select(item => new MedicalCondition
            {
                JaltaLioId = Convert.ToInt32(item["ProblemId"]),
                Description = item["Problem"].ToString(),
                Disabled = !Convert.ToBoolean(item["SyncToMpn"]) || Convert.ToBoolean(item["Disabled"])
            });
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// GetReferralSources
        /// </summary>
        /// <returns></returns>
        //-----------------------------------------------------------------------
        private IEnumerable<ReferralSource> GetReferralSources()
        {
            // Every referral source is read, and its Disabled column is passed straight through
            // because this table has no SyncToMpn column.
            const string sql = @"
                        SELECT
                            RefSourceId,
                            Label,
                            RefSourceType,
                            Disabled
                        FROM RefSource
                        ORDER BY RefSourceId
                    ";

            var table = Client.GetDataTable(sql, new Dictionary<string, object>());

            return table.AsEnumerable().Select(row => new ReferralSource
            {
                JaltaLioId = Convert.ToInt32(row["RefSourceId"]),
                Label = Convert.ToString(row["Label"]),
                RefSourceType = Convert.ToInt32(row["RefSourceType"]),
                Disabled = Convert.ToBoolean(row["Disabled"])
            });
        }


        //-----------------------------------------------------------------------
        /// <summary>
        /// GetReferralSourceItems
        /// </summary>
        /// <returns></returns>
        //-----------------------------------------------------------------------
        private IEnumerable<ReferralSourceItem> GetReferralSourceItems()
        {
            // Each item carries its parent RefSourceId, linking it to a source sent in the earlier
            // call.
            const string sql = @"
                        SELECT
                            RefSourceItemId,
                            RefSourceId,
                            ItemName,
                            Disabled
                        FROM RefSourceItems
                        ORDER BY RefSourceItemId
                    ";

            var table = Client.GetDataTable(sql, new Dictionary<string, object>());

            return table.AsEnumerable().Select(row => new ReferralSourceItem
            {
                JaltaLioId = Convert.ToInt32(row["RefSourceItemId"]),
                Disabled = Convert.ToBoolean(row["Disabled"]),
                ItemName = Convert.ToString(row["ItemName"]),
                RefSourceId = Convert.ToInt32(row["RefSourceId"])
            });
        }

        /// <summary>
        /// Get GetFamilyHistory
        /// </summary>
        /// <returns></returns>
        private IEnumerable<MyJaltaLioMyJaltaLioSyncService.FamilyHistoryDescription> GetFamilyHistory()
        {
            // Family history uses the same rule as medical history, with the combined flag stored
            // in NoEnabled.
            const string sql = @"
                        SELECT
                            FamilyHistorydescriptionId,
                            Label,
                            SyncToMpn,
                            Disabled
                        FROM FamilyHistoryDescription
                        ORDER BY Label
                    ";

            var table = Client.GetDataTable(sql, new Dictionary<string, object>());

            // NoEnabled is true when SyncToMpn is false or Disabled is true; for example,
            // SyncToMpn 1 with Disabled 1 gives true.
            return table.AsEnumerable().Select(row => new MyJaltaLioMyJaltaLioSyncService.FamilyHistoryDescription
            {
                JaltaLioId = Convert.ToInt32(row["FamilyHistorydescriptionId"]),
                IllnessName = row["Label"].ToString(),
                NoEnabled = !Convert.ToBoolean(row["SyncToMpn"]) || Convert.ToBoolean(row["Disabled"])
            });
        }
    }
}
