/*
 * Looks up ICD-9-CM entries through the inherited Client in three ways: a full row by code, a code
 * by description, and a description by code. All three send one string parameter by GET, and none
 * touches the cache. GetByCode uses the base "ICD9cm" path, while the other two use sub-paths and
 * return the string from Execute<string>.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class ICD9cm : DataAccessObject, IICD9cm
    {
        public DataRow GetByCode(
          System.String strICD9CMCode
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strICD9CMCode", strICD9CMCode}
      };
            return Client.GetDataRow("ICD9cm", "GET", parameters);
        }

        public System.String GetCodeByDescription(
          System.String strDescription
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strDescription", strDescription}
      };
            return Client.Execute<System.String>("ICD9cm/GetCodeByDescription", "GET", parameters);
        }

        public System.String GetDescriptionByCode(
          System.String strICD9CMCode
        )
        {
            var parameters = new Dictionary<string, dynamic>
      {          {"strICD9CMCode", strICD9CMCode}
      };
            return Client.Execute<System.String>("ICD9cm/GetDescriptionByCode", "GET", parameters);
        }
    }
}
