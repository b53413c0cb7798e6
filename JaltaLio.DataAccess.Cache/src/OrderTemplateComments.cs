/*
 * Lists the comments of one order template from the cache, sorted by comment name and then comment
 * text. Disabled comments are included only on request.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class OrderTemplateComments
    {
        public static DataSet GetForListView(this IOrderTemplateComments obj, int nOrderTemplateId, bool bShowDisabled)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where (bShowDisabled || !Convert.ToBoolean(rowData["Disabled"])) && Convert.ToInt32(rowData["OrderTemplateID"]) == nOrderTemplateId
                    orderby rowData["CommentName"], rowData["CommentText"]
                    select new
                    {
                        commentid = Convert.ToInt32(rowData["commentid"]),
                        commentname = Convert.ToString(rowData["commentname"]),
                        commenttext = Convert.ToString(rowData["commenttext"]),
                        disabled = Convert.ToBoolean(rowData["disabled"])
                    }).ToDataSet();
        }
    }
}
