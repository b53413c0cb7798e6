/*
 * Looks up the ConceptCode of the row in the shared ListMedicationDrugClass table whose
 * conceptname equals the given text, using the row Client.GetDataRow returns.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListMedicationDrugClass : DataAccessObject, IListMedicationDrugClass
    {

        public string GetConceptCodeByConceptName(string strAllergy)
        {
            const string strProc = "SELECT * FROM {SharedTablesPrefix}ListMedicationDrugClass WHERE conceptname =?Allergy ";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Allergy", strAllergy },
            };

            DataRow drow = Client.GetDataRow(strProc, parameters);

            // With no matching row the method returns an empty string rather than null.
            if (drow != null)
                return Convert.ToString(drow["ConceptCode"]);

            return "";
        }

    }
}
