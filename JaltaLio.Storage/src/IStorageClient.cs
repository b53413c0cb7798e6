/*
 * Declares the storage operations callers use without depending on where files live: each
 * operation takes a request object naming a path and returns a response object. Multipart uploads
 * use an id returned by UploadPartInitiate in later UploadPart calls and end with
 * UploadPartComplete or UploadPartAbort. Thumbnails are addressed by the original's path plus
 * width and height. The properties carry settings an implementation may read, such as
 * OverrideOnlyIfNewer.
 */
using System;

namespace JaltaLio.Storage
{
    public interface IStorageClient
    {
        DateTime? DateForPaths { get; set; }

        bool OverrideOnlyIfNewer { get; set; }

        bool LastModifiedTimeEnabled { get; set; }
        int LastModifiedTimeDays { get; set; }

        string GetBackupsPath();
        string GetDatabaseScriptsPath();
        string GetBaseDatabasePath(string baseDatabase);
        string GetPracticePath();

        void ChangeTo(string practice);

        UploadResponse Upload(UploadRequest request);

        /// <summary>
        /// Call order is initiate once, upload parts by number, then complete or abort, passing the
        /// same path and id each time.
        /// </summary>
        UploadPartInitiateResponse UploadPartInitiate(UploadPartInitiateRequest request);
        UploadPartResponse UploadPart(UploadPartRequest request);
        UploadPartAbortResponse UploadPartAbort(UploadPartAbortRequest request);
        UploadPartCompleteResponse UploadPartComplete(UploadPartCompleteRequest request);

        DownloadResponse Download(DownloadRequest request);
        CreateImageThumbnailResponse CreateImageThumbnail(CreateImageThumbnailRequest request);
        DownloadImageThumbnailResponse DownloadImageThumbnail(DownloadImageThumbnailRequest request);

        CopyResponse Copy(CopyRequest request);
        RotateImageResponse Rotate(RotateImageRequest request);

        RemoveResponse Remove(RemoveRequest request);

        GetSizeResponse GetSize(GetSizeRequest request);
        GetThumbnailSizeResponse GetThumbnailSize(GetThumbnailSizeRequest request);

        GetListResponse GetList(GetListRequest request);

        GetVersionsResponse GetVersions(GetVersionsRequest request);
        GetVersionResponse GetVersion(GetVersionRequest request);

        ExistsResponse Exists(ExistsRequest request);

        GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request);
        GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request, bool upload);
    }
}
