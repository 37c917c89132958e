namespace System
{
    public static class ByteArrayExtensions
    {
        /// <summary>A copy of <paramref name="length"/> bytes of the array, starting at <paramref name="offset"/>.</summary>
        public static byte[] GetBytes(this byte[] bytes, int offset, int length)
        {
            var result = new byte[length];
            Array.Copy(bytes, offset, result, 0, length);
            return result;
        }
    }
}
