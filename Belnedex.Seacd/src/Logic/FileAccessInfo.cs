/*
 * Keeps a most-recent-first list of opened file paths, up to 30, in a history config under the
 * keys AccessFilePath1 to AccessFilePath30. Each public change reads the whole list with GetItems,
 * edits it in memory and rewrites every key with SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    public class FileAccessInfo
    {
        public const int MaxHistryCount = 30;

        static readonly AppConfig ConfigFile;

        /// <summary>
        /// The shared history config is loaded once, the first time the class is used.
        /// </summary>
        static FileAccessInfo()
        {
            ConfigFile = AppConfig.LoadFile("Belnedex.Seacd.2.Config.", 10000, Root.FileAccessHistoryFilePath);
        }

        public string FilePath { get; set; }

        public string FileName { get { return Path.GetFileName(FilePath); } }

        public bool Equals(FileAccessInfo item)
        {
            // Paths compare ignoring case. A null FilePath on either side throws.
            return this.FilePath.ToLower() == item.FilePath.ToLower();
        }

        public override string ToString()
        {
            return FileName;
        }

        #region Workメソッド

        public static IList<FileAccessInfo> GetItems()
        {
            bool existsConfig = File.Exists(Root.FileAccessHistoryFilePath);
            // While the history file does not exist, entries are read from AppConfig.Current and
            // then saved into the history file, so later calls use that file.
            AppConfig config = existsConfig ? ConfigFile : AppConfig.Current;
            List<FileAccessInfo> list = new List<FileAccessInfo>();
            for (int i = 0; i < MaxHistryCount; i++)
            {
                string key = "AccessFilePath" + (i + 1).ToString();
                string value = config.GetValue<string>(key, null);
                // Reading stops at the first missing key, so entries after a gap are not returned.
                if (value == null)
                    break;
                list.Add(new FileAccessInfo()
                {
                    FilePath = value,
                });
            }
            if (existsConfig == false)
                SaveConfig(list);
            return list;
        }

        public static void AddItem(string filePath)
        {
            IList<FileAccessInfo> list = GetItems();
            FileAccessInfo appendItem = new FileAccessInfo()
            {
                FilePath = filePath,
            };
            RemoveItem(list, appendItem);
            list.Insert(0, appendItem);
            // Example: a full list of 30 plus the new path at the front gives 31 entries, and the
            // loop removes index 30, the oldest.
            for (int i = list.Count - 1; i > (MaxHistryCount - 1); i--)
            {
                list.RemoveAt(i);
            }
            SaveConfig(list);
        }

        public static void RemoveItem(FileAccessInfo removeItem)
        {
            IList<FileAccessInfo> list = GetItems();
            RemoveItem(list, removeItem);
            SaveConfig(list);
        }

        private static void RemoveItem(IList<FileAccessInfo> itemList, FileAccessInfo removeItem)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].Equals(removeItem))
                {
                    itemList.RemoveAt(i);
                }
            }
        }

        private static void SaveConfig(IList<FileAccessInfo> itemList)
        {
            // All 30 keys are cleared first. Otherwise, going from 5 entries to 4 would leave
            // AccessFilePath5 behind, and GetItems would read it back.
            for (int i = 0; i < MaxHistryCount; i++)
            {
                ConfigFile.Remove("AccessFilePath" + (i + 1).ToString());
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                ConfigFile.SetValue("AccessFilePath" + (i + 1).ToString(), itemList[i].FilePath);
            }
            ConfigFile.SaveFile();
        }
        #endregion
    }
}
