/*
 * Edits the application-wide defaults used for new systems and appliances, plus a few display
 * settings, reading them from AppConfig.Current when the view model is created. The properties
 * only hold the edited values. Nothing is written until OK, which checks the capacity-ratio range,
 * stores every value and saves the configuration file before closing; Cancel closes without
 * writing anything.
 */
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// オプション（新しい系統・機器に使う既定値と表示の設定）の ViewModel。値はアプリ設定（AppConfig）に保存する。
    /// </summary>
    public class OptionViewModel : ViewModelBase
    {
        public OptionViewModel()
        {
            AppConfig config = AppConfig.Current;
            // Settings not yet stored fall back to the ModelConstants defaults, and the three
            // on/off switches fall back to false.
            OutdoorApplianceCapacityRatioMin = config.GetValue(AppConfigConstants.DefaultOutdoorApplianceCapacityRatioMin, ModelConstants.DefaultOutdoorApplianceCapacityRatioMin);
            OutdoorApplianceCapacityRatioMax = config.GetValue(AppConfigConstants.DefaultOutdoorApplianceCapacityRatioMax, ModelConstants.DefaultOutdoorApplianceCapacityRatioMax);
            PipeLengthMulti = config.GetValue(AppConfigConstants.DefaultPipeLengthMulti, ModelConstants.DefaultPipeLengthMulti);
            PipeLengthPackage = config.GetValue(AppConfigConstants.DefaultPipeLengthPackage, ModelConstants.DefaultPipeLengthPackage);
            IsVOldApplianceVisible = config.GetValue(AppConfigConstants.VOldApplianceVisible, false);
            IsAcOldApplianceVisible = config.GetValue(AppConfigConstants.ACOldApplianceVisible, false);
            IsEnterKeyMoveToRight = config.GetValue(AppConfigConstants.IsEnterKeyMoveToRight, false);

            // Both commands can always run; the range check happens inside OkExecute.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, CloseView);
        }

        /// <summary>接続容量比（マルチ・GHPのみ）の最小（%）</summary>
        public decimal OutdoorApplianceCapacityRatioMin { get; set; }

        /// <summary>接続容量比（マルチ・GHPのみ）の最大（%）</summary>
        public decimal OutdoorApplianceCapacityRatioMax { get; set; }

        /// <summary>相当配管長（マルチ）の既定値（m）</summary>
        public decimal PipeLengthMulti { get; set; }

        /// <summary>相当配管長（パッケージ）の既定値（m）</summary>
        public decimal PipeLengthPackage { get; set; }

        /// <summary>換気機器の旧カタログの機器も表示するか</summary>
        public bool IsVOldApplianceVisible { get; set; }

        /// <summary>空調機器の旧カタログの機器も表示するか</summary>
        public bool IsAcOldApplianceVisible { get; set; }

        /// <summary>表で Enter キーを押したとき右へ移動するか</summary>
        public bool IsEnterKeyMoveToRight { get; set; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// 値を確かめて保存し、画面を閉じます。接続容量比の最小が最大を超えるときは保存しません。
        /// </summary>
        private void OkExecute()
        {
            // An equal minimum and maximum pass. Only a minimum above the maximum stops the save,
            // which shows a warning and keeps the dialog open.
            if (OutdoorApplianceCapacityRatioMin > OutdoorApplianceCapacityRatioMax)
            {
                Messenger.Send(new MessengerMessage("接続容量比（マルチ・GHPのみ）の最小が最大を超えています。変更してください。",
                    Root.Title, MessageBoxButton.OK, MessageBoxImage.Warning));
                return;
            }

            // All seven values are written together and the file is saved once, so OK stores them
            // as a set even when only one of them changed.
            AppConfig config = AppConfig.Current;
            config.SetValue(AppConfigConstants.DefaultOutdoorApplianceCapacityRatioMin, OutdoorApplianceCapacityRatioMin);
            config.SetValue(AppConfigConstants.DefaultOutdoorApplianceCapacityRatioMax, OutdoorApplianceCapacityRatioMax);
            config.SetValue(AppConfigConstants.DefaultPipeLengthMulti, PipeLengthMulti);
            config.SetValue(AppConfigConstants.DefaultPipeLengthPackage, PipeLengthPackage);
            config.SetValue(AppConfigConstants.VOldApplianceVisible, IsVOldApplianceVisible);
            config.SetValue(AppConfigConstants.ACOldApplianceVisible, IsAcOldApplianceVisible);
            config.SetValue(AppConfigConstants.IsEnterKeyMoveToRight, IsEnterKeyMoveToRight);
            config.SaveFile();

            EnterCloseView();
        }
    }
}
