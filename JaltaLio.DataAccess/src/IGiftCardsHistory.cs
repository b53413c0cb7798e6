/*
 * Declares one list-view query of a gift card's history, keyed by a string card id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IGiftCardsHistory : IDataAccessObject
    {
        DataSet GetForListView(string strGiftCardId);
    }
}
