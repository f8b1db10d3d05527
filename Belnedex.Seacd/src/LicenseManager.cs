/*
 * Tracks whether the application may run under one of three license kinds stored under HKLM: USB
 * and license-ID licenses are checked through a License object, and online licenses through a
 * ProductManage server exchange. LoadData must run before anything else. It reads the kind,
 * product key, install code and proxy settings, and for a valid online key it builds the per-key
 * HKCU path and two mutex names. TryActivate resets the result fields and dispatches by kind, and
 * ReleaseLicense hands an online license back. When the server cannot be reached, online licenses
 * fall back to a persisted window of at most 12 hours.
 */
using System;

using System.Threading;
using System.Globalization;

using System.Windows;

using System.Windows.Input;

using Microsoft.Win32;
using Belnedex.NetworkLicense;


using Belnedex.LicenseObjects;



namespace Belnedex.Seacd
{
    /// <summary>
    /// ライセンスマネージャーの情報を表すクラス
    /// </summary>
    public class LicenseManager : IDisposable
	{
        #region 定数

        //--------------------------------------------------------------
        // ユーザー番号
        //--------------------------------------------------------------

        // 体験版ユーザー番号
        private const int _trialUserNumberStart = 200000;
        /// <summary>
        /// User numbers from 200000 to 299999 inclusive count as trial users. TryActivateOfOnline
        /// gives these users no offline fallback when the server cannot be reached.
        /// </summary>
        private const int _trialUserNumberEnd = 299999;

        // 体験版(台数制限無し)ユーザー番号
        private const int _noLimitTrialUserNumberStart = 300000;
        /// <summary>
        /// User numbers from 300000 to 399999 inclusive form the second trial range. It is excluded
        /// from the offline fallback in the same way as the first range.
        /// </summary>
        private const int _noLimitTrialUserNumberEnd = 399999;


        //--------------------------------------------------------------
        // レジストリ名
        //--------------------------------------------------------------

        // ライセンス情報レジストリキー名
        private const string _licenseInfoRegistryKeyName = "License";


        // アクティベーションコードレジストリ値名
        private const string _activateionCodeRegValueName = "ActivateionCode";

        // 契約残日数レジストリ値名
        private const string _contractRemainderDaysRegValueName = "ContractRemainderDays";


        // サーバー接続障害終了時間レジストリ値名
        private const string _scdEndTimeRegValueName = "SCDET";

        // サーバー接続障害進行時間レジストリ値名
        private const string _scdProgressTimeRegValueName = "SCDPT";


        /// <summary>
        /// Sets the length of a newly created disorder window in
        /// CreateServerConnectionDisorderEndTime. It is also the clamp in
        /// GetServerConnectionDisorderUpMinutes, so the remaining time never exceeds 12 × 60 = 720
        /// minutes.
        /// </summary>
        private const int _maxConnectionDisorderUpTime = 12;	// 接続障害最大使用時間(時間)

        #endregion




        #region 環境(コンストラクタで初期化)

        // 編集用
        private readonly string _regProgramCompanyName;                 // レジストリ プログラム会社名
        private readonly string _regProgramName;                        // レジストリ プログラム名        docchk言語対象外
        private readonly string _regAppMajorAndMinorVersion;            // レジストリ アプリケーションメジャー&マイナーバージョン
        private readonly string _regInstallFolderValueName;             // レジストリ インストールフォルダー値名
        /// <summary>
        /// Placed between the company name and the product key to form both named mutexes in
        /// LoadData. Every process that uses the same key therefore shares the same mutexes.
        /// </summary>
        private readonly string _mutexAppId;                            // 排他アプリケーションID
        /// <summary>
        /// Used only for the first USB check. GetLicenseTypeText compares a validated License's
        /// ProductID with it to add the in-company suffix.
        /// </summary>
        private readonly int _appNumberOfInCompany;						// アプリケーション番号(社内版)
        /// <summary>
        /// Used for the second USB check, for the license-ID check and as the application number in
        /// every ProductManageArgs.
        /// </summary>
        private readonly int _appNumberOfUniversal;						// アプリケーション番号(汎用版)
        private readonly string _productKeyFirstBlockName;				// プロダクトキー第１ブロック名        docchk言語対象外
        /// <summary>
        /// Passed unchanged into every ProductManageArgs built for activation and release.
        /// </summary>
        private readonly Version _onlineLicenseAppVersion;				// オンラインライセンス アプリケーションバージョン


        // 状態
        private readonly string _installedLicenseRegKeyPath;            // インストールされているライセンス情報レジストリキーパス


        /// <summary>
        /// Consulted only when the server could not be reached. Under a subscription contract, a
        /// cached negative remaining-day count turns the failure into an expired-contract cause.
        /// </summary>
        private ContractTypes _contractType;

        #endregion








        #region 状態(起動毎に読み出し)


        // 共通状態
        private LicenseTypes _licenseType;                              // ライセンス種別

        private string _companyName;                                    // 会社名
        private string _userName;                                       // ユーザー名


        private string _productKey;                                     // プロダクトキー
        /// <summary>
        /// For online licenses this is true only when ProductManage.IsProductKeyValid accepted the
        /// key. For the other kinds any non-empty key makes it true. Every HKCU helper and
        /// LockLicenseProcess return without doing anything while it is false.
        /// </summary>
        private bool _isProductKey;                                     // サーバー接続対象とするか

        private string _installCode;                                    // インストールコード
        /// <summary>
        /// Rebuilt on each LoadData and attached to every ProductManageArgs for both activation and
        /// release.
        /// </summary>
        private ProductManageArgs.ProxyOptionAgrs _proxyOptionAgrs;		// プロキシオプション情報

        #endregion





        #region 状態(認証毎に更新)

        // 共通状態
        private bool _isLicense;                                        // ライセンス状態


        // USB及びライセンスID状態(クラシックライセンス)
        private License _classicLicense;                                //  クラシックライセンスオブジェクト

        #endregion




        #region 状態(オンライン認証時に更新)

        // レジストリ保存状態

        private string _licenseActivateRegKeyPath;                      // ライセンス認証状態レジストリキーパス





        // ライセンス同期状態(プロダクトキー+'_')

        private string _licenseLockMutexName;                           // 取得ロック排他処理名
        /// <summary>
        /// Both names stay null unless LoadData saw an online license with a valid key. Every use
        /// is guarded by _isProductKey.
        /// </summary>
        private string _licenseProcessMutexName;                        // ライセンス認証処理中排他処理名

