/*
 * Holds the RoomGroup collection and moves it to and from JSON master files. SaveData serializes
 * the whole container and writes it to disk, creating the folder first. LoadData reads a file back
 * and returns an empty container when the file is absent or cannot be read. GetFilePath picks the
 * edition-specific file name (R03 or R06) from the StabroNumbers value and joins it to the master
 * directory, giving a path suitable for LoadData and SaveData.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室グループのコンテナです。
    /// </summary>
    [DataContract]
    public class RoomGroupContainer : EntityContainer<DoRecordUidList<RoomGroup>, RoomGroup>
    {
        /// <summary>
        /// 室グループのコンテナのファイル名です。
        /// </summary>
        public static readonly string MasterFileNameR03 = "RoomGroupsR03.json";

        /// <summary>
        /// 室グループのコンテナのファイル名です。
        /// </summary>
        public static readonly string MasterFileNameR06 = "RoomGroupsR06.json";

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomGroupContainer()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
#pragma warning restore IDE0051

        /// <summary>
        /// データを保存します。
        /// </summary>
        /// <param name="filePath">ファイルパスです。</param>
        public void SaveData(string filePath)
        {
            var json = this.SerializeJson();

            // The directory must exist before the write, because File.WriteAllText does not create
            // folders.
            FileTools.CreateDirectory(Path.GetDirectoryName(filePath));
            // With Encoding.UTF8, WriteAllText writes a byte order mark ahead of the JSON, and it
            // overwrites any existing file.
            File.WriteAllText(filePath, json, Encoding.UTF8);
        }

        /// <summary>
        /// データを読み込みます。
        /// </summary>
        /// <param name="filePath">ファイルパスです。</param>
        /// <returns>読み込んだインスタンスです。</returns>
        public static RoomGroupContainer LoadData(string filePath)
        {
            RoomGroupContainer? value = null;
            // The empty catch turns any read or deserialization error, such as malformed JSON,
            // into a new empty container instead of an exception. Callers therefore cannot tell a
            // missing file from one that failed to load.
            try
            {
                if (File.Exists(filePath))
                {
                    value = EntityBase.DeserializeJsonFile<RoomGroupContainer>(filePath);
                }
            }
            catch { }
            // Reached for a missing file, a failed load, or a deserializer that returned null.
            if (value is null)
            {
                value = new RoomGroupContainer();
            }
            return value;
        }

        /// <summary>
        /// マスタファイルのパスを取得します。
        /// </summary>
        /// <param name="generalMasterDirPath">マスタファイルのディレクトリです。</param>
        /// <param name="stabroNumber">基準書回数です。</param>
        /// <returns>マスタファイルのフルパスです。</returns>
        public static string GetFilePath(string generalMasterDirPath, ModelConstants.StabroNumbers stabroNumber)
        {
            string? file = null;
            // 令和03年版 maps to RoomGroupsR03.json and 令和06年版 to RoomGroupsR06.json. Any other value
            // leaves file null, and Path.Combine then throws ArgumentNullException.
            switch (stabroNumber)
            {
                case ModelConstants.StabroNumbers.令和03年版:
                    file = MasterFileNameR03;
                    break;
                case ModelConstants.StabroNumbers.令和06年版:
                    file = MasterFileNameR06;
                    break;
            }
            return Path.Combine(generalMasterDirPath, file!);
        }
    }
}
