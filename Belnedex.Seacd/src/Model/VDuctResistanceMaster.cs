/*
 * Holds a Define object for duct and equipment resistance data and saves it to and loads it from
 * VDuctResistance.json in a given directory. LoadData returns null on any read error. SaveData
 * creates the directory first and lets any write error reach the caller. AppendResistances merges
 * key and value lists without replacing existing entries.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 風量計算シート用ダクト機器類圧損データベース
    /// </summary>
    [DataContract]
    public class VDuctResistanceMaster : EntityBase
    {
        public VDuctResistanceMaster()
        {
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        [DataMember]
        public VDuctResistanceDefine Define { get; set; }

        /// <summary>
        /// Creating the directory before the write lets a first save into a new folder succeed.
        /// Exceptions are not caught here.
        /// </summary>
        public void SaveData(string filePath)
        {
            var json = this.SerializeJson();
            FileTools.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, json, Encoding.UTF8);
        }

        /// <summary>
        /// アイテムの追加。<br/>
        /// 重複分は追加しない
        /// </summary>
        public static void AppendResistances(DoRecordKeyList<string, KeyValuePair<decimal?>> resultItems, DoRecordKeyList<string, KeyValuePair<decimal?>> appendItems)
        {
            // An entry is added, as a new KeyValuePair holding the same key and value, only when
            // its key is not already in resultItems, so existing values are kept. Example: result
            // {a:1} and append {a:2, b:3} give {a:1, b:3}.
            foreach (var appendItem in appendItems)
            {
                if (!resultItems.Contains(appendItem.Key))
                {
                    resultItems.Add(new KeyValuePair<decimal?>(appendItem.Key, appendItem.Value));
                }
            }
        }

        public static readonly string fileName = "VDuctResistance.json";

        /// <summary>
        /// Returns null when the file is missing or cannot be parsed, so callers must check for
        /// null.
        /// </summary>
        public static VDuctResistanceMaster LoadData(string filePath)
        {
            VDuctResistanceMaster result = null;

            try
            {
                result = DeserializeJsonFile<VDuctResistanceMaster>(filePath);
            }
            catch
            {
                // Do Nothing
            }

            return result;
        }

        /// <summary>
        /// Joins the directory with the fixed file name VDuctResistance.json.
        /// </summary>
        public static string GetFilePath(string generalMasterDirPath)
        {
            return System.IO.Path.Combine(generalMasterDirPath, fileName);
        }
    }
}
