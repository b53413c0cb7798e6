// Stands for AWSSDK.CloudFormation (not served for AWSSDK.Core 3.7): the client's DeleteStack, on the
// served AWSSDK.Core request and response types. The account's stacks are files in a local folder,
// the setting "CloudFormationFolder" (app setting or environment variable), else
// <temp>/jaltalio-stubs/cloudformation: <StackName>.json, a JSON object with at least "StackStatus".
// Like the service, deleting a stack marks it DELETE_COMPLETE, and deleting an unknown stack does nothing.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using Amazon.CloudFormation.Model;
using Newtonsoft.Json.Linq;

namespace Amazon.CloudFormation
{
    public class AmazonCloudFormationClient : IDisposable
    {
        private readonly string folder = ConfigurationManager.AppSettings["CloudFormationFolder"] ?? Environment.GetEnvironmentVariable("CloudFormationFolder")
            ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "cloudformation");

        public DeleteStackResponse DeleteStack(DeleteStackRequest request)
        {
            string file = Path.Combine(folder, request.StackName + ".json");
            if (File.Exists(file))
            {
                JObject stack = JObject.Parse(File.ReadAllText(file));
                stack["StackStatus"] = "DELETE_COMPLETE";
                stack["DeletionTime"] = DateTime.UtcNow;
                File.WriteAllText(file, stack.ToString());
            }
            return new DeleteStackResponse { HttpStatusCode = HttpStatusCode.OK };
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.CloudFormation.Model
{
    public class DeleteStackRequest : Amazon.Runtime.AmazonWebServiceRequest
    {
        public string StackName { get; set; }
    }

    public class DeleteStackResponse : Amazon.Runtime.AmazonWebServiceResponse
    {
    }
}