        /// <summary>
        /// The lock mutex is created lazily by LockLicenseProcess and kept across calls.
        /// ReleaseLicense closes it and sets it to null.
        /// </summary>
        private Mutex _licenseLockMutex;                                // 取得ロック排他処理
        /// <summary>
        /// This mutex is opened but never waited on. Each process holding an open handle marks
        /// itself as a user of the key, and ReleaseLicense probes it to find out whether it is the
        /// last one.
        /// </summary>
        private Mutex _licenseProcessMutex;                             // ライセンス認証処理中排他処理




        // 共通状態
        private bool _isServerConnectionDisorderMode;                   // サーバー接続障害モード中か

        /// <summary>
        /// Set from ProductManage.Edition on online activation and from the product key on USB
        /// activation. TryActivate does not reset it, so a value can remain from an earlier
        /// attempt.
        /// </summary>
        private int _edition;											// 製品エディション(-1:無し、0～n)

        /// <summary>
        /// TryActivate resets this to -1 at the start of each attempt, so -1 means no attempt has
        /// yet produced a day count.
        /// </summary>
        private int _contractRemainderDays = -1;                        // 契約残日数(オンライン)(-1:不明)
        /// <summary>
        /// Recomputed on each failed online attempt. The license is granted only while this is
        /// above zero.
        /// </summary>
        private int _serverConnectionDisorderUpMinutes;					// サーバー接続障害の使用可能残時間(分)

        /// <summary>
        /// Set when disorder mode is first entered and cleared back to MinValue by
        /// ClearServerConnectionDisorderValues.
        /// </summary>
        private DateTime _serverConnectionDisorderEndTime = DateTime.MinValue;	// サーバー接続障害終了時間(クライアント時間)

        /// <summary>
        /// TryActivate clears the cause type and text before each attempt. The ShowMessage methods
        /// add the text as a cause section only when it is non-null.
        /// </summary>
        private ProductManage.JustCauseTypes _networkJustCauseType;		// ネットワーク結果原因種別
        private string _networkJustCause;								// ネットワーク結果原因
        #endregion








        #region その他

        /// <summary>
        /// Passed as the first argument of each ProductManageArgs.
        /// </summary>
        private string _serverRootDir = "";

        /// <summary>
        /// Derived from the product key in LoadData and 0 before that. It drives IsTrialUser and
        /// IsNoLimitTrialUser.
        /// </summary>
        private int _userNumber;                                        // ユーザー番号
        #endregion

        #region IDisposable の実装

        // 重複する呼び出しを検出するには

        /// <summary>
        /// disposedValue
        /// </summary>
        private bool isDisposed = false;


        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Only the classic License object is released here. isDisposed makes any later call do
			// nothing.
			if( !this.isDisposed ){
				if( disposing ){
                    if (_classicLicense != null)
                    {
                        _classicLicense.Dispose();
                        _classicLicense = null;
                    }
				}
			}
			this.isDisposed = true;
		}


        /// <summary>
        /// Dispose
        /// </summary>
		public void Dispose()
		{
			// このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
        #endregion


        /// <summary>
        /// LicenseManagerクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="serverRootDir"></param>
        /// <param name="contractType"></param>
        /// <param name="regProgramCompanyName"></param>
        /// <param name="regProgramName"></param>
        /// <param name="regAppMajorAndMinorVersion"></param>
        /// <param name="regInstallFolderValueName"></param>
        /// <param name="mutexAppId"></param>
        /// <param name="appNumberOfInCompany"></param>
        /// <param name="appNumberOfUniversal"></param>
        /// <param name="productKeyFirstBlockName"></param>
        /// <param name="onlineLicenseAppVersion"></param>
		public LicenseManager(string serverRootDir, ContractTypes contractType, string regProgramCompanyName, string regProgramName, string regAppMajorAndMinorVersion, string regInstallFolderValueName,
			string mutexAppId, int appNumberOfInCompany, int appNumberOfUniversal, string productKeyFirstBlockName, Version onlineLicenseAppVersion)
        {
            _serverRootDir = serverRootDir;

            _contractType = contractType;

            _regProgramCompanyName = regProgramCompanyName;
            _regProgramName = regProgramName;
            _regAppMajorAndMinorVersion = regAppMajorAndMinorVersion;
            _regInstallFolderValueName = regInstallFolderValueName;
            _mutexAppId = mutexAppId;
            _appNumberOfInCompany = appNumberOfInCompany;
            _appNumberOfUniversal = appNumberOfUniversal;
            _productKeyFirstBlockName = productKeyFirstBlockName;
            _onlineLicenseAppVersion = onlineLicenseAppVersion;



            // The path is relative to the root key that LoadData opens, which is HKLM. For
            // example, with company A, program B and version 1.0 it becomes
            // Software\A\B\1.0\License, and the per-key HKCU path adds \<productKey> to it.
            _installedLicenseRegKeyPath = @"Software\" + _regProgramCompanyName + @"\" + _regProgramName + @"\" + _regAppMajorAndMinorVersion;
            _installedLicenseRegKeyPath += @"\" + _licenseInfoRegistryKeyName;
        }






        /// <summary>
        /// ライセンス情報レジストリパス
        /// </summary>
        public string LicenseRegKeyPath
        {
            get
            {
                return _installedLicenseRegKeyPath;
            }
        }








        /// <summary>
        /// ライセンス種別
        /// </summary>
        public LicenseTypes LicenseType
        {
            get
            {
                return _licenseType;
            }
        }

        /// <summary>
        /// アプリケーション番号(社内版)
        /// </summary>
        public int AppNumberOfInCompany
        {
            get
            {
                return _appNumberOfInCompany;
            }
        }

        /// <summary>
        /// アプリケーション番号(汎用版)
        /// </summary>
        public int AppNumberOfUniversal
        {
            get
            {
                return _appNumberOfUniversal;
            }
        }





        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
        }

        /// <summary>
        /// 会社名
        /// </summary>
        public string CompanyName
        {
            get
            {
                return _companyName;
            }
        }




        /// <summary>
        /// プロダクトキーがあるか
        /// </summary>
        public bool IsProductKey
        {
            // The meaning depends on the license kind: for online licenses the key passed
            // server-side validation, for the other kinds it is merely non-empty.
            get
            {
                return _isProductKey;
            }
        }

        /// <summary>
        /// プロダクトキー
        /// </summary>
        public string ProductKey
        {
            get
            {
                return _productKey;
            }
        }

        /// <summary>
        /// Stays 0 until LoadData runs, and 0 is in neither trial range.
        /// </summary>
        public int UserNumber
        {
            get
            {
                return _userNumber;
            }
        }

