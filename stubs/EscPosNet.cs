// Stand-in for the ESCPOS_NET library, which NuGet does not serve here. It holds only the members
// this back end calls; each emits the ESC/POS command bytes for what it names.
using System.Text;

namespace ESCPOS_NET.Emitters
{
    [Flags]
    public enum PrintStyle
    {
        None = 0,
        DoubleHeight = 16,
        DoubleWidth = 32,
    }

    public enum CodePage
    {
        PC858_EURO = 19,
    }

    public class EPSON
    {
        private const byte Esc = 0x1B;
        private const byte Gs = 0x1D;
        private const byte LineFeed = 0x0A;

        // ESC a 0
        public byte[] LeftAlign() => new byte[] { Esc, 0x61, 0 };

        // ESC ! n, with n the sum of the style bits
        public byte[] SetStyles(PrintStyle style) => new byte[] { Esc, 0x21, (byte)style };

        public byte[] Print(string text) => Encoding.Latin1.GetBytes(text ?? string.Empty);

        public byte[] PrintLine(string text) => Print(text).Append(LineFeed).ToArray();

        // ESC t n
        public byte[] CodePage(CodePage codePage) => new byte[] { Esc, 0x74, (byte)codePage };

        // GS V 66 n: feeds n lines, then cuts leaving one point uncut
        public byte[] PartialCutAfterFeed(int lineCount) => new byte[] { Gs, 0x56, 0x42, (byte)lineCount };
    }
}

namespace ESCPOS_NET.Utilities
{
    public static class ByteSplicer
    {
        /// <summary>
        /// Joins the arrays in order, passing over null ones.
        /// </summary>
        public static byte[] Combine(params byte[][] byteArrays)
        {
            return byteArrays.Where(bytes => bytes != null).SelectMany(bytes => bytes).ToArray();
        }
    }
}

namespace ESCPOS_NET.Printers
{
}
