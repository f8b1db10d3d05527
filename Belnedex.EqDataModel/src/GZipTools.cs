/*
 * Compresses a byte array to GZip bytes and decompresses it back, entirely in memory. Both methods
 * swallow every exception and signal failure by returning null, so callers must null-check the
 * result instead of catching.
 */
using System.IO;
using System.IO.Compression;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// .NETの[GZip]ファイルを圧縮・解凍するユーティリティです。
    /// </summary>
    public static class GZipTools
    {
        /// <summary>
        /// 引数で指定されたバイト配列をGZip形式で圧縮する。失敗した場合はnullを返す。
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] bytes)
        {
            byte[] dat = null;
            try
            {
                MemoryStream MemStream1 = new MemoryStream(bytes);
                MemoryStream MemStream2 = new MemoryStream();
                GZipStream CompStream = new GZipStream(MemStream2, CompressionMode.Compress);
                MemStream1.CopyTo(CompStream);
                // Closing the GZipStream writes the last compressed block and the GZip footer, so
                // reading MemStream2 before this would give truncated data. The close also closes
                // MemStream2, but MemoryStream.ToArray still works on a closed stream.
                CompStream.Close();
                dat = MemStream2.ToArray();
                MemStream1.Close();
            }
            catch
            {
            }
            return dat;
        }

        /// <summary>
        /// 引数で指定されたGZip形式のバイト配列を解凍する。失敗した場合はnullを返す。
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] bytes)
        {
            byte[] dat = null;
            try
            {
                MemoryStream MemStream1 = new MemoryStream(bytes);
                MemoryStream MemStream2 = new MemoryStream();
                // Here MemStream1 holds the compressed input and is wrapped for reading. Input
                // that is not valid GZip throws during CopyTo, and the method then returns null.
                GZipStream CompStream = new GZipStream(MemStream1, CompressionMode.Decompress);
                CompStream.CopyTo(MemStream2);
                CompStream.Close();
                dat = MemStream2.ToArray();
                MemStream2.Close();
            }
            catch
            {
            }
            return dat;
        }
    }
}
