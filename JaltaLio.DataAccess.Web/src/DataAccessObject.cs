using System.Collections.Generic;
using System.Linq;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Base for every web data-access class; Client is set internally after construction, so it is
    /// null inside constructors.
    /// </summary>
    public class DataAccessObject : IDataAccessObject
    {
        /// <summary>
        /// Explicit interface member exposes the concrete client through the interface type.
        /// </summary>
        IDataAccessClient IDataAccessObject.Client => Client; 
        public DataAccessClient Client { get; internal set; }

        public DataAccessObject() {}

        /// <summary>
        /// Routes of this class's controller: WebUrl.Action("M") gives "Calendar/M" in Calendar.
        /// </summary>
        protected WebUrl WebUrl => new WebUrl(Client.GetEntityNameFromType(GetType()));

        /// <summary>
        /// Turns an object, usually an anonymous one, into request parameters: one entry per public
        /// property, named as the property.
        /// </summary>
        protected Dictionary<string, object> GenerateDictionaryFromSource(object source)
        {
            return source.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(source));
        }
    }

    /// <summary>
    /// Builds the "Controller/Action" routes of one controller.
    /// </summary>
    public class WebUrl
    {
        private readonly string controller;

        public WebUrl(string controller) { this.controller = controller; }

        public string Action(string action) { return controller + "/" + action; }
    }
}
