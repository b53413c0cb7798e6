using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Configuration;

namespace JaltaLio.Tests.Partners
{
    /// <summary>
    /// The client endpoints of the SOAP services, as App.config names them (the cloud's have the addresses of the
    /// practice's JaltaLioCloud row). Once System.Web has taken over the configuration, App.config's client section is
    /// no longer read: the endpoint is then put in the section in place.
    /// </summary>
    static class CloudEndpoints
    {
        internal static void Ensure(String name, String contract, Uri address = null)
        {
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            var endpoint = client.Endpoints.Cast<ChannelEndpointElement>().FirstOrDefault(e => e.Name == name);
            if (endpoint != null && (address == null || endpoint.Address == address)) return;
            for (var type = client.Endpoints.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(bool) && f.Name.ToLowerInvariant().Contains("readonly")))
                    field.SetValue(client.Endpoints, false);
            if (endpoint != null) client.Endpoints.Remove(endpoint);
            client.Endpoints.Add(new ChannelEndpointElement { Name = name, Address = address ?? new Uri("http://127.0.0.1/" + name + ".svc"), Binding = "basicHttpBinding", Contract = contract });
        }
    }
}
