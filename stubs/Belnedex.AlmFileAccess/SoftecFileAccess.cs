// Stand-in for the H27 load-calculation file access (Belnedex.AlmFileAccess.SoftecFileAccess): the .softec/.isalm file format belongs to the load-calculation program and is not available here.
using System;

namespace Belnedex.AlmFileAccess
{
    /// <summary>
    /// Reads and writes the H27 load-calculation program's database files. Their format is not
    /// available here: Load and Save refuse with NotSupportedException, and the export that
    /// calls them shows the error.
    /// </summary>
    public static class SoftecFileAccess
    {
        public static DaoDatabase Load(string filePath)
        {
            throw new NotSupportedException("STABRO H27 のファイル形式は読み込めません: " + filePath);
        }

        public static void Save(DaoDatabase database, string filePath)
        {
            throw new NotSupportedException("STABRO H27 のファイル形式は書き込めません: " + filePath);
        }
    }
}
