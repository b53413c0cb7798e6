/*
 * Builds licensed CalvoTia RP and HR objects for callers, and passes disposal and the tracing
 * client through to the base client in this part of the class.
 */
namespace JaltaLio.DataAccess.Database
{
    using Newtonsoft.Json;
    using JaltaLio.DataAccess.Database.Common;
    using JaltaLio.Tracing;
    using System.Net.Http;

    public partial class DataAccessClient : DataAccessBaseClient, IDataAccessClient
    {
        public CalvoTia.RP.Rpn GetCalvoTiaRpn()
        {
            // The license is set on the type before each new instance is made, so callers need no
            // separate setup step before calling this.
            CalvoTia.RP.Rpn.RpsSetLicenseInfo("YOUR-RPN-LICENSE-KEY", "YOUR-RPN-LICENSE-ID", "");
            return new CalvoTia.RP.Rpn() { ClearBknd = true, PictQuality = 5, UseOrigJpg = true };
        }

        public CalvoTia.HR.Hrn GetCalvoTiaHrn()
        {
            CalvoTia.HR.Hrn.HrsSetLicenseInfo("YOUR-HRN-LICENSE-KEY", "YOUR-HRN-LICENSE-ID", "Jaltalio");
            return new CalvoTia.HR.Hrn();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        ITracingClient IDataAccessClient.TracingClient => TracingClient;
    }
}
