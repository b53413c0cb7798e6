/*
 * Lists the comments of one HL7 lab result, shaped for a list view.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7OrderLabResultsComments : IDataAccessObject
    {
        DataSet GetForListView(int nHl7OrderLabResultsId);
    }
}
