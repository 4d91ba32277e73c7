// Stand-in for the TinifyAPI client, which NuGet does not serve here. There is no compression
// service: ImageSharp compresses locally (a PNG to a palette, a JPEG at quality 75; any other
// format is written back with its own bytes, and what is no image is refused as the client's
// error), and Validate refuses an empty key.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;

namespace TinifyAPI
{
    public static class Tinify
    {
        public static string Key { get; set; }

        public static Task Validate()
        {
            if (string.IsNullOrWhiteSpace(Key))
                throw new ClientException("No API key given.");

            return Task.CompletedTask;
        }

        public static Source FromFile(string path)
        {
            return new Source(File.ReadAllBytes(path));
        }
    }

    public class Source
    {
        private readonly byte[] data;

        public Source(byte[] data)
        {
            this.data = data;
        }

        public Task ToFile(string path)
        {
            try
            {
                using var image = Image.Load(data, out var format);
                if (format is PngFormat)
                    image.Save(path, new PngEncoder { ColorType = PngColorType.Palette });
                else if (format is JpegFormat)
                    image.Save(path, new JpegEncoder { Quality = 75 });
                else
                    File.WriteAllBytes(path, data);
            }
            catch (ImageFormatException ex)
            {
                // Like the service's answer to an upload that is no image, through the returned task.
                return Task.FromException(new ClientException(ex.Message));
            }
            return Task.CompletedTask;
        }
    }

    public class ClientException : Exception
    {
        public ClientException(string message) : base(message)
        {
        }
    }

    public class ServerException : Exception
    {
    }

    public class ConnectionException : Exception
    {
    }
}
