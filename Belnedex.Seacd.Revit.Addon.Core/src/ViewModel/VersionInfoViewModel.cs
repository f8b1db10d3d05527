using Belnedex.Seacd.Revit.Plugin.Core;
using System;

namespace Belnedex.Seacd.Revit.Addon.Core.ViewModel
{
    /// <summary>
    /// バージョン情報画面のViewModel。
    /// </summary>
    public class VersionInfoViewModel
    {
        /// <summary>製品名とVersion</summary>
        public string VersionInfo => Application.ProgramName + Environment.NewLine + "Version " + Application.ProgramVersion;

        /// <summary>ライセンスの状態</summary>
        public string LicenseInfo => "ライセンス状況: " + (Application.IsLicensed() ? "認証済み" : "未認証");
    }
}
