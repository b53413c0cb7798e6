using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Configuration;

namespace JaltaLio.Tests.Partners
{
    /// <summary>
    /// The client endpoints of the cloud's SOAP services, as App.config names them (their addresses are the practice's
    /// JaltaLioCloud row's). Once System.Web has taken over the configuration, App.config's client section is no longer
    /// read: the endpoint is then added to the section in place.
    /// </summary>
    static class CloudEndpoints
    {
        internal static void Ensure(String name, String contract)
        {
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            if (client.Endpoints.Cast<ChannelEndpointElement>().Any(e => e.Name == name)) return;
            for (var type = client.Endpoints.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(bool) && f.Name.ToLowerInvariant().Contains("readonly")))
                    field.SetValue(client.Endpoints, false);
            client.Endpoints.Add(new ChannelEndpointElement { Name = name, Address = new Uri("http://127.0.0.1/" + name + ".svc"), Binding = "basicHttpBinding", Contract = contract });
        }
    }
}
