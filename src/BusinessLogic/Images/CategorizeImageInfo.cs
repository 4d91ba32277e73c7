using static System.IO.Path;

namespace MenuOnlineFendanix.BusinessLogic.Images
{
    /// <summary>
    /// Carries the details for moving one image. Only the two paths can change after construction.
    /// </summary>
    public class CategorizeImageInfo
    {
        /// <summary>
        /// Arguments are stored as given, with no check on ids, type or paths.
        /// </summary>
        public CategorizeImageInfo(int referredObjectId,
            string referedObjectType,
            int imageNo,
            string sourcePath,
            string destinationPath)
        {
            ReferredObjectId = referredObjectId;
            ReferedObjectType = referedObjectType;
            ImageNo = imageNo;
            SourcePath = sourcePath;
            DestinationPath = destinationPath;
        }

        // Id of the object that refers to the image (e.g. Product.Id, Category.Id)
        public int ReferredObjectId { get; }

        // Type of the object that refers to the image (e.g. Product, Category)
        public string ReferedObjectType { get; }

        // ImageNo indicates the order of an image for a certain object
        public int ImageNo { get; }
        
        // SourcePath is the path of the image that needs to be categorized/renamed
        public string SourcePath { get; private set; }
        
        // DestinationPath is the path the image needs to be moved to after categorization/renaming
        public string DestinationPath { get; private set; }

        // ApplyNameAndExtensionChange applies changes to the image name and extension.
        // Changes to the image name need to reflect changes to the image path.
        public void ApplyNameAndExtensionChange(string newName, string newExtension)
        {
            // GetDirectoryName returns null for a null or root path, and Combine then throws
            // ArgumentNullException. Both paths therefore need a directory part.
            this.SourcePath = Combine(GetDirectoryName(this.SourcePath), newName + newExtension);
            this.DestinationPath = Combine(GetDirectoryName(this.DestinationPath), GetFileNameWithoutExtension(this.DestinationPath) + newExtension);
        }
    }
}
