using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;

namespace JaltaLio.DataAccess.Database
{
    public class JaltaLioClock : DataAccessObject, IJaltaLioClock
    {
        public DataSet Get()
        {
            DataSet ds = Client.GetDataSetByName("JaltaLioClock");

            // When the cached dataset is missing or empty, it is seeded with sync disabled, no
            // server and a frequency of 24, then read again.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                Update(false, "", 24);
                ds = Client.GetDataSetByName("JaltaLioClock");
            }

            return ds;
        }

        public DateTime GetServerDateTime()
        {
            // This reads NOW() from the database server, bypassing the cache, not the local
            // machine clock.
            return Convert.ToDateTime(get()["Now"]);
        }

        public TimeSpan GetLastSyncOffset()
        {
            return new TimeSpan(0);
        }

        public void Update(bool enabled, string server, double frequency)
        {
            // The row with Id 1 is read from JaltaLioClock; if it is missing it is inserted,
            // otherwise it is updated in place.
            if (Client.GetDataRow("SELECT Id FROM JaltaLioClock WHERE Id = 1", null, true) == null)
            {
                insert(enabled, server, frequency);
            }
            else
            {
                update(enabled, server, frequency);
            }

            // The settings row is written first, because both sync updates target Id = 1 and the
            // time-server branch reads the stored Frequency.
            if (enabled)
            {
                updateSyncFromTimeServer(server);
            }
            else
            {
                updateSyncFromLocalServer();
            }

            // After the write, the named dataset is refreshed and the shared cache is cleared, so
            // the next Get reads the new values.
            Client.DataSetCaching.Update("JaltaLioClock");
            Client.CacheClient?.ClearCache("JaltaLioClock");
        }

        private DataRow get()
        {
            string strSQL = "SELECT NOW() as Now";

            return Client.GetDataRow(strSQL, null, true);
        }

        private void insert(bool enabled, string server, double frequency)
        {
            string strSQL = "INSERT INTO JaltaLioClock (Id, Enabled, Server, Frequency) VALUES (1, ?enabled, ?server, ?frequency);";

            var objSQLParams = new Dictionary<String, Object>
            {
                {"?enabled", enabled},
                {"?server", server},
                {"?frequency", frequency}
            };

            Client.Execute(strSQL, objSQLParams);
        }

        private void update(bool enabled, string server, double frequency)
        {
            string strSQL = "UPDATE JaltaLioClock SET Enabled = ?enabled, Server = ?server, Frequency = ?frequency WHERE Id = 1;";

            var objSQLParams = new Dictionary<String, Object>
            {
                {"?enabled", enabled},
                {"?server", server},
                {"?frequency", frequency}
            };

            Client.Execute(strSQL, objSQLParams);
        }

        private void updateSyncFromLocalServer()
        {
            // With local sync the offset is zero and the next sync is set 2400 hours (100 days)
            // ahead.
            string strSQL = @"
                UPDATE JaltaLioClock SET
                    LastSync = NOW(),
                    LastSyncServerTime = NOW(),
                    LastSyncOffset = '00:00:00',
                    NextSync = DATE_ADD(NOW(), INTERVAL 2400 HOUR)
                WHERE Id = 1
                ";

            Client.Execute(strSQL);
        }

        private void updateSyncFromTimeServer(string server)
        {
            // The NTP reply has been converted to the machine's local time. CONVERT_TZ moves it
            // from the database system zone to the session zone, and LastSyncOffset is that time
            // minus NOW(). NextSync adds the Frequency just saved, in hours.
            string strSQL = @"
                UPDATE JaltaLioClock SET
                    LastSync = NOW(),
                    LastSyncServerTime = CONVERT_TZ(?lastSyncServerTime, 'SYSTEM', @@session.time_zone),
                    LastSyncOffset = CONVERT_TZ(?lastSyncServerTime, 'SYSTEM', @@session.time_zone) - NOW(),
                    NextSync = DATE_ADD(NOW(), INTERVAL Frequency HOUR)
                WHERE Id = 1
                ";

            // The network call runs before the UPDATE. If it fails or times out, the exception
            // propagates and the sync columns are left unchanged.
            var lastSyncServerTime = getServerDateTime(server);
            var objSQLParams = new Dictionary<String, Object> { { "?lastSyncServerTime", lastSyncServerTime } };

            Client.Execute(strSQL, objSQLParams);
        }