        /// <summary>
        /// 体験版ユーザーか
        /// </summary>
        public bool IsTrialUser
        {
            get
            {
                bool ret = false;

                // Both bounds are inclusive. 200000 and 299999 return true, while 300000 returns
                // false here and true in IsNoLimitTrialUser.
                if (UserNumber >= _trialUserNumberStart && UserNumber <= _trialUserNumberEnd)
                {
                    ret = true;
                }

                return ret;
            }
        }

        /// <summary>
        /// 体験版(台数制限無し)ユーザーか
        /// </summary>
        public bool IsNoLimitTrialUser
        {
            get
            {
                bool ret = false;

                if (UserNumber >= _noLimitTrialUserNumberStart && UserNumber <= _noLimitTrialUserNumberEnd)
                {
                    ret = true;
                }

                return ret;
            }
        }


        /// <summary>
        /// ライセンス状態
        /// </summary>
        public bool IsLicense
        {
            get
            {
                return _isLicense;
            }
        }

        #region 接続障害関連

        /// <summary>
        /// 契約残日数(オンライン)
        /// </summary>
        public int ContractRemainderDays
        {
            // Reads -1 when no day count is known. Classic licenses without a time limit report
            // 365.
            get
            {
                return _contractRemainderDays;
            }
        }




        /// <summary>
        /// サーバー接続障害モード中か
        /// </summary>
        public bool IsServerConnectionDisorderMode
        {
            get
            {
                return _isServerConnectionDisorderMode;
            }
        }


        /// <summary>
        /// 製品エディション番号
        /// </summary>
        public int Edition
        {
            get
            {
                return _edition;
            }
        }

        #endregion



        #region ロード、アクティベート

        /// <summary>
        /// データ読み込む
        /// </summary>
        public void LoadData()
        {
            // All values are read fresh from HKLM on each call. A missing key, a missing value or
            // a value of the wrong type yields "" or 0.
            var localMachineRootKey = Registry.LocalMachine;


            // An empty or unknown name makes TryParse fail and store default(LicenseTypes), which
            // is None. TryActivate then does nothing for it.
            Enum.TryParse(
                GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"LicenseType", ""),
                out _licenseType
            );

