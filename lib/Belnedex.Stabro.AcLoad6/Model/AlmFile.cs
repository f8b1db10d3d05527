using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using Belnedex.Stabro.AcLoad6.Model.Entity;

namespace Belnedex.Stabro.AcLoad6.Model
{
    /// <summary>
    /// 負荷計算ファイルの形式：zip の書庫で、ドキュメント本体を DocumentEntryName の JSON に、
    /// 室負荷を RoomLoads フォルダの JSON（List&lt;RoomLoad&gt;、RoomLoadsPerFile 室ずつ）に持ちます。
    /// </summary>
    internal static class AlmFile
    {
        internal const string DocumentEntryName = "Data.json";

        internal const string RoomLoadsFolderName = "RoomLoads";

        internal const int RoomLoadsPerFile = 100;

        internal static T Load<T>(string filePath)
        {
            using (var archive = ZipFile.OpenRead(filePath))
            {
                var entry = archive.GetEntry(DocumentEntryName);
                if (entry == null)
                {
                    throw new InvalidDataException("負荷計算ファイルにドキュメントがありません。: " + filePath);
                }
                using (var stream = entry.Open())
                {
                    return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
                }
            }
        }

        internal static void Save<T>(string filePath, T document, IList<RoomLoad> roomLoads)
        {
            var tempPath = filePath + ".tmp";
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
            using (var archive = ZipFile.Open(tempPath, ZipArchiveMode.Create))
            {
                Write(archive, DocumentEntryName, document);
                for (int i = 0, n = 0; i < roomLoads.Count; i += RoomLoadsPerFile, n++)
                {
                    var part = new List<RoomLoad>();
                    for (int j = i; j < i + RoomLoadsPerFile && j < roomLoads.Count; j++)
                    {
                        part.Add(roomLoads[j]);
                    }
                    Write(archive, RoomLoadsFolderName + "/" + n.ToString("D4") + ".json", part);
                }
            }
            // 書き終えてから置き換えるので、失敗しても元のファイルは残ります。
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            File.Move(tempPath, filePath);
        }

        private static void Write<TValue>(ZipArchive archive, string entryName, TValue value)
        {
            using (var stream = archive.CreateEntry(entryName).Open())
            {
                new DataContractJsonSerializer(typeof(TValue)).WriteObject(stream, value);
            }
        }
    }
}
