using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The locations of one appointment type, as sent to the booking service.
    /// </summary>
    public class AppointmentTypeLocations
    {
        public int AppointmentTypeId { get; set; }
        public List<int> LocationIds { get; set; }

        public AppointmentTypeLocations(int appointmentTypeId, List<int> locationIds)
        {
            AppointmentTypeId = appointmentTypeId;
            LocationIds = locationIds;
        }
    }

    /// <summary>
    /// The providers of one appointment type, as sent to the booking service.
    /// </summary>
    public class AppointmentTypeProviders
    {
        public int AppointmentTypeId { get; set; }
        public List<int> ProviderIds { get; set; }

        public AppointmentTypeProviders(int appointmentTypeId, List<int> providerIds)
        {
            AppointmentTypeId = appointmentTypeId;
            ProviderIds = providerIds;
        }
    }
}
