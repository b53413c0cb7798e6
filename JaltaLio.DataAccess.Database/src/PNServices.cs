namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The services the logged practice has, held as roles of its membership user like the other
    /// practice services (see Practices.hasRole).
    /// </summary>
    public class PNServices : DataAccessObject
    {
        /// <summary>
        /// Whether patient and appointment events are posted to the practice's integrations.
        /// </summary>
        public bool HasIntegrations()
        {
            return Client.Practices.hasRole("Integrations", Client.LoggedPracticeMembershipUserName);
        }

        /// <summary>
        /// Whether the practice uses the pharmacy photo integration, which is told of patient merges.
        /// </summary>
        public bool HasRxPhoto()
        {
            return Client.Practices.hasRole("RxPhoto", Client.LoggedPracticeMembershipUserName);
        }
    }
}
