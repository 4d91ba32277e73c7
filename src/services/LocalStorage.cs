/*
 * Stores files under the web root, with each container as a subfolder, and returns URLs built from
 * the current request's scheme and host. Copy and Exists turn such a URL back into a file name by
 * removing that prefix, then check that the resolved path stays inside the container before
 * touching disk. Every URL-building member needs an active HTTP request.
 */
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace MenuOnlineFendanix.services
{
    public class LocalStorage : IFileStorage
    {
        private readonly IWebHostEnvironment env;
        private readonly IHttpContextAccessor httpContextAccessor;

        public LocalStorage(IWebHostEnvironment env, IHttpContextAccessor httpContextAccessor)
        {
            this.env = env;
            this.httpContextAccessor = httpContextAccessor;
        }

        public Task Delete(string path, string container)
        {
            if (string.IsNullOrEmpty(path))
            {
                return Task.CompletedTask;
            }
            var fileName = Path.GetFileName(path);
            // Only the last path segment is used, so a full URL or a full path both map to a file
            // inside the container. A file that is not there is silently ignored.
            var fileDirectory = Path.Combine(env.WebRootPath, container, fileName);
            if (File.Exists(fileDirectory))
            {
                File.Delete(fileDirectory);
            }

            return Task.CompletedTask;

        }

        public async Task<string> Storage(string container, IFormFile file)
        {
            var extension = Path.GetExtension(file.FileName);
            var guid = Guid.NewGuid().ToString();
            // Only the text before the first dot is kept, then the last 11 characters of a new
            // GUID are added. For example, a.b.png becomes a-<11 chars>.png, and photo.jpg becomes
            // photo-<11 chars>.jpg.
            var fileName = $"{Path.GetFileName(file.FileName).Split('.')[0]}-{guid.Substring(guid.Length - 11)}{extension}";
            string folder = Path.Combine(env.WebRootPath, container);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            string path = Path.Combine(folder, fileName);

            using (var ms = new MemoryStream())
            {
                // The whole upload is buffered in memory before being written.
                await file.CopyToAsync(ms);
                var contents = ms.ToArray();
                await File.WriteAllBytesAsync(path, contents);
            }

            // HttpContext is null outside a request, and this line then throws.
            var baseURL = $"{httpContextAccessor.HttpContext!.Request.Scheme}://{httpContextAccessor.HttpContext.Request.Host}";

            var urlForDB = Path.Combine(baseURL, container, fileName).Replace("\\", "/");
            return urlForDB;
        }

        public async Task<string> Copy(string container, string fileURL, string newFileName)
        {
            var rootPath = Path.Combine(env.WebRootPath, container);
            // Only URLs with the same scheme, host and container as the current request reduce to
            // a bare file name. Any other URL is left whole.
            var fileName = fileURL.Replace($"{httpContextAccessor.HttpContext!.Request.Scheme}://{httpContextAccessor.HttpContext.Request.Host}/{container}/", "");
            var sourcePath = Path.Combine(rootPath, fileName);
            var destinationPath = Path.Combine(rootPath, newFileName);

            // Names containing .. that climb out of the container are refused with an empty string
            // instead of an exception.
            if (!IsWithinFolder(rootPath, sourcePath) || !IsWithinFolder(rootPath, destinationPath))
            {
                return string.Empty;
            }

            //ensure that file exists before copy
            if (!System.IO.File.Exists(sourcePath))
            {
                return string.Empty;
            }

            try
            {
                // The copy overwrites any existing file named newFileName.
                await Task.Run(() => System.IO.File.Copy(sourcePath, destinationPath, true));
                var baseURL = $"{httpContextAccessor.HttpContext!.Request.Scheme}://{httpContextAccessor.HttpContext.Request.Host}";
                var urlForDB = Path.Combine(baseURL, container, newFileName).Replace("\\", "/");
                return urlForDB;
            }
            catch (Exception)
            {
                // Any copy failure is reported as an empty string, the same result as a missing
                // source.
                return string.Empty;
            }
        }

        /// <summary>
        /// There is no await here, so the check runs synchronously and returns an already-completed
        /// task.
        /// </summary>
        public async Task<bool> Exists(string container, string fileURL)
        {
            var rootPath = Path.Combine(env.WebRootPath, container);
            var fileName = fileURL.Replace($"{httpContextAccessor.HttpContext!.Request.Scheme}://{httpContextAccessor.HttpContext.Request.Host}/{container}/", "");
            var path = Path.Combine(rootPath, fileName);
            if (!IsWithinFolder(rootPath, path))
            {
                return false;
            }
            return System.IO.File.Exists(path);
        }

        private static bool IsWithinFolder(string folder, string path)
        {
            // A trailing separator is added so that a folder such as /root/images does not match
            // /root/images2/x.
            var basePath = Path.GetFullPath(folder);
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            // The comparison is ordinal, so it is case-sensitive even on file systems that ignore
            // case.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        public IEnumerable<string> EnumerateFiles(string container)
        {
            var containerPath = Path.Combine(env.WebRootPath, container);
            // This lists files at the top level of the container only.
            return Directory.EnumerateFiles(containerPath);
        }

        public bool MoveFile(string fromPath, string toPath, bool overwriteIfExists = true)
        {
            // The method returns true or throws. A missing source, or an existing target when
            // overwrite is false, raises an IO exception.
            System.IO.File.Move(fromPath, toPath, overwriteIfExists);
            return true;
        }

        public string BuildFileUrl(string container, string fileName)
        {
            var baseURL = $"{httpContextAccessor.HttpContext!.Request.Scheme}://{httpContextAccessor.HttpContext.Request.Host}";
            var urlForDB = Path.Combine(baseURL, container, fileName).Replace("\\", "/");
            return urlForDB;
        }

        public string GetContainerPath(string container, bool createIfDoesntExists = false)
        {
            var rootPath = Path.Combine(env.WebRootPath, container);

            // The non-short-circuit & evaluates both sides, but the outcome is the same as with
            // &&.
            if (!Directory.Exists(rootPath) & createIfDoesntExists)
            {
                Directory.CreateDirectory(rootPath);
            }

            return rootPath;
        }
    }
}
