/*
 * Defines how uploaded files are kept in named containers and addressed by URL. Edit is a default
 * method built from Delete and Storage, so an implementation gets replace behaviour without
 * writing it.
 */
using Microsoft.AspNetCore.Http;

namespace MenuOnlineFendanix.services
{
    public interface IFileStorage
    {
        Task Delete(string path, string container);
        /// <summary>
        /// Delete is awaited before Storage runs. The returned value is whatever path or URL
        /// Storage gives for the new file.
        /// </summary>
        async Task<string> Edit(string path, string container, IFormFile file)
        {
            await Delete(path, container);
            var newFilePath = await Storage(container, file);
            return newFilePath;
        }
        Task<string> Storage(string container, IFormFile file);
        Task<string> Copy(string container, string fileURL, string newFileName);
        Task<bool> Exists(string container, string fileURL);
        IEnumerable<string> EnumerateFiles(string container);
        bool MoveFile(string fromPath, string toPath, bool overwriteIfExists = true);
        string BuildFileUrl(string container, string fileName);
        string GetContainerPath(string container, bool createIfDoesntExists = false);
    }
}
