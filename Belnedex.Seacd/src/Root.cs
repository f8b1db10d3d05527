/*
 * Holds the application's shared state: fixed folder and file paths built from
 * LocalApplicationData and the assembly folder, the license and edition, and the splash progress
 * counters. It also runs the startup and shutdown sequence, parses the command line and handles
 * unhandled exceptions. The expected order is: construct a Root (which loads plugins, AppConfig
 * and the Aspose license), assign it to Current, then call OnStartUp. OnStartUp loads the license,
 * checks the edition, shows the splash, activates the license, loads the master data, prepares a
 * project and shows the main window. OnExit releases the license, saves AppConfig and disposes the
 * process mutex.
 */
using System;
using System.Windows;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Diagnostics;

using Belnedex.Seacd.View;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.ViewModel;
using Belnedex.DoRecord;

namespace Belnedex.Seacd
{
    /// <summary>
    /// Static members hold process-wide state, while an instance holds the master-data paths and
    /// start parameters chosen for this run.
    /// </summary>
    public class Root
    {
        #region 定義

        /// <summary>起動に失敗して終了する時の終了コード</summary>
        public enum FailedTerminateCode { OnStartUp = 1, UnhandledException = 2 }

        /// <summary>
        /// 起動オプション_「新規作成して起動」
        /// </summary>
        public const string NewAppStartOption = "/NewApp";

        /// <summary>
        /// 起動オプション_「新規作成・データリンクモード起動」
        /// </summary>
        public const string DataLinkModeStartOption = "/DataLink";

        /// <summary>
        /// 起動オプション_「新規作成・データリンクモード起動・つなBloop接続専用利用」
        /// </summary>
        public const string BLoopModeStartOption = "DMSLink";

        /// <summary>
        /// 起動オプション_「データ検証チェック」
        /// </summary>
        public const string ValidationCheckOption = "/ValidationCheck";

        /// <remarks>アプリコンフィグファイル名</remarks>
        private const string AppConfigFileName = "AppConfig.json";

        /// <remarks>ファイルアクセス履歴ファイル名</remarks>
        private const string FileAccessHistoryFileName = "FileAccessHistory.json";

        /// <remarks>コンフィグフォルダ名</remarks>
        private const string ConfigDirName = "Config";
        
        /// <remarks>ログフォルダ名</remarks>
        private const string LogsDirName = "Logs";

        /// <remarks>製品マスタフォルダ名</remarks>
        private const string EqDataDirName = "EqData";

        /// <remarks>マスタデータフォルダ名</remarks>
        private const string MasterDataDirName = "MasterData";

        /// <remarks>回復フォルダ名</remarks>
        private const string RecoveryDirName = "Recovery";

        /// <remarks>マスタデータフォルダ内の999汎用デフォルトデータを格納するフォルダ名</remarks>
        public const string GeneralMasterDirName = "General";

        /// <remarks>マスタデータフォルダ内のユーザー名・ID・1～998別製品データを格納するフォルダ名</remarks>
        public const string UserEqDataDirName = "Appliance";
        
        /// <remarks>マスタデータフォルダ内の無しCADテンプレート（枠組み）を格納するフォルダ名</remarks>
        public const string CadFrameMasterDirName = "CadFrame";
        #endregion
        

        #region レジストリキー定義


        /// <remarks>プログラムレジストリキーの登録会社名</remarks>
        private const string RegProgramCompanyName = "Belnedex System Planning";

        /// <remarks>プログラムレジストリキーの登録プログラム名</remarks>
        private const string RegProgramName = "Seacd";

        /// <remarks>プログラムレジストリキーに登録する予定のバージョン値</remarks>
        private const string RegAppMajorAndMinorVersion = "2";

        /// <remarks>起動プロセス排他制御のIDとして加える文字列</remarks>
        private const string MutexAppId = "Seacd2";

        /// <remarks>製品KEYの登録予定の処分数（汎用）</remarks>
        private const int AppNumberOfUniversal = 241; 
        
        /// <remarks>製品KEYの登録予定の処分数（社内）</remarks>
        private const int AppNumberOfInCompany = 255;

        /// <remarks>製品KEYの一番目の文字（'I','S',...）</remarks>
        private const string ProductKeyFirstName = "SCD";

        /// <remarks>ライセンス情報レジストリキー</remarks>
        public const string LicenseRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Belnedex System Planning\Seacd\2\License\";

