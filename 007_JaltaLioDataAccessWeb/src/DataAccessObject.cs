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
    }
}
