// Stand-in for Star's CloudPRNT utility, which NuGet does not serve here. It reads a printer's poll,
// carries the poll answer, and in place of Star's renderer turns Star document markup into plain
// text: text lines are kept, [column: left …] gives its text, other [tag: …] commands print nothing.
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace StarMicronics.CloudPrnt.CpMessage
{
    public class PollRequest
    {
        public string printerMAC { get; set; }
        public string statusCode { get; set; }

        public static PollRequest FromJson(string json)
        {
            return JsonConvert.DeserializeObject<PollRequest>(json);
        }
    }

    public class PollResponse
    {
        public bool jobReady { get; set; }
        public List<string> mediaTypes { get; set; }
    }
}

namespace StarMicronics.CloudPrnt
{
    public static class Document
    {
        private const string MarkupType = "text/vnd.star.markup";
        private const string PlainTextType = "text/plain";
        private static readonly Regex Tag = new Regex(@"\[(\w+):?([^\]]*)\]");

        public static IEnumerable<string> GetOutputTypesFromType(string inputType)
        {
            return inputType == MarkupType ? new[] { PlainTextType } : Array.Empty<string>();
        }

        public static void Convert(byte[] input, string inputType, Stream output, string outputType)
        {
            if (inputType != MarkupType || outputType != PlainTextType)
                throw new NotSupportedException($"Cannot convert {inputType} to {outputType}.");

            var lines = new List<string>();
            foreach (var line in Encoding.UTF8.GetString(input).Split('\n'))
            {
                var text = Tag.Replace(line.TrimEnd('\r'), tag => tag.Groups[1].Value == "column" ? ColumnText(tag.Groups[2].Value) : string.Empty);
                // A line that held only commands leaves no line behind.
                if (text.Length > 0 || !Tag.IsMatch(line))
                    lines.Add(text);
            }

            var bytes = Encoding.UTF8.GetBytes(string.Join("\n", lines));
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The text of the left, center and right parts of a column command, as written.
        /// </summary>
        private static string ColumnText(string arguments)
        {
            var parts = arguments.Split(';').Select(part => part.Trim());
            return string.Join(" ", parts
                .Where(part => part.StartsWith("left ") || part.StartsWith("center ") || part.StartsWith("right "))
                .Select(part => part.Substring(part.IndexOf(' ') + 1)));
        }
    }
}

namespace StarCloudPRNTUtility
{
}