            _companyName = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"CompanyName", "");
            _userName = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"UserName", "");
            _productKey = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProductKey", "");
            _installCode = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"InstallCode", "");


            // Called even when the key is empty. The result only feeds the trial-range checks.
            _userNumber = ProductManage.GetUserNumber(_productKey);

            _proxyOptionAgrs = new ProductManageArgs.ProxyOptionAgrs();
            // Any non-zero DWORD counts as true, and a missing value counts as false.
            _proxyOptionAgrs.ProxyUse = (GetRegIntegerValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProxyUse", 0) != 0) ? true : false;
            _proxyOptionAgrs.ProxyFromSystemProperty = (GetRegIntegerValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProxyFromSystemProperty", 0) != 0) ? true : false;
            _proxyOptionAgrs.ProxyAddress = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProxyAddress", "");
            _proxyOptionAgrs.ProxyUserID = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProxyUserID", "");
            _proxyOptionAgrs.ProxyUserPassWord = GetRegStringValue(localMachineRootKey, _installedLicenseRegKeyPath, @"ProxyUserPassWord", "");



            // Only online licenses validate the key. An exception thrown by IsProductKeyValid is
            // treated the same as an invalid key.
            if (_licenseType != LicenseTypes.Online)
            {
                _isProductKey = false;

                if (_productKey.Length > 0)
                {
                    _isProductKey = true;
                }
            }
            else
            {
                _isProductKey = false;

                if (_productKey.Length > 0)
                {
                    try
                    {
                        if (ProductManage.IsProductKeyValid(_productKey))
                        {
                            _isProductKey = true;
                        }
                    }
                    catch
                    { }
                }

                // Without a valid online key the HKCU path and mutex names stay null. For example,
                // key K gives the HKCU path ...\License\K and the mutex name
                // <company>.<mutexAppId>.License.Lock.K.
                if (_isProductKey)
                {
                    _licenseActivateRegKeyPath = @"Software\" + _regProgramCompanyName + @"\" + _regProgramName + @"\" + _regAppMajorAndMinorVersion;
                    _licenseActivateRegKeyPath += @"\" + _licenseInfoRegistryKeyName + @"\" + _productKey;


                    _licenseLockMutexName = _regProgramCompanyName + @"." + _mutexAppId + @".License.Lock." + _productKey;
                    _licenseProcessMutexName = _regProgramCompanyName + @"." + _mutexAppId + @".License.Process." + _productKey;
                }
            }
        }






        #region ユーザー管理

        /// <summary>
        /// サーバー接続障害進行時間を読みこみます
        /// </summary>
        /// <returns>サーバー接続障害進行時間</returns>
        public DateTime ReadServerConnectionDisorderProgressTime()
        {
            // Falls back to the current time when there is no key, when the value is missing or
            // unparsable, or when FromBinary rejects the number.
            var ret = DateTime.Now;


            if (_isProductKey)
            {
                var progressTimeBinaryStr = GetRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdProgressTimeRegValueName, null);
                if (progressTimeBinaryStr != null)
                {
                    long progressTimeBinary = 0;
                    if (Int64.TryParse(progressTimeBinaryStr, out progressTimeBinary))
                    {
                        try
                        {
                            ret = DateTime.FromBinary(progressTimeBinary);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// サーバー接続障害新規進行時間をを書き込みます
        /// </summary>
        public void SaveServerConnectionDisorderNewProgressTime()
        {
            if (_isProductKey)
            {
                // Stored as the decimal string of DateTime.ToBinary, which is the format the two
                // readers parse back.
                var progressTimeBinaryStr = DateTime.Now.ToBinary().ToString();
                UpdateRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdProgressTimeRegValueName, progressTimeBinaryStr);
            }
        }

        /// <summary>
        /// サーバー接続障害値を消去します
        /// </summary>
        public void ClearServerConnectionDisorderValues()
        {
            // Deleting both HKCU values means the next communication failure opens a fresh 12-hour
            // window instead of resuming the old one.
            _isServerConnectionDisorderMode = false;
            _serverConnectionDisorderEndTime = DateTime.MinValue;
            _serverConnectionDisorderUpMinutes = 0;

            if (_isProductKey)
            {
                DeleteRegValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdEndTimeRegValueName);
                DeleteRegValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdProgressTimeRegValueName);
            }
        }

        /// <summary>
        /// サーバー接続障害使用可能残時間(分)を取得する
        /// </summary>
        /// <param name="progressTime">
        /// サーバー接続障害開始時間
        /// </param>
        /// <param name="endTime">
        /// サーバー接続障害終了時間
        /// </param>
        /// <returns></returns>
        public int GetServerConnectionDisorderUpMinutes(DateTime progressTime, DateTime endTime)
        {
            // Time remains only while now lies between progressTime and endTime. A clock set back
            // before the last recorded check, or a time past the end, gives 0.
            var remainderTimeSpan = TimeSpan.FromTicks(0);

            var now = DateTime.Now;
            if (now.CompareTo(progressTime) >= 0 && now.CompareTo(endTime) <= 0)
            {
                // Example: an end time of 20:00 and a current time of 09:00 give 11 hours, which
                // is 660 minutes.
                remainderTimeSpan = endTime.Subtract(now);
            }

            if (remainderTimeSpan.TotalMinutes < 0)
            {
                remainderTimeSpan = TimeSpan.FromTicks(0);
            }
            else if (remainderTimeSpan.TotalHours > _maxConnectionDisorderUpTime)
            {
                // Spans longer than 12 hours are clamped to 720 minutes.
                remainderTimeSpan = TimeSpan.FromHours(_maxConnectionDisorderUpTime);
            }

            // Ceiling counts a partial minute as a full one, so 30 seconds left returns 1 and
            // 150.5 minutes returns 151.
            int ret = Convert.ToInt32(Math.Ceiling(remainderTimeSpan.TotalMinutes));
            return ret;
        }
        #endregion



        /// <summary>
        /// アクティベートを試みる
        /// </summary>
        /// <param name="activatePointType">アクティベートポイント種別</param>
        public void TryActivate(ActivatePointTypes activatePointType)
        {
            // The invariant culture applies only for the duration of the dispatch, and the
            // caller's culture is restored afterwards.
            var nowCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // Resetting first means a failed attempt always leaves IsLicense false and
            // ContractRemainderDays at -1 unless a branch sets them.
            _isLicense = false;
            _contractRemainderDays = -1;

            _networkJustCauseType = 0;
            _networkJustCause = null;


            // None and 不明 have no branch, so for them the reset values stand.
            switch (_licenseType)
            {
                case LicenseTypes.USB:
                    TryActivateOfUSB(activatePointType);
                    break;
                case LicenseTypes.LicenseID:
                    TryActivateOfLicenseID(activatePointType);
                    break;
                case LicenseTypes.Online:
                    TryActivateOfOnline(activatePointType);
                    break;
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = nowCulture;
        }


        /// <summary>
        /// ライセンスを即時解除する
        /// </summary>
        /// <param name="isSessionEnding">セッション終了中か</param>
        public void ReleaseLicense(bool isSessionEnding = false)
        {
            var nowCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;


            // Only online licenses do anything here. For other kinds the method just swaps the
            // culture and swaps it back.
            if (_licenseType == LicenseTypes.Online)
            {
                bool isRetry;

                do
                {
                    isRetry = false;

                    // At session end the lock and its retry dialog are skipped and the release is
                    // forced. Otherwise nothing happens unless the lock is obtained.
                    if (isSessionEnding || LockLicenseProcess())
                    {
                        var isRelease = false;
                        if (isSessionEnding)
                        {
                            isRelease = true;
                        }
                        else
                        {
                            // 自己開放防止

                            if (_licenseProcessMutex != null)
                            {
                                // Closing this process's own handle first means OpenExisting
                                // succeeds only if another process still holds the marker. In that
                                // case the server release is skipped and only the local state is
                                // cleared.
                                _licenseProcessMutex.Close();
                                _licenseProcessMutex.Dispose();
                                _licenseProcessMutex = null;
                            }

                            try
                            {
                                Mutex.OpenExisting(_licenseProcessMutexName);
                            }
                            catch (Exception ex)
                            {
                                // The open failed, so no other process is using the key and the
                                // license is returned to the server.
                                isRelease = true;
                            }
                        }



                        // In disorder mode no server call is made. The current time is only
                        // recorded as the new progress time.
                        if (_isProductKey && _isLicense && isRelease)
                        {
                            // サーバー接続障害モード中か
                            if (_isServerConnectionDisorderMode)
                            {
                                // サーバー接続障害新規進行時間をを書き込み
                                SaveServerConnectionDisorderNewProgressTime();
                            }
                            else
                            {
                                // 解除
                                string activateionCode = ReadActivateionCode();
                                var productManageArgs = new ProductManageArgs(_serverRootDir, _productKey, _appNumberOfUniversal, _onlineLicenseAppVersion, "", "", _installCode, activateionCode);
                                productManageArgs.ProxyOption = _proxyOptionAgrs;

                                var productManage = new ProductManage();
                                productManage.Release(productManageArgs);

                                _networkJustCauseType = productManage.JustCauseType;
                                _networkJustCause = productManage.JustCause;

                                // Any result other than a communication failure or 権限無し counts as
                                // a completed release. The days are cached, the activation code is
                                // deleted and the disorder values are cleared.
                                if (_networkJustCauseType != ProductManage.JustCauseTypes.通信失敗 && _networkJustCauseType != ProductManage.JustCauseTypes.権限無し)
                                {
                                    _contractRemainderDays = productManage.DaysLeftOfContract;

                                    SaveActivateionCode("");
                                    SaveContractRemainderDays(_contractRemainderDays);


                                    ClearServerConnectionDisorderValues();
                                }
                                else
                                {
                                    // 通信エラーか権限無しの場合はリトライ確認にかける
                                    isRetry = true;
                                }
                            }
                        }


                        // Unlock only when the lock was actually taken, that is, when the session
                        // is not ending.
                        if (!isSessionEnding)
                        {
                            UnlockLicenseProcess();
                        }
                    }
                } while (isRetry && ShowMessageNonRelease());

                // After the loop the lock handle is dropped, so a later LockLicenseProcess creates
                // it again.
                if (_licenseLockMutex != null)
                {
                    _licenseLockMutex.Close();
                    _licenseLockMutex.Dispose();
                    _licenseLockMutex = null;
                }

                // For online licenses the local state always ends unlicensed, even when the server
                // release failed and the user declined to retry.
                _isLicense = false;
            }


            System.Threading.Thread.CurrentThread.CurrentCulture = nowCulture;
        }
        #endregion




        #region メッセージ

        /// <summary>
        /// ライセンス非有効のメッセージを表示する
        /// </summary>
        public void ShowMessageNonActivate()
        {
            string mes = "";

            mes += "ライセンスは認証されませんでした。";
            mes += "\r\n";
            mes += "終了します。";

            // The cause section is added only when the last attempt recorded a cause. TryActivate
            // clears it before each attempt.
            if (_networkJustCause != null)
            {
                mes += "\r\n";
                mes += "\r\n";
                mes += "◆原因";
                mes += "\r\n";
                mes += _networkJustCause;
            }

            MessageBox.Show(mes, Root.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }


        /// <summary>
        /// 保存後、ライセンス非有効のメッセージを表示する
        /// </summary>
        public void ShowMessageNonActivateAfterSave()
        {
            string mes = "";

            mes += "保存は完了しましたが、ライセンスは認証されませんでした。";
            mes += "\r\n";
            mes += "終了します。";

            if (_networkJustCause != null)
            {
                mes += "\r\n";
                mes += "\r\n";
                mes += "◆原因";
                mes += "\r\n";
                mes += _networkJustCause;
            }

            MessageBox.Show(mes, Root.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        /// <summary>
        /// ライセンス解除失敗のメッセージを表示する
        /// </summary>
        /// <returns>リトライ指示か</returns>
        public bool ShowMessageNonRelease()
        {
            string mes = "";

            mes += "ライセンス認証の解除は行えませんでした。";
            mes += "\r\n";
            mes += "再試行しますか?";

            if (_networkJustCause != null)
            {
                mes += "\r\n";
                mes += "\r\n";
                mes += "◆原因";
                mes += "\r\n";
                mes += _networkJustCause;
            }

            // Only an explicit Yes returns true. No or closing the dialog ends the retry loop in
            // ReleaseLicense.
            var ret = true;

            if (MessageBox.Show(mes, Root.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                ret = false;
            }

            return ret;
        }



        /// <summary>
        /// サーバー接続復旧のメッセージを表示する
        /// </summary>
        public void ShowMessageConnectionRecoveryActivate()
        {
            string mes = "認証サーバーへの接続が復旧し、ライセンスは認証されました。";

            MessageBox.Show(mes, Root.Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// サーバー接続障害開始のメッセージを表示する
        /// </summary>
        public void ShowMessageConnectionDisorderStarting()
        {
            string mes = "";

            mes += "認証サーバー接続障害により、ライセンスは認証されませんでした。";
            mes += "\r\n";
            mes += "\r\n";
            mes += "認証サーバーへの接続が復旧するまで、通常使用可能にします。";

            MessageBox.Show(mes, Root.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }



        #endregion

        #region ステータス

        /// <summary>
        /// ライセンス種別の文字列の取得する
        /// </summary>
        /// <returns>ライセンス種別の文字列</returns>
        public string GetLicenseTypeText()
        {
            // Kinds other than the three named ones show 不明.
            var ret = "不明";

            switch (LicenseType)
            {
                case LicenseTypes.Online:
                    ret = "オンライン";
                    break;

                case LicenseTypes.USB:
                    ret = "USB";
                    // _classicLicense stays non-null only after a successful check. The suffix
                    // therefore appears only when the in-company number validated.
                    if (_classicLicense != null && _classicLicense.ProductID == _appNumberOfInCompany)
                    {
                        ret += " (社内版)";
                    }
                    break;
                case LicenseTypes.LicenseID:
                    ret = "ライセンスID";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// ライセンス状態の文字列の取得する
        /// </summary>
        /// <returns>ライセンス状態の文字列</returns>
        public string GetLicenseStatusText()
        {
            // The invariant culture makes the "yyyy/M/d" patterns below output '/' as the date
            // separator whatever the user's culture is.
            var nowCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;


            // ライセンス状態
            var ret = "無効";

            switch (LicenseType)
            {
                case LicenseTypes.Online:
                    if (IsLicense)
                    {
                        // In disorder mode the license shows as provisionally valid.
                        if (IsServerConnectionDisorderMode)
                        {
                            ret = "有効 (仮認証)";
                        }
                        else
                        {
                            ret = "有効";
                        }
                    }
                    break;

                case LicenseTypes.USB:
                    if (IsLicense && _classicLicense != null)
                    {
                        LicenseState licenseState = _classicLicense.GetLicenseState();

                        ret = "有効";
                        // When the license has a time limit, the start and end dates are appended
                        // after the valid mark.
                        if (!licenseState.LimitNothing)
                        {
                            ret += "  (期間: " + licenseState.StartDate.ToString("yyyy/M/d") + "～" + licenseState.EndDate.ToString("yyyy/M/d") + ")";
                        }
                    }
                    break;
                case LicenseTypes.LicenseID:
                    if (IsLicense && _classicLicense != null)
                    {
                        LicenseState licenseState = _classicLicense.GetLicenseState();

                        ret = "有効";
                        if (!licenseState.LimitNothing)
                        {
                            ret += "  (期間: " + licenseState.StartDate.ToString("yyyy/M/d") + "～" + licenseState.EndDate.ToString("yyyy/M/d") + ")";
                        }
                    }
                    break;
                // None and 不明 reach this branch. IsLicense is set only by the three activation
                // paths, so here it shows 有効 only when an earlier call left it true.
                default:
                    if (IsLicense)
                    {
                        ret = "有効";
                    }
                    break;
            }


            System.Threading.Thread.CurrentThread.CurrentCulture = nowCulture;

            return ret;
        }
        #endregion














        /// <summary>
        /// ライセンス認証処理中場排他処理を確保する
        /// </summary>
        /// <returns>確保したか</returns>
        private bool LockLicenseProcess()
        {
            // Returns false when there is no valid key, when the mutex cannot be created, or when
            // the user declines to keep waiting.
            var ret = false;

            if (_isProductKey)
            {
                if (_licenseLockMutex == null)
                {
                    try
                    {
                        _licenseLockMutex = new Mutex(false, _licenseLockMutexName);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (_licenseLockMutex != null)
                {
                    while (true)
                    {
                        // Waits 30 seconds at a time. Each timeout asks whether to keep waiting,
                        // so the loop ends only on acquiring the lock or on No.
                        if (_licenseLockMutex.WaitOne(30 * 1000))
                        {
                            ret = true;
                            break;
                        }
                        else if (MessageBox.Show("他のプロセスがライセンス認証中です。リトライしますか?", Root.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                        {
                            break;
                        }
                    }
                }
            }
            // The process marker is opened once after the first successful lock and stays open
            // until ReleaseLicense closes it.
            if (ret && _licenseProcessMutex == null)
            {
                _licenseProcessMutex = new Mutex(false, _licenseProcessMutexName);
            }

            return ret;
        }

        /// <summary>
        /// ライセンス認証処理中場排他処理を開放する
        /// </summary>
        private void UnlockLicenseProcess()
        {
            // ReleaseMutex must run on the thread that acquired the lock, because a Mutex is owned
            // by the thread that waited on it.
            if (_isProductKey && _licenseLockMutex != null)
            {
                _licenseLockMutex.ReleaseMutex();
            }
        }




        #region アクティベーションコード保存関連

        /// <summary>
        /// アクティベーションコードを読みこみます
        /// </summary>
        /// <returns>アクティベーションコード</returns>
        private string ReadActivateionCode()
        {
            // Returns "" when there is no valid key or the value is missing.
            string ret = "";

            if (_isProductKey)
            {
                ret = GetRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _activateionCodeRegValueName, "");
            }

            return ret;
        }

        /// <summary>
        /// アクティベーションコードを書きこみます
        /// </summary>
        /// <param name="activateionCode">アクティベーションコード</param>
        private void SaveActivateionCode(string activateionCode)
        {
            if (_isProductKey)
            {
                // An empty code deletes the value instead of storing "", so a cleared code and a
                // missing one read back the same way.
                if (activateionCode.Length == 0
                    )
                {
                    DeleteRegValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _activateionCodeRegValueName);
                }
                else
                {
                    UpdateRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _activateionCodeRegValueName, activateionCode);
                }
            }
        }
        #endregion

        #region 契約残日数保存関連

        /// <summary>
        /// 契約残日数を読みこみます
        /// </summary>
        /// <returns>契約残日数</returns>
        private int ReadContractRemainderDays()
        {
            // Returns 0 when nothing is cached. Because 0 is not negative, the expired-contract
            // check in TryActivateOfOnline passes in that case.
            int ret = 0;

            if (_isProductKey)
            {
                ret = GetRegIntegerValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _contractRemainderDaysRegValueName, 0);
            }

            return ret;
        }

        /// <summary>
        /// 契約残日数を書きこみます
        /// </summary>
        /// <param name="contractRemainderDays">契約残日数</param>
        private void SaveContractRemainderDays(int contractRemainderDays)
        {
            if (_isProductKey)
            {
                // Written as an integer value that GetRegIntegerValue can read back.
                UpdateRegIntegerValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _contractRemainderDaysRegValueName, contractRemainderDays);
            }
        }
        #endregion

        #region サーバー接続障害終了時間作成関連

        /// <summary>
        /// サーバー接続障害終了時間を作成する
        /// </summary>
        /// <returns>サーバー接続障害終了時間</returns>
        private DateTime CreateServerConnectionDisorderEndTime()
        {
            // Falls back to the current time when there is no key or the stored value cannot be
            // parsed, so such a window is already at its end.
            var ret = DateTime.Now;


            if (_isProductKey)
            {
                var endTimeBinaryStr = GetRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdEndTimeRegValueName, null);
                if (endTimeBinaryStr == null)
                {
                    var nowTime = ret;
                    // Truncates to the minute before adding 12 hours. For example, 09:17:42 gives
                    // an end time of 21:17:00.
                    ret = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, nowTime.Hour, nowTime.Minute, 0);
                    ret = ret.AddHours(_maxConnectionDisorderUpTime);

                    endTimeBinaryStr = ret.ToBinary().ToString();
                    // The end time is persisted per key, so restarting the application does not
                    // extend the window. Only ClearServerConnectionDisorderValues removes it.
                    UpdateRegStringValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdEndTimeRegValueName, endTimeBinaryStr);

                    // A new window drops any old progress time, so the first check reads the
                    // current time as its start.
                    DeleteRegValue(Registry.CurrentUser, _licenseActivateRegKeyPath, _scdProgressTimeRegValueName);
                }
                else
                {
                    long endTimeBinary = 0;
                    if (Int64.TryParse(endTimeBinaryStr, out endTimeBinary))
                    {
                        try
                        {
                            ret = DateTime.FromBinary(endTimeBinary);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }

            return ret;
        }
        #endregion




        /// <summary>
        /// USB認証を試みます
        /// </summary>
        /// <param name="activatePointType">アクティベートポイント種別</param>
        private void TryActivateOfUSB(ActivatePointTypes activatePointType)
        {
            // Drops any License object from an earlier attempt before checking again.
            if (_classicLicense != null)
            {
                _classicLicense.Dispose();
                _classicLicense = null;
            }

            string classicLicenseMessage = null;

            // The in-company application number is tried first, and the universal number is tried
            // only if it fails.
            if (!_isLicense)
            {
                _classicLicense = new License(_regProgramCompanyName, _regProgramName, _regAppMajorAndMinorVersion, _licenseInfoRegistryKeyName, _regInstallFolderValueName,
                    _appNumberOfInCompany, _productKeyFirstBlockName, LicenseModes.USB
                );

                LicenseState licenseState = _classicLicense.GetLicenseState();
                switch (licenseState.Status)
                {
                    case LicenseStatus.Valid:
                        // The edition comes from the product key text, not from the License
                        // object.
                        _edition = GetUsbEditionNumber(ProductKey);
                        _isLicense = true;
                        _contractRemainderDays = GetContractRemainderDays(_classicLicense);
                        break;

                    case LicenseStatus.ServiceUnavailable:
                        break;

                    default:
                        classicLicenseMessage = _classicLicense.GetLicenseMessage();
                        break;
                }

                // A License object that did not validate is disposed, so a non-null
                // _classicLicense always means a valid license.
                if (!_isLicense)
                {
                    _classicLicense.Dispose();
                    _classicLicense = null;
                }
            }

            if (!_isLicense)
            {
                _classicLicense = new License(_regProgramCompanyName, _regProgramName, _regAppMajorAndMinorVersion, _licenseInfoRegistryKeyName, _regInstallFolderValueName,
                    _appNumberOfUniversal, _productKeyFirstBlockName, LicenseModes.USB
                );

                LicenseState licenseState = _classicLicense.GetLicenseState();
                switch (licenseState.Status)
                {
                    case LicenseStatus.Valid:
                        _edition = GetUsbEditionNumber(ProductKey);
                        _isLicense = true;
                        _contractRemainderDays = GetContractRemainderDays(_classicLicense);
                        break;

                    case LicenseStatus.ServiceUnavailable:
                        break;

                    default:
                        classicLicenseMessage = _classicLicense.GetLicenseMessage();
                        break;
                }

                if (!_isLicense)
                {
                    _classicLicense.Dispose();
                    _classicLicense = null;
                }
            }


            // If both checks fail and both produced a message, the later message wins.
            // ServiceUnavailable leaves no message, so the fixed USB text is used.
            if (!_isLicense)
            {
                _networkJustCauseType = ProductManage.JustCauseTypes.認証失敗;

                if (classicLicenseMessage != null)
                {
                    _networkJustCause = classicLicenseMessage;
                }
                else
                {
                    _networkJustCause = "USBが認識されません";
                }
            }
        }


        /// <summary>
        /// USB認証でのエディション番号を取得する
        /// </summary>
        /// <param name="productKey">プロダクトキー</param>
        /// <returns>エディション番号</returns>
        private int GetUsbEditionNumber(string productKey)
        {
            // Returns -1 for a null or empty key, a key with fewer than two dash-separated blocks,
            // a second block shorter than 7 characters, or a non-digit.
            var ret = -1;

            if (productKey != null && productKey.Length > 0)
            {
                string[] blocks = productKey.Split('-');
                if (blocks.Length >= 2 && blocks[1] != null && blocks[1].Length >= 7)
                {
                    // Takes the third character of the second block. For example, "AAAA-BC5DEFG"
                    // gives the block "BC5DEFG" and the edition 5.
                    var unique = blocks[1].Substring(2, 1);

                    int uniqueNumber = -1;
                    if (Int32.TryParse(unique, out uniqueNumber))
                    {
                        ret = uniqueNumber;
                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// ライセンスID認証を試みる
        /// </summary>
        /// <param name="activatePointType">アクティベートポイント種別</param>
        private void TryActivateOfLicenseID(ActivatePointTypes activatePointType)
        {
            if (_classicLicense != null)
            {
                _classicLicense.Dispose();
                _classicLicense = null;
            }

            // License-ID mode always uses the universal application number and never sets
            // _edition.
            _classicLicense = new License(_regProgramCompanyName, _regProgramName, _regAppMajorAndMinorVersion, _licenseInfoRegistryKeyName, _regInstallFolderValueName,
                _appNumberOfUniversal, _productKeyFirstBlockName, LicenseModes.ProductId
            );

            if (!_classicLicense.IsLicense())
            {
                // The wizard appears only at startup. After a save an unlicensed state is reported
                // without a dialog.
                if (activatePointType == ActivatePointTypes.起動時)
                {
                    var wizard = new LicenseWizard(_classicLicense);
                    wizard.Text = ProductKey + @" - " + wizard.Text;

                    wizard.ShowDialog();
                }
            }

            LicenseState licenseState = _classicLicense.GetLicenseState();

            string classicLicenseMessage = null;

            switch (licenseState.Status)
            {
                case LicenseStatus.Valid:
                    _isLicense = true;
                    _contractRemainderDays = GetContractRemainderDays(_classicLicense);
                    break;

                case LicenseStatus.ServiceUnavailable:
                    break;

                default:
                    classicLicenseMessage = _classicLicense.GetLicenseMessage();
                    break;
            }

            if (!_isLicense)
            {
                _classicLicense.Dispose();
                _classicLicense = null;
            }

            if (!_isLicense)
            {
                _networkJustCauseType = ProductManage.JustCauseTypes.認証失敗;

                if (classicLicenseMessage != null)
                {
                    _networkJustCause = classicLicenseMessage;
                }
                else
                {
                    _networkJustCause = "ライセンスIDが認識されません";
                }
            }
        }


        /// <summary>
        /// オンライン認証を試みる
        /// </summary>
        /// <param name="activatePointType">アクティベートポイント種別</param>
        private void TryActivateOfOnline(ActivatePointTypes activatePointType)
        {
            // The wait cursor is shown for the duration of the possibly slow server exchange and
            // the previous cursor is restored at the end.
            Cursor nowCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // Without a valid key or the lock, the method returns with the license unset and no
            // cause recorded.
            if (_isProductKey)
            {
                if (LockLicenseProcess())
                {
                    // アクティベーションコード読みこみ
                    string activateionCode = ReadActivateionCode();

                    var productManageArgs = new ProductManageArgs(_serverRootDir, _productKey, _appNumberOfUniversal, _onlineLicenseAppVersion, "", "", _installCode, activateionCode);
                    productManageArgs.ProxyOption = _proxyOptionAgrs;

                    var productManage = new ProductManage();
                    // The second argument is 1 at startup and 0 after a save.
                    productManage.TryActivate(productManageArgs, (activatePointType == ActivatePointTypes.起動時) ? 1 : 0, 1);

                    // The edition is taken from the response even when activation fails.
                    _edition = productManage.Edition;

                    _networkJustCauseType = productManage.JustCauseType;
                    _networkJustCause = productManage.JustCause;

                    // Any result other than a communication failure or 権限無し means the server
                    // answered. Its day count is cached and disorder mode ends whether or not
                    // activation succeeded.
                    if (_networkJustCauseType != ProductManage.JustCauseTypes.通信失敗 && _networkJustCauseType != ProductManage.JustCauseTypes.権限無し)
                    {
                        _contractRemainderDays = productManage.DaysLeftOfContract;


                        // 契約残日数保存
                        SaveContractRemainderDays(_contractRemainderDays);

                        // サーバー接続障害値を消去
                        ClearServerConnectionDisorderValues();


                        if (productManage.IsActivate)
                        {
                            _isLicense = true;


                            // アクティベーションコード更新があったら保存


                            if (activateionCode != productManageArgs.ActivateCode)
                            {
                                SaveActivateionCode(productManageArgs.ActivateCode);
                            }
                        }
                    }
                    else if (!IsTrialUser && !IsNoLimitTrialUser)
                    {
                        // 通信エラー時の処理

                        _contractRemainderDays = ReadContractRemainderDays();
                        // Under a subscription, a cached negative day count replaces the network
                        // cause with 契約期間切れ and no provisional use is allowed.
                        if (_contractType == ContractTypes.サブスクリプション契約 && _contractRemainderDays < 0)
                        {
                            _networkJustCauseType = ProductManage.JustCauseTypes.契約期間切れ;
                            _networkJustCause = ProductManage.GetErrorMessage(_networkJustCauseType);
                        }
                        else if (_networkJustCauseType == ProductManage.JustCauseTypes.通信失敗)
                        {
                            if (!_isServerConnectionDisorderMode)
                            {
                                _serverConnectionDisorderEndTime = CreateServerConnectionDisorderEndTime();
                                _isServerConnectionDisorderMode = true;
                            }

                            // The previous progress time is read before the current time
                            // overwrites it. For example, with a progress time of 08:00 and an end
                            // time of 20:00, a check at 09:00 allows 660 minutes, while a clock
                            // set back to 07:00 allows none.
                            var startTime = ReadServerConnectionDisorderProgressTime();

                            SaveServerConnectionDisorderNewProgressTime();

                            _serverConnectionDisorderUpMinutes = GetServerConnectionDisorderUpMinutes(startTime, _serverConnectionDisorderEndTime);
                            if (_serverConnectionDisorderUpMinutes > 0)
                            {
                                _isLicense = true;
                            }
                        }

                    }

                    UnlockLicenseProcess();
                }
            }

            Mouse.OverrideCursor = nowCursor;
        }

        /// <summary>
        /// クラシックライセンス認証での契約残日数を取得する
        /// </summary>
        /// <param name="classicLicense">クラシックライセンス</param>
        /// <returns>契約残日数</returns>
        private int GetContractRemainderDays(License classicLicense)
        {
            // A license without a time limit reports 365 days. Otherwise the result is the number
            // of whole days from today to EndDate, which is negative once that date has passed.
            int ret = 365;

            LicenseState licenseState = classicLicense.GetLicenseState();
            if (!licenseState.LimitNothing)
            {
                try
                {
                    ret = licenseState.EndDate.Subtract(DateTime.Today).Days;
                }
                catch (Exception ex)
                {
                }
            }

            return ret;
        }



        /// <summary>
        /// レジストリから文字列値を取得する
        /// </summary>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">レジストリ値名</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>文字列値</returns>
        public static string GetRegStringValue(RegistryKey parentKey, string keyPath, string valueName, string defaultValue)
        {
            return GetRegValue<string>(parentKey, keyPath, valueName, defaultValue);
        }

        /// <summary>
        /// レジストリから整数値を取得する
        /// </summary>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">レジストリ値名</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>整数値</returns>
        public static int GetRegIntegerValue(RegistryKey parentKey, string keyPath, string valueName, int defaultValue)
        {
            return GetRegValue<Int32>(parentKey, keyPath, valueName, defaultValue);
        }

        /// <summary>
        /// レジストリから値を取得する
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">レジストリ値名</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>値</returns>
        public static T GetRegValue<T>(RegistryKey parentKey, string keyPath, string valueName, T defaultValue)
        {
            // Returns defaultValue when the key or value is missing, and also when the stored type
            // does not match T, because the failing cast is caught. For example, a DWORD read as a
            // string returns the default.
            T ret = defaultValue;

            RegistryKey regKey = null;


            // レジストリキーを開く
            try
            {
                // The key is opened read-only and closed afterwards on every path.
                regKey = parentKey.OpenSubKey(keyPath, false);
                if (regKey != null)
                {
                    ret = (T)regKey.GetValue(valueName, defaultValue);
                }
            }
            catch
            { }

            // レジストリキーを閉じる
            if (regKey != null)
            {
                regKey.Close();
            }


            return ret;
        }








        /// <summary>
        /// レジストリに文字列値を更新する
        /// </summary>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">値名</param>
        /// <param name="value">文字列値</param>
        private void UpdateRegStringValue(RegistryKey parentKey, string keyPath, string valueName, string value)
        {
            UpdateRegValue<string>(parentKey, keyPath, valueName, value);
        }

        /// <summary>
        /// レジストリに整数値を更新する
        /// </summary>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">値名</param>
        /// <param name="value">整数値</param>
        private void UpdateRegIntegerValue(RegistryKey parentKey, string keyPath, string valueName, int value)
        {
            UpdateRegValue<Int32>(parentKey, keyPath, valueName, value);
        }


        /// <summary>
        /// レジストリに値を更新する
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">レジストリキーパス</param>
        /// <param name="valueName">値名</param>
        /// <param name="value">値</param>
        private void UpdateRegValue<T>(RegistryKey parentKey, string keyPath, string valueName, T value)
        {
            RegistryKey regKey = null;


            // レジストリキーを開く
            try
            {
                // CreateSubKey builds any missing part of the path and opens it writable. A string
                // is stored as a string value and an int as a DWORD.
                regKey = parentKey.CreateSubKey(keyPath);
                if (regKey != null)
                {
                    // Any failure is caught here and the caller gets no indication.
                    regKey.SetValue(valueName, value);
                }
            }
            catch (Exception ex)
            {
            }

            // レジストリキーを閉じる
            if (regKey != null)
            {
                regKey.Close();
            }
        }










        /// <summary>
        /// レジストリ値を削除する
        /// </summary>
        /// <param name="parentKey">親レジストリキー</param>
        /// <param name="keyPath">キーパス</param>
        /// <param name="valueName">値名</param>
        private void DeleteRegValue(RegistryKey parentKey, string keyPath, string valueName)
        {
            RegistryKey regKey = null;


            // レジストリキーを開く
            try
            {
                // A missing key leaves nothing to delete. A missing value is ignored because
                // DeleteValue is called with throwOnMissingValue set to false.
                regKey = parentKey.OpenSubKey(keyPath, true);
                if (regKey != null)
                {
                    regKey.DeleteValue(valueName, false);
                }
            }
            catch (Exception ex)
            {
            }

            // レジストリキーを閉じる
            if (regKey != null)
            {
                regKey.Close();
            }
        }




        #region 種別
        /// <summary>
        /// Only TryActivateOfOnline's communication-failure branch checks for サブスクリプション契約.
        /// </summary>
        public enum ContractTypes
        {
            メンテナンス契約,
            サブスクリプション契約,
        }

        /// <summary>
        /// ライセンス種別
        /// </summary>
        public enum LicenseTypes
        {
            /// <summary>
            /// None is first, so it is the default value Enum.TryParse stores in LoadData when
            /// parsing fails.
            /// </summary>
            None,        // 不明
            Online,      // ネット
            USB,         // USB
            LicenseID,   // ライセンスID
            不明,
        }


        /// <summary>
        /// アクティベートポイント種別
        /// </summary>
        public enum ActivatePointTypes
        {
            /// <summary>
            /// 起動時 allows the license-ID wizard and passes 1 to the online activation call, while
            /// 保存後 passes 0 and shows no wizard.
            /// </summary>
            起動時,          // アプリケーション起動時
            保存後,          // 編集保存後
        }
        #endregion
    }
}
