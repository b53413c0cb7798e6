/*
 * Copies binary content held in database columns of many tables into a local storage client,
 * clearing each column as it goes, and then records the default storage location as upgraded. The
 * public entry point validates the setup and redirects the storage client's paths, runs one pass
 * per table column in a fixed order, flushes any pending custom batch, and finally writes the
 * paths back and sets the completion mark. Each per-table overload passes four delegates (list
 * ids, read bytes, look up storage id, clear column) to one generic row loop. Clinical multipage
 * documents use a separate loop that reads each file from disk, renders every page as a JPEG and
 * uploads the pages one by one. How each item is uploaded depends on public static fields shared
 * by every call, including a batch counter that persists between runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Data;
using System.IO;
using System.Data.SqlClient;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The UpgradeStorageExtensions class
    /// </summary>
    public static class UpgradeStorageExtensions
    {
        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="dateForPaths">The date for paths.</param>
        /// <param name="overrideOnlyIfNewer">The override only if newer.</param>
        /// <param name="version">The version.</param>
        /// <param name="lastModifiedTimeEnabled">if set to <c>true</c> [last modified time enabled].</param>
        /// <param name="lastModifiedTimeDays">The last modified time days.</param>
        public static void UpgradeStorage(this DataAccessClient client, CancellationTokenSource cancellationTokenSource = null, IProgress<UpgradeStorageProgress> progress = null, DateTime? dateForPaths = null, bool overrideOnlyIfNewer = false, string version = null, bool lastModifiedTimeEnabled = false, int lastModifiedTimeDays = 0)
        {
            // Validate is called with its default bCheckIfCompleted of true, so a location already
            // marked upgraded is refused before any setting is touched. It also sets InitialPath
            // and, when configured, InitialMirrorPath on the local storage client, which
            // storageUploadBatch and Complete read later.
            Validate(client);

            // These two options are only stored on the storage client here; no code in this class
            // reads them, so their effect depends on the storage client itself.
            client.StorageClient.DateForPaths = dateForPaths;
            client.StorageClient.OverrideOnlyIfNewer = overrideOnlyIfNewer;

            // UpgradeMiltipageStorage reads these two values for clinical document pages. With the
            // flag set and 30 days, the cutoff is midnight 30 days before today: a source file
            // written 10 days ago is uploaded, and one written 40 days ago is skipped for that
            // page.
            client.StorageClient.LastModifiedTimeEnabled = lastModifiedTimeEnabled;
            client.StorageClient.LastModifiedTimeDays = lastModifiedTimeDays;

            // The passes run one after another in this order. An exception from any pass,
            // including OperationCanceledException, ends the whole run before the batch flush and
            // Complete, so the location is not marked upgraded. Rows handled before the failure
            // keep whatever removeBytesById did to them.
            UpgradeStorage(client.PatientPhotos, cancellationTokenSource, progress);
            UpgradeStorage(client.BatchMessages, cancellationTokenSource, progress);
            UpgradeStorage(client.ClinicalDocuments, cancellationTokenSource, progress);
            UpgradeStorage(client.ClinicalInjectables, cancellationTokenSource, progress);
            UpgradeStorage(client.ClinicalLaserTreatments, cancellationTokenSource, progress);
            UpgradeStorage(client.DocumentHeaders, cancellationTokenSource, progress);
            UpgradeStorage(client.DocumentTemplates, cancellationTokenSource, progress);
            UpgradeStorage(client.Faxes, cancellationTokenSource, progress);
            UpgradeStorage(client.HL7MessageServerErrorMessages, cancellationTokenSource, progress);
            UpgradeStorage(client.HL7MessageServerProcessedMessages, cancellationTokenSource, progress);
            UpgradeStorage(client.HL7MessageServerQueueMessages, cancellationTokenSource, progress);
            UpgradeStorage(client.Images, cancellationTokenSource, progress);
            UpgradeStorage(client.IncomingCareSummaries, cancellationTokenSource, progress);
            UpgradeStorage(client.PatientEncounterNotes, cancellationTokenSource, progress);
            UpgradeStorage(client.PivotTables35, cancellationTokenSource, progress);
            UpgradeStorage(client.Reports35, cancellationTokenSource, progress);
            UpgradeStorage(client.RXOrderXmlRequests, cancellationTokenSource, progress);
            UpgradeStorage(client.Slides, cancellationTokenSource, progress);
            UpgradeStorage(client.SlideShows, cancellationTokenSource, progress);
            UpgradeStorage(client.SmsReceivedImages, cancellationTokenSource, progress);
            UpgradeStorage(client.UserKeyValuesPivotTables, cancellationTokenSource, progress);
            // Users is the only pass that receives version, which decides whether its second
            // column is moved.
            UpgradeStorage(client.Users, cancellationTokenSource, progress, version);

            // Hands the remaining uploads to CustomUploadBatch. With a batch size of 100 and 250
            // new uploads, storageUpload flushes at 100 and 200, and this call passes the last 50.
            // Nothing happens here when CustomUploadBatch is null.
            storageUploadBatch(client);

            // Runs only after every pass has returned. It writes the possibly suffixed paths back
            // to the default location and sets the completion mark, so a later UpgradeStorage call
            // fails in Validate with a warning.
            Complete(client);
        }

        /// <summary>
        /// Upgrades the storage system tables.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="version">The version.</param>
        public static void UpgradeStorageSystemTables(this DataAccessClient client, CancellationTokenSource cancellationTokenSource = null, IProgress<UpgradeStorageProgress> progress = null, string version = null)
        {
            // Unlike UpgradeStorage, this entry point does not call Validate, set storage options,
            // flush the custom batch or call Complete. It uploads into whatever InitialPath the
            // storage client already has and leaves CustomUploadBatchCount as it stands. It covers
            // six of the tables.
            UpgradeStorage(client.DocumentHeaders, cancellationTokenSource, progress);
            UpgradeStorage(client.DocumentTemplates, cancellationTokenSource, progress);
            UpgradeStorage(client.Images, cancellationTokenSource, progress);
            UpgradeStorage(client.PivotTables35, cancellationTokenSource, progress);
            UpgradeStorage(client.Reports35, cancellationTokenSource, progress);
            UpgradeStorage(client.Users, cancellationTokenSource, progress, version);
        }
        /// <summary>
        /// Validates the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="bCheckIfCompleted">if set to <c>true</c> [b check if completed].</param>
        /// <exception cref="JaltaLio.DataAccess.Database.UpgradeStorageWarningException">Can't upgrade storage. Storage already upgraded</exception>
        /// <exception cref="JaltaLio.DataAccess.Database.UpgradeStorageException">
        /// Can't upgrade storage. 'GlobalSettings.DefaultDocumentStorageLocationId' is not defined.
        /// or
        /// Can't upgrade storage. There are documents stored outside default storage location.
        /// or
        /// Can't upgrade storage. It is not of type 'LocalStorageClient'.
        /// or
        /// Can't upgrade storage. Default Server Directory for storage is not defined.
        /// </exception>
        private static void Validate(this DataAccessClient client, bool bCheckIfCompleted = true)
        {
            // This value is used twice: to refuse a repeated run when bCheckIfCompleted is true,
            // and to decide below whether the " 2" suffix is added to the paths.
            bool isStorageUpgraded = client.StorageLocations.IsUpgradeStorageAsCompleted();
            if (isStorageUpgraded && bCheckIfCompleted)
            {
                throw new UpgradeStorageWarningException("Can't upgrade storage. Storage already upgraded");
            }

            // A value of zero or less means no default location is configured, and the run stops
            // before anything is changed.
            int defaultStorageLocationId = client.StorageLocations.GetDefaultDocumentStorageLocationId();
            if (defaultStorageLocationId <= 0)
            {
                throw new UpgradeStorageException("Can't upgrade storage. 'GlobalSettings.DefaultDocumentStorageLocationId' is not defined.");
            }

            // Every pass uploads through the single storage client, which is pointed at the
            // default location only. A clinical document linked to another location therefore
            // stops the whole run.
            if (client.ClinicalDocuments.ExistsWithDifferentDocumentStorageLocationId(defaultStorageLocationId))
            {
                throw new UpgradeStorageException("Can't upgrade storage. There are documents stored outside default storage location.");
            }

            // The as cast returns null for any other storage client type, so only a
            // LocalStorageClient gets through. Complete and storageUploadBatch repeat the cast
            // without a null check and rely on this test having passed.
            var storageClient = client.StorageClient as JaltaLio.Storage.LocalStorageClient;
            if (storageClient == null)
            {
                throw new UpgradeStorageException("Can't upgrade storage. It is not of type 'LocalStorageClient'.");
            }

            // When no row is found, the paths are not changed, and InitialPath keeps whatever
            // value the storage client already had for the check at the end.
            DataRow storageLocationRow = client.StorageLocations.GetById(defaultStorageLocationId);
            if (storageLocationRow != null)
            {
                // Convert.ToString turns a DBNull column into an empty string, so a missing mirror
                // directory reaches the IsNullOrEmpty test below as "".
                string serverDirectory = Convert.ToString(storageLocationRow["ServerDirectory"]);
                string mirrorDirectory = Convert.ToString(storageLocationRow["MirrorDirectory"]);

                // When storage is not yet upgraded, the target is a sibling of the configured
                // directory. For example, a ServerDirectory of "D:\Store" gives an InitialPath of
                // "D:\Store 2". Through UpgradeStorage this point is reached only when storage is
                // not marked upgraded, so the suffix is added there.
                storageClient.InitialPath = serverDirectory;
                if (!isStorageUpgraded)
                {
                    storageClient.InitialPath += " 2";
                }

                // Without a mirror directory, InitialMirrorPath is left unchanged. Complete then
                // writes it back, turning null into an empty string.
                if (!string.IsNullOrEmpty(mirrorDirectory))
                {
                    storageClient.InitialMirrorPath = mirrorDirectory;
                    if (!isStorageUpgraded)
                    {
                        storageClient.InitialMirrorPath += " 2";
                    }
                }
            }

            // This error is raised when no location row was found and the storage client had no
            // initial path set beforehand.
            if (string.IsNullOrEmpty(storageClient.InitialPath))
            {
                throw new UpgradeStorageException("Can't upgrade storage. Default Server Directory for storage is not defined.");
            }
        }

        /// <summary>
        /// Completes the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        private static void Complete(this DataAccessClient client)
        {
            // Looks up the default location id again instead of reusing the one from Validate. It
            // is the same id unless the setting changed during the run.
            int defaultStorageLocationId = client.StorageLocations.GetDefaultDocumentStorageLocationId();

            // The cast is not checked here because Validate has already rejected every storage
            // client that is not a LocalStorageClient.
            var storageClient = client.StorageClient as JaltaLio.Storage.LocalStorageClient;
            string serverDirectory = storageClient.InitialPath;
            string mirrorDirectory = storageClient.InitialMirrorPath ?? "";

            // The location row is updated before the completion mark is set. If Update throws, the
            // mark stays unset and a later run is not refused.
            client.StorageLocations.Update(defaultStorageLocationId, serverDirectory, mirrorDirectory);
            client.StorageLocations.MarkUpgradeStorageAsCompleted();
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this PatientPhotos obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The table name only appears in progress messages. The StorageType tag goes to
            // storageUpload, where it is recorded with the storage id when the hash-checked path
            // is used.
            UpgradeStorage("PatientPhotos", StorageType.PatientPhotos,
                     obj.Client,
                     () => obj.GetAllIdsWithPhoto(),
                     (id) => obj.GetPhotoByPatientId(id),
                     (id) => obj.GetStorageIdByPatientId(id),
                     (id) => obj.DeletePhotoByPatientId(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this BatchMessages obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Same shape as every per-table pass: getAll must return a DataSet whose first table
            // has the row id in its first column.
            UpgradeStorage("BatchMessages", StorageType.BatchMessages,
                     obj.Client,
                     () => obj.GetAllIdsWithMessage(),
                     (id) => obj.GetMessageById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteMessageById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this ClinicalDocuments obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Covers clinical documents that are not multipage. Multipage ones are handled by the
            // file-based loop at the end of this method.
            UpgradeStorage("ClinicalDocuments", StorageType.ClinicalDocumentsFileStorageId,
                     obj.Client,
                     () => obj.GetAllNonMultipageIdsWithFilePath(),
                     (id) => obj.GetFileById(id),
                     (id) => obj.GetFileStorageIdById(id),
                     (id) => obj.DeleteFileById(id),
                     cancellationTokenSource, progress);

            // This pass has its own StorageType, so a document's annotation gets its own storage
            // id and its own records, apart from the file.
            UpgradeStorage("ClinicalDocuments", StorageType.ClinicalDocumentsAnnotationStorageId,
                     obj.Client,
                     () => obj.GetAllIdsWithAnnotationPath(),
                     (id) => obj.GetAnnotationById(id),
                     (id) => obj.GetAnnotationStorageIdById(id),
                     (id) => obj.DeleteAnnotationById(id),
                     cancellationTokenSource, progress);

            // Here getStorageIdById is called with a page id, not a document id, because the loop
            // creates or reuses a ClinicalDocumentsPages row for each page. DeleteFileById runs
            // once for each document after all its pages.
            UpgradeMiltipageStorage("ClinicalDocuments",
                     obj.Client,
                     () => obj.GetAllMultipageIdsWithFilePath(),
                     (id) => obj.GetFullFilePathById(id),
                     (id) => obj.Client.ClinicalDocumentsPages.GetPageStorageId(id),
                     (id) => obj.DeleteFileById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this ClinicalInjectables obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Single-column pass. The delegate names are used as they stand.
            UpgradeStorage("ClinicalInjectables", StorageType.ClinicalInjectables,
                     obj.Client,
                     () => obj.GetAllIdsWithInjectionSitesimage(),
                     (id) => obj.GetInjectionSitesImageById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteInjectionSitesImageById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this ClinicalLaserTreatments obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Single-column pass. The id list and the byte reader come from differently named
            // methods on ClinicalLaserTreatments.
            UpgradeStorage("ClinicalLaserTreatments", StorageType.ClinicalLaserTreatments,
                     obj.Client,
                     () => obj.GetAllIdsWithInjectionSitesImage(),
                     (id) => obj.GetLasertreatmentSitesImageById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteLasertreatmentSitesImageById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this DocumentHeaders obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            UpgradeStorage("DocumentHeaders", StorageType.DocumentHeaders,
                     obj.Client,
                     () => obj.GetAllIdsWithHeader(),
                     (id) => obj.GetHeaderById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteHeaderById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this DocumentTemplates obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // DocumentTemplates has four separate passes, so one template id can be uploaded up to
            // four times, each time under the storage id for that column.
            UpgradeStorage("DocumentTemplates", StorageType.DocumentTemplatesTemplateRtfStorageId,
                     obj.Client,
                     () => obj.GetAllIdsWithTemplateRtf(),
                     (id) => obj.GetTemplateRtfById(id),
                     (id) => obj.GetTemplateRtfStorageIdById(id),
                     (id) => obj.DeleteTemplateRtfById(id),
                     cancellationTokenSource, progress);

            // Each pass lists its ids separately, so a template appears only in the passes whose
            // listing method returns it.
            UpgradeStorage("DocumentTemplates", StorageType.DocumentTemplatesFileStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithFileName(),
                     (id) => obj.GetFileById(id),
                     (id) => obj.GetFileStorageIdById(id),
                     (id) => obj.DeleteFileNameById(id),
                     cancellationTokenSource, progress);

            // The annotation column of templates, moved under its own StorageType.
            UpgradeStorage("DocumentTemplates", StorageType.DocumentTemplatesAnnotationStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithAnnotation(),
                     (id) => obj.GetAnnotationById(id),
                     (id) => obj.GetAnnotationStorageIdById(id),
                     (id) => obj.DeleteAnnotationById(id),
                     cancellationTokenSource, progress);

            // The PDF column is the last template pass. It runs only after the other three
            // template passes have finished without an exception.
            UpgradeStorage("DocumentTemplates", StorageType.DocumentTemplatesTemplatePdfStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithTemplatePdf(),
                     (id) => obj.GetTemplatePdfById(id),
                     (id) => obj.GetTemplatePdfStorageIdById(id),
                     (id) => obj.DeleteTemplatePdfById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this Faxes obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The fax XML file column, moved in a single pass.
            UpgradeStorage("Faxes", StorageType.Faxes,
                     obj.Client,
                     () => obj.GetAllIdsWithXmlFileName(),
                     (id) => obj.GetXmlFileById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteXmlFileById(id),
                     cancellationTokenSource, progress);

        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this HL7MessageServerErrorMessages obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Three passes over HL7 error messages, one for each of the text, error and error text
            // columns, each with its own storage id lookup.
            UpgradeStorage("HL7MessageServerErrorMessages", StorageType.HL7MessageServerErrorMessagesTextStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithMessageText(),
                     (id) => obj.GetMessageTextById(id),
                     (id) => obj.GetMessageTextStorageIdById(id),
                     (id) => obj.DeleteMessageTextById(id),
                     cancellationTokenSource, progress);

            // Runs only after the message text pass has finished.
            UpgradeStorage("HL7MessageServerErrorMessages", StorageType.HL7MessageServerErrorMessagesErrorStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithMessageError(),
                     (id) => obj.GetMessageErrorById(id),
                     (id) => obj.GetMessageErrorStorageIdById(id),
                     (id) => obj.DeleteMessageErrorById(id),
                     cancellationTokenSource, progress);

            // The last of the three HL7 error passes.
            UpgradeStorage("HL7MessageServerErrorMessages", StorageType.HL7MessageServerErrorMessagesErrorTextStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithErrorText(),
                     (id) => obj.GetErrorTextById(id),
                     (id) => obj.GetErrorTextStorageIdById(id),
                     (id) => obj.DeleteErrorTextById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this HL7MessageServerProcessedMessages obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The processed messages have one text column, with a storage id looked up by row id.
            UpgradeStorage("HL7MessageServerProcessedMessages", StorageType.HL7MessageServerProcessedMessages,
                     obj.Client,
                     () => obj.GetAllIdsWithMessageText(),
                     (id) => obj.GetMessageTextById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteMessageTextById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this HL7MessageServerQueueMessages obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The queue messages are read through the "Text2" methods, used as they stand.
            UpgradeStorage("HL7MessageServerQueueMessages", StorageType.HL7MessageServerQueueMessages,
                     obj.Client,
                     () => obj.GetAllIdsWithMessageText2(),
                     (id) => obj.GetMessageText2ById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteMessageText2ById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this Images obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Images is also one of the passes run by UpgradeStorageSystemTables.
            UpgradeStorage("Images", StorageType.Images,
                     obj.Client,
                     () => obj.GetAllIdsWithImageData(),
                     (id) => obj.GetImageDataById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteImageDataById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this IncomingCareSummaries obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The incoming care summary files, moved in a single pass.
            UpgradeStorage("IncomingCareSummaries", StorageType.IncomingCareSummaries,
                     obj.Client,
                     () => obj.GetAllIdsWithFileName(),
                     (id) => obj.GetFileById(id),
                     (id) => obj.GetStorageIdById(id),
                     (id) => obj.DeleteFileById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this PatientEncounterNotes obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The encounter note RTF, moved in a single pass with its own storage id lookup.
            UpgradeStorage("PatientEncounterNotes", StorageType.PatientEncounterNotes,
                     obj.Client,
                     () => obj.GetAllIdsWithNoteRtf(),
                     (id) => obj.GetNoteRtfById(id),
                     (id) => obj.GetNoteRtfStorageIdById(id),
                     (id) => obj.DeleteNoteRtfById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this PivotTables35 obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Two passes, first the SQL text and then the table content, each with its own
            // StorageType.
            UpgradeStorage("PivotTables35", StorageType.PivotTables35SqlStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithPivotTableSql(),
                     (id) => obj.GetPivotTableSqlById(id),
                     (id) => obj.GetPivotTableSqlStorageIdById(id),
                     (id) => obj.DeletePivotTableSqlById(id),
                     cancellationTokenSource, progress);

            // Runs after the SQL pass. An exception in that pass means this one never starts.
            UpgradeStorage("PivotTables35", StorageType.PivotTables35StorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithPivotTable(),
                     (id) => obj.GetPivotTableById(id),
                     (id) => obj.GetPivotTableStorageIdById(id),
                     (id) => obj.DeletePivotTableById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this Reports35 obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Same two-pass layout as PivotTables35, with the report SQL moved before the report
            // content.
            UpgradeStorage("Reports35", StorageType.Reports35SqlStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithReportSql(),
                     (id) => obj.GetReportSqlById(id),
                     (id) => obj.GetReportSqlStorageIdById(id),
                     (id) => obj.DeleteReportSqlById(id),
                     cancellationTokenSource, progress);

            // The report content pass, run after the SQL pass.
            UpgradeStorage("Reports35", StorageType.Reports35StorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithReport(),
                     (id) => obj.GetReportById(id),
                     (id) => obj.GetReportStorageIdById(id),
                     (id) => obj.DeleteReportById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this RXOrderXmlRequests obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Three passes over RXOrderXmlRequests, for the XML content, the response text and the
            // error text, in that order.
            UpgradeStorage("RXOrderXmlRequests", StorageType.RXOrderXmlRequestsXmlContentStorageId,
                     obj.Client,
                     () => obj.GetAllIdsWithXmlContent(),
                     (id) => obj.GetXmlContentById(id),
                     (id) => obj.GetXmlContentStorageId(id),
                     (id) => obj.DeleteXmlContentById(id),
                     cancellationTokenSource, progress);

            // The response text pass.
            UpgradeStorage("RXOrderXmlRequests", StorageType.RXOrderXmlRequestsResponseTextStorageId,
                     obj.Client, 
                     () => obj.GetAllIdsWithResponseText(),
                     (id) => obj.GetResponseTextById(id),
                     (id) => obj.GetResponseTextStorageId(id),
                     (id) => obj.DeleteResponseTextById(id),
                     cancellationTokenSource, progress);

            // The error text pass.
            UpgradeStorage("RXOrderXmlRequests", StorageType.RXOrderXmlRequestsErrorTextStorageId,
                     obj.Client,
                     () => obj.GetAllIdsWithErrorText(),
                     (id) => obj.GetErrorTextById(id),
                     (id) => obj.GetErrorTextStorageId(id),
                     (id) => obj.DeleteErrorTextById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this Slides obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // GetAllIds lists every row, including rows with no slide content. In the generic loop
            // those rows are not uploaded, but removeBytesById still runs for them.
            UpgradeStorage("Slides", StorageType.Slides,
                     obj.Client,
                     () => obj.GetAllIds(),
                     (id) => obj.GetSlideById(id),
                     (id) => obj.GetSlideStorageIdById(id),
                     (id) => obj.DeleteSlideById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this SlideShows obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Lists every slide show id. The only column moved is the background image.
            UpgradeStorage("SlideShows", StorageType.SlideShows,
                     obj.Client,
                     () => obj.GetAllIds(),
                     (id) => obj.GetBGImageById(id),
                     (id) => obj.GetBGImageStorageIdById(id),
                     (id) => obj.DeleteBGImageById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this SmsReceivedImages obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Moves the content of received SMS images.
            UpgradeStorage("SmsReceivedImages", StorageType.SmsReceivedImages,
                     obj.Client,
                     () => obj.GetAllIdsWithContent(),
                     (id) => obj.GetContentById(id),
                     (id) => obj.GetContentStorageIdById(id),
                     (id) => obj.DeleteContentById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        private static void UpgradeStorage(this UserKeyValuesPivotTables obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // Lists every id, as Slides does, so rows with empty values reach removeBytesById
            // without an upload.
            UpgradeStorage("UserKeyValuesPivotTables", StorageType.UserKeyValuesPivotTables,
                     obj.Client,
                     () => obj.GetAllIds(),
                     (id) => obj.GetKeyValueById(id),
                     (id) => obj.GetKeyValueStorageIdById(id),
                     (id) => obj.DeleteKeyValueById(id),
                     cancellationTokenSource, progress);
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="version">The version.</param>
        private static void UpgradeStorage(this Users obj, CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress, string version)
        {
            // The signature pass runs whatever the version value is.
            UpgradeStorage("Users", StorageType.UsersSignatureStorageIdById,
                     obj.Client,
                     () => obj.GetAllIdsWithSignature(),
                     (id) => obj.GetSignatureById(id),
                     (id) => obj.GetSignatureStorageIdById(id),
                     (id) => obj.DeleteSignatureById(id),
                     cancellationTokenSource, progress);

            // The second pass needs a non-empty version that does not contain ".181.". For
            // example, null, "" and "5.181.2" skip it, while "5.182.0" runs it.
            if (version != null && version.Length > 0 && !version.Contains(".181."))
            {
                UpgradeStorage("Users", StorageType.UsersEmailNowSignatureStorageIdById,
                         obj.Client,
                         () => obj.GetAllIdsWithEmailNowSignature(),
                         (id) => obj.GetEmailNowSignatureById(id),
                         (id) => obj.GetEmailNowSignatureStorageIdById(id),
                         (id) => obj.DeleteEmailNowSignatureById(id),
                         cancellationTokenSource, progress);
            }
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="storageType">Type of the storage.</param>
        /// <param name="client">The client.</param>
        /// <param name="getAll">All.</param>
        /// <param name="getBytesById">The get bytes by identifier.</param>
        /// <param name="getStorageIdById">The get storage identifier by identifier.</param>
        /// <param name="removeBytesById">The remove bytes by identifier.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        /// <exception cref="System.OperationCanceledException">
        /// </exception>
        private static void UpgradeStorage(string table, StorageType storageType,
            DataAccessClient client, Func<DataSet> getAll, Func<int, byte[]> getBytesById, Func<int, int> getStorageIdById, Action<int> removeBytesById,
            CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // The catch only rethrows with throw;, so any exception reaches the caller unchanged,
            // with its original stack trace.
            try
            {
                // Cancellation is only checked before the pass, before each row and after the
                // loop. A row already being uploaded finishes before the request takes effect.
                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }
                if (progress != null)
                {
                    // The start and finish messages report 0 of 0, so a listener cannot take their
                    // counts as row counts.
                    progress.Report(new UpgradeStorageProgress { CurrentProgress = 0, TotalProgress = 0, Message = $"Upgrade storage for {table} starting ..." });
                }

                // getAll is called once, and the rows it returns are all that this pass handles. A
                // null DataSet or one with no tables skips the loop but still reports completion.
                DataSet dataSet = getAll();
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    int nProgress = 0;
                    // Progress is reported before each row is handled, so three rows report 0, 1
                    // and 2 of 3. The count never reaches 3 of 3 before the completion message.
                    int nTotalProgress = dataSet.Tables[0].Rows.Count;
                    foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                    {
                        if (cancellationTokenSource?.IsCancellationRequested == true)
                        {
                            throw new OperationCanceledException(cancellationTokenSource.Token);
                        }
                        if (progress != null)
                        {
                            progress.Report(new UpgradeStorageProgress { CurrentProgress = nProgress, TotalProgress = nTotalProgress, Message = string.Format("Upgrade storage for {0} running, bytes {1} of {2}", table, nProgress, nTotalProgress) });
                        }
                        // The first column must hold the id. Convert.ToInt32 throws on DBNull,
                        // which ends the pass. An id of zero or less is skipped entirely, with no
                        // upload and no removal.
                        int nId = Convert.ToInt32(dataRow[0]);
                        if (nId > 0)
                        {
                            // The upload happens before the removal. If the upload throws, the
                            // column of that row is left as it was.
                            byte[] bytes = getBytesById(nId);
                            if (bytes != null && bytes.Length > 0)
                            {
                                // The storage id is looked up only for rows that have content, so
                                // empty rows create no storage records.
                                int nStorageId = getStorageIdById(nId);
                                storageUpload(client, nStorageId, bytes, storageType, nId);
                            }
                            // This runs for every positive id, whether or not anything was
                            // uploaded, so empty values are cleared as well.
                            removeBytesById(nId);
                        }
                        nProgress++;
                    }
                }

                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }
                if (progress != null)
                {
                    progress.Report(new UpgradeStorageProgress { CurrentProgress = 0, TotalProgress = 0, Message = $"Upgrade storage for {table} completed" });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Upgrades the storage.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="client">The client.</param>
        /// <param name="getAll">All.</param>
        /// <param name="getFileById">The get file by identifier.</param>
        /// <param name="getStorageIdById">The get storage identifier by identifier.</param>
        /// <param name="removeBytesById">The remove bytes by identifier.</param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="progress">The progress.</param>
        /// <exception cref="System.OperationCanceledException"></exception>
        private static void UpgradeMiltipageStorage(string table,
            DataAccessClient client, Func<DataSet> getAll, Func<int, string> getFileById, Func<int, int> getStorageIdById, Action<int> removeBytesById,
            CancellationTokenSource cancellationTokenSource, IProgress<UpgradeStorageProgress> progress)
        {
            // As in the generic loop, the catch only rethrows, and exceptions reach the caller
            // unchanged.
            try
            {
                if (cancellationTokenSource?.IsCancellationRequested == true)
                {
                    throw new OperationCanceledException(cancellationTokenSource.Token);
                }
                if (progress != null)
                {
                    progress.Report(new UpgradeStorageProgress { CurrentProgress = 0, TotalProgress = 0, Message = $"Upgrade storage for {table} starting ..." });
                }

                // getAll must return document ids in the first column. getFileById turns each id
                // into a full file path on disk.
                DataSet dataSet = getAll();
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    int nProgress = 0;
                    int nTotalProgress = dataSet.Tables[0].Rows.Count;

                    // One imaging instance is shared by every document in this pass and disposed
                    // when the loop ends, even when an exception leaves it.
                    using (GdPicture12.GdPictureImaging gdPictureImaging = new GdPicture12.GdPictureImaging())
                    {
                        foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                        {
                            if (cancellationTokenSource?.IsCancellationRequested == true)
                            {
                                throw new OperationCanceledException(cancellationTokenSource.Token);
                            }
                            if (progress != null)
                            {
                                progress.Report(new UpgradeStorageProgress { CurrentProgress = nProgress, TotalProgress = nTotalProgress, Message = string.Format("Upgrade storage for {0} running, bytes {1} of {2}", table, nProgress, nTotalProgress) });
                            }

                            // Ids of zero or less are skipped without any page work or removal, as
                            // in the generic loop.
                            int nId = Convert.ToInt32(dataRow[0]);
                            if (nId > 0)
                            {
                                int nPages = 0;
                                // Documents with an empty path or a file that does not exist on
                                // disk skip all page work, but removeBytesById still runs for them
                                // below.
                                string file = getFileById(nId);
                                if (file != null && file.Length > 0 && File.Exists(file))
                                {
                                    // A zero image id makes the code fall back to GdViewer, both
                                    // to count pages here and to render each page later. A nonzero
                                    // id is read as a TIFF.
                                    int imageId = gdPictureImaging.CreateGdPictureImageFromFile(file);
                                    if (imageId == 0)
                                    {
                                        using (GdPicture12.GdViewer viewer = new GdPicture12.GdViewer())
                                        {
                                            viewer.DisplayFromFile(file);
                                            nPages = viewer.PageCount;
                                            // A zero page count is raised to 1, so every document
                                            // that reaches here gets at least one page record.
                                            if (nPages == 0)
                                            {
                                                nPages = 1;
                                            }
                                            viewer.Clear();
                                        }
                                    }
                                    else
                                    {
                                        nPages = gdPictureImaging.TiffGetPageCount(imageId);
                                        if (nPages == 0)
                                        {
                                            nPages = 1;
                                        }
                                    }

                                    // The server date, without its time, is used unless the
                                    // document details give a DocumentDate. Either value is stored
                                    // with every page record.
                                    DateTime date = client.JaltaLioClock.GetServerDateTime().Date;
                                    // Every page is stored with the "jpg" extension, because each
                                    // page is either an existing JPEG or is rendered to JPEG
                                    // below.
                                    string ext = "jpg";

                                    DataRow dataRowDocument = client.ClinicalDocuments.GetDetailsById(nId);
                                    if (dataRowDocument != null)
                                    {
                                        date = Convert.ToDateTime(dataRowDocument["DocumentDate"]);
                                    }

                                    // Called once per document with the page count just computed,
                                    // before any page is looked up, so the lookups in the loop see
                                    // its result.
                                    client.ClinicalDocumentsPages.DeleteByClinicalDocumentIdAndPage(nId, nPages);

                                    // Pages are numbered from 1, matching the page numbers given
                                    // to DisplayPage and SelectPage below.
                                    for (int nPage = 1; nPage <= nPages; nPage++)
                                    {
                                        // A result below 1 means no page row exists yet, so one is
                                        // inserted. Otherwise the existing row is reused and its
                                        // extension is set to jpg.
                                        int nPageId = client.ClinicalDocumentsPages.GetIdByClinicalDocumentIdAndPage(nId, nPage);
                                        if (nPageId < 1)
                                        {
                                            nPageId = client.ClinicalDocumentsPages.Insert(nId, nPage, date, ext);
                                        }
                                        else
                                        {
                                            client.ClinicalDocuments.UpdatePages(nId, nPage);
                                            client.ClinicalDocumentsPages.UpdateExtensionById(nPageId, ext);
                                        }

                                        // The storage id comes from the page row, so each page has
                                        // its own storage location, apart from the document.
                                        int nPageStorageId = getStorageIdById(nPageId);

                                        // Builds the name of an already rendered JPEG:
                                        // "C:\d\a.tif" for page 1 gives "C:\d\a_orig1.jpg".
                                        // Replace changes every ".tif" it finds, and a path with
                                        // none stays unchanged.
                                        string filejpg = file.Replace(".tif", "_orig" + nPage.ToString() + ".jpg");
                                        // A rendered JPEG is only used for single-page documents.
                                        // Documents with more than one page always have each page
                                        // rendered again from the source file.
                                        if (File.Exists(filejpg) && nPages <= 1)
                                        {
                                            if (client.StorageClient.LastModifiedTimeEnabled)
                                            {
                                                // The cutoff is midnight, LastModifiedTimeDays days
                                                // before today. Only files written after that moment
                                                // are uploaded, and older pages are skipped without
                                                // an upload.
                                                if (File.GetLastWriteTime(filejpg) > DateTime.Today.AddDays(-client.StorageClient.LastModifiedTimeDays))
                                                {
                                                    byte[] bytes = File.ReadAllBytes(filejpg);
                                                    storageUpload(client, nPageStorageId, bytes, StorageType.ClinicalDocumentsPages, nPageId);
                                                    // The page's storage ids are recorded only after the
                                                    // upload, in CustomUploadDatabase.
                                                    client.Storage.UpdateStoragePageIds(CustomUploadDatabase, nId, ext, nPage, date, nPageStorageId);
                                                }
                                            }
                                            else
                                            {
                                                // Without the date filter, every existing
                                                // single-page JPEG is uploaded.
                                                byte[] bytes = File.ReadAllBytes(filejpg);
                                                storageUpload(client, nPageStorageId, bytes, StorageType.ClinicalDocumentsPages, nPageId);
                                                client.Storage.UpdateStoragePageIds(CustomUploadDatabase, nId, ext, nPage, date, nPageStorageId);
                                            }
                                        }
                                        else
                                        {
                                            if (client.StorageClient.LastModifiedTimeEnabled)
                                            {
                                                // The age test uses the source document file, not
                                                // the JPEG, because on this path the page is
                                                // rendered from the source file.
                                                if (File.GetLastWriteTime(file) > DateTime.Today.AddDays(-client.StorageClient.LastModifiedTimeDays))
                                                {
                                                    // GetTempFileName creates an empty file with a
                                                    // unique name, and the rendered page is written over
                                                    // it.
                                                    string fileTmp = Path.GetTempFileName();
                                                    // A zero image id means the file was opened with
                                                    // GdViewer, so the page is shown and saved at JPEG
                                                    // quality 100. Otherwise the TIFF page is selected
                                                    // and saved directly.
                                                    if (imageId == 0)
                                                    {
                                                        using (GdPicture12.GdViewer viewer = new GdPicture12.GdViewer())
                                                        {
                                                            viewer.DisplayFromFile(file);
                                                            viewer.DisplayPage(nPage);
                                                            viewer.SaveDocumentToJPEG(fileTmp, 100);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        gdPictureImaging.SelectPage(imageId, nPage);
                                                        gdPictureImaging.SaveAsJPEG(imageId, fileTmp);
                                                    }
                                                    // The temporary file is read back into memory and
                                                    // then deleted after the upload and the id update.
                                                    byte[] bytes = File.ReadAllBytes(fileTmp);
                                                    storageUpload(client, nPageStorageId, bytes, StorageType.ClinicalDocumentsPages, nPageId);
                                                    client.Storage.UpdateStoragePageIds(CustomUploadDatabase, nId, ext, nPage, date, nPageStorageId);
                                                    File.Delete(fileTmp);
                                                }
                                            }
                                            else
                                            {
                                                // The same rendering as above, without the date
                                                // filter, so every page is converted and uploaded.
                                                string fileTmp = Path.GetTempFileName();
                                                if (imageId == 0)
                                                {
                                                    using (GdPicture12.GdViewer viewer = new GdPicture12.GdViewer())
                                                    {
                                                        viewer.DisplayFromFile(file);
                                                        viewer.DisplayPage(nPage);
                                                        viewer.SaveDocumentToJPEG(fileTmp, 100);
                                                    }
                                                }
                                                else
                                                {
                                                    gdPictureImaging.SelectPage(imageId, nPage);
                                                    gdPictureImaging.SaveAsJPEG(imageId, fileTmp);
                                                }
                                                // The rendered bytes go through storageUpload with
                                                // the page id as the record id.
                                                byte[] bytes = File.ReadAllBytes(fileTmp);
                                                storageUpload(client, nPageStorageId, bytes, StorageType.ClinicalDocumentsPages, nPageId);
                                                client.Storage.UpdateStoragePageIds(CustomUploadDatabase, nId, ext, nPage, date, nPageStorageId);
                                                File.Delete(fileTmp);
                                            }
                                        }
                                    }

                                    // The image is released once all of the document's pages are
                                    // done. This also runs when the image id is zero.
                                    gdPictureImaging.ReleaseGdPictureImage(imageId);
                                }
                                // This runs for every positive id, even when the file was missing
                                // and no page was produced.
                                removeBytesById(nId);
                            }
                            nProgress++;
                        }

                        // Unlike the generic loop, the final check and the completion message sit
                        // inside the DataSet test. A null or empty DataSet reports only the start
                        // message.
                        if (cancellationTokenSource?.IsCancellationRequested == true)
                        {
                            throw new OperationCanceledException(cancellationTokenSource.Token);
                        }
                        if (progress != null)
                        {
                            progress.Report(new UpgradeStorageProgress { CurrentProgress = 0, TotalProgress = 0, Message = $"Upgrade storage for {table} completed" });
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Storages the upload.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="nStorageId">The n storage identifier.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="storageType">Type of the storage.</param>
        /// <param name="nRecordId">The n record identifier.</param>
        private static void storageUpload(DataAccessClient client, int nStorageId, byte[] bytes, StorageType storageType, int nRecordId)
        {
            // DefaultUpload starts as true. In that mode each item is simply uploaded to its
            // storage id, with no hash check, no id records and no batch counting.
            if (DefaultUpload)
            {
                client.Storage.Upload(nStorageId, bytes);
                return;
            }

            bool bNotExists = true;

            // The path and extension already registered for the storage id are used both for the
            // hash lookup and for the records written below.
            string path = client.Storage.GetPathById(nStorageId);
            string ext = client.Storage.GetExtensionById(nStorageId);

            // When the hash of the new bytes matches the hash stored for the same path, the upload
            // is skipped and only the id records are refreshed.
            string hash = client.Storage.GetHash(bytes);
            string hashExists = client.Storage.GetHashByPath(CustomUploadDatabase, path);

            if (hash == hashExists)
            {
                bNotExists = false;

                client.Storage.UpdateStorageIds(CustomUploadDatabase, nStorageId, storageType, nRecordId);
                client.Storage.UpdateStorage(CustomUploadDatabase, nStorageId, path, ext);
            }

            // For new content, the local upload and the custom callback are independent: both,
            // either or neither may run, and the hash is recorded in every case.
            if (bNotExists)
            {
                if (LocalUpload)
                {
                    client.Storage.Upload(nStorageId, bytes);
                }

                if (CustomUpload != null)
                {
                    CustomUpload(path, bytes);
                }

                // The hash is stored by path before the id records, so a later item with the same
                // bytes at this path takes the skip branch.
                client.Storage.UpdateHashByPath(CustomUploadDatabase, path, hash);

                client.Storage.UpdateStorageIds(CustomUploadDatabase, nStorageId, storageType, nRecordId);
                client.Storage.UpdateStorage(CustomUploadDatabase, nStorageId, path, ext);

                // Only newly written items are counted. With the default size of 100, the
                // hundredth new item triggers a flush, and the counter carries over across passes
                // and calls.
                CustomUploadBatchCount++;
                if (CustomUploadBatchCount >= CustomUploadBatchSize)
                {
                    storageUploadBatch(client);
                }
            }
        }

        /// <summary>
        /// Storages the upload batch.
        /// </summary>
        /// <param name="client">The client.</param>
        private static void storageUploadBatch(DataAccessClient client)
        {
            // The flush gives the callback the local storage root and the number of items since
            // the last flush, then resets the counter to zero.
            if (CustomUploadBatch != null)
            {
                // The cast is not checked here. It relies on the storage client being a
                // LocalStorageClient, as Validate requires.
                var storageClient = client.StorageClient as JaltaLio.Storage.LocalStorageClient;
                CustomUploadBatch(storageClient.InitialPath, CustomUploadBatchCount);
                CustomUploadBatchCount = 0;
            }
        }


        /// <summary>
        /// The default upload
        /// </summary>
        public static bool DefaultUpload = true;
        /// <summary>
        /// The local upload
        /// </summary>
        public static bool LocalUpload = true;
        /// <summary>
        /// The custom upload
        /// </summary>
        public static CustomUploadDelegate CustomUpload = null;
        /// <summary>
        /// The custom upload batch
        /// </summary>
        public static CustomUploadBatchDelegate CustomUploadBatch = null;
        /// <summary>
        /// The custom upload database
        /// </summary>
        public static string CustomUploadDatabase = null;
        /// <summary>
        /// The custom upload batch size
        /// </summary>
        public static int CustomUploadBatchSize = 100;
        /// <summary>
        /// The custom upload batch count
        /// </summary>
        public static int CustomUploadBatchCount = 0;

        /// <summary>
        /// The static constructor runs once, before the first use of any member of this class, so
        /// the license is registered before UpgradeMiltipageStorage creates any GdPicture object.
        /// </summary>
        static UpgradeStorageExtensions()
        {
            // The license manager is created here and is not kept after the constructor ends; only
            // the registration call is made on it.
            GdPicture12.LicenseManager licenseManager = new GdPicture12.LicenseManager();
            licenseManager.RegisterKEY("YOUR_GDPICTURE_LICENSE_KEY");
        }
    }
}
