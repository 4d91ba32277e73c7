// Stand-in for the TinifyAPI client, which NuGet does not serve here. There is no compression
// service: a source is written back with its own bytes, and Validate refuses an empty key.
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
            return File.WriteAllBytesAsync(path, data);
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
