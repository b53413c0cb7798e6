// Stands for Microsoft.Graph 4.x (which restores here only with a wrong Graph.Core): the mail records that the
// Microsoft mailbox sends, with the members its callers set.
using System;
using System.Collections.Generic;
using System.Net;

namespace Microsoft.Graph
{
    public class Entity
    {
        public string Id { get; set; }
        public string ODataType { get; set; }
    }

    public class User : Entity
    {
        public string UserPrincipalName { get; set; }
        public string Mail { get; set; }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
    }

    public class Recipient
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public enum BodyType { Text = 0, Html = 1 }

    public class ItemBody
    {
        public string Content { get; set; }
        public BodyType? ContentType { get; set; }
    }

    public class Attachment : Entity
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public bool? IsInline { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public byte[] ContentBytes { get; set; }
        public string ContentId { get; set; }
    }

    /// <summary>
    /// A plain list in this stub, whereas the library's page type also carries a request for the
    /// next page of attachments.
    /// </summary>
    public class MessageAttachmentsCollectionPage : List<Attachment> { }

    public class Message : Entity
    {
        public Recipient From { get; set; }
        public IEnumerable<Recipient> ToRecipients { get; set; }
        public IEnumerable<Recipient> CcRecipients { get; set; }
        public IEnumerable<Recipient> BccRecipients { get; set; }
        public string Subject { get; set; }
        public ItemBody Body { get; set; }
        public MessageAttachmentsCollectionPage Attachments { get; set; }
    }

    public enum AttachmentType { File = 0, Item = 1, Reference = 2 }

    public class AttachmentItem
    {
        public AttachmentType? AttachmentType { get; set; }
        public long? Size { get; set; }
        public string ContentType { get; set; }
        public string ContentId { get; set; }
        public string Name { get; set; }
        public bool? IsInline { get; set; }
    }

    public class UploadSession
    {
        public string UploadUrl { get; set; }
        public DateTimeOffset? ExpirationDateTime { get; set; }
    }

    public class UploadResult<T>
    {
        public T ItemResponse { get; set; }
        /// <summary>
        /// Success here depends only on ItemResponse, whereas the library's UploadResult also
        /// counts a returned Location as a success.
        /// </summary>
        public bool UploadSucceeded => ItemResponse != null;
    }

    public class ServiceException : Exception
    {
        public ServiceException(string message, HttpStatusCode statusCode) : base(message) { StatusCode = statusCode; }
        public HttpStatusCode StatusCode { get; }
    }
}