        private DateTime getServerDateTime(string server)
        {
            // o RFC 2030 specifies that
            // client sends,                                                     server responds
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |LI | VN |Mode|    Stratum     | Poll |  Prec  ^    |LI | VN |Mode|    Stratum     | Poll |  Prec  ^
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                          Root Delay                           |        Originate     v
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                       Root Dispersion                         |         Receive      |
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                     Reference Identifier                      |         Transmit     |
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                                                               |   
            //    +                                                               +          
            //    |                                                               | 
            //    +                         Reference Timestamp                   +        Originate     v
            //    |                                                               |      Timestamp
            //    +                                                               +          
            //    |                                                               | 
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                                                               |     Receive          |
            //    +                                                               +      Timestamp
            //    |                                                               | 
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                                                               |       Transmit       |
            //    +                                                               +      Timestamp
            //    |                                                               | 
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                                                               |
            //    .                                                               .
            //    .          RFC 1305 optional message extension fields           .
            //    .         Copy Originate Timestamp to this field if present     .
            //    .                                                               .
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |                          Key Identifier                       |     Dest. Address    |
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+
            //    |            Dest. Address          |       |     |Source & Destination addresses swap |
            //    +--------+--------+--------+--------+       v     +--------+--------+--------+--------+
            //    |                                                               |
            //    +                                                               +
            //    |                                                               |
            //    +                      Message Digest (128-bits)                +
            //    |                                                               |
            //    +                                                               +
            //    |                                                               |
            //    +--------+--------+--------+--------+             +--------+--------+--------+--------+

            // SNTP Packet format with all bits set to zero except the first byte.
            byte[] ntpData = new byte[48];

            // Set the first byte's bits to 00, 011,  and 011 (or, 0x1B).
            // This means the Leap Indicator is zero (no warning),
            // the Version Number is 3, and Protocol Mode is 3 (client).
            ntpData[0] = 0x1B;

            // Open the connection to the SNTP server.
            IPEndPoint serverEP = new IPEndPoint(Dns.GetHostEntry(server).AddressList[0], 123);
            // The socket uses the address family of the first resolved address.
            Socket serverS = new Socket(serverEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // The receive waits at most 3000 ms; after that Receive throws a SocketException.
            serverS.ReceiveTimeout = 3000;

            // Connect to the Time server.
            serverS.Connect(serverEP);

            // Send the data.
            serverS.Send(ntpData);

            // Read the response.
            serverS.Receive(ntpData);

            // Close the socket.
            serverS.Close();

            // o The transmit timestamp is 64 bits with an unsigned 32-bit integer part in
            //   the first four octets, network byte order (big-endian), and the 32-bit
            //   fractional part in the last four octets in the same order.

            const byte serverReplyTime = 40;

            // Get the seconds part.
            ulong intPart = (ulong)ntpData[serverReplyTime + 0] << 24 |
                            (ulong)ntpData[serverReplyTime + 1] << 16 |
                            (ulong)ntpData[serverReplyTime + 2] << 8 |
                            ntpData[serverReplyTime + 3];

            // Get the seconds fraction.
            ulong fractPart = (ulong)ntpData[serverReplyTime + 4] << 24 |
                              (ulong)ntpData[serverReplyTime + 5] << 16 |
                              (ulong)ntpData[serverReplyTime + 6] << 8 |
                              ntpData[serverReplyTime + 7];

            // Convert From big-endian to little-endian and to milliseconds.
            ulong milliseconds = intPart * 1000 + fractPart * 1000 / 0x100000000L;

            // **UTC** time
            DateTime utc = new DateTime(1900, 1, 1);
            // The NTP era starts at 1900-01-01 UTC. The fractional part scales by 1000/2^32, so a
            // fraction of 0x80000000 adds 500 ms.
            utc = utc.AddMilliseconds((long)milliseconds);

            // The DateTime built from 1900-01-01 has Unspecified kind, which ToLocalTime treats as
            // UTC.
            return utc.ToLocalTime();
        }

        public DateTime GetDateTimeAsUniversalTime(DateTime dtDateTime, string strPracticeTimeZone)
        {
            // The zone may be a Windows or an IANA id, since TZConvert accepts both. An unknown id
            // throws.
            TimeZoneInfo tzi = TimeZoneConverter.TZConvert.GetTimeZoneInfo(strPracticeTimeZone);
            // Kind is forced to Unspecified so that ConvertTimeToUtc treats the value as
            // wall-clock time in tzi and does not reject a Local or Utc kind. For example, 09:00
            // in a UTC+10 zone gives 23:00 UTC on the previous day.
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dtDateTime, DateTimeKind.Unspecified), tzi);
        }

        public DateTime GetDateTimeFromUniversalTime(DateTime dtDateTime, string strPracticeTimeZone)
        {
            TimeZoneInfo tzi = TimeZoneConverter.TZConvert.GetTimeZoneInfo(strPracticeTimeZone);
            // Kind is forced to Unspecified so that ConvertTimeFromUtc accepts values whose kind
            // was set to Local. For example, 23:00 UTC gives 09:00 the next day in a UTC+10 zone.
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dtDateTime, DateTimeKind.Unspecified), tzi);
        }
    }
}
