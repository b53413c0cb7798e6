/*
 * Serves email-template data by delegating to the inherited Client: it returns the tabs data set,
 * checks template usage and refreshes two cached data set entries.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class EmailSending : DataAccessObject, IEmailSending
    {
        public DataSet GetTabs(string practice)
        {
            return Client.Tabs.Get();
        }

        public bool GetTemplateUsage(string practice, int[] templateIds)
        {
            // Each id is negated before GetUsage, so template 7 is checked as -7.
            IEnumerable<int> negativeTemplateIds = from id in templateIds
                                                    select -id;

            return Client.DocumentTemplates.GetUsage(negativeTemplateIds.ToArray());
        }

        public void UpdateTemplates(string practice)
        {
            Client.DataSetCaching.update("DocumentTemplates");
            Client.DataSetCaching.update("DataSetCaching");
        }
    }
}
