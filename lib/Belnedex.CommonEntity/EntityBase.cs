using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Belnedex.DoRecord;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// エンティティの基底: DataContract (JSON) による複製・文字列化・ファイル保存と読込。
    /// ファイルは zip 書庫で、エンティティの JSON を <see cref="DataEntryName"/> に持つ。
    /// </summary>
    [DataContract]
    public abstract class EntityBase : DoRecordEntity
    {
        /// <summary>ファイル (zip 書庫) 内のデータ本体の名前</summary>
        public const string DataEntryName = "Data.json";

        /// <summary>画面などが付ける任意の情報 (保存しない)</summary>
        public object Tag { get; set; }

        [DataMember(Name = "Keys", EmitDefaultValue = false)]
        private Dictionary<string, string> keys;

        /// <summary>名前付きの追加情報 (取込順など、保存する)</summary>
        public Dictionary<string, string> Keys
        {
            get { return this.keys ?? (this.keys = new Dictionary<string, string>()); }
        }

        /// <summary>
        /// DataContract で複製する (同じ型の新しいインスタンス)。
        /// </summary>
        public T DeepClone<T>() where T : EntityBase
        {
            return (T)EntityExtensions.DeepClone<EntityBase>(this);
        }

        /// <summary>
        /// ファイル (zip 書庫) に保存する。
        /// </summary>
        public virtual void SaveFile(string filePath)
        {
            string json = this.SerializeJson();
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
            {
                var entry = archive.CreateEntry(DataEntryName);
                using (var writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
                {
                    writer.Write(json);
                }
            }
        }

        /// <summary>
        /// ファイル (zip 書庫) を読み込む。書庫でなければ InvalidDataException。
        /// </summary>
        public static T LoadFile<T>(string filePath)
        {
            using (var archive = ZipFile.OpenRead(filePath))
            {
                var entry = archive.GetEntry(DataEntryName);
                if (entry == null)
                {
                    throw new InvalidDataException(DataEntryName + " がありません: " + filePath);
                }
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return DeserializeJsonString<T>(reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// ファイル (zip 書庫) をフォルダに展開して読み込む。
        /// </summary>
        /// <param name="extractDirPath">展開先フォルダ (null なら一時フォルダを作る)</param>
        /// <param name="zipArchiveDirPath">展開したフォルダ</param>
        public static T LoadFile<T>(string filePath, string extractDirPath, out string zipArchiveDirPath)
        {
            zipArchiveDirPath = extractDirPath ?? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(zipArchiveDirPath);
            ZipFile.ExtractToDirectory(filePath, zipArchiveDirPath);
            return DeserializeJsonFile<T>(Path.Combine(zipArchiveDirPath, DataEntryName));
        }

        /// <summary>このエンティティを JSON 文字列にする</summary>
        public string SerializeJson()
        {
            return SerializeJson(this, null);
        }

        /// <summary>JSON 文字列にする</summary>
        public static string SerializeJson(object obj, Type[] knownTypes = null)
        {
            var serializer = new DataContractJsonSerializer(obj.GetType(), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>JSON 文字列から作る</summary>
        public static T DeserializeJsonString<T>(string json, Type[] knownTypes = null)
        {
            var serializer = new DataContractJsonSerializer(typeof(T), knownTypes);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>JSON ファイルから作る</summary>
        public static T DeserializeJsonFile<T>(string filePath, Type[] knownTypes = null)
        {
            return DeserializeJsonString<T>(File.ReadAllText(filePath, Encoding.UTF8), knownTypes);
        }
    }
}
