/*
 * Fetches a gift card's history as a DataSet by sending the string strGiftCardId with GET to
 * "GiftCardsHistory/GetForListView" through the inherited Client.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class GiftCardsHistory : DataAccessObject, IGiftCardsHistory
    {
        public DataSet GetForListView(string strGiftCardId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"strGiftCardId", strGiftCardId }
            };
            return Client.GetDataSet("GiftCardsHistory/GetForListView", "GET", inputs);
        }
    }
}
