/*
 * Contract for compressing the given image files, optionally reporting file name changes through a
 * callback that takes two strings.
 */
namespace MenuOnlineFendanix.services
{
    public interface IImageCompressor
    {        
        void CompressImages(IEnumerable<FileInfo> sourceImages, Action<string, string>? onFileNameChanged = null);
    }
}
