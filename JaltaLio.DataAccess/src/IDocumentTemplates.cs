/*
 * Declares access to document templates. Lookups map a template id to the storage ids of its RTF,
 * file, annotation, HTML and PDF forms, and queries build email notification content for a
 * template, patient and appointment. Writes insert templates one at a time or from a DataTable,
 * update their fields, type and sync flags, and add a template to a patient's documents. Insert
 * sets the current template tracing parameter, and the id-keyed updates name their id parameter in
 * an attribute.
 */
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDocumentTemplates : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The HTML email body comes back as a DataRow, not a string.
        /// </summary>
        DataRow GetEmailBodyHTML(int nDocumentTemplateId);
        /// <summary>
        /// Each of these five lookups returns an int storage id for one form of the template's
        /// content.
        /// </summary>
        int GetTemplateRtfStorageIdById(int nDocumentTemplateId);
        int GetFileStorageIdById(int nDocumentTemplateId);
        int GetAnnotationStorageIdById(int nDocumentTemplateId);
        int GetHTMLStorageIdById(int nDocumentTemplateId);
        int GetTemplatePdfStorageIdById(int nDocumentTemplateId);
        /// <summary>
        /// The RTF notification comes back as a string, while its HTML counterpart returns a
        /// DataRow.
        /// </summary>
        string GetTemplateRtfEmailNotification(int nDocumentTemplateId, int nPatientId, int nApptId);
        DataRow GetTemplateHtmlEmailNotification(int nDocumentTemplateId, int nPatientId, int nApptId);

        [TracingParameterSet(TracingParameter.CurrentDocumentTemplateId)]
        int Insert(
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
            bool bPageLandSacape
        );
        /// <summary>
        /// Takes a practice string and a whole DataTable of templates, returns no id and has no
        /// tracing attribute.
        /// </summary>
        void InsertFromList(
            string strPractice,
            DataTable dtTemplate
        );
        /// <summary>
        /// Insert takes nTemplateType but Update does not; the type is changed through
        /// UpdateTemplateType instead.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentTemplateId, "nDocumentTemplateID")]
        void Update(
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
            bool bPageLandSacape
        );
        [TracingParameterReplace(TracingParameter.CurrentDocumentTemplateId, "nDocumentTemplateID")]
        void UpdateTemplateType(
            int nDocumentTemplateID,
            int nTemplateType
        );
        /// <summary>
        /// The attribute spells nDocumentTemplateId with a lower-case d, which matches this
        /// parameter and not the ID spelling used by Update.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentTemplateId, "nDocumentTemplateId")]
        void UpdateUploadedToMyJaltaLio(
            int nDocumentTemplateId
        );
        /// <summary>
        /// Sets both sync flags for a single template.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentTemplateId, "nDocumentTemplateId")]
        void UpdateSyncToMyJaltaLio(
            int nDocumentTemplateId,
            bool bSyncToMyPN,
            bool bSyncToMyPNRequired
        );
        /// <summary>
        /// The email fields describe the message. strPatComCommunications and strPatComSubject go
        /// with the bAddToPatientCommunications flag, and strGmailEmailId is a separate string.
        /// </summary>
        void AddToPatientDocuments(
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
            string strGmailEmailId
        );
    }
}
