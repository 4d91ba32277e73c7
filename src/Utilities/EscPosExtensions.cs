namespace EscPosClientTests
{
    public static class EscPosExtensions
    {
        /// <summary>
        /// ESC B n t: sounds the buzzer n times, each lasting t units.
        /// </summary>
        public static byte[] Beep(int times, int duration)
        {
            return new byte[] { 0x1B, 0x42, (byte)times, (byte)duration };
        }
    }
}
