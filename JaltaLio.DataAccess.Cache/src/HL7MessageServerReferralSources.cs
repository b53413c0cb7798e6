/*
 * Builds lists of referral sources and their items for one HL7 message server from cached rows,
 * split into pairs already linked to that server and pairs still available. Both methods run the
 * same two left joins: each referral source to its items, then each source/item pair to the cached
 * link rows, matched on source id, item id and the given server id. The bAvailable flag then keeps
 * either the unlinked pairs or the linked ones, and both sort by label, then item name.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class HL7MessageServerReferralSources
    {
        /// <summary>
        /// Returns list-view rows with an Id pair and a display text, leaving out disabled sources
        /// and disabled items.
        /// </summary>
        public static DataSet GetForListViewHL7MessageServers(this IHL7MessageServerReferralSources obj, int nHL7MessageServerId, bool bAvailable)
        {
            // Only sources whose RefSourceType is 4 or 5 are joined to items; the items side
            // always sets true in the join key, so other sources never match and yield one row
            // with no item.
            int[] refSourceTypes = new int[] { 4, 5 };
            // A source with no item gets item id 0, which is also the key used to find its link
            // row. For example, a type 4 source labelled Clinic with item North (id 7) gives Id
            // [sourceId, 7] and Item "Clinic: North", while a type 1 source gives Id [sourceId, 0]
            // and Item "Clinic". An empty item name falls back to the bare label. Several link
            // rows with the same key repeat the pair in the linked list.
            return (obj.Client.RefSource.GetCacheDataRows().GroupJoin(obj.Client.RefSourceItems.GetCacheDataRows(), refSource => new { RefSourceId = Convert.ToInt32(refSource["RefSourceId"]), RefSourceItem = refSourceTypes.Contains(Convert.ToInt32(refSource["RefSourceType"])) }, refSourceItems => new { RefSourceId = Convert.ToInt32(refSourceItems["RefSourceId"]), RefSourceItem = true }, (refSource, refSourceItemsJoin) => new { refSource, refSourceItemsJoin }).SelectMany(a => a.refSourceItemsJoin.DefaultIfEmpty(), (a, refSourceItems) => new { a, refSourceItems }).GroupJoin(obj.GetCacheDataRows(), a => new { RefSourceId = Convert.ToInt32(a.a.refSource["RefSourceId"]), RefSourceItemId = a.refSourceItems == null ? 0 : Convert.ToInt32(a.refSourceItems["RefSourceItemId"]), HL7MessageServerId = nHL7MessageServerId }, hl7messageserverreferralsources => new { RefSourceId = Convert.ToInt32(hl7messageserverreferralsources["RefSourceId"]), RefSourceItemId = Convert.ToInt32(hl7messageserverreferralsources["RefSourceItemId"]), HL7MessageServerId = Convert.ToInt32(hl7messageserverreferralsources["HL7MessageServerId"]) }, (a, hl7messageserverreferralsourcesJoin) => new { a, hl7messageserverreferralsourcesJoin }).SelectMany(a => a.hl7messageserverreferralsourcesJoin.DefaultIfEmpty(), (a, hl7messageserverreferralsources) => new { a.a, hl7messageserverreferralsources }).Where(a => (bAvailable ? (a.hl7messageserverreferralsources == null ? 0 : Convert.ToInt32(a.hl7messageserverreferralsources["RefSourceId"])) == 0 : (a.hl7messageserverreferralsources == null ? 0 : Convert.ToInt32(a.hl7messageserverreferralsources["RefSourceId"])) != 0) && !Convert.ToBoolean(a.a.a.refSource["Disabled"]) && !(a.a.refSourceItems != null && Convert.ToBoolean(a.a.refSourceItems["Disabled"]))).OrderBy(a => a.a.a.refSource["Label"]).ThenBy(a => a.a.refSourceItems == null ? "" : a.a.refSourceItems["ItemName"]).Select(a => new  {
                Id = new int[] { Convert.ToInt32(a.a.a.refSource["RefSourceId"]), a.a.refSourceItems == null ? 0 : Convert.ToInt32(a.a.refSourceItems["RefSourceItemId"]) },
                Item = (a.a.refSourceItems == null ? "" : Convert.ToString(a.a.refSourceItems["ItemName"])) == "" ? Convert.ToString(a.a.a.refSource["Label"]) : String.Format("{0}: {1}", Convert.ToString(a.a.a.refSource["Label"]), a.a.refSourceItems == null ? "" : Convert.ToString(a.a.refSourceItems["ItemName"]))
            })).ToDataSet();
        }

        /// <summary>
        /// Same selection as GetForListViewHL7MessageServers, but disabled sources and items are
        /// kept, and each field is returned in its own column, with the disabled flags included.
        /// </summary>
        public static DataSet GetHL7MessageServersInfo(this IHL7MessageServerReferralSources obj, int nHL7MessageServerId, bool bAvailable)
        {
            // This type list and the join keys below must match the list-view method, or the two
            // methods will list different pairs.
            int[] refSourceTypes = new int[] { 4, 5 };
            // A missing item gives RefSourceItemId 0, an empty ItemName and RefSourceItemDisabled
            // false. The filter tests only whether a link row with a nonzero RefSourceId exists.
            return (obj.Client.RefSource.GetCacheDataRows().GroupJoin(obj.Client.RefSourceItems.GetCacheDataRows(), refSource => new { RefSourceId = Convert.ToInt32(refSource["RefSourceId"]), RefSourceItem = refSourceTypes.Contains(Convert.ToInt32(refSource["RefSourceType"])) }, refSourceItems => new { RefSourceId = Convert.ToInt32(refSourceItems["RefSourceId"]), RefSourceItem = true }, (refSource, refSourceItemsJoin) => new { refSource, refSourceItemsJoin }).SelectMany(a => a.refSourceItemsJoin.DefaultIfEmpty(), (a, refSourceItems) => new { a, refSourceItems }).GroupJoin(obj.GetCacheDataRows(), a => new { RefSourceId = Convert.ToInt32(a.a.refSource["RefSourceId"]), RefSourceItemId = a.refSourceItems == null ? 0 : Convert.ToInt32(a.refSourceItems["RefSourceItemId"]), HL7MessageServerId = nHL7MessageServerId }, hl7messageserverreferralsources => new { RefSourceId = Convert.ToInt32(hl7messageserverreferralsources["RefSourceId"]), RefSourceItemId = Convert.ToInt32(hl7messageserverreferralsources["RefSourceItemId"]), HL7MessageServerId = Convert.ToInt32(hl7messageserverreferralsources["HL7MessageServerId"]) }, (a, hl7messageserverreferralsourcesJoin) => new { a, hl7messageserverreferralsourcesJoin }).SelectMany(a => a.hl7messageserverreferralsourcesJoin.DefaultIfEmpty(), (a, hl7messageserverreferralsources) => new { a.a, hl7messageserverreferralsources }).Where(a => bAvailable ? (a.hl7messageserverreferralsources == null ? 0 : Convert.ToInt32(a.hl7messageserverreferralsources["RefSourceId"])) == 0 : (a.hl7messageserverreferralsources == null ? 0 : Convert.ToInt32(a.hl7messageserverreferralsources["RefSourceId"])) != 0).OrderBy(a => a.a.a.refSource["Label"]).ThenBy(a => a.a.refSourceItems == null ? "" : a.a.refSourceItems["ItemName"]).Select(a => new  {
                RefSourceId = Convert.ToInt32(a.a.a.refSource["RefSourceId"]),
                RefSourceItemId = a.a.refSourceItems == null ? 0 : Convert.ToInt32(a.a.refSourceItems["RefSourceItemId"]),
                Label = Convert.ToString(a.a.a.refSource["Label"]),
                ItemName = a.a.refSourceItems == null ? "" : Convert.ToString(a.a.refSourceItems["ItemName"]),
                RefSourceDisabled = Convert.ToBoolean(a.a.a.refSource["Disabled"]),
                RefSourceItemDisabled = a.a.refSourceItems != null && Convert.ToBoolean(a.a.refSourceItems["Disabled"])
            })).ToDataSet();
        }
    }
}
