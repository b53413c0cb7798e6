// Stands for AWSSDK.SimpleSystemsManagement (only its 4.x is served, which clashes with AWSSDK.Core
// 3.7): the client's GetParameter and GetParameterAsync, on the served AWSSDK.Core request, response
// and error types. The parameters are files in a local folder, the setting
// "SimpleSystemsManagementFolder" (app setting or environment variable), else
// <temp>/jaltalio-stubs/ssm: a parameter named "/a/b" is the file a/b there, holding its value.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.SimpleSystemsManagement.Model;

namespace Amazon.SimpleSystemsManagement
{
    public class AmazonSimpleSystemsManagementClient : IDisposable
    {
        private readonly string folder = ConfigurationManager.AppSettings["SimpleSystemsManagementFolder"] ?? Environment.GetEnvironmentVariable("SimpleSystemsManagementFolder")
            ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "ssm");

        public AmazonSimpleSystemsManagementClient()
        {
        }

        // The parameters are the same in every region.
        public AmazonSimpleSystemsManagementClient(RegionEndpoint region)
        {
        }

        public Task<GetParameterResponse> GetParameterAsync(GetParameterRequest request, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(GetParameter(request));
        }

        public GetParameterResponse GetParameter(GetParameterRequest request)
        {
            string file = Path.Combine(folder, request.Name.TrimStart('/'));
            if (!File.Exists(file))
            {
                throw new ParameterNotFoundException("Parameter " + request.Name + " not found.");
            }
            return new GetParameterResponse
            {
                Parameter = new Parameter { Name = request.Name, Value = File.ReadAllText(file).TrimEnd('\r', '\n') },
                HttpStatusCode = HttpStatusCode.OK
            };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.SimpleSystemsManagement.Model
{
    public class GetParameterRequest : AmazonWebServiceRequest
    {
        public string Name { get; set; }
        public bool WithDecryption { get; set; }
    }

    public class GetParameterResponse : AmazonWebServiceResponse
    {
        public Parameter Parameter { get; set; }
    }

    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ParameterNotFoundException : AmazonServiceException
    {
        public ParameterNotFoundException(string message)
            : base(message, null, ErrorType.Sender, "ParameterNotFound", null, HttpStatusCode.BadRequest)
        {
        }
    }
}
