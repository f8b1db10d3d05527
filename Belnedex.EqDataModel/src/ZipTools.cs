/*
 * Wraps System.IO.Compression to extract a zip either wholly into a folder, as one entry to a
 * file, or as one entry read into a string. Each method opens and disposes the archive on every
 * call. Any I/O or format exception reaches the caller, and the boolean results are true whenever
 * they return.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Belnedex.EqDataModel
{
    public static class ZipTools
    {
        /// <summary>
        /// ExtractToDirectory throws if a file it would write already exists. ExtractTempDir
        /// therefore passes a newly created folder.
        /// </summary>
        public static bool ExtractAllFiles(string zipFilePath, string extractDirPath)
        {
            bool isSuccess = false;

            try
            {
                using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Read))
                {
                    archive.ExtractToDirectory(extractDirPath);
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }

        /// <summary>
        /// A missing entry name or an existing target file makes this throw rather than return
        /// false.
        /// </summary>
        public static bool ExtractFile(string zipFilePath, string extractEntryName, string saveFilePath)
        {
            bool isSuccess = false;

            try
            {
                using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(extractEntryName);
                    entry.ExtractToFile(saveFilePath);
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns null instead of throwing when no entry has exactly this name. The name is
        /// matched as stored, so case must agree.
        /// </summary>
        public static string ExtractString(string zipFilePath, string extractEntryName, Encoding encoding)
        {
            string text = null;

            try
            {
                using (ZipArchive archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(extractEntryName);

                    if (entry != null)
                    {
                        using (StreamReader reader = new StreamReader(entry.Open(), encoding))
                        {
                            text = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return text;
        }
    }
}
