/*
 * Stores and fetches the histology details of an order in OrderHistology; each insert adds a row
 * with a jar number and free-text site, type and clinical fields.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class OrderHistology : DataAccessObject, IOrderHistology
    {
        public int Insert(int nOrderId, int nJarNumber, string strTypeSite, string strRuleOut, string strReadMargins, string strSite, string strType, string strClinicalDiagnosisAndHistory, string strSignsAndSymptoms)
        {
            // Columns and placeholders are in the same order, and every placeholder has a matching
            // key in the dictionary below.
            string strQuery = "INSERT INTO OrderHistology ( OrderId, JarNumber, TypeSite, RuleOut, ReadMargins, Site, Type, ClinicalDiagnosisAndHistory, SignsAndSymptoms ) VALUES ( ?OrderId, ?JarNumber, ?TypeSite, ?RuleOut, ?ReadMargins, ?Site, ?Type, ?ClinicalDiagnosisAndHistory, ?SignsAndSymptoms )";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?OrderId", nOrderId },
                { "?JarNumber", nJarNumber },
                { "?TypeSite", strTypeSite },
                { "?RuleOut", strRuleOut },
                { "?ReadMargins", strReadMargins },
                { "?Site", strSite },
                { "?Type", strType },
                { "?ClinicalDiagnosisAndHistory", strClinicalDiagnosisAndHistory },
                { "?SignsAndSymptoms", strSignsAndSymptoms }
            };
            // Returns whatever Client.Execute reports, unchanged.
            return Client.Execute(strQuery, parameters);
        }

        public DataSet GetByOrderId(int nOrderId)
        {
            // Returns every histology row of the order, so an order with several jars yields
            // several rows, and the query sets no row order.
            string strQuery = "SELECT * FROM OrderHistology WHERE OrderId = ?OrderId";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?OrderId", nOrderId } };
            return Client.GetDataSet(strQuery, parameters);
        }
    }
}
