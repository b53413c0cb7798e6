/*
 * Looks records up by CPT code string: one call returns a DataRow and the other returns a fee as a
 * double.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ICpt_Set11 : IDataAccessObject
    {

        DataRow GetByCTPCode(string strCPTCode);

        double GetRVUFee(string strCPTCode);

    }
}
