/*
 * Files clinical documents for practice t016j8 and moves their bytes through the client's storage.
 * Inserting a document returns a row with its ids or an error. The file itself is uploaded
 * separately under the returned StorageId. Lookups by document id then lead back to that storage
 * and to the patient.
 */
using System;
using JaltaLio.DataAccess.Database;
using Xunit;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    public class DocumentJobTests : PracticeJobTest
    {
        public DocumentJobTests() : base("t016j8") { }

        [Fact]
        public void PatientDocumentIsStoredAndFetchedBack()
        {
            // Patient 7 is not inserted first; the document is filed for the id anyway.
            var row = client.ClinicalDocuments.Insert(7, "PDF Document", "DOCUMENTS", "scan.pdf", DateTime.Now, 0);
            // Any bytes will do; the download below must return them unchanged.
            var bytes = new byte[] { 37, 80, 68, 70, 45 };
            client.Storage.Upload(Convert.ToInt32(row["StorageId"]), bytes);

            var documentId = Convert.ToInt32(row["CDocumentId"]);
            var storageId = client.ClinicalDocuments.GetFileStorageIdById(documentId);
            Assert.Equal(Convert.ToInt32(row["StorageId"]), storageId);
            Assert.Equal(bytes, client.Storage.Download(storageId));
            Assert.Equal(7, client.ClinicalDocuments.GetPatientIdById(documentId));
            // The stored path keeps the extension of the file name given at insert.
            Assert.StartsWith("ClinicalDocuments/File/", client.Storage.GetPathById(storageId));
            Assert.EndsWith(".pdf", client.Storage.GetPathById(storageId));
        }

        [Fact]
        public void UnknownTypeFilesNoDocumentAndStorageNeedsAStoredPath()
        {
            var row = client.ClinicalDocuments.Insert(7, "Fax", "DOCUMENTS", "fax", DateTime.Now, 0);
            // An unknown type gives back an error row instead of throwing: CDocumentId -1 and
            // StorageId 0.
            Assert.Equal("Invalid document type Fax!", row["Error"]);
            Assert.Equal(-1, Convert.ToInt32(row["CDocumentId"]));
            Assert.Equal(0, Convert.ToInt32(row["StorageId"]));

            Assert.Throws<ArgumentException>(() => client.Storage.Download(0));
            // Assert.Throws needs exactly Exception: storage 99 has no stored path.
            Assert.Throws<Exception>(() => client.Storage.Upload(99, new byte[1]));
        }
    }
}
