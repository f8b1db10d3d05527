/*
 * Sets up the master-data directory paths on the shared Root.Current object, removes older data
 * folders, and loads the master data. InitPath has to run before Load, because Load reads the
 * GeneralMasterDirPath and ApplianceMasterDirPath values that InitPath fills in. Load switches the
 * current culture to invariant while reading, turns any unreadable appliance files into one error
 * shown through ExceptionLogic, and returns whatever MasterData was produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// メンテナンスデータの読み込みを行います。
    /// </summary>
    public static class MasterDataLoder
    {
        /// <summary>
        /// 必須ディレクトリパスの設定を行います。
        /// </summary>
        public static void InitPath()
        {
            // The Appliance and CadFrame folders always come from the setup master data root,
            // whatever root is chosen below.
            Root.Current.ApplianceMasterDirPath = Path.Combine(Root.SetupMasterDataRootDirPath, "Appliance");
            Root.Current.CadFrameMasterDirPath
                = Path.Combine(Root.SetupMasterDataRootDirPath, "CadFrame");

            // The default root is used unless a user master data path is set; a null user path
            // keeps the default.
            Root.Current.MasterDataRootDirPath = Root.DefaultMasterDataRootDirPath;
            if (Root.Current.UserMasterDataDirPath != null)
            {
                Root.Current.MasterDataRootDirPath = Root.Current.UserMasterDataDirPath;
            }
            // These two paths are built from the root chosen just above, so they must be set after
            // that choice.
            Root.Current.GeneralMasterDirPath = Path.Combine(Root.Current.MasterDataRootDirPath, "General");
            Root.Current.UserApplianceDirPath = Path.Combine(Root.Current.MasterDataRootDirPath, "Appliance");
        }

        /// <summary>
        /// 古いディレクトリを削除します。
        /// </summary>
        public static void DeleteOldDatas()
        {
            // ユーザーの[Appliance]フォルダを削除
            if (Root.Current.UserMasterDataDirPath != null)
            {
                // This is skipped when no user master data path is set; in that case only the
                // default root at the end is deleted.
                string oldDirPath = Path.Combine(Root.Current.UserMasterDataDirPath, "Appliance");
                FileTools.DeleteDirectory(oldDirPath, true);
            }
            // ユーザーの[CadFrame]フォルダを削除
            if (Root.Current.UserMasterDataDirPath != null)
            {
                string oldDirPath = Path.Combine(Root.Current.UserMasterDataDirPath, "CadFrame");
                FileTools.DeleteDirectory(oldDirPath, true);
            }
            // 既定のマスターデータフォルダを削除
            FileTools.DeleteDirectory(Root.DefaultMasterDataRootDirPath, false);
        }

        /// <summary>
        /// メンテナンスデータを読み込みます。
        /// </summary>
        /// <param name="progressReport">進捗報告。</param>
        public static MasterData Load(EditionManager.EditionModes editionMode, Action<int> progressReport)
        {
            // This stays null if MasterData.Load throws, and then the caller receives null.
            MasterData md = null;
            // 日本語環境から海外へ持っていった際、運転操作室等の数値が変わらないようにする
            var previousCulture = CultureTools.SetCurrentCulture(System.Globalization.CultureInfo.InvariantCulture);

            ApplianceSpecItemCollection.LoadDataCurrent();

            try
            {
                // MasterData.Load adds the paths of appliance files it could not read to this list
                // instead of failing on them.
                var readerrorFilePaths = new List<string>();
                md = MasterData.Load(Root.Current.GeneralMasterDirPath, Root.Current.ApplianceMasterDirPath, editionMode, readerrorFilePaths, progressReport);
                // The message holds only file names, one per line after an empty line. Because the
                // exception is caught just below, md has already been assigned and is still
                // returned after the error is shown.
                if (readerrorFilePaths.Count != 0)
                {
                    string ermes = "次の機器ファイルが読み込めませんでした。";
                    ermes += "\n";
                    foreach (string filePath in readerrorFilePaths)
                    {
                        ermes += "\n";
                        ermes += Path.GetFileName(filePath);
                    }
                    throw new Exception(ermes);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here and not rethrown, so Load goes on to restore the culture
                // and return.
                ExceptionLogic.Show(ex);
            }
            // This restores the culture saved before loading, so the invariant setting does not
            // last past this call.
            CultureTools.SetCurrentCulture(previousCulture);

            return md;
        }
    }
}
