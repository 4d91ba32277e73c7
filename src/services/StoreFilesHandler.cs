/*
 * Connects store image handling to IFileStorage: it lists the files in a store's image folder and
 * moves each categorized image to its destination, creating destination folders as needed.
 */
using MenuOnlineFendanix.BusinessLogic.Images;

namespace MenuOnlineFendanix.services
{
    internal class StoreFilesHandler : IStoreFilesHandler
    {
        private readonly IFileStorage fileStorage;

        public StoreFilesHandler(IFileStorage fileStorage)
        {
            this.fileStorage = fileStorage;
        }

        public Task<IEnumerable<string>> GetUncategorizedImagesPath(string storeImagesFolderPath)
        {
            return Task.FromResult(fileStorage.EnumerateFiles(storeImagesFolderPath));
        }

        public Task<bool> MoveImagesToCategoriesFolders(IEnumerable<CategorizeImageInfo> images)
        {
            foreach (var image in images)
            {
                var file = new FileInfo(image.DestinationPath);
                // File.Move fails when the target directory is missing, so the directory is
                // created first.
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
                // Moves overwrite existing targets. A failure throws partway through, and earlier
                // moves are kept.
                fileStorage.MoveFile(image.SourcePath, image.DestinationPath);
            }
            return Task.FromResult(true);
        }
    }
}
