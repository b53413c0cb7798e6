/*
 * Wraps the document-template operations of a remote service. Each method packs its arguments into
 * a name-keyed dictionary and hands it to the inherited Client, together with a route under
 * DocumentTemplates and an HTTP verb. Replies come back as a DataSet, a DataRow, a string or an
 * int. Get, the three notification and email-body reads, and AddToPatientDocuments leave the cache
 * alone. Every other method calls ClearCache("DocumentTemplates") once its request returns. That
 * key is the same string Get passes to GetDataSetByName.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class DocumentTemplates : DataAccessObject, IDocumentTemplates
    {
        #region IDataAccessObject Implementation

        /// <summary>
        /// Reads the whole template list by the name DocumentTemplates, which is the same string
        /// the other methods pass to ClearCache.
        /// </summary>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("DocumentTemplates");
        }

        /// <summary>
        /// Fills a template for one patient and appointment through a GET, and
        /// Execute&lt;string&gt; turns the reply into a string. All three ids are int, so swapping
        /// nPatientId and nApptId at a call site still compiles; only the key names tell them
        /// apart.
        /// </summary>
        public string GetTemplateRtfEmailNotification(int nDocumentTemplateId, int nPatientId, int nApptId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
                { "nPatientId", nPatientId},
                { "nApptId", nApptId}
            };

            return this.Client.Execute<string>(@"DocumentTemplates/GetTemplateRtfEmailNotification", "GET", dic);
        }

        /// <summary>
        /// Takes the same three ids as GetTemplateRtfEmailNotification but asks a different route.
        /// GetDataRow returns a single row here instead of a string, and no cache key is cleared
        /// afterwards.
        /// </summary>
        public DataRow GetTemplateHtmlEmailNotification(int nDocumentTemplateId, int nPatientId, int nApptId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
                { "nPatientId", nPatientId},
                { "nApptId", nApptId}
            };

            return this.Client.GetDataRow(@"DocumentTemplates/GetTemplateHtmlEmailNotification", "GET", dic);
        }

        /// <summary>
        /// Looks up by template id alone. The trailing comma in the initializer is legal C# and
        /// adds no entry.
        /// </summary>
        public DataRow GetEmailBodyHTML(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            return this.Client.GetDataRow(@"DocumentTemplates/GetEmailBodyHTML", "GET", dic);
        }

        /// <summary>
        /// Reads one storage id as an int and then clears the DocumentTemplates key. The four
        /// storage-id lookups below follow the same three steps with only the route changed; for
        /// example, GetHTMLStorageIdById asks DocumentTemplates/GetHTMLStorageIdById.
        /// </summary>
        public int GetTemplateRtfStorageIdById(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            var result = this.Client.Execute<int>(@"DocumentTemplates/GetTemplateRtfStorageIdById", "GET", dic);

            // The clear runs only after Execute returns, so if Execute throws, the exception
            // leaves the method before the cache is touched. The ?. skips the clear entirely when
            // CacheClient is null.
            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        public int GetFileStorageIdById(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            var result = this.Client.Execute<int>(@"DocumentTemplates/GetFileStorageIdById", "GET", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        public int GetAnnotationStorageIdById(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            var result = this.Client.Execute<int>(@"DocumentTemplates/GetAnnotationStorageIdById", "GET", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        public int GetHTMLStorageIdById(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            var result = this.Client.Execute<int>(@"DocumentTemplates/GetHTMLStorageIdById", "GET", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        public int GetTemplatePdfStorageIdById(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            var result = this.Client.Execute<int>(@"DocumentTemplates/GetTemplatePdfStorageIdById", "GET", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        /// <summary>
        /// Creates a template with a POST to the bare DocumentTemplates route and returns the int
        /// that Execute&lt;int&gt; yields. The parameter names, bPageLandSacape and strPrinterTry
        /// included, are repeated letter for letter as dictionary keys.
        /// </summary>
        public int Insert(
            int nTemplateType,
            string strTemplateName,
            string strDisplayName,
            string strDocumentType,
            string strTabValue,
            bool bDisabled,
            int nLightningMethod,
            int nObjectType,
            bool bUseDocumentHeader,
            string strScanDocumentType,
            int nDocumentHeaderId,
            string strPrinterName,
            string strPrinterTry,
            string strPaperName,
            int iPageWidth,
            int iPageHeight,
            bool bPageLandSacape)
        {
            // Each key must be distinct. Collection-initializer entries go through Dictionary.Add,
            // which throws ArgumentException on a repeated key at run time, not at compile time.
            var dic = new Dictionary<string, object>
            {
                { "nTemplateType", nTemplateType},
                { "strTemplateName", strTemplateName},
                { "strDisplayName", strDisplayName},
                { "strDocumentType", strDocumentType},
                { "strTabValue", strTabValue},
                { "bDisabled", bDisabled},
                { "nLightningMethod", nLightningMethod},
                { "nObjectType", nObjectType},
                { "bUseDocumentHeader", bUseDocumentHeader},
                { "strScanDocumentType", strScanDocumentType},
                { "nDocumentHeaderId", nDocumentHeaderId},
                { "strPrinterName", strPrinterName},
                { "strPrinterTry", strPrinterTry},
                { "strPaperName", strPaperName},
                { "iPageWidth", iPageWidth},
                { "iPageHeight", iPageHeight},
                { "bPageLandSacape", bPageLandSacape}
            };

            // The result is held in a local until the clear has run. If Execute fails, nothing is
            // returned and nothing is cleared.
            var result = this.Client.Execute<int>(@"DocumentTemplates", "POST", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");

            return result;
        }

        /// <summary>
        /// Posts a practice name and a whole DataTable to the same route and verb as Insert; the
        /// two calls differ only in their dictionary keys. The int produced by Execute&lt;int&gt;
        /// is not returned to the caller.
        /// </summary>
        public void InsertFromList(string strPractice, DataTable dtTemplate)
        {
            var dic = new Dictionary<string, object>
            {
                { "strPractice", strPractice },
                { "dtTemplate", dtTemplate }
            };

            this.Client.Execute<int>(@"DocumentTemplates", "POST", dic);

            // This clears the cache key "DocumentTemplates", so the list that Get returns is
            // invalidated by this call.
            this.Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Rewrites the editable fields of one template with a PUT. nTemplateType is not in this
        /// dictionary, so changing the type goes through UpdateTemplateType instead.
        /// </summary>
        public void Update(
            int nDocumentTemplateID,
            string strTemplateName,
            string strDisplayName,
            string strDocumentType,
            string strTabValue,
            bool bDisabled,
            int nLightningMethod,
            int nObjectType,
            bool bUseDocumentHeader,
            string strScanDocumentType,
            int nDocumentHeaderId,
            string strPrinterName,
            string strPrinterTry,
            string strPaperName,
            int iPageWidth,
            int iPageHeight,
            bool bPageLandSacape)
        {
            // The id is keyed nDocumentTemplateID with a capital ID, as in UpdateTemplateType,
            // while the read and sync methods use nDocumentTemplateId. String keys compare
            // case-sensitively by default, so this exact spelling is what Execute receives.
            var dic = new Dictionary<string, object>
            {
                { "strTemplateName", strTemplateName},
                { "strDisplayName", strDisplayName},
                { "strDocumentType", strDocumentType},
                { "strTabValue", strTabValue},
                { "bDisabled", bDisabled},
                { "nLightningMethod", nLightningMethod},
                { "nObjectType", nObjectType},
                { "bUseDocumentHeader", bUseDocumentHeader},
                { "strScanDocumentType", strScanDocumentType},
                { "nDocumentHeaderId", nDocumentHeaderId},
                { "nDocumentTemplateID", nDocumentTemplateID},
                { "strPrinterName", strPrinterName},
                { "strPrinterTry", strPrinterTry},
                { "strPaperName", strPaperName},
                { "iPageWidth", iPageWidth},
                { "iPageHeight", iPageHeight},
                { "bPageLandSacape", bPageLandSacape}
            };

            // The non-generic Execute is used, so no reply value is read.
            this.Client.Execute("DocumentTemplates", "PUT", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Changes only the template type. Together with Update, it covers the fields that Insert
        /// sets in one call.
        /// </summary>
        public void UpdateTemplateType(int nDocumentTemplateID, int nTemplateType)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateID", nDocumentTemplateID},
                { "nTemplateType", nTemplateType}
            };

            this.Client.Execute("DocumentTemplates/UpdateTemplateType", "PUT", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Passes nothing but the id, so what gets marked is decided by the route alone.
        /// </summary>
        public void UpdateUploadedToMyJaltaLio(int nDocumentTemplateId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
            };

            this.Client.Execute("DocumentTemplates/UpdateUploadedToMyJaltaLio", "PUT", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Both sync flags travel in every call. There is no overload that passes one without the
        /// other.
        /// </summary>
        public void UpdateSyncToMyJaltaLio(int nDocumentTemplateId, bool bSyncToMyPN, bool bSyncToMyPNRequired)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
                { "bSyncToMyPN", bSyncToMyPN},
                { "bSyncToMyPNRequired", bSyncToMyPNRequired}
            };

            this.Client.Execute("DocumentTemplates/UpdateSyncToMyJaltaLio", "PUT", dic);

            this.Client.CacheClient?.ClearCache("DocumentTemplates");
        }

        /// <summary>
        /// Records a filled template against a patient with a PUT. One dictionary carries the email
        /// details, the patient-communication flag with its text and subject, and strGmailEmailId.
        /// </summary>
        public void AddToPatientDocuments(
                        int nDocumentTemplateId,
                        int nPatientId,
                        int nApptId,
                        string strPatientEmail,
                        string strEmailDisplayName,
                        string strEmailFrom,
                        string strEmailSubject,
                        bool bAddToPatientCommunications,
                        string strPatComCommunications,
                        string strPatComSubject,
                        string strGmailEmailId)
        {
            var dic = new Dictionary<string, object>
            {
                { "nDocumentTemplateId", nDocumentTemplateId},
                { "nPatientId", nPatientId},
                { "nApptId", nApptId},
                { "strPatientEmail", strPatientEmail},
                { "strEmailDisplayName", strEmailDisplayName},
                { "strEmailFrom", strEmailFrom},
                { "strEmailSubject", strEmailSubject},
                { "bAddToPatientCommunications", bAddToPatientCommunications},
                { "strPatComCommunications", strPatComCommunications},
                { "strPatComSubject", strPatComSubject},
                { "strGmailEmailId", strGmailEmailId}
            };

            // No ClearCache follows this call, so the DocumentTemplates cache key is left as it
            // was.
            this.Client.Execute("DocumentTemplates/AddToPatientDocuments", "PUT", dic);
        }

        #endregion
    }
}
