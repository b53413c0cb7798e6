/*
 * Builds lists of claim adjustment reasons that are still active by the client's clock, each
 * labelled with its code and description.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListClaimAdjustmentReasons
    {
        public static DataSet GetForListView(this IListClaimAdjustmentReasons obj)
        {
            // A row stays when DeactivationDate is null or strictly later than the clock's current
            // time, which is read again for each row; a reason that deactivates exactly now is
            // left out. No sort is applied, so rows keep cache order.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => row.IsNull("DeactivationDate") || Convert.ToDateTime(row["DeactivationDate"]) > JaltaLioClock.GetDateTime(obj.Client.JaltaLioClock))
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["ClaimAdjustmentReasonId"]),
                    Description = string.Format("{0}: {1}", row["Code"], row["Description"]),
                })
                .ToDataSet();
        }
        public static DataSet GetForComboBox(this IListClaimAdjustmentReasons obj)
        {
            // Applies the same filter and shape as GetForListView.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => row.IsNull("DeactivationDate") || Convert.ToDateTime(row["DeactivationDate"]) > JaltaLioClock.GetDateTime(obj.Client.JaltaLioClock))
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["ClaimAdjustmentReasonId"]),
                    Description = string.Format("{0}: {1}", row["Code"], row["Description"]),
                })
                .ToDataSet();
        }
    }
}
