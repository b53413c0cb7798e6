/*
 * Integer codes naming each category of stored content, such as photos, faxes, HL7 messages and
 * user signatures. Numbering starts at 1, so default(StorageType), which is zero, matches no
 * member and Enum.IsDefined reports it as undefined.
 */
namespace JaltaLio.DataAccess.Database
{
    public enum StorageType : int
    {
        PatientPhotos = 1,
        BatchMessages = 2,
        ClinicalDocumentsFileStorageId = 3,
        ClinicalDocumentsAnnotationStorageId = 4,
        ClinicalDocumentsPages = 5,
        ClinicalInjectables = 6,
        ClinicalLaserTreatments = 7,
        DocumentHeaders = 8,
        DocumentTemplatesTemplateRtfStorageId = 9,
        DocumentTemplatesFileStorageIdById = 10,
        DocumentTemplatesAnnotationStorageIdById = 11,
        DocumentTemplatesTemplatePdfStorageIdById = 12,
        Faxes = 13,
        /// <summary>
        /// The three HL7MessageServerErrorMessages codes 14, 15 and 16 sit together; every number
        /// is explicit, so reordering lines changes no value.
        /// </summary>
        HL7MessageServerErrorMessagesTextStorageIdById = 14,
        HL7MessageServerErrorMessagesErrorStorageIdById = 15,
        HL7MessageServerErrorMessagesErrorTextStorageIdById = 16,
        HL7MessageServerProcessedMessages = 17,
        HL7MessageServerQueueMessages = 18,
        Images = 19,
        IncomingCareSummaries = 20,
        PatientEncounterNotes = 21,
        PivotTables35SqlStorageIdById = 22,
        PivotTables35StorageIdById = 23,
        Reports35SqlStorageIdById = 24,
        Reports35StorageIdById = 25,
        RXOrderXmlRequestsXmlContentStorageId = 26,
        RXOrderXmlRequestsResponseTextStorageId = 27,
        RXOrderXmlRequestsErrorTextStorageId = 28,
        Slides = 29,
        SlideShows = 30,
        SmsReceivedImages = 31,
        UserKeyValuesPivotTables = 32,
        /// <summary>
        /// Codes run from 1 to 34 with no gaps, so a new member would take 35.
        /// </summary>
        UsersSignatureStorageIdById = 33,
        UsersEmailNowSignatureStorageIdById = 34,
    }
}
