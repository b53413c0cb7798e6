/*
 * Stores, lists and versions files in one Amazon S3 bucket and keeps resized thumbnails next to
 * them. Most operations open their own AmazonS3Client, turn the caller path into an object key
 * through getFullPath or GetHL7Path, make one or a few S3 calls and wrap the result in a response
 * object. The key prefix is shared instance state: ChangeTo sets the practice folder, and every
 * later relative path goes under it. Thumbnails are separate objects named after the source key
 * plus width, height and extension. They are made on first request through Images, and Upload,
 * multipart complete or abort, Rotate and Remove delete them so they get rebuilt from the new
 * content. Listing and version queries keep requesting pages until S3 reports no truncation.
 */
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace JaltaLio.Storage
{
  /// <summary>
  /// Instances are stateful: BucketName and PrefixKeyBase must be set before use, and ChangeTo
  /// changes the prefix for every later call on the same instance.
  /// </summary>
  public class AmazonStorageClient : IStorageClient
  {
    private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    public string BucketName;
    /// <summary>
    /// Template for the practice prefix; ChangeTo fills in its "{practice}" placeholder.
    /// </summary>
    public string PrefixKeyBase;
    /// <summary>
    /// Current practice prefix, prepended by getFullPath. It stays unset until ChangeTo runs or it
    /// is assigned directly, and concatenating an unset value just yields the bare path.
    /// </summary>
    public string PrefixKey;
    public string PrefixBackupsKey = "backups/";
    public string PrefixDatabaseScriptsKey = "database_scripts/";
    public string PrefixBaseDatabasesKey = "base_databases/";
    public string PrefixHL7Key = "hl7/";
    /// <summary>
    /// Marker that makes a path absolute from the bucket root, so getFullPath does not add the
    /// practice prefix.
    /// </summary>
    public string PrefixRoot = ">";
    public DateTime? DateForPaths { get; set; }
    public bool OverrideOnlyIfNewer { get; set; }
    public bool LastModifiedTimeEnabled { get; set; }
    public int LastModifiedTimeDays { get; set; }

    /// <summary>
    /// S3 part numbers start at 1, so the checksum at index i becomes part i+1. For example
    /// ["e1","e2"] gives parts 1 and 2, so the array must be in upload order.
    /// </summary>
    private List<PartETag> getPartETags(string[] strCheckSums)
    {
      List<PartETag> lstPartETags = new List<PartETag>();
      for (int i = 0; i < strCheckSums.Length; i++)
      {
        PartETag partETag = new PartETag { ETag = strCheckSums[i], PartNumber = i + 1 };
        lstPartETags.Add(partETag);
      }
      return lstPartETags;
    }

    /// <summary>
    /// A path starting with the root marker has every marker occurrence removed and is used as is:
    /// "&gt;backups/x" becomes "backups/x". Any other path is appended to PrefixKey: with
    /// "practices/main/", "a.jpg" becomes "practices/main/a.jpg".
    /// </summary>
    private string getFullPath(string strPath)
    {
      if (strPath.StartsWith(this.PrefixRoot))
        return strPath.Replace(this.PrefixRoot, "");

      return PrefixKey + strPath;
    }

    private string getFullThumbnailPath(string path, int width, int height)
    {
      var fullPath = getFullPath(path);
      // Uses the extension of the full key, so "practices/main/a.jpg" at 100 by 80 becomes
      // "practices/main/a.jpg_100_80.jpg". A key without an extension gets no suffix after the
      // height.
      return $"{fullPath}_{width}_{height}{Path.GetExtension(fullPath)}";
    }

    private int getPartsFromETag(string eTag)
    {
      int iParts = 1;
      string[] strParts = eTag.Split('-');
      if (strParts.Length > 1)
      {
        int iValue = 0;
        if (Int32.TryParse(strParts[1], out iValue))
          iParts = iValue;
      }
      return iParts;
    }

    /// <summary>
    /// Downloads the source image, resizes it, stores the result under the thumbnail key and
    /// returns the bytes, so callers can serve it without another GET.
    /// </summary>
    private byte[] createThumbnail(AmazonS3Client client, string path, int width, int height)
    {
      GetObjectRequest getRequest = new GetObjectRequest
      {
        BucketName = this.BucketName,
        Key = getFullPath(path)
      };

      try
      {
        using (GetObjectResponse getResponse = client.GetObject(getRequest))
        using (Stream s = getResponse.ResponseStream)
        using (MemoryStream ms = new MemoryStream())
        {
          // The whole object is buffered because the Images helpers take byte arrays, not streams.
          s.CopyTo(ms);
          try
          {
            byte[] thumbnail = Images.CreateImageThumbnail(ms.ToArray(), width, height);
            using (var msPut = new MemoryStream(thumbnail))
            {
              PutObjectRequest putRequest = new PutObjectRequest
              {
                BucketName = this.BucketName,
                Key = getFullThumbnailPath(path, width, height),
                InputStream = msPut
              };
              client.PutObject(putRequest);
              return thumbnail;
            }
          }
          catch (Exception ex)
          {
            logger.Error(ex, "Error creating image thumbnail: path {0} width {1} height {2}", path, width, height);
            // Rethrows to the outer handler, which may swap the exception for a patient photo
            // message.
            throw;
          }
        }
      }
      catch (Exception)
      {
        // Any failure under a key containing "PatientPhotos/" (download, resize or upload)
        // surfaces with this fixed message instead of the original exception; failures for other
        // paths are rethrown unchanged.
        if (path.Contains("PatientPhotos/"))
        {
          throw new Exception("The patient photo is missing");
        }

        throw;
      }

    }

    /// <summary>
    /// Lists keys under the full path plus "_" to find every cached size for this file; only keys of
    /// the form "&lt;key&gt;_&lt;width&gt;_&lt;height&gt;&lt;extension&gt;" are deleted. A single
    /// ListObjects call returns at most one page, so only that page is deleted.
    /// </summary>
    private void deleteThumbnailsPath(AmazonS3Client client, string path)
    {
      // Delete all thumbnail pictures
      ListObjectsRequest requestListObjects = new ListObjectsRequest
      {
        BucketName = this.BucketName,
        Prefix = getFullPath(path) + "_",
      };

      ListObjectsResponse responseListObjects = client.ListObjects(requestListObjects);
      foreach (S3Object obj in responseListObjects.S3Objects)
      {
        // Strips the listed prefix and keeps only "<digits>_<digits><extension>". For source
        // "a.jpg", "a.jpg_100_80.jpg" is deleted, while "a.jpg_backup" or "a.jpg_100_80.png" are
        // left alone.
        if (!System.Text.RegularExpressions.Regex.IsMatch(obj.Key.Substring(requestListObjects.Prefix.Length),
          @"^\d+_\d+" + System.Text.RegularExpressions.Regex.Escape(Path.GetExtension(getFullPath(path))) + "$"))
          continue;
        DeleteObjectRequest requestDelete = new DeleteObjectRequest
        {
          BucketName = this.BucketName,
          Key = obj.Key
        };
        client.DeleteObject(requestDelete);
      }
    }

    public string GetBackupsPath()
    {
      // The root marker keeps getFullPath from adding the practice prefix, so backups sit at
      // bucket level and are shared across practices.
      return PrefixRoot + PrefixBackupsKey;
    }

    public string GetDatabaseScriptsPath()
    {
      return PrefixRoot + PrefixDatabaseScriptsKey;
    }

    public string GetBaseDatabasePath(string baseDatabase)
    {
      return PrefixRoot + PrefixBaseDatabasesKey + baseDatabase;
    }

    public string GetPracticePath()
    {
      return this.PrefixKey;
    }

    public void ChangeTo(string practice)
    {
      // The practice is lowercased before substitution: "Main" with base "practices/{practice}/"
      // gives "practices/main/".
      this.PrefixKey = PrefixKeyBase.Replace("{practice}", practice.ToLower());
    }

    /// <summary>
    /// Same root-marker rule as getFullPath, but relative paths go under the fixed "hl7/" prefix
    /// and do not depend on the current practice.
    /// </summary>
    public string GetHL7Path(string strPath)
    {
      if (strPath.StartsWith(this.PrefixRoot))
        return strPath.Replace(this.PrefixRoot, "");

      return PrefixHL7Key + strPath;
    }

    /// <summary>
    /// Sends the whole payload in one PUT from memory. For HL7 requests the object key comes from
    /// GetHL7Path instead of the practice path.
    /// </summary>
    public UploadResponse Upload(UploadRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        using (var ms = new MemoryStream(request.Bytes))
        {
          PutObjectRequest putRequest = new PutObjectRequest
          {
            BucketName = this.BucketName,
            Key = request.StorageFolder == StorageFolder.HL7
              ? GetHL7Path(request.Path)
              : getFullPath(request.Path),
            InputStream = ms,
          };
          client.PutObject(putRequest);
          // Cached thumbnails of the replaced content are removed so the next thumbnail request
          // rebuilds them from the new bytes.
          deleteThumbnailsPath(client, request.Path);

          return new UploadResponse();
        }
      }
    }

    /// <summary>
    /// First step of a multipart upload. The returned UploadId must be passed, together with the
    /// same Path, to UploadPart and then to either UploadPartComplete or UploadPartAbort.
    /// </summary>
    public UploadPartInitiateResponse UploadPartInitiate(UploadPartInitiateRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        InitiateMultipartUploadRequest initRequest = new InitiateMultipartUploadRequest
        {
          BucketName = this.BucketName,
          Key = getFullPath(request.Path),
        };

        InitiateMultipartUploadResponse initResponse = client.InitiateMultipartUpload(initRequest);

        return new UploadPartInitiateResponse { UploadId = initResponse.UploadId };
      }
    }

    /// <summary>
    /// Sends one part from memory and returns its ETag as CheckSum. The caller must collect these
    /// in part order for UploadPartComplete.
    /// </summary>
    public UploadPartResponse UploadPart(UploadPartRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        using (var ms = new MemoryStream(request.PartBytes))
        {
          Amazon.S3.Model.UploadPartRequest uploadRequest = new Amazon.S3.Model.UploadPartRequest
          {
            BucketName = this.BucketName,
            Key = getFullPath(request.Path),
            UploadId = request.UploadId,
            PartNumber = request.PartNumber,
            PartSize = request.PartBytes.Length,
            InputStream = ms,
            IsLastPart = request.IsLastPart,
          };

          Amazon.S3.Model.UploadPartResponse response = client.UploadPart(uploadRequest);

          return new UploadPartResponse { CheckSum = response.ETag };
        }
      }

    }

    /// <summary>
    /// Discards the parts already sent under this UploadId, then clears thumbnails for the path.
    /// </summary>
    public UploadPartAbortResponse UploadPartAbort(UploadPartAbortRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        // abort the transfer and remove temporal files
        AbortMultipartUploadRequest abortRequest = new AbortMultipartUploadRequest
        {
          BucketName = this.BucketName,
          Key = getFullPath(request.Path),
          UploadId = request.UploadId,
        };
        client.AbortMultipartUpload(abortRequest);

        deleteThumbnailsPath(client, request.Path);

        return new UploadPartAbortResponse();
      }
    }

    /// <summary>
    /// The order of request.CheckSums decides part numbers through getPartETags, so it must match
    /// the PartNumber values used in UploadPart.
    /// </summary>
    public UploadPartCompleteResponse UploadPartComplete(UploadPartCompleteRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        CompleteMultipartUploadRequest CompleteRequest = new CompleteMultipartUploadRequest
        {
          BucketName = this.BucketName,
          Key = getFullPath(request.Path),
          UploadId = request.UploadId,
          PartETags = getPartETags(request.CheckSums),
        };
        client.CompleteMultipartUpload(CompleteRequest);

        deleteThumbnailsPath(client, request.Path);

        return new UploadPartCompleteResponse();
      }
    }

    /// <summary>
    /// With a caller stream the content is copied into it and Bytes stays unset; otherwise the
    /// content is buffered and returned in Bytes. The caller's stream is not disposed or rewound
    /// here.
    /// </summary>
    public DownloadResponse Download(DownloadRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        GetObjectRequest getRequest = new GetObjectRequest
        {
          BucketName = this.BucketName,
          Key = (request.StorageFolder == StorageFolder.HL7
                ? GetHL7Path(request.Path)
                : getFullPath(request.Path)),
        };

        using (GetObjectResponse getResponse = client.GetObject(getRequest))
        using (Stream s = getResponse.ResponseStream)
        {
          DownloadResponse response = new DownloadResponse();
          if (request.Stream != null)
          {
            // copy directly to out stream
            s.CopyTo(request.Stream);
          }
          else
          {
            // convert the response in a byte array
            using (MemoryStream ms = new MemoryStream())
            {
              s.CopyTo(ms);
              response.Bytes = ms.ToArray();
            }
          }
          return response;
        }
      }
    }

    public CreateImageThumbnailResponse CreateImageThumbnail(CreateImageThumbnailRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        var thumbnailPath = getFullThumbnailPath(
          request.Path,
          request.Width,
          request.Height);

        // thumbnailPath is already a full key, so the root marker keeps getFullPath from adding
        // PrefixKey a second time when checking for it.
        if (!Exists(">" + thumbnailPath))
        {
          createThumbnail(client, request.Path, request.Width, request.Height);
        }

        // The returned path is the full bucket key, not one relative to the practice.
        return new CreateImageThumbnailResponse { Path = thumbnailPath };
      }
    }

    /// <summary>
    /// Serves the cached thumbnail if it is there. On a 404 it builds the thumbnail once and serves
    /// the new bytes the same way, to the caller's stream or in Bytes. Other S3 errors are
    /// rethrown.
    /// </summary>
    public DownloadImageThumbnailResponse DownloadImageThumbnail(DownloadImageThumbnailRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        try
        {
          GetObjectRequest getRequest = new GetObjectRequest
          {
            BucketName = this.BucketName,
            Key = getFullThumbnailPath(
              request.Path,
              request.Width,
              request.Height
              )
          };

          using (GetObjectResponse getResponse = client.GetObject(getRequest))
          using (Stream s = getResponse.ResponseStream)
          {

            DownloadImageThumbnailResponse response = new DownloadImageThumbnailResponse();
            if (request.Stream != null)
            {
              // copy directly to out stream
              s.CopyTo(request.Stream);
            }
            else
            {
              // convert the response in a byte array
              using (MemoryStream ms = new MemoryStream())
              {
                s.CopyTo(ms);
                response.Bytes = ms.ToArray();
              }
            }
            return response;
          }
        }
        catch (AmazonS3Exception ex)
        {
          // Not found, create the thumbnail
          if (ex.StatusCode == HttpStatusCode.NotFound)
          {
            byte[] thumbnail = createThumbnail(client, request.Path, request.Width, request.Height);
            DownloadImageThumbnailResponse response = new DownloadImageThumbnailResponse();
            if (request.Stream != null)
            {
              using (var ms = new MemoryStream(thumbnail))
              {
                ms.CopyTo(request.Stream);
              }
            }
            else
            {
              response.Bytes = thumbnail;
            }

            return response;
          }

          throw;
        }
      }
    }

    public CopyResponse Copy(CopyRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        // Copies within the same bucket. SourceVersion can name an older version, for example one
        // found by GetVersion, to restore it over the target.
        CopyObjectRequest copyObjectRequest = new CopyObjectRequest
        {
          SourceBucket = this.BucketName,
          SourceKey = getFullPath(request.SourcePath),
          SourceVersionId = request.SourceVersion,
          DestinationBucket = this.BucketName,
          DestinationKey = getFullPath(request.TargetPath),
        };

        client.CopyObject(copyObjectRequest);

        return new CopyResponse();
      }
    }

    /// <summary>
    /// Overwrites the image in place with a rotated JPEG re-encoding, then drops thumbnails that
    /// show the old orientation.
    /// </summary>
    public RotateImageResponse Rotate(RotateImageRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        // Get the file
        GetObjectRequest getRequest = new GetObjectRequest
        {
          BucketName = this.BucketName,
          Key = getFullPath(request.Path)
        };

        using (GetObjectResponse getResponse = client.GetObject(getRequest))
        using (Stream s = getResponse.ResponseStream)
        using (MemoryStream ms = new MemoryStream())
        {
          s.CopyTo(ms);
          var newBuffer = Images.RotateImage(ms.ToArray(), request.RotateLeft, request.RotateRight);
          using (var msPut = new MemoryStream(newBuffer))
          {
            PutObjectRequest putRequest = new PutObjectRequest
            {
              BucketName = this.BucketName,
              Key = getFullPath(request.Path),
              InputStream = msPut,
            };
            client.PutObject(putRequest);
            deleteThumbnailsPath(client, request.Path);

            return new RotateImageResponse();
          }
        }
      }
    }

    public RemoveResponse Remove(RemoveRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        DeleteObjectRequest deleteRequest = new DeleteObjectRequest
        {
          BucketName = this.BucketName,
          Key = this.getFullPath(request.Path)
        };

        client.DeleteObject(deleteRequest);

        // Callers can skip the extra listing call when they know no thumbnails exist.
        if (!request.IgnoreThumbnails)
        {
          deleteThumbnailsPath(client, request.Path);
        }

        return new RemoveResponse();
      }
    }

    public GetSizeResponse GetSize(GetSizeRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        // Reads metadata only, so the size comes without downloading the body.
        GetObjectMetadataRequest metadataRequest = new GetObjectMetadataRequest
        {
          BucketName = this.BucketName,
          Key = this.getFullPath(request.Path)
        };

        GetObjectMetadataResponse response = client.GetObjectMetadata(metadataRequest);
        return new GetSizeResponse { Size = response.ContentLength };
      }
    }

    /// <summary>
    /// Returns the thumbnail size in bytes. As a side effect, a missing thumbnail is created and
    /// stored. The long content length is cast to int.
    /// </summary>
    public GetThumbnailSizeResponse GetThumbnailSize(GetThumbnailSizeRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        try
        {
          var fullPathThumbnail = getFullThumbnailPath(
                request.Path,
                request.Width,
                request.Height
          );

          GetObjectMetadataRequest metadataRequest = new GetObjectMetadataRequest
          {
            BucketName = this.BucketName,
            Key = fullPathThumbnail
          };

          GetObjectMetadataResponse response = client.GetObjectMetadata(metadataRequest);
          return new GetThumbnailSizeResponse { Size = (int)response.ContentLength };

        }
        catch (AmazonS3Exception ex)
        {
          // Not found, create the thumbnail
          if (ex.StatusCode == HttpStatusCode.NotFound)
          {
            byte[] thumbnail = createThumbnail(client, request.Path, request.Width, request.Height);
            return new GetThumbnailSizeResponse { Size = thumbnail.Length };
          }

          throw;
        }
      }
    }

    public GetListResponse GetList(GetListRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        List<string> lstKeys = new List<string>();

        // Pages of up to 1000 keys, chained by the continuation token until IsTruncated is false.
        int pageSize = 1000;
        bool truncated = false;
        string continuationToken = null;

        do
        {
          var awsRequest = new ListObjectsV2Request
          {
            BucketName = this.BucketName,
            Prefix = getFullPath(request.Path),
            MaxKeys = pageSize,
            ContinuationToken = continuationToken
          };

          // StartAfter is sent only on the first request; later pages resume from the continuation
          // token.
          if (continuationToken == null && request.PathAfter != null)
            awsRequest.StartAfter = getFullPath(request.PathAfter);

          var response = client.ListObjectsV2(awsRequest);

          truncated = response.IsTruncated;
          continuationToken = response.NextContinuationToken;

          // Keys are returned relative to the listed prefix by removing every occurrence of it
          // from each key.
          lstKeys.AddRange(response.S3Objects.Select(k => k.Key.Replace(awsRequest.Prefix, "")));
        } while (truncated);

        return new GetListResponse { Paths = lstKeys.OrderBy(s => s).ToArray() };
      }
    }

    /// <summary>
    /// Returns, for each path under the prefix, the newest version on or before ModifiedBefore.
    /// When ModifiedAfter is given, it instead returns, for paths changed after that moment, the
    /// version that stood at ModifiedAfter.
    /// </summary>
    public GetVersionsResponse GetVersions(GetVersionsRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        int pageSize = 1000;
        bool truncated = false;
        string nextKeyMarker = null;
        string nextVersionMarker = null;

        List<GetVersionsResponseDetail> history = new List<GetVersionsResponseDetail>();

        do
        {
          var awsRequest = new ListVersionsRequest
          {
            BucketName = this.BucketName,
            Prefix = getFullPath(request.Path),
            MaxKeys = pageSize,
            KeyMarker = nextKeyMarker,
            VersionIdMarker = nextVersionMarker 
          };

          var response = client.ListVersions(awsRequest);

          truncated = response.IsTruncated;
          nextKeyMarker = response.NextKeyMarker;
          nextVersionMarker = response.NextVersionIdMarker;

          // Versions are compared in UTC. The entry equal to the prefix itself (an empty relative
          // path) is dropped.
          var versions = response.Versions.Where(v =>
            ((request.ModifiedBefore == null || v.LastModified.ToUniversalTime() <= request.ModifiedBefore)
            && v.Key.Replace(awsRequest.Prefix, "") != ""))
            .Select(v => new GetVersionsResponseDetail { Path = v.Key.Replace(awsRequest.Prefix, ""), LastModified = v.LastModified, VersionId = v.VersionId, Deleted = v.IsDeleteMarker });
          history.AddRange(versions);

        } while (truncated);

        // Sorting each path newest first means FirstOrDefault in each group is the latest version
        // in the window.
        var history_items = history.OrderBy(v => v.Path).ThenByDescending(v => v.LastModified).GroupBy(v => v.Path).Select(v2 =>
          new GetVersionsResponseDetail
          {
            Path = v2.Key,
            LastModified = v2.FirstOrDefault().LastModified,
            VersionId = v2.FirstOrDefault().VersionId,
            Deleted = v2.FirstOrDefault().Deleted
          }
        );

        // Example with versions of "a" on day 1, 5 and 9, ModifiedBefore day 10 and ModifiedAfter
        // day 3: "a" qualifies because of day 5 or 9, and the day-1 version is reported. A path
        // whose first version is on day 5 has none at or before day 3, so it gets MinValue, a null
        // VersionId and Deleted true.
        if (request.ModifiedAfter != null)
        {
          // Determine files modified between the request modifiedBefore and modifiedAfter dates
          var prefix = getFullPath(request.Path);
          var paths = history.Where(v => v.LastModified.ToUniversalTime() > request.ModifiedAfter && v.Path.Replace(prefix, "") != "")
            .Select(v => v.Path.Replace(prefix, ""));
          var files = paths.ToArray();

          // Apply a second filter using previous dates
          history_items = history.Where(v => files.Contains(v.Path)).OrderBy(v => v.Path).ThenByDescending(v => v.LastModified).GroupBy(v => v.Path).Select(v2 =>
          new GetVersionsResponseDetail
          {
            Path = v2.Key,
            LastModified = (v2.FirstOrDefault(x => x.LastModified.ToUniversalTime() <= request.ModifiedAfter)?.LastModified) ?? DateTime.MinValue,
            VersionId = v2.FirstOrDefault(x => x.LastModified.ToUniversalTime() <= request.ModifiedAfter)?.VersionId,
            Deleted = v2.FirstOrDefault(x => x.LastModified.ToUniversalTime() <= request.ModifiedAfter)?.Deleted ?? true
          }
         );
        }

        return new GetVersionsResponse { Details = history_items.ToArray() };
      }
    }

    /// <summary>
    /// Uses a single ListVersions call with no paging, keeps versions strictly before
    /// ModifiedBefore and picks the newest. A delete marker there means the file did not exist, so
    /// Version is null.
    /// </summary>
    public GetVersionResponse GetVersion(GetVersionRequest request)
    {
      using (var client = new AmazonS3Client())
      {
        ListVersionsRequest awsRequest = new ListVersionsRequest
        {
          BucketName = this.BucketName,
          Prefix = getFullPath(request.Path),
        };

        var response = client.ListVersions(awsRequest);
        var versions = response.Versions
          .Where(objectVersions => DateTime.Compare(objectVersions.LastModified.ToUniversalTime(), request.ModifiedBefore) < 0)
          .OrderByDescending(objectVersions => objectVersions.LastModified);

        string versionId = null;

        var version = versions.FirstOrDefault();
        if (version != null && version.IsDeleteMarker == false)
        {
          versionId = version.VersionId;
        }
        return new GetVersionResponse { Version = versionId };
      }
    }

    public ExistsResponse Exists(ExistsRequest request)
    {
      var bExists = Exists(request.Path);
      return new ExistsResponse { Exists = bExists };
    }

    /// <summary>
    /// Lists under the full key and accepts any key equal to, or ending with, the path with markers
    /// removed. For "a.jpg" under "practices/main/", the key "practices/main/a.jpg" ends with
    /// "a.jpg" and counts.
    /// </summary>
    public bool Exists(string strPath)
    {
      using (var client = new AmazonS3Client())
      {
        // very inefficient, but for the moment the best we got
        ListObjectsRequest listRequest = new ListObjectsRequest
        {
          BucketName = this.BucketName,
          Prefix = this.getFullPath(strPath),
        };

        ListObjectsResponse listResponse = client.ListObjects(listRequest);
        var strPath2 = strPath.Replace(">", "");
        return listResponse.S3Objects.Any(o => o.Key == strPath2 || o.Key.EndsWith(strPath2));
      }
    }

    public GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request)
    {
      return GetPresignedUrl(request, false);
    }

    /// <summary>
    /// The expiry is the local current time plus ExpireMinutes. Without the upload flag the URL
    /// uses the default GET verb; with it, the URL allows a PUT to the same key.
    /// </summary>
    public GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request, bool upload)
    {

      string url = "";
      // resource/key protected by presigned URL
      using (var client = new AmazonS3Client())
      {
        GetPreSignedUrlRequest requestPreSigned = new GetPreSignedUrlRequest
        {
          BucketName = this.BucketName,
          Key = getFullPath(request.Path),
          Expires = DateTime.Now.AddMinutes(request.ExpireMinutes)
        };

        if (upload)
        {
          requestPreSigned.Verb = HttpVerb.PUT;
        }

        url = client.GetPreSignedURL(requestPreSigned);
      }

      return new GetPresignedUrlResponse { Url = url };
    }

  }


}