        #endregion

        #region UpdateCheck


        /// <remarks>プログラムレジストリキーの登録プログラム名</remarks>
        public const string ProgramNameForUpdateCheckOnline_x64 = @"Seacd_Online_x64";

        /// <remarks>プログラムレジストリキーの登録プログラム名</remarks>
        public const string ProgramNameForUpdateCheckUSB_x64 = @"Seacd_USB_x64";

        /// <remarks>プログラムレジストリキーの登録プログラム名</remarks>
        public const string ProgramNameForUpdateCheckOnline_x86 = @"Seacd_Online_x86";

        /// <remarks>プログラムレジストリキーの登録プログラム名</remarks>
        public const string ProgramNameForUpdateCheckUSB_x86 = @"Seacd_USB_x86";

        #endregion

        #region インストールフォルダ

        /// <summary>
        /// Passed to LicenseManager as the registry value name for the install folder.
        /// </summary>
        private const string InstallFolderRegValueName = "InstallFolder";

        #endregion

        #region static

        /// <summary>
        /// Must be assigned before OnStartUp runs, because LoadMasterData reads and writes
        /// properties through Current without a null check.
        /// </summary>
        public static Root Current { get; set; }
        /// <summary>
        /// Static initializers run in textual order. AssemblyName, AssemblyDirPath, the install
        /// paths and the WebConfig field below all depend on fields declared above them, so moving
        /// a declaration upward can make it read a null path.
        /// </summary>
        public static readonly System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        public static readonly System.Reflection.AssemblyName AssemblyName = Assembly.GetName();
        public static readonly string AssemblyDirPath = System.IO.Path.GetDirectoryName( Assembly.Location );

        /// <remarks>プログラムのバージョン</remarks>
        public static readonly System.Version ProgramVersion = Assembly.GetName().Version;

        /// <remarks>プログラムファイルのバージョン情報</remarks>
        public static readonly FileVersionInfo ProgramFileVersionInfo = FileVersionInfo.GetVersionInfo( Assembly.Location );
        
        /// <remarks>プログラムの名称</remarks>
        public static readonly string Title = ((System.Reflection.AssemblyTitleAttribute)System.Attribute.GetCustomAttribute( Assembly, typeof( System.Reflection.AssemblyTitleAttribute ) )).Title;

        /// <remarks>ライセンス管理オブジェクト</remarks>
        public static LicenseManager LicenseManager { get; private set; } = null;

