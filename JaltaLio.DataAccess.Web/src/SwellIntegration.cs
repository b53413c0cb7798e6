/*
 * Wraps remote Swell integration calls: each method sends one request through the inherited Client
 * to a route under "SwellIntegration/", tagged WebExecuteType.BLL. Reads use GET with no inputs,
 * while changes use POST. Apart from Client, the class keeps no state of its own.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class SwellIntegration : DataAccessObject, ISwellIntegration
    {
		public bool IsConnected ()
		{
		    return Client.Execute<bool>("SwellIntegration/IsConnected", "GET", null, WebExecuteType.BLL);
		}

		public bool Connect(string ApiToken)
		{
		    // The dictionary key carries the parameter name as the request input name.
		    var inputs = new Dictionary<string, object> { ["ApiToken"] = ApiToken};
		    return Client.Execute<bool>("SwellIntegration/Connect", "POST", inputs, WebExecuteType.BLL);
		}

		public void SetConnected (bool Connected)
		{
		    var inputs = new Dictionary<string, object> {["Connected"] = Connected};
		    Client.Execute("SwellIntegration/SetConnected", "POST", inputs, WebExecuteType.BLL);
		}

		public string GetApiToken ()
		{
            return Client.Execute<string>("SwellIntegration/GetApiToken", "GET", null, WebExecuteType.BLL);
		}

        public void SyncData()
        {
            // The call asks for a string result, but the method returns nothing to its caller.
            Client.Execute<string>("SwellIntegration/SyncData", "POST", null, WebExecuteType.BLL);
        }

        public string GetSSOToken()
        {
            return Client.Execute<string>("SwellIntegration/GetSSOToken", "GET", null, WebExecuteType.BLL);
        }
    }
}
