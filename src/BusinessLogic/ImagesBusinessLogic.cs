/*
 * Moves pending store images out of a flat folder into per-type subfolders and records their URLs
 * on the products and categories they belong to. Each image file name carries a type prefix and an
 * object id. Parsing groups the valid images into one container per prefix, and each container has
 * a default width. Each container is then resized, compressed (which may rename files), moved to
 * its subfolder, and finally written to the database and passed to a per-type linker callback. The
 * prefix-to-linker map built in the constructor also decides which prefixes count as valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MenuOnlineFendanix.BusinessLogic.Images;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using MenuOnlineFendanix.services;
namespace MenuOnlineFendanix.BusinessLogic
{
    public class ImagesBusinessLogic
    {
        private readonly IStoreFilesHandler storeFilesHandler;
        private readonly IStoreInfoResolver storeInfoResolver;
        private readonly IFileStorage fileStorage;
        private readonly IRepositoryCategories repositoryCategories;
        private readonly IRepositoryProducts repositoryProducts;
        private readonly IImageCompressor imageCompressor;

        private HashSet<string> ValidCategoryPrefixes;
        /// <summary>
        /// Keys are the type prefixes. The product linker receives every id in the list, while the
        /// category linker receives only the first one, or 0 when the list is empty.
        /// </summary>
        private Dictionary<string, Func<int, List<int>, Task>> ImageToObjectLinkers;

        public ImagesBusinessLogic(IStoreFilesHandler storeFilesHandler, IStoreInfoResolver storeInfoResolver, IFileStorage fileStorage, IRepositoryCategories repositoryCategories, IRepositoryProducts repositoryProducts, IImageCompressor imageCompressor)
        {
            this.storeInfoResolver = storeInfoResolver;
            this.storeFilesHandler = storeFilesHandler;
            this.fileStorage = fileStorage;
            this.repositoryCategories = repositoryCategories;
            this.repositoryProducts = repositoryProducts;
            this.imageCompressor = imageCompressor;

            ImageToObjectLinkers = new (StringComparer.OrdinalIgnoreCase)
            {
                { BusinessLogicConstants.Images.ProductsFolderAndImagesPrefix, (id, imageIds) => repositoryProducts.AssignImages(id, imageIds) },
                { BusinessLogicConstants.Images.CategoriesFolderPrefix, (id, imageIds) => repositoryCategories.AssignImage(id, imageIds.FirstOrDefault()) },
            };
            // Derived from the linker keys, so registering a new linker is also what makes its
            // prefix parse as valid in ParseImageFileName.
            ValidCategoryPrefixes = ImageToObjectLinkers.Keys.ToHashSet(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the store name from the current store info and uses it as the root for the
        /// uncategorized-image lookup. The result is true once every container has been processed;
        /// failures surface as exceptions rather than as false.
        /// </summary>
        public async Task<bool> AssignCategoriesToImages(string storeId)
        {
            var storeInfo = storeInfoResolver.GetCurrentStoreInfo();
            var storeName = storeInfo.Name;
            var imagesToCategorizeContainers = await GetImagesToCategorize(storeName);

            await ProcessClassifyAndLinkImages(imagesToCategorizeContainers);
            return true;
        }


        /// <summary>
        /// For each category: resize in place first, then compress, then move into the category
        /// folders, then write the links, so the database points at files that already exist at
        /// their destination.
        /// </summary>
        private async Task ProcessClassifyAndLinkImages(IEnumerable<ImageInfoCategorizationContainer> imagesToCategorizeContainers)
        {
            foreach (var container in imagesToCategorizeContainers)
            {
                // Materialized once so that the resize, compress, move and link steps all act on
                // the same info objects, and so that renames made through the compressor callback
                // are seen by the move.
                var imagesToProcess = container.GetImages().ToArray();

                ImageUtilites.ResizeImages(imagesToProcess.Select(i => i.SourcePath),
                    container.DefaultImageWidth, 0, false);

                var files = imagesToProcess.Select(i => new FileInfo(i.SourcePath));
                // Keyed by the exact source path with the default comparer. Duplicate paths make
                // ToDictionary throw, and the compressor's oldPath must be spelled exactly like
                // SourcePath or the lookup fails.
                var imagesBySourcePath = imagesToProcess.ToDictionary(i => i.SourcePath);
                // When compression produces a new file name or extension, the callback passes them
                // to the matching info, so later steps use the new name.
                imageCompressor.CompressImages(files, (oldPath, newPath) => imagesBySourcePath[oldPath]
                    .ApplyNameAndExtensionChange(Path.GetFileNameWithoutExtension(newPath), Path.GetExtension(newPath)));

                // The move's result gates the database step below. Resizing and compression have
                // already happened by then, and this method does not undo them.
                bool isImageCategorized = await storeFilesHandler.MoveImagesToCategoriesFolders(imagesToProcess);

                var linkImagesMethod = GetImageLinker(container.Category);

                // A category with no linker keeps its moved files but gets no database update, and
                // nothing is linked when the files could not be moved.
                if (linkImagesMethod != null && isImageCategorized)
                {
                    // Grouping by object id gives each product or category one database call that
                    // carries all of its images.
                    foreach (var group in imagesToProcess.GroupBy(i => i.ReferredObjectId))
                    {
                        await CreateAndAssignImagesInDatabase(group.Key, group, linkImagesMethod);
                    }
                }
            }
        }

        /// <summary>
        /// The lookup ignores case and returns null for an unknown prefix, which makes the caller
        /// skip linking.
        /// </summary>
        private Func<int, List<int>, Task> GetImageLinker(string category)
        {
            ImageToObjectLinkers.TryGetValue(category, out var linkMethod);
            return linkMethod;
        }
 
        /// <summary>
        /// For each image, builds a file URL from the store name, the destination folder name and
        /// the file name, then writes it to the product's Image or the category's Icon. When one
        /// object has several images, each write replaces the previous one, so the last image wins.
        /// It ends by invoking the supplied linker.
        /// </summary>
        public async Task CreateAndAssignImagesInDatabase(
            int objectId,
            IEnumerable<CategorizeImageInfo> objectImages,
            Func<int, List<int>, Task> imageToObjectLinkerMethod)
        {
            string filePath = "";
            var curentStoreInfo = storeInfoResolver.GetCurrentStoreInfo();

            List<int>  imageIdsToLink = new();
            foreach (var imageInfo in objectImages)
            {

                // Only the last folder name of the destination is kept. For a destination ending
                // in 'F/a12.png', the container path is the store name combined with 'F', and the
                // file name is 'a12.png'.
                string? categoryOfImage = Directory.GetParent(imageInfo.DestinationPath)?.Name ?? string.Empty;
                string imageName = Path.GetFileName(imageInfo.DestinationPath);

                var imageContainerPath = Path.Combine(curentStoreInfo.Name, categoryOfImage);

                filePath = fileStorage.BuildFileUrl(imageContainerPath, imageName);

                // Plain == works here because parsing stores the prefix string taken from the
                // linker keys, and those keys are these same constants.
                if (imageInfo.ReferedObjectType == BusinessLogicConstants.Images.ProductsFolderAndImagesPrefix)
                {
                    if (await repositoryProducts.IfExists(objectId))
                    {
                        var product = await repositoryProducts.GetById(objectId);

                        if (product != null)
                        {
                            product.Image = filePath;
                            await repositoryProducts.Update(product);
                        }
                    }
                }
                else if (imageInfo.ReferedObjectType == BusinessLogicConstants.Images.CategoriesFolderPrefix)
                {
                    if (await repositoryCategories.IfExists(objectId))
                    {
                        var category = await repositoryCategories.GetById(objectId);

                        if (category != null)
                        {
                            category.Icon = filePath;
                            await repositoryCategories.Update(category);
                        }
                    }
                }
            }
            await imageToObjectLinkerMethod.Invoke(objectId, imageIdsToLink);
        }

        /// <summary>
        /// The parameter is the store name used as the lookup root. Names that fail
        /// ParseImageFileName are skipped and stay where they are. Valid images are grouped by
        /// prefix, ignoring case, into containers; each container is created on first use with the
        /// width from GetImageDefaultWidth.
        /// </summary>
        private async Task<IEnumerable<ImageInfoCategorizationContainer>> GetImagesToCategorize(string storeImagesRootPath)
        {
            var imagesToCategorize = new Dictionary<string, ImageInfoCategorizationContainer>(StringComparer.OrdinalIgnoreCase);

            var uncategorizedImages = await storeFilesHandler.GetUncategorizedImagesPath(storeImagesRootPath);

            foreach (var uncategorizedImagePath in uncategorizedImages)
            {
                var uncategorizedImageName = Path.GetFileNameWithoutExtension(uncategorizedImagePath);
                var uncategorizedImageFileName = Path.GetFileName(uncategorizedImagePath);
                var imageContainerPath = Directory.GetParent(uncategorizedImagePath).FullName;

                var (category, referedObjectId, imageNumber, isValid) = ParseImageFileName(uncategorizedImageName);

                if (isValid)
                {
                    // The destination is a subfolder named ImageCategoryFolderPrefix plus the
                    // prefix, placed inside the folder that holds the source image, and the file
                    // name is kept.
                    var imageInfo = new CategorizeImageInfo(
                        referedObjectId.GetValueOrDefault(),
                        category,
                        imageNumber.GetValueOrDefault(),
                        uncategorizedImagePath,
                        Path.Combine(imageContainerPath, BusinessLogicConstants.Images.ImageCategoryFolderPrefix + category, uncategorizedImageFileName)
                    );

                    if (!imagesToCategorize.TryGetValue(imageInfo.ReferedObjectType, out var categoryContainer))
                    {
                        int objectImageWidth = GetImageDefaultWidth(category);
                        categoryContainer = new ImageInfoCategorizationContainer(imageInfo.ReferedObjectType, objectImageWidth);
                        imagesToCategorize.Add(categoryContainer.Category, categoryContainer);
                    }

                    categoryContainer.AddImage(imageInfo);
                }
            }

            return imagesToCategorize.Values;
        }

        /// <summary>
        /// Writes the uploaded bytes as an uncategorized product image, then runs only that one
        /// file through the same classify-and-link steps as the batch path.
        /// </summary>
        public async Task AssignImageToProduct(
            int productId,
            byte[] imageBytes,
            string imageExtension) 
        {
            var imagesToClassify = new Dictionary<string, ImageInfoCategorizationContainer>(StringComparer.OrdinalIgnoreCase);
            string productImagePath;
            string uncategorizedImagesPath;

            // Any failure while resolving the folder, building the path or writing the file is
            // rethrown as InvalidOperationException, with the original as the inner exception.
            try
            {
                uncategorizedImagesPath = EnsureImagesToCategoryzeFolder();
                // The name is the product prefix, then the id, then the extension, with no
                // image-number part: id 7 with 'png' gives the prefix plus '7.png'. The extension
                // is expected without a leading dot. WriteAllBytes replaces any existing file of
                // that name.
                productImagePath = BuildUncategorizedProductImagePath(uncategorizedImagesPath, productId, imageExtension);
                System.IO.File.WriteAllBytes(productImagePath, imageBytes);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to create image for product.", ex);
            }

            var uncategorizedImages = await storeFilesHandler.GetUncategorizedImagesPath(uncategorizedImagesPath);

            foreach (var uncategorizedImagePath in uncategorizedImages)
            {
                var uncategorizedImageName = Path.GetFileNameWithoutExtension(uncategorizedImagePath);
                var uncategorizedImageFileName = Path.GetFileName(uncategorizedImagePath);

                var imageContainerPath = Directory.GetParent(uncategorizedImagePath).FullName;

                var (category, referedObjectId, imageNumber, isValid) = ParseImageFileName(uncategorizedImageName);

                // Other pending files in the folder are ignored; only the listed entry that
                // matches the written path, ignoring case, is processed. If productId is 0 or
                // negative, the name parses as invalid and nothing is processed, but the written
                // file stays in place.
                if (string.Equals(uncategorizedImagePath, productImagePath, StringComparison.OrdinalIgnoreCase) && isValid)
                {
                    var imageInfo = new CategorizeImageInfo(
                        referedObjectId.GetValueOrDefault(),
                        category,
                        imageNumber.GetValueOrDefault(),
                        uncategorizedImagePath,
                        Path.Combine(imageContainerPath, BusinessLogicConstants.Images.ImageCategoryFolderPrefix + category, uncategorizedImageFileName)
                    );

                    if (!imagesToClassify.TryGetValue(imageInfo.ReferedObjectType, out var categoryContainer))
                    {
                        int objectImageWidth = GetImageDefaultWidth(category);
                        categoryContainer = new ImageInfoCategorizationContainer(imageInfo.ReferedObjectType, objectImageWidth);
                        imagesToClassify.Add(categoryContainer.Category, categoryContainer);
                    }

                    categoryContainer.AddImage(imageInfo);
                }
            }

            if (imagesToClassify.Any())
            {
                await ProcessClassifyAndLinkImages(imagesToClassify.Values);
            }
        }

        /// <summary>
        /// Returns the current store's container path from file storage, which uploads use as the
        /// uncategorized-images folder.
        /// </summary>
        private string EnsureImagesToCategoryzeFolder()
        {
            var storeInfo = storeInfoResolver.GetCurrentStoreInfo();
            var storeName = storeInfo.Name;

            var uncategorizedImagesPath = fileStorage.GetContainerPath(storeName, true);
            return uncategorizedImagesPath;
        }


        /// <summary>
        /// Splits a name such as "prod12_03" into prefix "prod", object id 12 and image number 3.
        /// The name is valid only with a known prefix and an id above 0.
        /// </summary>
        private (string? category, int? referedObjectId, int? imageNumber, bool isValid) ParseImageFileName(string fileName)
        {
            string? imageCategory = null;
            string fileNameWithoutPrefix = fileName;
            int objectId = 0;
            int imageNumber = 0;

            // Each prefix is tested in turn. When one matches, it is recorded and cut off before
            // the id is read.
            foreach (var catPrefix in ValidCategoryPrefixes)
            {
                if (fileNameWithoutPrefix.StartsWith(catPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    imageCategory = catPrefix;
                    fileNameWithoutPrefix = fileNameWithoutPrefix.Substring(catPrefix.Length);
                }
            }

            // After the prefix is removed, the text is split on the id separator with empty parts
            // dropped. Part one must parse as the id, and only the first two characters of part
            // two are read as the image number, so a second part of '034' gives 3. A missing or
            // unparsable part leaves 0.
            var fileNameParts = fileNameWithoutPrefix.Split(BusinessLogicConstants.Images.ReferredObjectIdSeparator, StringSplitOptions.RemoveEmptyEntries);

            if (fileNameParts.Length > 0)
                int.TryParse(fileNameParts[0], out objectId);

            if (fileNameParts.Length > 1)
                int.TryParse(fileNameParts[1].Substring(0, Math.Min(2, fileNameParts[1].Length)), out imageNumber);

            // The id is returned even when the name is invalid. An image number of 0 does not make
            // the name invalid.
            var isItemValid = imageCategory is not null && objectId > 0;

            return (imageCategory, objectId, imageNumber, isItemValid);
        }

        private string BuildUncategorizedProductImagePath(string uncategorizedImagesPath, int productId, string imageExtension)
        {
            return Path.Combine(uncategorizedImagesPath, $"{BusinessLogicConstants.Images.ProductsFolderAndImagesPrefix}{productId}.{imageExtension}");
        }

        /// <summary>
        /// Compares the lowercased category with the constants, so a constant that contains
        /// capitals never matches and falls through to the default. Categories get 400; products
        /// and anything else get 200.
        /// </summary>
        private int GetImageDefaultWidth(string category)
        {
            return category.ToLower() switch
            {
                BusinessLogicConstants.Images.CategoriesFolderPrefix => 400,
                BusinessLogicConstants.Images.ProductsFolderAndImagesPrefix => 200,
                _ => 200
            };
        }

        /// <summary>
        /// Holds the images parsed for one prefix, in insertion order, together with the width they
        /// will be resized to.
        /// </summary>
        private class ImageInfoCategorizationContainer
        {
            private List<CategorizeImageInfo> items = new();

            public ImageInfoCategorizationContainer(string referedObjectCategory, int imageWidth)
            {
                Category = referedObjectCategory;
                DefaultImageWidth = imageWidth;
            }

            public string Category { get; }

            public IEnumerable<CategorizeImageInfo> GetImages()
            {
                return items;
            }

            public void AddImage(CategorizeImageInfo item)
            {
                items.Add(item);
            }

            public int DefaultImageWidth { get; set; }
        }

    }
}
