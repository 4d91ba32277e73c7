/*
 * Contract for listing the uncategorized image paths under a given path and moving images into
 * category folders, with a boolean reporting the outcome.
 */
namespace MenuOnlineFendanix.BusinessLogic.Images
{
    public interface IStoreFilesHandler
    {        
        Task<bool> MoveImagesToCategoriesFolders(IEnumerable<CategorizeImageInfo> images);
        Task<IEnumerable<string>> GetUncategorizedImagesPath(string path);
    }
}
