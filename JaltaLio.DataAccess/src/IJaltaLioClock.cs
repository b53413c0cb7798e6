/*
 * Declares a cached data-access contract that reads the server's current date and time and saves
 * the clock settings: an enabled flag, a server name and a frequency.
 */
using System;

namespace JaltaLio.DataAccess
{
    public partial interface IJaltaLioClock : IDataAccessObject, IDataAccessCacheObject
    {
        DateTime GetServerDateTime();

        void Update(bool enabled, string server, double frequency);
    }
}
