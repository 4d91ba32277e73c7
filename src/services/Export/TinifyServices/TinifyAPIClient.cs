/*
 * Compresses image files in place with the Tinify service, trying the configured API keys in turn
 * until no files remain. CompressImages keeps pending files in a dictionary keyed by full path,
 * sets and validates the static Tinify.Key, then calls OptimizeFiles, which removes each file it
 * compresses so the next key retries only the rest. GIFs are first converted to PNG beside the
 * original and the GIF is deleted; the caller learns the new path through a callback. Tinify and
 * conversion errors go to the console instead of being thrown.
 */
using System.Drawing.Imaging;
using Microsoft.Extensions.Options;
using TinifyAPI;
using Image = System.Drawing.Image;

namespace MenuOnlineFendanix.services.Export.TinifyServices;

public class TinifyAPIClient: IImageCompressor
{
    private readonly TinifyOptions options;

    public TinifyAPIClient(IOptions<TinifyOptions> apiOptions)
    {
        options = apiOptions.Value;
    }

    /// <summary>
    /// Returns the name to compress. It is unchanged unless the extension is .gif in any case; then
    /// the file is converted, and e.g. menu.GIF becomes menu.png in the same directory.
    /// </summary>
    private string CheckForGifImages(FileInfo fileInfo)
    {
        var checkForGifName = fileInfo.Name;
        var checkForGifPath = fileInfo.FullName;

        if (string.Equals(Path.GetExtension(fileInfo.FullName), ".gif", StringComparison.OrdinalIgnoreCase))
        {
            checkForGifName = fileInfo.Name.Replace(fileInfo.Extension, ".png");
            checkForGifPath = Path.Combine(fileInfo.DirectoryName, checkForGifName);
            ConvertGifToPng(fileInfo.FullName, checkForGifPath);
        }
        
        return checkForGifName;
    }


    private void ConvertGifToPng(string sourceFileFullPath, string destinationFileFullPath)
    {
        try
        {
            // Image.FromFile keeps the file locked until disposal, so the GIF is deleted only
            // after the using block, and only if Save succeeded.
            var deleteSourceFile = false;
            using (Image imageGif = Image.FromFile(sourceFileFullPath))
            {
                imageGif.Save(destinationFileFullPath, ImageFormat.Png);
                deleteSourceFile = true;
            }

            if (deleteSourceFile)
            {
                 File.Delete(sourceFileFullPath);
            }
        }
        catch (FileNotFoundException)
        {
            Console.WriteLine($"Error: Input file not found at '{sourceFileFullPath}'.");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"An error occurred converting image to PNG: {ex.Message}");
        }
    }

    private void OptimizeFiles(Dictionary<string, FileInfo> pendingFiles, Action<string,string> onFileNameChanged = null)
    {
        // Compressed files are removed after the loop, since the dictionary can't change while it
        // is being enumerated.
        var validFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pendingFile in pendingFiles)
        {
            try
            {
                var originalFilePath = pendingFile.Value.DirectoryName;
                var optimizableFileName = CheckForGifImages(pendingFile.Value);
                var optimizableFilePath = Path.Combine(originalFilePath, optimizableFileName);
                var source = Tinify.FromFile(optimizableFilePath);
                source.ToFile(optimizableFilePath).GetAwaiter().GetResult();
                // The paths differ only after a GIF conversion, e.g. a.gif versus a.png, so the
                // callback fires only then.
                if (!string.Equals(optimizableFilePath, pendingFile.Value.FullName))
                {
                    onFileNameChanged?.Invoke(pendingFile.Value.FullName, optimizableFilePath);
                }
                validFiles.Add(pendingFile.Key);
            }
            catch (ClientException ex)
            {
                Console.WriteLine("2. The error message is: " + ex.Message); // Check your source image and request options.
            }
            catch (ServerException ex)
            {
                Console.WriteLine("3. The error message is: " + ex.Message); // Temporary issue with the Tinify API.
            }
            catch (TinifyAPI.ConnectionException ex)
            {
                Console.WriteLine("4. The error message is: " + ex.Message);
                // A network connection error occurred.
            }
            catch (Exception ex)
            {
                Console.WriteLine("5. The error message is: " + ex.Message);
                // A non-Tinify failure ends this key's pass; the failed file and any not yet
                // reached stay pending for the next key.
                break; // Something else went wrong, unrelated to the Tinify API.
            }
        }

        foreach (var file in validFiles)
        {
            pendingFiles.Remove(file);
        }

        
    }

    public void CompressImages(IEnumerable<FileInfo> sourceImages, Action<string,string> onFileNameChanged)
    {
        if (options.TinyPngKeys == null)
            return;
        int j = 0;
        var pendingFiles = sourceImages.ToDictionary(file => file.FullName, file => file);
        while (j < options.TinyPngKeys.Length)
        {
            // Tinify.Key is static and so shared process-wide; a key that fails validation is
            // skipped.
            Tinify.Key = options.TinyPngKeys[j];
            Console.WriteLine("Key: " + (j + 1));
            try
            {
                Tinify.Validate().GetAwaiter().GetResult();
                Console.WriteLine("API Key validated successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Invalid API Key");
                Console.WriteLine(ex.Message);
                j++;
                continue;
            }

            OptimizeFiles(pendingFiles, onFileNameChanged);
            
            
           
            // Files still pending after the last key stay uncompressed.
            if (!pendingFiles.Any())
                break;

            j++;
            Console.WriteLine($"KeyItem {j}");
        }
    }
}
