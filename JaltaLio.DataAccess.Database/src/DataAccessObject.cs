namespace JaltaLio.DataAccess.Database
{
    using NLog;

    
    /// <summary>
    /// Base for the per-table data objects; all database access goes through the assigned Client.
    /// </summary>
    public class DataAccessObject : IDataAccessObject
    {
        /// <summary>Command timeouts in seconds: the default of the base client, and the one used for long bulk work.</summary>
        public const int DEFAULT_TIMEOUT = 30;
        public const int DEFAULT_TIMEOUT_LONG = 1800;

        #region Public Properties

        public DataAccessClient Client { get; internal set; }

        IDataAccessClient IDataAccessObject.Client => this.Client;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Reading this before Client is assigned throws a NullReferenceException.
        /// </summary>
        internal Logger logger => this.Client.logger;

        #endregion
    }
}
