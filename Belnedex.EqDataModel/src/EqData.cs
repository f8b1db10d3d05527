/*
 * Opens an equipment data directory for one process. The constructor derives the current, download
 * and figure paths and a mutex name prefix from the directory path, then tries a named mutex to
 * learn whether this is the first instance on that directory. Load first loads the spec item
 * collection, then takes a second named mutex, waiting up to 30 seconds, and lets only the first
 * instance run EqDataUpdater.CurrentUpdate. It then releases that lock and reads the info file,
 * maker data and figure data from the current directory. Progress is reported four times, the
 * count GetLoadProgressCallCount returns.
 */
using System;
using System.Runtime.Serialization;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Drawing;

namespace Belnedex.EqDataModel
{
    /// <summary>
    /// 機器データ
    /// </summary>
    public class EqData
    {
        /// <summary>
        /// In seconds; applied as the timeout of the shared HttpClient.
        /// </summary>
        private static readonly int downloadTimeOut = 30;
        /// <summary>
        /// In milliseconds: Load waits up to 30 seconds for the update mutex.
        /// </summary>
        private static readonly int dataUnlockWaitTime = 30000;
        private static readonly string instanceMutexSubName = "_boot";
        private static readonly string dataUpdateMutexSubName = "_update";

        /// <summary>
        /// A single static client; its Timeout applies to every request sent through it.
        /// </summary>
        internal static HttpClient NetClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(downloadTimeOut) };

        private Mutex instanceMutex;
        protected string MutexNamePrefix { get; private set; }
        public bool IsFirstInstance { get; private set; }

        public string InstallEqDataDirPath { get; private set; }
        public string EqDataDirPath { get; private set; }
        public string CurrentDirPath { get; private set; }
        public string DownloadDirPath { get; private set; }
        public string FigureDirPath { get; private set; }
        public EqDataInfo EqDataInfo { get; private set; }
        public ApplianceMakerContainer MakerContainer { get; private set; }
        public ApplianceFigureEntityContainer FigureEntityContainer { get; private set; }

        public EqData(string installEqDataDirPath, string eqDataDirPath)
        {
            Initialize(default);
            this.InstallEqDataDirPath = installEqDataDirPath;
            this.EqDataDirPath = eqDataDirPath;
            this.CurrentDirPath = Path.Combine(eqDataDirPath, EqDataConstants.EqDataCurrentDirName);
            this. DownloadDirPath = Path.Combine(eqDataDirPath, EqDataConstants.EqDataDownloadDirName);
            this.FigureDirPath = Path.Combine(this.CurrentDirPath, EqDataConstants.FigureDirName);
               
            // Example: "C:\Eq Data" becomes "Global\c:_eq_data", so the instance mutex is
            // "Global\c:_eq_data_boot". Backslashes are replaced because a name after the Global\
            // prefix may not contain them. Lowercasing makes paths that differ only in case share
            // one mutex, and full-width spaces are replaced like normal ones.
            MutexNamePrefix = "Global\\" + eqDataDirPath.ToLower().Replace("\\", "_").Replace(" ", "_").Replace("　", "_");
            string mutexUniqueName = MutexNamePrefix + instanceMutexSubName;
            this.instanceMutex = new Mutex(false, mutexUniqueName);
            try
            {
                // WaitOne(0) tries once without waiting, so the first caller gets ownership and
                // later ones get false; any exception from the wait leaves IsFirstInstance false.
                this.IsFirstInstance = this.instanceMutex.WaitOne(0);
            }
            catch
            {
            }
        }

        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }


        /// <summary>
        /// ロード進捗呼び出し回数を取得
        /// </summary>
        /// <returns></returns>
        public static int GetLoadProgressCallCount()
        {
            return 4;
        }

        public static EqData Load(System.Version supportEqDataFormatVersion, string installEqDataDirPath, string eqDataDirPath, Uri eqDataReleaseUri, Uri eqDataReleaseInfosFileUri, Uri eqDataReleaseNoteUri, Point updateDialogShowScreenInPoint, IProgress<string> progress, out string nonLoadInfo)
        {
            nonLoadInfo = null;
            EqData data = new EqData(installEqDataDirPath, eqDataDirPath);

            // 仕様一覧
            if (progress != null)
                progress.Report("機器仕様項目読み込み");
            // ApplianceSpec resolves its values through ApplianceSpecItemCollection.Current, so
            // the collection is loaded ahead of the data reads that follow.
            ApplianceSpecItemCollection.LoadDataCurrent();

            Mutex updateLockMutex = MutexTools.Lock(data.MutexNamePrefix + dataUpdateMutexSubName, dataUnlockWaitTime);
            // Null means MutexTools.Lock timed out after waiting the full 30 seconds for another
            // holder of the update lock.
            if (updateLockMutex == null)
            {
                throw new Exception($"機器データへのアクセスができませんでした。\n機器データ更新中の場合は完了後に再度起動してください。");
            }
            try
            {
                // 機器データ更新
                if (progress != null)
                    progress.Report("機器データ更新");
                if (data.IsFirstInstance)
                {
                    EqDataUpdater.CurrentUpdate(supportEqDataFormatVersion, data.InstallEqDataDirPath, data.EqDataDirPath, data.CurrentDirPath, data.DownloadDirPath, eqDataReleaseUri, eqDataReleaseInfosFileUri, eqDataReleaseNoteUri, updateDialogShowScreenInPoint);
                }

                // Released as soon as the update step ends, so the remaining reads run without the
                // lock.
                MutexTools.Unlock(ref updateLockMutex);

                // Info情報取得
                data.EqDataInfo = GetCurrentInfo(data.CurrentDirPath);

                // メーカー情報
                if (progress != null)
                    progress.Report("機器メーカー情報読み込み");
                data.MakerContainer = ApplianceMakerContainer.FromDirPath(data.CurrentDirPath, true, out nonLoadInfo);
                // 姿図情報
                if (progress != null)
                    progress.Report("機器姿図情報読み込み");
                string figureEntityFilePath = Path.Combine(data.FigureDirPath, EqDataConstants.FigureEntityFileName);
                data.FigureEntityContainer = ApplianceFigureEntityContainer.LoadData(figureEntityFilePath);
             
            }
            catch (Exception ex)
            {
                // If the failure came after the release above, updateLockMutex is already null and
                // this call does nothing; the original exception is kept as InnerException.
                MutexTools.Unlock(ref updateLockMutex);
                throw new Exception("機器データの読み込みができませんでした。", ex);
            }

            return data;
        }

        internal static EqDataInfo GetCurrentInfo(string currentDirPath)
        {
            // Any failure to read or parse the info file yields null, so EqDataInfo can be null
            // after Load.
            EqDataInfo info = null;
            try
            {
                info = EqDataInfo.LoadJsonFile<EqDataInfo>(Path.Combine(currentDirPath, EqDataConstants.EqDataInfoFileName));
            }
            catch
            {

            }
            return info;
        }
    }
}
