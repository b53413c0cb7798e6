/*
 * Pages through the IDs of the AllergiesFromPrescribeService table and stores rows in it by
 * composite allergy ID. GetIdsById reads IDs in ascending order after a given ID, so a caller can
 * walk the table in chunks by passing back the last ID it got. Insert writes one row as an upsert.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class AllergiesFromPrescribeService : DataAccessObject, IAllergiesFromPrescribeService
    {

        #region public methods

        /// <summary>
        /// Keyset paging: with stored IDs 3, 5, 9 and 12, nLastAllergyId 5 and maxItems 2 give [9,
        /// 12], and a next call with 12 gives an empty array. The array is also empty when no data
        /// set or table comes back.
        /// </summary>
        public int[] GetIdsById(int nLastAllergyId, int maxItems)
        {
            List<int> retVal = new List<int>();
            string qry = "SELECT CompositeAllergyID FROM AllergiesFromPrescribeService WHERE CompositeAllergyID > ?nLastId ORDER BY CompositeAllergyID LIMIT ?maxItems";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                {"?nLastId", nLastAllergyId},
                { "?maxItems", maxItems }
            };
            DataSet dst = Client.GetDataSet(qry, param);
            if (dst != null && dst.Tables.Count > 0)
            {
                foreach (DataRow drw in dst.Tables[0].Rows)
                {
                    retVal.Add(Convert.ToInt32(drw["CompositeAllergyID"]));
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// REPLACE removes any existing row that clashes on a primary or unique key and writes the
        /// new one, so calling this twice for the same key leaves one row; dtTouchDate may be null.
        /// </summary>
        public void Insert(int nCompositeAllergyId, string strSource, string strConceptId, string strConceptType, string strDescription, string strStatus, DateTime? dtTouchDate)
        {
            string qry = @"REPLACE AllergiesFromPrescribeService (CompositeAllergyID, Source, ConceptID, ConceptType, Description, Status, TouchDate)
                    VALUES (?CompositeAllergyID, ?Source, ?ConceptID, ?ConceptType, ?Description, ?Status, ?TouchDate)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?CompositeAllergyID", nCompositeAllergyId },
                { "?Source", strSource },
                { "?ConceptID", strConceptId },
                { "?ConceptType", strConceptType },
                { "?Description", strDescription },
                { "?Status", strStatus },
                { "?TouchDate", dtTouchDate }
            };
            Client.Execute(qry, param);
        }

        #endregion
    }
}
