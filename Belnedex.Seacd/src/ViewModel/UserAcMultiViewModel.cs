/*
 * Backs a dialog for editing user-defined multi-type air-conditioning equipment, with an
 * outdoor-unit tab and an indoor-unit tab that each have their own child view model; the public
 * methods only forward to those children. On OK, both children commit their selected item and are
 * checked for rows with a blank power-supply frequency or item name. The user then chooses between
 * dropping those rows or going back to fix them. The user maker record is then found or created,
 * and its catalog and entity lists are rebuilt from kept ventilation and package entries plus what
 * the children register. The maker is then written to JSON and the view closed. OutdoorVM and
 * IndoorVM must be assigned before any command or forwarding method runs, since none of them check
 * for null.
 */
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// ユーザー機器マルチ型空調機器 ViewModel
    /// </summary>
    public class UserAcMultiViewModel : ViewModelBase
    {
        /// <summary>
        /// ユーザー機器マルチ型空調機器 ViewModelクラスの新しいインスタンスを初期化します。
        /// </summary>
        public UserAcMultiViewModel() : base()
        {
            // OkCanExecute returns true unconditionally, so the OK button is never disabled;
            // incomplete data is handled inside OkExecute through a confirmation prompt instead.
            this.OkCommand = new DelegateCommand(this.OkCanExecute, this.OkExecute);
            // Cancel is always enabled and only closes the view, so no maker data is changed or
            // written; OK closes through EnterCloseView only after saving.
            this.CancelCommand = new DelegateCommand(() => { return true; }, this.CloseView);
        }

        /// <summary>
        /// タブ選択インデックス
        /// </summary>
        private int tabSelectedIndex;

        /// <summary>
        /// タブ選択インデックス
        /// </summary>
        public int TabSelectedIndex
        {
            get { return this.tabSelectedIndex; }
            set
            {
                // Notification is raised even when the value is unchanged; OkExecute sets 0 when
                // the outdoor side has an incomplete row and 1 for the indoor side.
                this.tabSelectedIndex = value;
                this.OnPropertyChanged("TabSelectedIndex");
            }
        }

        /// <summary>
        /// 室外機 VM
        /// </summary>
        public UserAcMultiApplianceViewModel OutdoorVM { get; set; }

        /// <summary>
        /// 室内機 VM
        /// </summary>
        public UserAcMultiApplianceViewModel IndoorVM { get; set; }

        #region ICommandの宣言
        /// <summary>
        /// OKコマンド
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public ICommand CancelCommand { get; }
        #endregion

        #region publicメソッド
        /// <summary>
        /// 室外機の機器編成名称を設定
        /// </summary>
        /// <param name="name">機器編成名称</param>
        /// <param name="catalogUid">カタログ UID</param>
        /// <param name="entityUid">エンティティ UID</param>
        public void SettingOutdoorEqType(string name, Guid catalogUid, Guid entityUid)
        {
            // Outdoor and indoor use the same child view model type and the same SettingAddEqType
            // call; only the target child differs.
            this.OutdoorVM.SettingAddEqType(name, catalogUid, entityUid);
        }

        /// <summary>
        /// 室内機の機器編成名称を設定
        /// </summary>
        /// <param name="name">機器編成名称</param>
        /// <param name="catalogUid">カタログ UID</param>
        /// <param name="entityUid">エンティティ UID</param>
        public void SettingIndoorEqType(string name, Guid catalogUid, Guid entityUid)
        {
            this.IndoorVM.SettingAddEqType(name, catalogUid, entityUid);
        }

        /// <summary>
        /// 室内機のユーザー編成名称の名前を変更
        /// </summary>
        /// <param name="preName">変更前編成名称</param>
        /// <param name="newName">変更後編成名称</param>
        public void RenameIndoorEqType(string preName, string newName)
        {
            // Rename, add, delete and move are exposed for the indoor side only and act on
            // IndoorVM alone; the outdoor side has just SettingOutdoorEqType.
            this.IndoorVM.RenameIndoorEqType(preName, newName);
        }

        /// <summary>
        /// 室内機のユーザー編成名称を追加
        /// </summary>
        /// <param name="name">機器編成名称</param>
        /// <param name="catalogUid">カタログ UID</param>
        /// <param name="entityUid">エンティティ UID</param>
        public void AddIndoorEqType(string name, Guid catalogUid, Guid entityUid)
        {
            this.IndoorVM.AddIndoorEqType(name, catalogUid, entityUid);
        }

        /// <summary>
        /// 室内機のユーザー編成名称を削除
        /// </summary>
        /// <param name="name">編成名称</param>
        public void DeleteIndoorEqType(string name)
        {
            this.IndoorVM.DeleteIndoorEqType(name);
        }

        /// <summary>
        /// 室内機のユーザー編成名称を移動
        /// </summary>
        /// <param name="name">編成名称</param>
        /// <param name="isUp">１つ上に移動するか？</param>
        public void MoveIndoorEqType(string name, bool isUp)
        {
            // The name identifies the entry to move and isUp picks the direction; the move itself
            // is carried out by IndoorVM.
            this.IndoorVM.MoveIndoorEqType(name, isUp);
        }
        #endregion

        #region 内部クラス
        /// <summary>
        /// ユーザー機器仕様情報
        /// </summary>
        public class UserApplianceSpec
        {
            /// <summary>
            /// ユーザー機器仕様情報を初期化します。
            /// </summary>
            /// <param name="row">行位置</param>
            /// <param name="spec">機器仕様情報</param>
            public UserApplianceSpec(int row, ApplianceSpec spec)
            {
                // Values are read from the spec once, here, into plain properties, so this object
                // holds a per-row copy tied to the spec through SpecKey and to its position
                // through Row.
                this.SpecKey = spec.Key;
                this.Row = row;
                this.Classification = spec.GetStringValue(ApplianceSpecItemKeys.Kind);
                // Assigning through the property runs the setter below, so a frequency that maps
                // to an unrecognized key is stored as the None key.
                this.PowerSupplyFrequencyKey = ApplianceSpec.GetPowerSupplyFrequencyKey(spec.PowerSupplyFrequency);
                this.Model = spec.GetStringValue(ApplianceSpecItemKeys.Model);
                this.ModelNumber = spec.GetStringValue(ApplianceSpecItemKeys.ModelNumber);
                this.SetModelNumber = spec.GetStringValue(ApplianceSpecItemKeys.Modelsignatures);
                // Numeric performance values are held as decimal?, so a spec item without a value
                // can stay null instead of becoming zero.
                this.CoolingCapacity = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformanceCoolingHeatCapacity);
                this.HeatingCapacity = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformanceHeatingCapacity);
                this.PowerConsumptionCooling = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformancePowerConsumptionCooling);
                this.PowerConsumptionHeating = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformancePowerConsumptionHeating);
                this.GasConsumptionCooling = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformanceGasConsumptionCooling);
                this.GasConsumptionHeating = spec.GetDecimalNValue(ApplianceSpecItemKeys.PerformanceGasConsumptionHeating);
                this.Phase = spec.GetDecimalNValue(ApplianceSpecItemKeys.Phase);
                this.Voltage = spec.GetDecimalNValue(ApplianceSpecItemKeys.Voltage);
                // Weight is read as a string, unlike the other numeric items, so it is carried as
                // text.
                this.Mass = spec.GetStringValue(ApplianceSpecItemKeys.Weight);
                this.Remark = spec.GetStringValue(ApplianceSpecItemKeys.Remarks);
            }

            /// <summary>
            /// 機器仕様キー
            /// </summary>
            public string SpecKey { get; set; }

            /// <summary>
            /// 行位置
            /// </summary>
            public int Row { get; set; }

            /// <summary>
            /// 電源周波数キー
            /// </summary>
            private string powerSupplyFrequencyKey;

            /// <summary>
            /// 電源周波数キー
            /// </summary>
            public string PowerSupplyFrequencyKey
            {
                get { return this.powerSupplyFrequencyKey; }
                set
                {
                    // Only the keys for 50 Hz, 60 Hz and 50/60 Hz are accepted as given; any other
                    // value, including null, is replaced by the key for None, so the field always
                    // holds one of these four keys.
                    if (value == ApplianceSpec.GetPowerSupplyFrequencyKey(Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Hz50Frequency) ||
                        value == ApplianceSpec.GetPowerSupplyFrequencyKey(Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Hz60Frequency) ||
                        value == ApplianceSpec.GetPowerSupplyFrequencyKey(Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.Hz50and60Frequency))
                    {
                        this.powerSupplyFrequencyKey = value;
                    }
                    else
                    {
                        this.powerSupplyFrequencyKey = ApplianceSpec.GetPowerSupplyFrequencyKey(Belnedex.EqDataModel.EqDataConstants.AppliancePowerSupplyFrequencys.None);
                    }
                }
            }

            /// <summary>
            /// 種別
            /// </summary>
            public string Classification { get; set; }

            /// <summary>
            /// 機種
            /// </summary>
            public string Model { get; set; }

            /// <summary>
            /// 型番
            /// </summary>
            public string ModelNumber { get; set; }

            /// <summary>
            /// 形式名称
            /// </summary>
            public string SetModelNumber { get; set; }

            /// <summary>
            /// 能力（冷房）
            /// </summary>
            public decimal? CoolingCapacity { get; set; }

            /// <summary>
            /// 能力（暖房）
            /// </summary>
            public decimal? HeatingCapacity { get; set; }

            /// <summary>
            /// 電動機容量（冷房）
            /// </summary>
            public decimal? PowerConsumptionCooling { get; set; }

            /// <summary>
            /// 電動機容量（暖房）
            /// </summary>
            public decimal? PowerConsumptionHeating { get; set; }

            /// <summary>
            /// 定格燃料消費量（冷房）
            /// </summary>
            public decimal? GasConsumptionCooling { get; set; }

            /// <summary>
            /// 定格燃料消費量（暖房）
            /// </summary>
            public decimal? GasConsumptionHeating { get; set; }

            /// <summary>
            /// 相
            /// </summary>
            public decimal? Phase { get; set; }

            /// <summary>
            /// 電圧
            /// </summary>
            public decimal? Voltage { get; set; }

            /// <summary>
            /// 重量
            /// </summary>
            public string Mass { get; set; }

            /// <summary>
            /// 備考
            /// </summary>
            public string Remark { get; set; }
        }
        #endregion

        #region privateメソッド
        /// <summary>
        /// OK実行可能な状態か？
        /// </summary>
        /// <returns>ok実行可能な状態なら true 実行できない状態なら false</returns>
        private bool OkCanExecute()
        {
            // There is no precondition for OK; validation of required fields happens after the
            // command runs.
            return true;
        }

        /// <summary>
        /// OK実行
        /// </summary>
        private void OkExecute()
        {
            // Each tab's selected item is committed first, so edits still pending in the selected
            // node are included in the required-field check and the save.
            this.OutdoorVM.SetDataOrganization(this.OutdoorVM.SelectedItem);
            this.IndoorVM.SetDataOrganization(this.IndoorVM.SelectedItem);

            // Both checks start from UserTreeNodes[0] as the root, so each child must hold at
            // least one tree node here or indexing throws.
            var isOutdoorCheckRequired = this.OutdoorVM.IsCheckRequired(this.OutdoorVM.UserTreeNodes[0]);
            var isIndoorCheckRequired = this.IndoorVM.IsCheckRequired(this.IndoorVM.UserTreeNodes[0]);
            // One prompt covers both tabs; it is shown once even when both sides have incomplete
            // rows.
            if (isOutdoorCheckRequired == false || isIndoorCheckRequired == false)
            {
                var messageResult = this.ShowMessage(
                    "電源周波数または品名が空欄の行は削除されます。よろしいでしょうか?",
                    "マルチ型空調機器 - ユーザー機器",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);

                // On Yes, incomplete rows are removed only on the side or sides that failed, and
                // the method then carries on to save.
                if (messageResult == MessageBoxResult.Yes)
                {
                    if (isOutdoorCheckRequired == false)
                    {
                        this.OutdoorVM.SetRequiredOrganization(this.OutdoorVM.UserTreeNodes[0]);
                    }

                    if (isIndoorCheckRequired == false)
                    {
                        this.IndoorVM.SetRequiredOrganization(this.IndoorVM.UserTreeNodes[0]);
                    }
                }
                else
                {
                    // On No, nothing is saved and the dialog stays open; the outdoor side is
                    // checked first, so if both fail, only the outdoor tab is selected and its
                    // offending item highlighted.
                    if (isOutdoorCheckRequired == false)
                    {
                        this.TabSelectedIndex = 0;
                        this.OutdoorVM.SelectRequiredTreeViewItem(this.OutdoorVM.UserTreeNodes[0]);
                        return;
                    }

                    if (isIndoorCheckRequired == false)
                    {
                        this.TabSelectedIndex = 1;
                        this.IndoorVM.SelectRequiredTreeViewItem(this.IndoorVM.UserTreeNodes[0]);
                        return;
                    }
                }
            }

            // The user maker is identified only by ViewOrder 10000 among all makers, and the first
            // match is used; creating it below uses the same 10000 so later runs find it again.
            var userMaker = Seacd.Model.MasterData.Current.EqData.MakerContainer.Items.FirstOrDefault(item => item.ViewOrder == 10000);
            if (userMaker == null)
            {
                // The outdoor maker GUID is preferred; if it is Guid.Empty, the indoor one is
                // used, which may itself be empty.
                var makerGuid = this.OutdoorVM.MakerGuid == Guid.Empty ? this.IndoorVM.MakerGuid : this.OutdoorVM.MakerGuid;
                userMaker = UserEqTools.CreateUserMaster(makerGuid, "ユーザー機器", 10000, Seacd.Model.MasterData.Current.EqData.MakerContainer);
                Seacd.Model.MasterData.Current.EqData.MakerContainer.Items.Add(userMaker);
            }
            else
            {
                // An existing user maker keeps its catalogs and entities and only gets a new
                // update time.
                userMaker.UpdateDate = DateTime.Now;
            }

            // Only entries tagged ventilation or package-type air conditioning are kept aside;
            // entries with any other tag, such as earlier multi-type entries, are dropped when the
            // lists are rebuilt below and replaced by what the children register.
            var ventilationCatalogs = userMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "換気機器").ToList();
            var airCondCatalogs = new List<ApplianceMakerCatalog>();
            var airCondCatalogsNot = userMaker.Catalogs.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器パッケージ型").ToList();
            var ventilationEntities = userMaker.Entities.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "換気機器").ToList();
            var airCondEntities = new List<ApplianceMakerEntity>();
            var airCondEntitiesNot = userMaker.Entities.Where(item => ConvertUtilities.ConvertToString(item.Tag) == "空調機器パッケージ型").ToList();

            // The same two empty lists are passed to both children, so whatever each registers
            // ends up together in one list, and the outdoor call runs before the indoor one.
            this.OutdoorVM.RegistMaster(userMaker, airCondCatalogs, airCondEntities);
            this.IndoorVM.RegistMaster(userMaker, airCondCatalogs, airCondEntities);

            // ユーザー機器編成名称を作成
            userMaker.Catalogs = new DoRecordUidList<ApplianceMakerCatalog>();
            // The maker's lists are replaced rather than cleared; entities and catalogs are then
            // added in the order ventilation, newly registered air conditioning, package type.
            userMaker.Entities = new DoRecordUidList<ApplianceMakerEntity>();
            userMaker.Entities.AddRange(ventilationEntities);
            userMaker.Entities.AddRange(airCondEntities);
            userMaker.Entities.AddRange(airCondEntitiesNot);
            userMaker.Catalogs.AddRange(ventilationCatalogs);
            userMaker.Catalogs.AddRange(airCondCatalogs);
            userMaker.Catalogs.AddRange(airCondCatalogsNot);
            // The user master write version is stamped on every save, including for a maker that
            // was found with an older format.
            userMaker.FormatVersion = ApplianceMaker.UserMasterWriteVersion;

            // ユーザー機器編成名称をJSONファイルに出力
            UserEqTools.OutputJson(userMaker);

            // The view is closed only after the JSON has been written; the early returns above
            // leave it open.
            this.EnterCloseView();
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        /// <param name="caption">表示キャプション</param>
        /// <param name="button">表示ボタン</param>
        /// <param name="icon">表示アイコン</param>
        /// <returns>押されたボタン</returns>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The message box is raised through the Messenger rather than directly, and the button
            // the user pressed comes back as the result, which OkExecute compares with Yes.
            return this.Messenger.Send(new Logic.MessengerMessage(message, caption, button, icon));
        }
        #endregion
    }
}