        /// <remarks>アプリケーションデータ保存ルートフォルダのパス</remarks>
        public static readonly string AppDataRootDirPath = System.IO.Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.LocalApplicationData ), Seacd.Properties.Settings.Default.AppDataSubDirPath );

        /// <remarks>コンフィグフォルダのパス</remarks>
        public static readonly string ConfigDirPath = System.IO.Path.Combine( AppDataRootDirPath, ConfigDirName );

        /// <remarks>アプリコンフィグファイルのパス</remarks>
        public static readonly string AppConfigFilePath = System.IO.Path.Combine( ConfigDirPath, AppConfigFileName );

        /// <remarks>ファイルアクセス履歴ファイルのパス</remarks>
        public static readonly string FileAccessHistoryFilePath = System.IO.Path.Combine( ConfigDirPath, FileAccessHistoryFileName );
        
        /// <remarks>ログフォルダのパス</remarks>
        public static readonly string LogsDirPath = System.IO.Path.Combine( AppDataRootDirPath, LogsDirName );

        /// <remarks>製品マスタフォルダのパス</remarks>
        public static readonly string EqDataDirPath = System.IO.Path.Combine( AppDataRootDirPath, EqDataDirName );

        /// <remarks>回復フォルダのパス</remarks>
        public static readonly string RecoveryDirPath = System.IO.Path.Combine( AppDataRootDirPath, RecoveryDirName );
        
        /// <remarks>Webコンフィグファイルのファイルパス</remarks>
        public static readonly string WebConfigFilePath = System.IO.Path.Combine( ConfigDirPath, "WebConfig.xml" );
        
        /// <remarks>昭和アプリインストールフォルダの デフォルトWebコンフィグファイルのファイルパス</remarks>
        public static readonly string InstallWebConfigFilePath = System.IO.Path.Combine( System.IO.Path.Combine( AssemblyDirPath, "DefaultConfig" ), "WebConfig.xml" );
        
        /// <remarks>アプリケーションインストールフォルダディレクトリの製品マスター標準ファイルのパス</remarks>
        public static readonly string InstallEqDataDirPath = System.IO.Path.Combine( AssemblyDirPath, "EqData" );

        /// <remarks>マスタデータのデフォルトのルートフォルダのパス</remarks>
        public static readonly string DefaultMasterDataRootDirPath = System.IO.Path.Combine( AppDataRootDirPath, MasterDataDirName );
        
        /// <remarks>ファイルへのアクセス先ディレクトリパス（ファイルダイアログのデフォルトに使用）</remarks>
        public static string FileAccessDirPath = null;

        /// <remarks>ワークシートから出力したCADに保持している直前のファイルフィルタのインデックス</remarks>
        public static int ReportOutputedCadExtensionFilterIndex = 0;
        
        /// <remarks>Webコンフィグ</remarks>
        public static readonly WebConfig WebConfig = WebConfig.LoadAndUpdateFile( InstallWebConfigFilePath, WebConfigFilePath );
        
        /// <remarks>ファイルへのアクセスフォルダパス（アクセスの記録がなく、ディフォルト値の使用時に使用）</remarks>
        public static readonly string DefaultFileAccessDirPath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal );

        /// <remarks>
        /// 現行プログラムの版数の編集内容
        /// </remarks>
        public static EditionManager.EditionModes EditionMode = EditionManager.EditionModes.None;

        /// <remarks>スプラッシュウィンドウ</remarks>
        private static SplashView Splash = null;

        /// <remarks>スプラッシュのプログレスバー更新回数の最大値</remarks>
        private static int SplashProgressCallMaxCount = 0;

        /// <remarks>スプラッシュのプログレスバー更新回数</remarks>
        private static int SplashProgressIndex = 0;
#endregion

