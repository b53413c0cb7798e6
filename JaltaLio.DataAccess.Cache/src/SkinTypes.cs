/*
 * Maps each cached skin type row to an id taken from SkinTypeId and a label taken from
 * Description, for a combo box. There is no filter or sort, so rows keep the order the cache
 * yields them.
 */
#region using...

using System;
using System.Data;
using System.Linq;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Contains all extensions related to the SkinTypes object
    /// </summary>
    public static class SkinTypes
    {
        #region Get...

        public static DataSet GetForComboBox
        (
            this ISkinTypes obj
        )
        {
            var q = from row in obj.GetCacheDataRows()
                    select new
                    {
                        id = Convert.ToInt32(row["SkinTypeId"]),
                        label = Convert.ToString(row["Description"]),
                    };

            return q.ToDataSet();
        }

        #endregion Get...
    };
};
