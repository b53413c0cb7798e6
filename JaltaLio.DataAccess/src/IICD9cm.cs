/*
 * Looks up ICD-9-CM codes: a full row or a description by code, or a code by description.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IICD9cm : IDataAccessObject
    {
        DataRow GetByCode(string strICD9CMCode);
        string GetCodeByDescription(string strDescription);
        string GetDescriptionByCode(string strICD9CMCode);
    }
}