#region Instance

        /// <remarks>起動パラメータ</remarks>
        public AppStartParam StartParam { get; set; }


        /// <summary>
        /// マスタデータのルートフォルダのパス
        /// </summary>
        /// <remarks>ユーザが変更した場合もあり、起動時に決定する。</remarks>
        public string MasterDataRootDirPath { get; set; }

        /// <remarks>汎用マスタデータフォルダのパス</remarks>
        public string GeneralMasterDirPath { get; set; }

        /// <remarks>ユーザーマスタデータフォルダのパス</remarks>
        /// <remarks>個人用のマスタを保存しているフォルダが指定されると、これが属するフォルダがMasterDataRootDirPathを代用する。</remarks>
        public string UserMasterDataDirPath
        {
            // Returns null when no value has been stored; LoadMasterData treats null as meaning
            // the default master-data root should be used.
            get { return AppConfig.Current.GetValue( "UserMasterDataDirPath", (string)null ); }
            set { AppConfig.Current.SetValue( "UserMasterDataDirPath", value, true ); }
        }


        /// <remarks>ユーザーEqDataフォルダのパス</remarks>
        public string UserEqDataDirPath { get; set; }

        /// <remarks>判定フラグ</remarks>
        public bool IsBloopModeSaveAs { get; set; } = false;

        /// <remarks>プロジェクトファイルをデシリアライズしているときtrue</remarks>
        public bool IsProjectFileDeserializing { get; set; } = false;
        
        /// <remarks>コンストラクタ</remarks>
        public Root()
        {
            // Starts with StartType None and all flags false. OnStartUp takes its parameters as an
            // argument rather than reading this property.
            StartParam = new AppStartParam();

            Initialize();
        }

        /// <remarks>情報を初期化する</remarks>
        public void Initialize()
        {
            string pluginDirPath = System.IO.Path.Combine( AssemblyDirPath, "Plugin" );
            // Plugins are loaded from the Plugin subfolder of the assembly folder before AppConfig
            // is loaded.
            BelnedexFw.Common.PluginManager.Current.LoadPluginAssemblyInDirectory( pluginDirPath
                                              , null
                                              );

            // Replaces AppConfig.Current on every call. UserMasterDataDirPath reads through it, so
            // this must run before LoadMasterData.
            AppConfig.Current = AppConfig.LoadFile( "Belnedex.Seacd.2.Config.", 10000, AppConfigFilePath );

            // Errors are swallowed inside this call, so a missing Aspose license file does not
            // stop construction.
            SetLicenseOfAsposeDlls();
        }

        #endregion

        /// <summary>
        /// プログラム起動処理
        /// </summary>
        /// <param name="appStartParam">起動パラメータ</param>
        /// <returns>正常起動できたとき</returns>
        public static bool OnStartUp( AppStartParam appStartParam )
        {
            // ライセンス確認
            LicenseManager = LoadLicense();
            // LoadLicense returns null after any error. EditionMode then keeps its initial value
            // None, and the check below refuses to start.
            if ( LicenseManager != null )
            {
                EditionMode = EditionManager.GetEditionMode( LicenseManager );
            }

            // EditionModeがNoneだったら起動を止めておく
            if ( EditionMode == EditionManager.EditionModes.None )
            {
                MessageBox.Show( "起動できません。\n\nインストールが正しく完了していない可能性があります。", Title, MessageBoxButton.OK, MessageBoxImage.Error );
                // Returns before the splash is created, so there is no window to close.
                return false;
            }

            // スプラッシュウィンドウ表示
            Splash = new SplashView();
            // DataContext is set before Show so that SplashProgressReport finds a SplashViewModel;
            // otherwise the progress index would never advance.
            Splash.DataContext = new SplashViewModel();
            Splash.Show();

            // 経過時間計測開始
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // プログレスバーの初期化
            SplashProgressCallMaxCount = 1 + MasterData.GetLoadProgressCallCount() + 1;
            // The maximum allows one tick for the start, one for each master-data progress report
            // and one for the end. For example, if GetLoadProgressCallCount returns 8, the maximum
            // is 10 and the "開始" report shows 1*100/10 = 10.
            SplashProgressIndex = 0;
            SplashProgressReport( "開始" );
            
            // A manager that exists but fails activation ends startup with false.
            if ( LicenseManager != null && !TryLicense( LicenseManager ) )
                return false;

            bool isInitialized = false;
            // The splash window's top-left corner is converted to device coordinates with
            // WpfTools.ToDevicePoint and passed to MasterData.Load.
            System.Drawing.Point updateDialogShowScreenInPoint = WpfTools.ToDevicePoint( Splash, new System.Windows.Point( Splash.Left, Splash.Top ) );
            
            Belnedex.Seacd.Model.MasterData.Current = LoadMasterData( updateDialogShowScreenInPoint );
            // A null result means master data could not be loaded. No project is prepared, no main
            // window is shown, and the method returns false.
            if ( Belnedex.Seacd.Model.MasterData.Current != null )
            {
                // 案件データ準備
                switch ( appStartParam.StartType )
                {
                    // StartType None prepares no project; the main window still opens below.
                    case AppStartTypes.新規作成:
                        ProjectFileLogic.NewExecute();
                        break;

                    case AppStartTypes.開く:
                        ProjectFileLogic.OpenExecute( appStartParam.FilePath );
                        break;
                }

                // The main window opens when no project was requested, or when the requested new
                // or open step left a current project. A failed open therefore ends startup with
                // false.
                if ( appStartParam.StartType == AppStartTypes.None || Belnedex.Seacd.Model.Project.IsCurrent )
                {
                    MainView.Current = new MainView();
                    MainView.Current.DataContext = new ViewModel.MainViewModel();
                    SplashProgressIndex = SplashProgressCallMaxCount;
                    SplashProgressReport( "終了" );
                    sw.Stop();
                    // Keeps the splash visible for at least one second in total; for example, if
                    // loading took 300 ms, the thread sleeps for 700 ms.
                    if ( sw.ElapsedMilliseconds < 1000 )
                    {
                        System.Threading.Thread.Sleep( 1000 - (int)sw.ElapsedMilliseconds );
                    }

                    MainView.Current.Show();

                    // This is the only place that sets success; every other path returns false.
                    isInitialized = true;
                }
            }

            // スプラッシュウィンドウ非表示
            if ( Splash != null )
                Splash.Close();

            // The splash has been closed on every path that reaches this line, including a failed
            // master-data load.
            return isInitialized;
        }


        /// <remarks>マスタデータの読み込み</remarks>
        /// <returns>読み込んだマスタデータ</returns>
        public static Belnedex.Seacd.Model.MasterData LoadMasterData( System.Drawing.Point updateDialogShowScreenInPoint )
        {
            // Reads and writes through Current, so the static Current must already be set. A
            // configured user folder replaces the default root; an empty string counts as
            // configured because only null is checked.
            Current.MasterDataRootDirPath = DefaultMasterDataRootDirPath;

            // ユーザーマスターフォルダが設定済みにこれに書き換えて起動
            if ( Current.UserMasterDataDirPath != null )
            {
                Current.MasterDataRootDirPath = Current.UserMasterDataDirPath;
            }

            // マスタデータフォルダパスを確定しておく
            Current.GeneralMasterDirPath = System.IO.Path.Combine( Current.MasterDataRootDirPath, GeneralMasterDirName );
            // Both subfolders come from the chosen root; for example, root R gives R\General and
            // R\Appliance.
            Current.UserEqDataDirPath = System.IO.Path.Combine( Current.MasterDataRootDirPath, Root.UserEqDataDirName );

            // Progress<T> calls SplashProgressReport through the synchronization context that is
            // current when it is created, so reports made by MasterData.Load are routed back to
            // this thread.
            var progress = new System.Progress<string>( SplashProgressReport );

            var masterData = Belnedex.Seacd.Model.MasterData.Load( updateDialogShowScreenInPoint, progress );

            return masterData;
        }


        /// <remarks>Splashのプログレスバー更新処理</remarks>
        private static void SplashProgressReport( string loadDataName )
        {
            // Spashがなかったら何もしない
            if ( Splash == null )
                return;

            // VMを探す
            SplashViewModel vm = Splash.Dispatcher.Invoke( ( () => Splash.DataContext ) ) as SplashViewModel;

            // VMがあるならプログレスバーの値を更新してから更新処理を強制実行
            if ( vm != null )
            {
                // 数を更新
                SplashProgressIndex++;

                // 計算
                int newValue = SplashProgressIndex * 100 / SplashProgressCallMaxCount;

                // 更新
                Splash.Dispatcher.Invoke( () => vm.ProgressValue = newValue );

                // Does nothing when Splash is null or its DataContext is not a SplashViewModel, so
                // the index only advances once the splash exists. The value is an integer
                // percentage index*100/max; for example, 3 of 10 gives 30. WpfTools.DoEventAllUI
                // is called after each update.
                WpfTools.DoEventAllUI();
            }
        }

        /// <remarks>ライセンス情報の取得、サーバーに対する利用契約確認等を行う</remarks>
        /// <returns>LicenseManager</returns>
        private static LicenseManager LoadLicense()
        {
            // Returns null after any exception in construction or LoadData, having first shown the
            // error through ExceptionLogic.
            LicenseManager retManager = null;
            try
            {
                // マネージャの作成
                System.Version progVersion = ProgramVersion;
                // The contract type is fixed to サブスクリプション契約; the remaining arguments are the
                // registry, mutex, product-key and version constants of this class.
                retManager = new LicenseManager( WebConfig.LicenseServerDir
                                               , LicenseManager.ContractTypes.サブスクリプション契約
                                               , RegProgramCompanyName
                                               , RegProgramName
                                               , RegAppMajorAndMinorVersion
                                               , InstallFolderRegValueName
                                               , MutexAppId
                                               , AppNumberOfInCompany
                                               , AppNumberOfUniversal
                                               , ProductKeyFirstName
                                               , ProgramVersion
                                               );
                // データロード
                retManager.LoadData();
            }
            catch ( Exception ex )
            {
                ExceptionLogic.Show( ex );
                retManager = null;
            }

            return retManager;
        }

        /// <remarks>ライセンスの取得、認証を行う</remarks>
        /// <returns>起動を継続するか？</returns>
        private static bool TryLicense( LicenseManager licenseManager )
        {
            // Returns true only when a product key exists, activation produces a license, and the
            // license Edition equals the current EditionMode.
            bool isSuccessful = false;
            if ( licenseManager != null )
            {
                // Separates two kinds of failure. A missing key or an edition mismatch shows the
                // generic startup error, while a failed activation shows ShowMessageNonActivate
                // and no generic error.
                bool isParamError = false;

                // 製品KEYがなければ起動パラメータエラーとする
                if ( licenseManager.IsProductKey )
                {
                    // 有効化処理
                    licenseManager.TryActivate( LicenseManager.ActivatePointTypes.起動時 );
                    if ( licenseManager.IsLicense )
                    {
                        // Edition is an int, so the enum is cast before comparing. A mismatch is
                        // treated as a parameter error, not as an activation failure.
                        if ( licenseManager.Edition == (int)EditionMode )
                        {
                            // サーバー接続障害モードの時は警告ダイアログを表示する
                            if ( licenseManager.IsServerConnectionDisorderMode )
                            {
                                // Server-connection-disorder mode still counts as success, after a
                                // warning is shown.
                                licenseManager.ShowMessageConnectionDisorderStarting();
                            }
                            isSuccessful = true;
                        }
                        else
                        {
                            isParamError = true;
                        }
                    }
                    else
                    {
                        licenseManager.ShowMessageNonActivate();
                    }
                }
                else
                {
                    isParamError = true;
                }

                // 起動パラメータが意図した値でなかったときは起動を停止する
                if ( isParamError )
                {
                    MessageBox.Show( "起動できません。\n\nインストールが正しく完了していない可能性があります。", Title, MessageBoxButton.OK, MessageBoxImage.Error );
                }
            }

            // Also false when licenseManager is null, although OnStartUp only calls this with a
            // non-null manager.
            return isSuccessful;
        }

        #region アプリケーション終了処理関連

        /// <summary>
        /// コマンドライン引数の解釈
        /// </summary>
        /// <param name="args">コマンドライン引数文字列(Environment.GetCommandLineArgs)</param>
        public static AppStartParam ResolutionCommandLine( string[] args )
        {
            // Null or empty args return this default: StartType None with all flags false.
            AppStartParam appStartParam = new AppStartParam();
            
            if ( args == null || !args.Any() )
                return appStartParam;
            
            // 典型例「Belnedex.Seacd.exe "BELNEDEX_Seacd_ver_2_0_0_No_1_公開用モデル.seacd"」
            // 「Belnedex.Seacd.exe /NewApp」「Belnedex.Seacd.exe /DataLink」「Belnedex.Seacd.exe /DMSLink」とかもある
            if ( args[0].ToLower() == NewAppStartOption.ToLower() )
            {
                // Compared case-insensitively. /NewApp is checked before the file test, so a file
                // that happens to be named /NewApp is never opened.
                appStartParam = new AppStartParam( AppStartTypes.新規作成, null );
            }
            else if ( System.IO.File.Exists( args[0] ) )
            {
                // If the first argument is neither /NewApp nor an existing file, StartType stays
                // None and the main window opens with no project.
                appStartParam = new AppStartParam( AppStartTypes.開く, args[0] );
            }

            // つなBloopと連携して起動する場合は二つ目の引数に BLoopModeStartOption (DMSLink) が指定される
            if ( args.Length >= 2 )
            {
                // The second argument is checked on its own, so "/NewApp /DataLink" gives 新規作成
                // with data link mode on. Only position 1 is checked for these options.
                string s1Lower = args[1].ToLower();

                // データリンク起動時は「/DataLink」が指定されるが、一応「/dataLink」が指定されてもいいように変換してから比較
                if ( s1Lower == DataLinkModeStartOption.ToLower() )
                {
                    appStartParam.IsDataLinkMode = true;
                }

                // データリンク起動時は２つ目に「DMSLink」が指定されるが、一応大文字小文字が違っても一致するように変換してから比較
                if ( s1Lower == BLoopModeStartOption.ToLower() )
                {
                    // The BLoop option sets data link mode as well. Its constant has no leading
                    // slash, so only "DMSLink" in any letter case matches.
                    appStartParam.IsDataLinkMode = true;
                    appStartParam.IsBloopMode = true;
                }
            }

            // データ検証チェック 
            if ( args.Any( item => item.ToLower() == ValidationCheckOption.ToLower() ) )
            {
                // Matched at any position, including position 0. For example, "x.seacd DMSLink
                // /ValidationCheck" with x.seacd present gives 開く, IsDataLinkMode, IsBloopMode and
                // IsValidationCheck all true.
                appStartParam.IsValidationCheck = true;
            }

            return appStartParam;
        }

        /// <remarks>起動時パラメータの指示内容を定義するクラス</remarks>
        public class AppStartParam
        {
            public AppStartParam()
            {
            }

            public AppStartParam( AppStartTypes startType, string filePath )
            {
                // StartType and FilePath are get-only and fixed here; the mode flags can still be
                // set after construction.
                StartType = startType;
                FilePath = filePath;
            }

            /// <remarks>判定フラグ</remarks>
            public AppStartTypes StartType { get; }

            /// <remarks>判定フラグ</remarks>
            public string FilePath { get; }

            /// <remarks>判定フラグ</remarks>
            public bool IsDataLinkMode { get; set; } = false;

            /// <remarks>判定フラグ</remarks>
            public bool IsBloopMode { get; set; } = false;

            /// <remarks>判定フラグ</remarks>
            public bool IsValidationCheck { get; set; } = false;
        }

        /// <summary>
        /// アプリケーションの起動区分
        /// </summary>
        public enum AppStartTypes
        {
            /// <remarks>無し</remarks>
            None,
            /// <remarks>新規作成</remarks>
            新規作成,
            /// <remarks>開く</remarks>
            開く,
        }

        /// <summary>
        /// アプリケーションの終了コード
        /// </summary>
        public enum AppExitCodeTypes
        {
            /// <summary>それ以外のエラー</summary>
            異常終了 = -1,

            /// <summary>システムエラー終了</summary>
            システムエラー終了 = -10000,

            /// <summary>正常終了</summary>
            正常終了 = 0,

            /// <summary>マスタが更新されて正常終了した</summary>
            データ保存終了 = 10000,

            /// <summary>マスタが更新されずに正常終了した</summary>
            データ保存なし終了 = 10002,

            /// <summary>起動失敗終了</summary>
            起動失敗終了 = 10001,
        }

        #endregion

        #region エラー関連

        /// <remarks>エラー内容を確認用のファイルへ出力する</remarks>
        public static void UnhandledExceptionExecute( System.Exception ex )
        {
            // カルチャ退避
            var currentCulture = CultureTools.SetCurrentCulture( System.Globalization.CultureInfo.InvariantCulture );

            // 保存をおこなおうとするかどうか
            int exitCodeInt = ( !Project.IsCurrent || Project.Current.IsSaved ) ? (int)AppExitCodeTypes.正常終了 : (int)AppExitCodeTypes.データ保存終了;

            // 保存しようとしたらtrue
            bool isTryToSave = ( exitCodeInt == (int)AppExitCodeTypes.データ保存終了 );

            // 日にち別ログファイルパス
            string logFilePath = System.IO.Path.Combine( LogsDirPath, "Exp" + DateTime.Now.ToString( "yyyyMMdd" ) + ".log" );

            // 例外情報
            ExceptionLogic.AppendLog( logFilePath, Assembly, ex );

            // DoServerの記録を出力
            if ( Project.Current?.DoRecordServer != null )
            {
                // Adds the undo and redo recorder names as a plain-text section of the same daily
                // log, LogsDirPath\ExpYYYYMMDD.log. Errors while doing this are ignored so the
                // error dialog and the recovery save still happen.
                try
                {
                    string text = "";

                    DoRecordServer doRecordServer = Project.Current?.DoRecordServer;

                    text += "UndoRecorders" + "\n";
                    foreach ( DoRecorder item in doRecordServer.UndoRecorders )
                    {
                        text += item.Name + "\n";
                    }
                    text += "\n";

                    text += "RedoRecorders" + "\n";
                    foreach ( DoRecorder item in doRecordServer.RedoRecorders )
                    {
                        text += item.Name + "\n";
                    }
                    text += "\n";

                    ExceptionLogic.AppendLog( logFilePath, text );
                }
                catch { }
            }

            // The error dialog is shown before the recovery save is attempted.
            ExceptionLogic.Show( "続行不能なエラーが発生しました。", ex );

            // 可能なら作業中のプロジェクトを保存
            if ( isTryToSave )
            {
                // isTryToSave is true only when a current project exists and has unsaved changes.
                try
                {
                    // 回復フォルダがなければここで作る
                    FileTools.CreateDirectory( RecoveryDirPath );

                    // The timestamp has one-second resolution, and the invariant culture set at
                    // the top of this method keeps its digits consistent.
                    string now = System.DateTime.Now.ToString( "yyyyMMdd_HHmmss" );

                    // ファイル名を決める。ファイル名は 年月日_時間.seacd 
                    // 開例 2017年1月1日5時3分6秒に com.seacd => 20170101_050306.seacd

                    string filePath = "";
                    // Tries up to 100 names: now+ExtensionName, then now(2), now(3) and so on up
                    // to now(100). If all of them exist, the loop ends with filePath set to the
                    // now(100) name, and SaveFileEx writes there.
                    for ( int addNo = 1; addNo <= 100; addNo++ )
                    {
                        string s2 = ( addNo >= 2 ? "(" + addNo + ")" : "" );

                        filePath = System.IO.Path.Combine( RecoveryDirPath, now + s2 + Project.ExtensionName );

                        try
                        {
                            // 空きがあるなら作ってみる。失敗したら次の空きを探す（100個以上あると失敗する可能性がある）
                            System.IO.FileStream fs = System.IO.File.Open( filePath, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None );
                            // The empty file is closed at once, keeping the name reserved for
                            // SaveFileEx.
                            fs.Close();
                            break;
                        }
                        catch
                        {
                        }
                    }

                    // If this save or the message box throws, the outer catch swallows it; the
                    // culture is then restored and the support screen opens with no recovery
                    // message.
                    Project.Current.SaveFileEx( filePath );

                    string messageBoxText = "";

                    messageBoxText += "作業中の案件を、次のファイル名で自動保存しました。";
                    messageBoxText += "\n";
                    messageBoxText += "通常の案件ファイルとして使用可能ですが、エラー発生時のデータのため欠損している可能性があります。";
                    messageBoxText += "\n";
                    messageBoxText += "利用する場合は、正規の案件ファイルに上書きしないようご注意ください。";
                    messageBoxText += "\n";
                    messageBoxText += "\n";
                    messageBoxText += filePath;
                    messageBoxText += "\n";
                    messageBoxText += "\n";
                    messageBoxText += "※保存先は［サポート］-［回復用案件フォルダを開く］で確認できます。";

                    string messageBoxCaption = Title;

                    MessageBox.Show( messageBoxText, messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Information );
                }
                catch { }
            }

            // カルチャ復旧
            CultureTools.SetCurrentCulture( currentCulture );

            // 例外エラー情報送信画面の表示
            SupportCommands.ShowSupportInfoSend( ex );
        }

        #endregion


        #region ライセンス関連

        /// <summary>
        /// AsposeのdllにLicenseをセットする(ワークシートのファイル読み書きライセンスを確定させる)
        /// </summary>
        public static void SetLicenseOfAsposeDlls()
        {
            // Errors are ignored, so startup continues with no license set when the license file
            // cannot be loaded.
            try
            {
                // Aspose.Cells.dllのデフォルトライセンスをセット
                Aspose.Cells.License license = new Aspose.Cells.License();
                license.SetLicense( "Aspose.Cells.lic" );
            }
            catch { }
        }
        #endregion

        #region ファイルアクセス履歴情報保持

        /// <summary>
        /// 設定されているファイルアクセスフォルダパスを取得する（指定が無ければ、ディフォルトフォルダのパスを返す）
        /// </summary>
        public static string GetFileAccessDirPath()
        {
            // Directory.Exists returns false for null, so an unset path and a deleted folder both
            // fall back to the Personal folder.
            if ( System.IO.Directory.Exists( FileAccessDirPath ) )
            {
                // 設定されていてフォルダが存在済みなら、そのフォルダのパスを返す
                return FileAccessDirPath;
            }
            else
            {
                // 設定されていないかフォルダが存在しないなら、ディフォルトフォルダを返す
                return DefaultFileAccessDirPath;
            }
        }
        #endregion


        /// <remarks>プログラム終了処理</remarks>
        public static void OnExit( bool isSessionEnding = false )
        {
            // ライセンスの解放処理 
            try
            {
                // Each shutdown step has its own try block, so a failure to release the license
                // does not prevent the config save or the mutex disposal.
                LicenseManager?.ReleaseLicense( isSessionEnding );
            }
            catch
            {
            }

            // アプリ設定のセーブ
            try
            {
                // Settings written through AppConfig during the session, such as
                // UserMasterDataDirPath, are saved here.
                AppConfig.Current?.SaveFile();
            }
            catch
            {
            }

            // The cast assumes Application.Current is the App class. Mutex disposal is the last
            // shutdown step.
            if ( Application.Current != null )
            {
                ( (App)Application.Current ).DisposeLastProcessMutex();
            }
        }

    }
}
