/*
 * Declares an access class that adds no members of its own.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class OnlineAppointments : DataAccessObject, IOnlineAppointments {
    }
}
