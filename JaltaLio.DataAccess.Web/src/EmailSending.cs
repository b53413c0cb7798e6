using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="EmailSending"/>
    /// </summary>
    public class EmailSending : DataAccessObject, IEmailSending
    {
        /// <summary>
        /// Implementation of <see cref="IEmailSending.GetTabs(string)"/> in web context
        /// </summary>
        /// <param name="practice">The name of the practice</param>
        public DataSet GetTabs(string practice)
        {
            // The practice name is the only argument sent.
            var requestDictionary = new Dictionary<string, object>
            {
                { "practice", practice }
            };
            // The result comes back as a DataSet rather than typed objects.
            return Client.GetDataSet(WebUrl.Action("GetTabs"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="IEmailSending.GetTemplateUsage(string,int[])"/> in web context
        /// </summary>
        /// <param name="practice">The name of the practice</param>
        /// <param name="templateIds">The template ids being edited</param>
        public bool GetTemplateUsage(string practice, int[] templateIds)
        {
            // The id array is sent under the key "templateIds". The service returns a single yes
            // or no for the whole set.
            var requestDictionary = new Dictionary<string, object>
            {
                { "practice", practice }, { "templateIds", templateIds }
            };
            // Returns the service's boolean for the whole array.
            return Client.Execute<bool>(WebUrl.Action("GetTemplateUsage"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="IEmailSending.UpdateTemplates(string)"/> in web context
        /// </summary>
        /// <param name="practice">The name of the practice</param>
        public void UpdateTemplates(string practice)
        {
            // The practice name is the only argument sent.
            var requestDictionary = new Dictionary<string, object>
            {
                { "practice", practice }
            };
            // This call does not read a result.
            Client.Execute(WebUrl.Action("UpdateTemplates"), HttpMethods.POST, requestDictionary);
        }
    }
}
