/*
 * Runs the WPF application entry point and its process-wide lifecycle. Main builds the App, whose
 * constructor creates the shared Root instance, hooks the dispatcher's unhandled-exception handler
 * and forces software rendering before any window exists. Startup, exit and session-end events are
 * forwarded to Root, and startup is wrapped by plugin callbacks. A named mutex, opened at startup,
 * lets IsLastProcess tell whether another process of the application still holds the same name.
 * Unhandled exceptions raised from the spreadsheet grid assembly are only logged to a daily file;
 * any other exception ends the application once, with a failure exit code.
 */
namespace Belnedex.Seacd
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Interop;
    using System.Threading;
    using System.Windows.Resources;
    using System.Windows.Threading;

    using Belnedex.Seacd.Logic;
    using Belnedex.Seacd.Model;
    using Belnedex.Seacd.Properties;
    using Belnedex.Seacd.View;
    using Belnedex.Seacd.ViewModel;
    using GrapeCity.Windows.SpreadGrid;

    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set by the first non-grid unhandled exception, so that exceptions raised while shutting
        /// down do not run the report and exit sequence again. It is static, so every App instance
        /// in the process shares it.
        /// </summary>
        private static bool isUnhandledExceptionExecute = false;

        /// <summary>
        /// Handle that keeps the named mutex alive for this process. It is null before startup and
        /// between DisposeLastProcessMutex and CreateLastProcessMutex.
        /// </summary>
        private Mutex lastProcessMutex = null;

        public App()
        {
            // Root.Current must exist before any startup event fires, because OnStartup, OnExit
            // and the exception handler all go through Root.
            Root.Current = new Root();

            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(this_DispatcherUnhandledException);
            // This setting applies to the whole process, so every window renders without hardware
            // acceleration.
            System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// エントリーポイント
        /// </summary>
        [STAThread()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// アプリケーション最後のプロセスであるかチェックします。
        /// </summary>
        /// <returns>最後のプロセスの際にtrueを返します。</returns>
        public bool IsLastProcess()
        {
            // The own handle is released first. Otherwise TryOpenExisting would always find this
            // process's own mutex, and the result would always be false.
            this.DisposeLastProcessMutex();
            Mutex tempMutex;
            // Opening succeeds only while another process still holds a handle to the name.
            // Example with two instances running: this one releases its handle, the other's handle
            // keeps the name alive, TryOpenExisting returns true, and result is false.
            bool result = !Mutex.TryOpenExisting("Belnedex.Seacd.2.LastProcess", out tempMutex);
            if (tempMutex != null)
            {
                // The probe handle is dropped at once so that it does not keep the name alive for
                // another process making the same check.
                tempMutex.Dispose();
            }
            // Re-acquires the handle so this process stays visible to other processes' checks
            // after the call.
            this.CreateLastProcessMutex();
            return result;
        }

        /// <summary>
        /// アプリケーション最後のプロセスであるかチェックするためのMutexを生成します。
        /// </summary>
        public void CreateLastProcessMutex()
        {
            // The null guard stops repeated calls from opening a second handle. initiallyOwned is
            // false, so the mutex is never locked, only kept open by name.
            if (this.lastProcessMutex == null)
            {
                this.lastProcessMutex = new Mutex(false, "Belnedex.Seacd.2.LastProcess");
            }
        }

        /// <summary>
        /// アプリケーション終了時のMutexを破棄を行います。
        /// </summary>
        public void DisposeLastProcessMutex()
        {
            if (this.lastProcessMutex != null)
            {
                this.lastProcessMutex.Dispose();
                this.lastProcessMutex = null;
            }
        }

        /// <summary>
        /// 起動した際の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Plugins get their start callback before the command line is parsed and before Root
            // starts up.
            BelnedexFw.Common.PluginManager.Current.CallOnStartup(null);

            // コマンドラインの取得
            Root.Current.StartParam = Root.ResolutionCommandLine(e.Args);

            // Shutdown only queues the exit with the failure code. The mutex creation and plugin
            // callback below still run in this call.
            if (!Root.OnStartUp(Root.Current.StartParam))
            {
                // 起動失敗
                this.Shutdown((int)Root.FailedTerminateCode.OnStartUp);
            }

            // Created after Root.OnStartUp, so from this point this process counts as running for
            // IsLastProcess checks.
            this.CreateLastProcessMutex();

            BelnedexFw.Common.PluginManager.Current.CallOnStartuped(null);
        }

        /// <summary>
        /// アプリケーションシャットダウン前に呼び出されるメソッド。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            // Passes false, whereas OnSessionEnding passes true when the OS session ends.
            Root.OnExit(false);

            base.OnExit(e);
        }

        /// <summary>
        /// OS のシャットダウンまたはログオフ操作により、セッションが終了するときに送信され。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            Root.OnExit(true);

            base.OnSessionEnding(e);
        }

        /// <summary>
        /// 処理されていない例外が発生したときに発生します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void this_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // 処理が終わるまでメインウィンドウが表示されないのを防止する為、Handledを真とする。
            e.Handled = true;

            // スプレッドのアセンブリ情報の取得を行います。
            AssemblyName spreadAssemblyName = typeof(GcSpreadGrid).Assembly.GetName();
            // Compares the exception's Source with the grid assembly's simple name, ignoring case.
            // A null exception or null Source gives null, which never equals the name, so those
            // cases take the shutdown branch.
            if (e.Exception?.Source?.ToLower() == spreadAssemblyName.Name.ToLower())
            {
                // スプレッドで発生した例外はログとして残して処理を継続する

                // 例外ログの保存

                string saveLogFilePath = Path.Combine(Root.LogsDirPath, "Exp" + DateTime.Now.ToString("yyyyMMdd") + ".log");

                // Appends to one file per day under Root.LogsDirPath, named Exp plus the
                // eight-digit year-month-day and .log. The application keeps running.
                ExceptionLogic.AppendLog(saveLogFilePath, Assembly.GetExecutingAssembly(), e.Exception);
            }
            else
            {
                // 終了した事を通知
                // 正常終了以外は理由を通知することでログを正確に残すようにする
                if (!isUnhandledExceptionExecute)
                {
                    // The flag is set before reporting. An exception thrown by the report or exit
                    // code itself re-enters this handler and is only marked handled.
                    isUnhandledExceptionExecute = true;

                    Root.UnhandledExceptionExecute(e.Exception);

                    Root.OnExit(false);

                    // アプリケーションを終了する
                    // e.Handled = true; としても Shutdown は必要
                    this.Shutdown((int)Root.FailedTerminateCode.UnhandledException);
                }
            }
        }
    }
}
