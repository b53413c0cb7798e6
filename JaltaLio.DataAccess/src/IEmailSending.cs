/*
 * Declares tab and template-usage queries and a template update, each keyed by a practice string.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IEmailSending : IDataAccessObject
    {
        DataSet GetTabs(string practice);
        /// <summary>
        /// Returns one bool for a whole array of template ids.
        /// </summary>
        bool GetTemplateUsage(string practice, int[] templateIds);
        void UpdateTemplates(string practice);
    }
}
