/*
 * Implements the storage client on the local file system, resolving request paths under
 * InitialPath, or its hl7 subfolder, through combineWithin, which throws for paths that resolve
 * outside that root. Writes from upload, multipart completion, copy and rotate also place a copy
 * under InitialMirrorPath when it is set, and Remove deletes there as well. Image thumbnails are
 * cached next to the original as "<name>_<width>_<height><ext>", created on demand by the
 * thumbnail reads and deleted by upload, rotation and removal so they are rebuilt from new
 * content. Multipart uploads keep each part as a numbered file in a sibling ".parts.<id>" folder
 * that UploadPartInitiate must create before parts are written and that UploadPartComplete joins
 * and deletes.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace JaltaLio.Storage
{
    public class LocalStorageClient : IStorageClient
    {
        /// <summary>
        /// Root folder for Practice paths, and the base of the hl7 subfolder and of the multipart
        /// part folders.
        /// </summary>
        public string InitialPath;
        /// <summary>
        /// Optional second root that receives a copy of each written file; null or empty turns
        /// mirroring off.
        /// </summary>
        public string InitialMirrorPath;
        /// <summary>
        /// Subfolder name under InitialPath used for StorageFolder.HL7 paths; it is also prefixed
        /// to HL7 mirror paths.
        /// </summary>
        public string PrefixHL7Key = "hl7/";

        public LocalStorageClient()
        {
        }

        /// <summary>
        /// Joins relativePath to basePath and throws ArgumentException when the resolved full path
        /// does not lie under the resolved base, comparing without case; it returns the unresolved
        /// joined path. Example: base "/data" with "../etc/x" resolves to "/etc/x", which does not
        /// start with "/data/", so it throws.
        /// </summary>
        private static string combineWithin(string basePath, string relativePath)
        {
            // If relativePath is rooted, Path.Combine returns it unchanged, so the prefix check
            // below is what rejects an absolute path outside the base.
            var combined = Path.Combine(basePath, relativePath);
            // An empty or null base is treated as the current directory.
            var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // The trailing separator keeps a sibling such as "/data2/x" from passing as inside
            // "/data".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var full = Path.GetFullPath(combined);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The path is outside the storage folder.", nameof(relativePath));
            }
            return combined;
        }

        private string getLocalPath(string path)
        {
            return combineWithin(InitialPath, path);
        }

        /// <summary>
        /// Thumbnail cache path next to the original: "a/b.jpg" at 100 by 80 becomes
        /// "&lt;InitialPath&gt;/a/b.jpg_100_80.jpg". Only the Practice root is used here.
        /// </summary>
        private string getLocalThumbnailPath(string path, int width, int height)
        {
            var thumbnailPath = getLocalPath(path);
            return $"{thumbnailPath}_{width}_{height}{Path.GetExtension(thumbnailPath)}";
        }

        /// <summary>
        /// Returns null when mirroring is off, so every caller checks for null before writing.
        /// </summary>
        private string getLocalMirrorPath(string path)
        {
            if (string.IsNullOrEmpty(InitialMirrorPath))
            {
                return null;
            }
            return combineWithin(InitialMirrorPath, path);
        }

        /// <summary>
        /// Folder holding one multipart upload's parts, a sibling of the target named
        /// "&lt;path&gt;.parts.&lt;uploadId&gt;". Ids containing a directory separator are rejected
        /// so the id cannot redirect the folder; a null id adds nothing after ".parts.".
        /// </summary>
        private string getLocalPathMultiPart(string path, string uploadId)
        {
            if (uploadId != null && uploadId.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0)
            {
                throw new ArgumentException("The upload id is not valid.", nameof(uploadId));
            }
            return combineWithin(InitialPath, path + ".parts." + uploadId);
        }

        /// <summary>
        /// Part file inside that folder, named by the part number padded to ten digits so name
        /// order equals number order: part 2 is "0000000002" and sorts before part 10,
        /// "0000000010".
        /// </summary>
        private string getLocalPathMultiPart(string path, string uploadId, int partNumber)
        {
            return Path.Combine(
                this.getLocalPathMultiPart(path, uploadId),
                partNumber.ToString("0000000000")
            );
        }

        public DateTime? DateForPaths { get; set; }

        public bool OverrideOnlyIfNewer { get; set; }

        public bool LastModifiedTimeEnabled { get; set; }

        public int LastModifiedTimeDays { get; set; }

        /// <summary>
        /// Reads the original, builds the thumbnail through Images.CreateImageThumbnail, writes it
        /// to the cache path and returns the same bytes.
        /// </summary>
        private byte[] createThumbnail(string path, int width, int height)
        {
            try
            {
                var originalPath = getLocalPath(path);
                var thumbnailPath = getLocalThumbnailPath(path, width, height);
                var bytes = Images.CreateImageThumbnail(File.ReadAllBytes(originalPath), width, height);

                Directory.CreateDirectory(Path.GetDirectoryName(thumbnailPath));
                File.WriteAllBytes(thumbnailPath, bytes);
                return bytes;
            }
            catch(Exception)
            {
                // Any failure, including a missing original, for a path containing
                // "PatientPhotos/" becomes a plain Exception with a fixed message; other failures
                // are rethrown unchanged.
                if (path.Contains("PatientPhotos/"))
                {
                    throw new Exception("The patient photo is missing");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes every cached thumbnail of a file by matching "&lt;filename&gt;_*" in the same
        /// folder. Only names of the form "&lt;filename&gt;_&lt;width&gt;_&lt;height&gt;&lt;extension&gt;" are deleted.
        /// </summary>
        private void deleteLocalThumbnailsPath(string path, StorageFolder StorageFolder)
        {
            // HL7 files live under the hl7 subfolder, so their thumbnails are looked for there.
            var localPath = StorageFolder == StorageFolder.HL7 ? GetHL7Path(path) : getLocalPath(path);
            var filename = Path.GetFileName(localPath);
            var pattern = filename + "_*";
            // Directory.GetFiles throws DirectoryNotFoundException when the file's folder does not
            // exist.
            var files = Directory.GetFiles(Path.GetDirectoryName(localPath), pattern);
            foreach (var file in files)
            {
                if (isThumbnailName(Path.GetFileName(file), filename, Path.GetExtension(localPath)))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// True only when candidate is filename, "_", two integers joined by "_", then the
        /// extension, ignoring case. With "b.jpg", "b.jpg_100_80.jpg" leaves "100_80", which is two
        /// numbers, so the result is true; "b.jpg_old.jpg" leaves "old", so the result is false.
        /// </summary>
        private static bool isThumbnailName(string candidate, string filename, string extension)
        {
            var prefix = filename + "_";
            // The length guard keeps Substring from getting a negative length.
            if (!candidate.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || !candidate.EndsWith(extension, StringComparison.OrdinalIgnoreCase)
                || candidate.Length < prefix.Length + extension.Length)
            {
                return false;
            }
            var parts = candidate.Substring(prefix.Length, candidate.Length - prefix.Length - extension.Length).Split('_');
            int number;
            return parts.Length == 2 && int.TryParse(parts[0], out number) && int.TryParse(parts[1], out number);
        }

        /// <summary>
        /// Lower-case hex digest of the file from the default HashAlgorithm; a missing file yields
        /// "", so any new content counts as different.
        /// </summary>
        private string getHash(string filename)
        {
            if (File.Exists(filename))
            {
                using (FileStream stream = File.OpenRead(filename))
                {
                    using (var sha = HashAlgorithm.Create())
                    {
                        byte[] checksum = sha.ComputeHash(stream);
                        return BitConverter.ToString(checksum).Replace("-", string.Empty).ToLowerInvariant();
                    }
                }
            }            
            else
                return "";
        }

        /// <summary>
        /// Same digest over a byte array in the same format, so its result compares directly with
        /// the file digest.
        /// </summary>
        private string getHash(byte[] bytes)
        {
            using (var sha = HashAlgorithm.Create())
            {
                byte[] checksum = sha.ComputeHash(bytes);
                return BitConverter.ToString(checksum).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Resolves a path under InitialPath plus the hl7 subfolder; combineWithin keeps it inside
        /// that subfolder.
        /// </summary>
        private string GetHL7Path(string path)
        {
            return combineWithin(Path.Combine(InitialPath, PrefixHL7Key), path);
        }

        public string GetBackupsPath()
        {
            throw new NotImplementedException();
        }

        public string GetDatabaseScriptsPath()
        {
            throw new NotImplementedException();
        }

        public string GetBaseDatabasePath(string baseDatabase)
        {
            throw new NotImplementedException();
        }

        public string GetPracticePath()
        {
            throw new NotImplementedException();
        }

        public void ChangeTo(string practice)
        {
        }

        /// <summary>
        /// Writes the bytes to the chosen root, then clears the file's thumbnails and mirrors it.
        /// With OverrideOnlyIfNewer set, the write is skipped when the stored file has the same
        /// digest, leaving the file, its thumbnails and the mirror untouched; the folder is still
        /// created either way.
        /// </summary>
        public UploadResponse Upload(UploadRequest request)
        {
            var localPath = request.StorageFolder == StorageFolder.HL7 ? GetHL7Path(request.Path) : getLocalPath(request.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));

            var upload = true;
            if (OverrideOnlyIfNewer)
            {
                var newHash = getHash(request.Bytes);
                var currentHash = getHash(localPath);
                // CompareTo is 0 only for equal strings; a missing file gives "", which never
                // equals a real digest, so the upload goes ahead.
                upload = newHash.CompareTo(currentHash) != 0;
            }

            if (upload)
            {
                File.WriteAllBytes(localPath, request.Bytes);
                // Thumbnails were built from the old content, so they are deleted and rebuilt on
                // the next request.
                deleteLocalThumbnailsPath(request.Path, request.StorageFolder);

                // For HL7 uploads the mirror path keeps the hl7 folder.
                var localMirrorPath = getLocalMirrorPath(request.StorageFolder == StorageFolder.HL7 ? Path.Combine(PrefixHL7Key, request.Path) : request.Path);
                if (localMirrorPath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localMirrorPath));
                    File.WriteAllBytes(localMirrorPath, request.Bytes);
                }
            }


            return new UploadResponse();
        }


        /// <summary>
        /// Starts a multipart upload by taking a random file name as the id and creating the parts
        /// folder that UploadPart and UploadPartComplete need; the caller must pass this id back on
        /// each later call.
        /// </summary>
        public UploadPartInitiateResponse UploadPartInitiate(UploadPartInitiateRequest request)
        {
            var uploadId = Path.GetRandomFileName();
            Directory.CreateDirectory(this.getLocalPathMultiPart(request.Path, uploadId));

            return new UploadPartInitiateResponse()
            {
                UploadId = uploadId
            };
        }

        /// <summary>
        /// Writes one part as its own file, and resending a part number overwrites it. It throws
        /// when the parts folder is missing, for example before UploadPartInitiate or after an
        /// abort or completion.
        /// </summary>
        public UploadPartResponse UploadPart(UploadPartRequest request)
        {
            File.WriteAllBytes(
                this.getLocalPathMultiPart(request.Path, request.UploadId, request.PartNumber),
                request.PartBytes
            );

            return new UploadPartResponse();
        }

        /// <summary>
        /// Deletes the parts folder and its files if present, so a second abort removes nothing
        /// more; the target's cached thumbnails are deleted too.
        /// </summary>
        public UploadPartAbortResponse UploadPartAbort(UploadPartAbortRequest request)
        {
            var partsPath = this.getLocalPathMultiPart(request.Path, request.UploadId);
            if (Directory.Exists(partsPath))
            {
                Directory.Delete(partsPath, true);
            }

            deleteLocalThumbnailsPath(request.Path, StorageFolder.Practice);

            return new UploadPartAbortResponse();
        }

        /// <summary>
        /// Joins the parts in name order into the target, overwriting it, then removes the parts
        /// folder and the target's thumbnails and copies the result to the mirror.
        /// </summary>
        public UploadPartCompleteResponse UploadPartComplete(UploadPartCompleteRequest request)
        {
            var localPath = getLocalPath(request.Path);
            var partsPath = getLocalPathMultiPart(request.Path, request.UploadId);
            // The zero-padded names make this sort follow part numbers, so parts 1, 2 and 10 are
            // joined in that order. Directory.GetFiles throws for an unknown id.
            var partPaths = Directory.GetFiles(partsPath).OrderBy(s => s).ToList();
            // The target's folder exists because UploadPartInitiate created the sibling parts
            // folder together with all its parents.
            using (var output = File.Create(localPath))
            {
                foreach (var partPath in partPaths)
                {
                    var partData = File.ReadAllBytes(partPath);
                    output.Write(partData, 0, partData.Length);
                }

                // The parts folder is removed only after every part was written; if a read fails
                // earlier, the parts stay and can be completed again or aborted.
                Directory.Delete(partsPath, true);
            }

            if (Directory.Exists(localPath))
            {
                Directory.Delete(localPath);
            }

            deleteLocalThumbnailsPath(request.Path, StorageFolder.Practice);

            var localMirrorPath = getLocalMirrorPath(request.Path);
            if (localMirrorPath != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localMirrorPath));
                // Overwrites any earlier mirror copy.
                File.Copy(localPath, localMirrorPath, true);
            }

            return new UploadPartCompleteResponse();
        }

        /// <summary>
        /// Copies the file into request.Stream when one is given, leaving that stream open and
        /// positioned at its end for the caller; otherwise it returns the whole file in Bytes. Any
        /// StorageFolder other than HL7 reads from the Practice root, and a missing file makes
        /// File.OpenRead throw.
        /// </summary>
        public DownloadResponse Download(DownloadRequest request)
        {
            using (var input = File.OpenRead(
                request.StorageFolder == StorageFolder.HL7 ? GetHL7Path(request.Path) : getLocalPath(request.Path)
            ))
            {
                var result = new DownloadResponse();

                if (request.Stream != null)
                {
                    input.CopyTo(request.Stream);
                }
                else
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        input.CopyTo(output);
                        result.Bytes = output.ToArray();
                    }
                }

                return result;
            }
        }

        public CreateImageThumbnailResponse CreateImageThumbnail(CreateImageThumbnailRequest request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Serves the cached thumbnail if present; otherwise it creates one, which also writes the
        /// cache file, and returns it the same way. Only one of Bytes or the caller's stream
        /// receives the data.
        /// </summary>
        public DownloadImageThumbnailResponse DownloadImageThumbnail(DownloadImageThumbnailRequest request)
        {
            var localThumbnailPath = getLocalThumbnailPath(request.Path, request.Width, request.Height);
            if (File.Exists(localThumbnailPath))
            {
                using (var input = File.OpenRead(localThumbnailPath))
                {
                    var result = new DownloadImageThumbnailResponse();
                    if (request.Stream != null)
                    {
                        input.CopyTo(request.Stream);
                    }
                    else
                    {
                        using (MemoryStream output = new MemoryStream())
                        {
                            input.CopyTo(output);
                            result.Bytes = output.ToArray();
                        }
                    }

                    return result;
                }
            }
            else
            {
                var bytes = createThumbnail(request.Path, request.Width, request.Height);
                var result = new DownloadImageThumbnailResponse();
                if (request.Stream != null)
                {
                    // The fresh bytes are wrapped in a MemoryStream so the caller's stream is
                    // filled just as with the cached file.
                    using (MemoryStream input = new MemoryStream(bytes))
                    {
                        input.CopyTo(request.Stream);
                    }
                }
                else
                {
                    result.Bytes = bytes;
                }

                return result;
            }
        }


        /// <summary>
        /// Copies only when the source exists, so a missing source returns an empty response
        /// without error. File.Copy without overwrite throws IOException if the target or mirror
        /// target already exists, and the mirror copy is read from the source.
        /// </summary>
        public CopyResponse Copy(CopyRequest request)
        {
            var localSourcePath = getLocalPath(request.SourcePath);
            var localTargetPath = getLocalPath(request.TargetPath);

            if (File.Exists(localSourcePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localTargetPath));
                File.Copy(localSourcePath, localTargetPath);

                var localMirrorPath = getLocalMirrorPath(request.TargetPath);
                if (localMirrorPath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localMirrorPath));
                    File.Copy(localSourcePath, localMirrorPath);
                }
            }

            return new CopyResponse();
        }

        /// <summary>
        /// Rotates the stored image in place through Images.RotateImage using the request's left
        /// and right flags, then deletes its thumbnails and overwrites the mirror copy. A missing
        /// file is left alone.
        /// </summary>
        public RotateImageResponse Rotate(RotateImageRequest request)
        {
            var localPath = getLocalPath(request.Path);

            if (File.Exists(localPath))
            {
                var bytes = Images.RotateImage(File.ReadAllBytes(localPath), request.RotateLeft, request.RotateRight);
                Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                File.WriteAllBytes(localPath, bytes);
                deleteLocalThumbnailsPath(request.Path, StorageFolder.Practice);

                var localMirrorPath = getLocalMirrorPath(request.Path);
                if (localMirrorPath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localMirrorPath));
                    File.Copy(localPath, localMirrorPath, true);
                }
            }

            return new RotateImageResponse();
        }

        /// <summary>
        /// Deletes the file, its thumbnails unless IgnoreThumbnails is set, and the mirror copy,
        /// skipping any that are missing; the thumbnail step still throws when the file's folder
        /// does not exist.
        /// </summary>
        public RemoveResponse Remove(RemoveRequest request)
        {
            var localPath = getLocalPath(request.Path);
            if (File.Exists(localPath))
            {
                File.Delete(localPath);
            }
            if (!request.IgnoreThumbnails)
            {
                deleteLocalThumbnailsPath(request.Path, StorageFolder.Practice);
            }           

            var localMirrorPath = getLocalMirrorPath(request.Path);
            // When mirroring is off the path is null and File.Exists returns false, so nothing is
            // deleted.
            if (File.Exists(localMirrorPath))
            {
                File.Delete(localMirrorPath);
            }

            return new RemoveResponse();
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException for a missing file rather than reporting
        /// zero.
        /// </summary>
        public GetSizeResponse GetSize(GetSizeRequest request)
        {
            var localPath = getLocalPath(request.Path);
            var fi = new FileInfo(localPath);
            var size = fi.Length;

            return new GetSizeResponse
            {
                Size = size
            };
        }

        /// <summary>
        /// Returns the cached thumbnail's length, creating and caching the thumbnail first when it
        /// is absent, so asking for a size can write the cache file.
        /// </summary>
        public GetThumbnailSizeResponse GetThumbnailSize(GetThumbnailSizeRequest request)
        {
            var localThumbnailPath = getLocalThumbnailPath(request.Path, request.Width, request.Height);

            int size = 0;

            if (!File.Exists(localThumbnailPath))
            {
                size = createThumbnail(request.Path, request.Width, request.Height).Length;
            }
            else
            {
                var fi = new FileInfo(localThumbnailPath);
                // The long length is cast to the int that the response type holds.
                size = (int)fi.Length;
            }

            return new GetThumbnailSizeResponse
            {
                Size = size
            };
        }

        public GetListResponse GetList(GetListRequest request)
        {
            throw new NotImplementedException();
        }

        public GetVersionsResponse GetVersions(GetVersionsRequest request)
        {
            throw new NotImplementedException();
        }

        public GetVersionResponse GetVersion(GetVersionRequest request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True only for an existing file under the Practice root; a directory at that path gives
        /// false.
        /// </summary>
        public ExistsResponse Exists(ExistsRequest request)
        {            
            var localPath = getLocalPath(request.Path);
            var found = File.Exists(localPath);

            return new ExistsResponse
            {
                Exists = found
            };
        }

        public GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request)
        {
            throw new NotImplementedException();
        }

        public GetPresignedUrlResponse GetPresignedUrl(GetPresignedUrlRequest request, bool upload)
        {
            throw new NotImplementedException();
        }
    }
}
