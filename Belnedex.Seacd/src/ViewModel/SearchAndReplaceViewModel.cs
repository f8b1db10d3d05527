/*
 * Holds the search and replacement text for a find-and-replace dialog, and keeps a recent history
 * of each text in AppConfig under numbered keys. Static helpers match, replace and count text in
 * an appliance's Name spec item. The caller supplies the replace, replace-all and search-next
 * commands; this class adds only CloseCommand. History lists load on first read and are dropped by
 * Update so the next read reloads them. AddHistory rewrites the whole numbered key set through
 * SaveConfig.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    internal class SearchAndReplaceViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps each history at 30 entries, stored under the keys "&lt;name&gt;1" to
        /// "&lt;name&gt;30".
        /// </summary>
        private static readonly int maxHistoryCount = 30;
        private string searchString;
        private IList<string> searchStringList;
        private string replacementString;
        private IList<string> replacementStringList;

        public SearchAndReplaceViewModel(ICommand replace, ICommand replaceAll, ICommand searchNext)
        {
            // Starts each field with the newest history entry, or null when that history is empty.
            this.SearchString = this.SearchStringList.FirstOrDefault();
            this.ReplacementString = this.ReplacementStringList.FirstOrDefault();
            this.ReplaceCommand = replace;
            this.ReplaceAllCommand = replaceAll;
            this.SearchNextCommand = searchNext;
            this.CloseCommand = new DelegateCommand(() => true, () => this.CloseView());
        }

        public IList<string> SearchStringList
        {
            get
            {
                if (this.searchStringList == null) this.searchStringList = GetHistory("SearchStringHistory");
                return this.searchStringList;
            }
        }
        public string SearchString
        {
            get
            {
                return this.searchString;
            }
            set
            {
                // Incoming text goes through StringTools.Substring(value, 0, 255) before it is
                // stored.
                this.searchString = StringTools.Substring(value, 0, 255);
            }
        }
        public IList<string> ReplacementStringList
        {
            get
            {
                if (this.replacementStringList == null) this.replacementStringList = GetHistory("ReplacementStringHistory");
                return this.replacementStringList;
            }
        }
        public string ReplacementString
        {
            get
            {
                return this.replacementString;
            }
            set
            {
                this.replacementString = StringTools.Substring(value, 0, 255);
            }
        }
        public bool IsPerfectMatch { get; set; }
        public ICommand ReplaceCommand { get; private set; }
        public ICommand ReplaceAllCommand { get; private set; }
        public ICommand SearchNextCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        //見つかった場合、trueを返す
        public static bool SearchModelName(ApplianceInfo appInfo, string searchString, bool isPerfectMatch)
        {
            bool isMatch = false;

            var eqId = ApplianceSpecItemKeys.Name;

            if (appInfo != null)
            {
                // Reads the appliance's Name spec item as a string; a null appInfo gives false
                // without reading anything.
                string beforStr = appInfo.Spec.GetStringValue(eqId);

                if (StringTools.IsMatchString(beforStr, searchString, isPerfectMatch))
                {
                    isMatch = true;
                }
            }

            return isMatch;
        }

        //見つかった場合、trueを返す
        public static bool ReplaceModelName(ApplianceInfo appInfo, string searchString, string replacementString, bool isPerfectMatch)
        {
            bool isMatch = false;

            var eqId = ApplianceSpecItemKeys.Name;

            if (appInfo != null)
            {
                string beforStr = appInfo.Spec.GetStringValue(eqId);

                if (StringTools.IsMatchString(beforStr, searchString, isPerfectMatch))
                {
                    // The name is written back only after a match, so a false result means the
                    // spec was not changed.
                    string afterStr = StringTools.Replace(beforStr, searchString, replacementString);
                    appInfo.Spec.SetValue(eqId, afterStr);
                    isMatch = true;
                }
            }

            return isMatch;
        }

        public static int GetReplacementCount(IEnumerable<string> list, string searchString, bool isPerfectMatch)
        {
            int systemCount = 0;

            // A perfect match counts the items equal to the search text; otherwise
            // StringTools.CountChar results are summed. For ["A","AB","C"] with "A", the
            // perfect-match count is 1.
            if (isPerfectMatch)
            {
                systemCount = list.Count(item => item == searchString);
            }
            else
            {
                systemCount = list.Sum(item => StringTools.CountChar(item, searchString));
            }

            return systemCount;
        }

        public static IList<string> GetHistory(string appConfigName)
        {
            List<string> itemList = new List<string>();

            // Reading stops at the first missing key, so a gap hides later entries: with keys 1, 2
            // and 4 present, two items come back.
            for (int i = 0; i < maxHistoryCount; i++)
            {
                string item = AppConfig.Current.GetValue(appConfigName + (i + 1).ToString(), null as string);
                if (item == null) break;
                itemList.Add(item);
            }

            return itemList;
        }

        public static void AddHistory(string appConfigName, string newStringHistory)
        {
            // Null or empty text is never recorded.
            if (String.IsNullOrEmpty(newStringHistory)) return;
            IList<string> itemList = GetHistory(appConfigName);
            // Removes matching entries before the insert, so a reused text moves to the front
            // rather than appearing twice.
            ClearHistory(itemList, newStringHistory);
            itemList.Insert(0, newStringHistory);

            // Trims from the end down to 30 entries: after an insert into a full list there are
            // 31, and index 30 is removed.
            for (int i = itemList.Count - 1; i > maxHistoryCount - 1; i--)
            {
                itemList.RemoveAt(i);
            }

            SaveConfig(appConfigName, itemList);
        }

        public static void ClearHistory(IList<string> itemList, string removeItem)
        {
            for (int i=0; i<itemList.Count; i++)
            {
                if (itemList[i].Equals(removeItem)) itemList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Clears both histories in AppConfig only; a view model's cached lists stay until Update
        /// runs.
        /// </summary>
        public static void ClearHistory()
        {
            SaveConfig("SearchStringHistory", new List<string>());
            SaveConfig("ReplacementStringHistory", new List<string>());
        }

        private static void SaveConfig(string appConfigName, IList<string> itemList)
        {
            // All 30 keys are removed before writing, so a shorter list leaves no old tail entries
            // for GetHistory to read back; the list is then written to keys 1 and up, and the file
            // is saved once.
            for (int i = maxHistoryCount, j = 0; j < i; j++) AppConfig.Current.Remove(appConfigName + (j + 1).ToString());
            for (int i = 0; i < itemList.Count; i++) AppConfig.Current.SetValue(appConfigName + (i + 1).ToString(), itemList[i], true);
            AppConfig.Current.SaveFile();
        }

        public override void Update()
        {
            // Clears the cached lists so the next read of either list property reloads it from
            // AppConfig.
            this.searchStringList = null;
            this.replacementStringList = null;
        }
    }
}
