/*
 * Shows the air-conditioning units of one system in a grid for selection. Outdoor units come
 * first, then each zone's indoor, outdoor-air and manually added units, and for multi-type systems
 * a closing total row. The view model owns an AcSelectionApplianceGrid, which builds and caches
 * AcSelectionAppliance row objects from Project.Current and passes per-cell decisions to a
 * column-visibility object and a cell-view object. Each row object reads and writes through to the
 * ApplianceInfo spec, zone or system it wraps, and some setters flag the zone or system for
 * reselection. The view model also opens the unit change view and the user-equipment registration
 * dialogs, while the grid adds and removes manual units and runs search and replace over the 品名 of
 * every system's units. Update refreshes the columns before the rows, and a search that finds a
 * match makes that unit's system the active one.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using BelnedexFw.Common;

#endregion

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 空調機用の空調機器グリッドの ViewModel です。
    /// </summary>
    public class AcSelectionApplianceGridViewModel : ViewModelBase
    {
        #region AcSelectionApplianceGridViewModel [コンストラクタ] 

        /// <summary>
        /// AcSelectionApplianceGridViewModel クラスのインスタンスを初期化します。
        /// </summary>
        public AcSelectionApplianceGridViewModel()
        {
            // The grid keeps this view model as its owner and calls back into it for two things:
            // showing the not-found messages of search and replace, and resetting bindings after
            // each redraw.
            this.AcApplianceGrid = new AcSelectionApplianceGrid(this);

            // The can-execute delegate returns true without looking at the grid, so the change
            // command is never disabled. AcAppChangeViewExecute decides from the active row
            // whether anything opens, and simply does nothing when no main unit can be found.
            this.AcAppChangeViewCommand = new DelegateCommand(this.AcAppChangeViewCanExecute, this.AcAppChangeViewExecute);
        }

        #endregion

        #region AcApplianceGrid [プロパティ] 

        /// <summary>
        /// 空調機器グリッドを取得します。
        /// </summary>
        public AcSelectionApplianceGrid AcApplianceGrid { get; private set; }

        #endregion

        #region ACApplianceChangeView [コマンド]

        /// <summary>
        /// 空調機器の変更を行うビューを開くコマンドを取得します。
        /// </summary>
        public ICommand AcAppChangeViewCommand { get; private set; }

        #endregion

        #region AcAppChangeViewCanExecute [メソッド] 

        /// <summary>
        /// 空調機器の変更を行うビューを開くコマンドの実行可否判定メソッドです。
        /// </summary>
        private bool AcAppChangeViewCanExecute()
        {
            return true;
        }

        #endregion

        #region AcAppChangeViewExecute [メソッド] 

        /// <summary>
        /// 空調機器の変更を行うビューを開きます。
        /// メインメニューの「機器選定(A/C)」->「空調機変更」  
        /// </summary>
        private void AcAppChangeViewExecute()
        {
            // Only the active row is used, even when several rows are selected. Its System decides
            // which of the two branches below runs, and its ApplianceInfo supplies the spec key
            // passed to the change view.
            var rowItem = this.AcApplianceGrid.GetRowItem(this.AcApplianceGrid.ActiveRow);
            // Both units start as null. A main unit is required before the view opens, while the
            // sub unit may stay null; the multi-type branch relies on that and never sets it.
            ApplianceInfo mainAppInfo = null;
            ApplianceInfo subAppInfo = null;
            // The system type decides which units the change view gets. For multi type, the row's
            // own appliance is the main unit and there is no sub unit. For package type, the main
            // unit comes from the system's first AC zone appliance and the row's appliance is the
            // sub unit.
            if (rowItem.System.IsOutdoorApplianceMultiType == true)
            {
                // マルチタイプ
                mainAppInfo = rowItem.ApplianceInfo;
            }
            else if (rowItem.System.IsOutdoorAppliancePackageType == true)
            {
                // パッケージタイプ
                try
                {
                    // FirstOrDefault gives null when the system has no AC zone appliance. Reading
                    // .ApplianceInfo then throws, and the catch leaves mainAppInfo null, so the
                    // view is not opened.
                    mainAppInfo = Project.Current.ApplianceContainer.ZoneApps
                      .Where(zoneApp => zoneApp.SystemUid == rowItem.System.Uid)
                      .SelectMany(zoneApp => zoneApp.Infos)
                      .FirstOrDefault(info => info.IsAcAppliance)
                      .ApplianceInfo;
                    // This assignment is skipped when the lookup above throws, so in that case
                    // both units stay null and the final check opens nothing.
                    subAppInfo = rowItem.ApplianceInfo;
                }
                catch
                {
                    // 室外機も室内機が登録されていない時は未処理
                }
            }

            // The change view opens only when a main unit was found. Systems that are neither
            // multi nor package type never open it.
            if (mainAppInfo != null)
                ViewCommands.ShowAcAppChangeView(mainAppInfo, subAppInfo, rowItem.ApplianceInfo.Spec.Key);
        }

        #endregion

        #region AddUserAcApplianceCanExecuted　[メソッド]

        /// <summary>
        /// ユーザー機器に登録ボタンの実行可否
        /// </summary>
        public bool AddUserAcApplianceCanExecuted()
        {
            // Registration works on exactly one unit, so a multi-row selection disables the
            // command.
            if (this.AcApplianceGrid.SelectedRows.Count > 1) 
                return false;

            // With zero or one selected row the decision rests on the active row. Only 室外機 and 室内機
            // rows can be registered, so ゾーン, 外気処理機, 手入力機器 and 室内機合計 rows keep the command
            // disabled.
            var rowItem = this.AcApplianceGrid.GetRowItem(this.AcApplianceGrid.ActiveRow);
            return rowItem.DataType == AcSelectionAppliance.DataTypes.室外機
                   || rowItem.DataType == AcSelectionAppliance.DataTypes.室内機;
        }

        #endregion

        #region ユーザ機器に登録[コマンド] 

        /// <summary>
        /// 選択した機器をユーザー機器として登録するビューを開きます。
        /// </summary>
        public void AddUserAcApplianceViewExecute()
        {
            // Registration follows the active row, matching AddUserAcApplianceCanExecuted, which
            // allows it only for a single outdoor or indoor row.
            var rowItem = this.AcApplianceGrid.GetRowItem(this.AcApplianceGrid.ActiveRow);
            // appInfo is null for ゾーン and 室内機合計 rows. The null-conditional test below ends the
            // method for them, and also for units that have no SelectionInfo.
            var appInfo = rowItem.ApplianceInfo;
            // Rows without selection info are not registered, and no message is shown for them.
            if (appInfo?.SelectionInfo != null)
            {
                // A multi-type system registers the row's unit on its own through the multi
                // dialog. A package-type system needs the matching outdoor and indoor units as a
                // pair. A system of neither type falls through both branches and nothing happens.
                if (rowItem.System.IsOutdoorApplianceMultiType == true)
                {
                    // マルチタイプ
                    if (UserEqTools.CheckDuplication(MasterData.Current.EqData, appInfo))
                    {
                        // This branch runs when CheckDuplication returns true, which the else
                        // branch below treats as meaning that no unit of the same name is
                        // registered yet. The user must still confirm with Yes; any other answer
                        // leaves the method with no further message and no dialog.
                        if (ShowMessage("選択した機器をユーザー機器として登録します。", "空調機器選定",
                            MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            // The spec list comes from the master equipment data for this
                            // appliance. The dialog receives it together with the appliance and a
                            // flag that is true when the unit's equipment category code marks an
                            // outdoor unit, so one dialog serves both outdoor and indoor
                            // multi-type units.
                            var appSpecList = UserEqTools.GetApplianceSpecs(MasterData.Current.EqData, appInfo);
                            MasterDataCommands.ShowUserAcMultiApplianceDialogView(
                                ApplianceGroup.IsAcOutdoorAppliance(appInfo.SelectionInfo.Group.EqCategoryCode), appInfo,
                                appSpecList);
                            return;
                        }
                    }
                    else
                    {
                        // CheckDuplication returned false, so a unit with the same name is already
                        // registered. The warning uses an OK button and nothing is registered.
                        ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "空調機器選定",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else if (rowItem.System.IsOutdoorAppliancePackageType == true)
                {
                    // Both members of the pair start null. One branch below fills the row's own
                    // unit and then looks up its partner. A unit whose category is neither outdoor
                    // nor indoor fills neither, and the pair check ends the method.
                    ApplianceInfo outdoorUnit = null;
                    ApplianceInfo indoorUnit = null;
                    // For package type, the outdoor and indoor units are registered as a pair.
                    // Whichever unit the row holds, its partner has to be found first.
                    if (ApplianceGroup.IsAcOutdoorAppliance(appInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        // The row holds the outdoor unit. Its indoor partner is looked up among
                        // the zone appliance records of the project's active system, skipping
                        // manually added appliances.
                        outdoorUnit = appInfo;
                        // 同じ室外機に複数の機器が選定された場合、先頭の室内機を対象にする
                        var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps
                            .Where(item => item.SystemUid == Project.Current.AcContainer.ActiveSystem.Uid)
                            .SelectMany(item => item.Infos)
                            .FirstOrDefault(info => info.IsAcAppliance && !info.IsAcAddedAppliance);
                        // If no indoor appliance is linked to the active system's zones,
                        // indoorUnit stays null and the pair check below ends the method without a
                        // message.
                        if (zoneAppInfo?.ApplianceInfo != null)
                            indoorUnit = zoneAppInfo.ApplianceInfo;
                    }
                    else if (ApplianceGroup.IsAcIndoorAppliance(appInfo.SelectionInfo.Group.EqCategoryCode))
                    {
                        // The row holds the indoor unit. The zone appliance record that links this
                        // appliance's uid leads to the system whose outdoor list supplies the
                        // partner.
                        indoorUnit = appInfo;
                        var zoneApp = Project.Current.ApplianceContainer.ZoneApps
                            .FirstOrDefault(item => item.Infos.Any(info => info.ApplianceInfoUid == appInfo.Uid));
                        // The partner outdoor unit is the first non-added outdoor unit of the
                        // system whose zone holds this indoor unit.
                        if (zoneApp != null)
                            outdoorUnit = zoneApp.System.OutdoorApplianceInfoList
                                .FirstOrDefault(item => !item.IsAcAddedAppliance);
                    }

                    // When either unit of the pair is missing, the method returns without any
                    // message.
                    if (outdoorUnit != null && indoorUnit != null)
                    {
                        // Both units must carry the same set model number. A pair with different
                        // set numbers is rejected before the duplication check runs.
                        if (outdoorUnit.Spec.GetStringValue(ApplianceSpecItemKeys.SetModelNumber1) !=
                            indoorUnit.Spec.GetStringValue(ApplianceSpecItemKeys.SetModelNumber1))
                        {
                            // The set model numbers are compared with the string inequality
                            // operator, so two missing values count as equal and pass on to the
                            // duplication check. Only two different texts, or one missing and one
                            // present, stop here with this warning.
                            ShowMessage("室外機と室内機のセット型番が異なるため、ユーザー機器登録できません。\nセット型番を見直してください。", "空調機器選定", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // Registration goes ahead when either unit passes the duplication check.
                        // The message below is shown only when both checks fail.
                        if (UserEqTools.CheckAcPackageDuplication(MasterData.Current.EqData, outdoorUnit) ||
                            UserEqTools.CheckAcPackageDuplication(MasterData.Current.EqData, indoorUnit))
                        {
                            // Confirmation uses a Yes/No box. Any answer other than Yes leaves the
                            // method without registering and without another message.
                            if (ShowMessage("選択した機器をユーザー機器として登録します。", "空調機器選定",
                                    MessageBoxButton.YesNo,MessageBoxImage.Asterisk) ==
                                MessageBoxResult.Yes)
                            {
                                // One spec set is built from both units together, so the package
                                // dialog works on the pair rather than on a single unit.
                                var applianceSpecData =
                                    UserEqTools.GetAcPackageApplianceSpecs(MasterData.Current.EqData, outdoorUnit,
                                        indoorUnit);

                                // The dialog receives the outdoor unit first and the indoor unit
                                // second, along with the combined spec data built just above.
                                MasterDataCommands.ShowUserAcPackageApplianceDialogView(outdoorUnit, indoorUnit,
                                    applianceSpecData);
                                return;
                            }
                        }
                        else
                        {
                            // Reached only when CheckAcPackageDuplication returned false for both
                            // the outdoor and the indoor unit.
                            ShowMessage("既に同じ名称の機器が登録されているため追加できません。", "空調機器選定",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }

        #endregion

        #region GetRowIndex [メソッド]

        /// <summary>
        /// selectedObject のインデックスを取得します。
        /// </summary>
        public int GetRowIndex(object selectedObject, AcZone selectedObjectZone)
        {
            //初期化
            var rowIndex = -1;

            // The method returns -1 when nothing matches, or when selectedObject is neither an
            // AcZone nor an ApplianceInfo.
            if (selectedObject is AcZone)
            {
                // A zone is located by the first row whose ZoneUid equals the zone's uid. Rows of
                // one zone are listed together, so this is the zone's first listed row.
                var acZone = selectedObject as AcZone;
                var row = this.AcApplianceGrid.RowItems.FirstOrDefault(item => item.ZoneUid == acZone.Uid);
                // When no row matches, row is null and IndexOf returns -1, because the list built
                // by CreateAcApplianceGridRowItems holds no null entries.
                rowIndex = this.AcApplianceGrid.RowItems.IndexOf(row);
            }
            else if (selectedObject is ApplianceInfo)
            {
                // The appliance is matched by uid. Rows without an ApplianceInfo, namely ゾーン and
                // 室内機合計 rows, are skipped by the null test inside the predicate.
                var info = selectedObject as ApplianceInfo;
                // The same appliance can appear on more than one row. When a zone is given, the
                // match is restricted to that zone's row.
                var row = this.AcApplianceGrid.RowItems.FirstOrDefault(item => 
                (item.ApplianceInfo != null && item.ApplianceInfo.Uid == info.Uid) && (selectedObjectZone == null || item.AcZone.Uid == selectedObjectZone.Uid));
                // With a null zone the first row in list order that holds the appliance wins.
                // Since outdoor rows come before zone rows, an outdoor unit is found on its system
                // row.
                rowIndex = this.AcApplianceGrid.RowItems.IndexOf(row);
            }

            return rowIndex;
        }

        #endregion

        #region ShowMessage　[メソッド]

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        private void ShowMessage(string message, string caption)
         {
            // This overload is fixed to an OK button and a warning icon, and the result is
            // discarded. The grid uses it for its not-found and nothing-to-replace messages.
            Messenger.Send(new MessengerMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Messenger.Send returns the MessageBoxResult of the message. The registration code
            // compares it with Yes before opening a dialog.
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        #endregion

        #region Update　[メソッド]

        /// <summary>
        /// Project からバインドされているオブジェクトを更新します。
        /// </summary>
        public override void Update()
        {
            // Column visibility is refreshed before the rows, so the grid rebuilds its columns
            // against the current power supply frequency before it binds the rows.
            this.UpdateColumnDiplay();

            // The rows are refreshed through the grid's own Update only after the column
            // notification has been raised.
            this.AcApplianceGrid.Update();
        }

        /// <summary>
        /// カラムの表示を更新します。
        /// </summary>
        public void UpdateColumnDiplay()
        {
            // Only a change notification under the name AbstractGridBase.UpdateGridColumn is
            // raised here. No row data is touched. Which columns show is decided per column by
            // AcSelectionApplianceGridColumnVisibility.IsVisible.
            OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }

        #endregion

        #region AcSelectionApplianceGrid [クラス] 

        /// <summary>
        /// 空調年間計算機器選定機器読込 グリッドのプロパティを使用してグリッドを初期化します。
        /// </summary>
        public class AcSelectionApplianceGrid : AbstractGrid<AcSelectionAppliance>
        {
            #region フィールド [宣言]

            /// <summary>
            /// グリッドの ViewModel を保持します。
            /// </summary>
            private readonly AcSelectionApplianceGridViewModel vm;
            /// <summary>
            /// Decides per column index whether the column is shown. GetColumnsIsVisible forwards
            /// to it, and the answer depends only on the building's power supply frequency.
            /// </summary>
            private readonly IColumnVisibility columnVisivility;

            #endregion

            #region AcSelectionApplianceGrid [コンストラクタ]

            /// <summary>
            /// AcSelectionApplianceGrid クラスのインスタンスを初期化します。
            /// </summary>
            public AcSelectionApplianceGrid(AcSelectionApplianceGridViewModel vm)
            {
                // The owning view model gives the grid access to ShowMessage for its search
                // messages and to OnBindReset after redraws.
                this.vm = vm;
                this.columnVisivility = new AcSelectionApplianceGridColumnVisibility();
                // The cell view holds a reference back to this grid, so it can fetch the row
                // object for any row index when it decides locks and value visibility.
                this.CellView = new AcSelectionApplianceGridCellView(this);
            }

            #endregion

            #region RowItems [プロパティ]

            /// <summary>
            /// 行アイテムを設定もしくは取得します。
            /// </summary>
            public override IList<AcSelectionAppliance> RowItems
            {
                get
                {
                    // The row list is built lazily from the active system. This getter never
                    // rebuilds it, so changing the active system only takes effect once
                    // rowItemList is cleared elsewhere.
                    if (this.rowItemList == null)
                    {
                        // When there is no active system, an empty list is cached. Because that
                        // list is not null, later reads reuse it instead of building again.
                        this.rowItemList = CreateAcApplianceGridRowItems(Project.Current.AcContainer.ActiveSystem);
                    }

                    return this.rowItemList;
                }
            }

            #endregion

            #region ゾーン系統機器一覧 [列定義] 

            /// <summary>
            /// 空調年間計算機器選定機器読込グリッドカラム定義を列挙します。
            /// </summary>
            public enum AcSelectionAppCols
            {
                /// <summary>
                /// 名称(編集・プルダウンの表示)の列を表します。
                /// </summary>
                系統ゾーン_編集 = 0,

                /// <summary>
                /// 名称(テキストボックスの表示)の列を表します。
                /// </summary>
                系統ゾーン_名称 = 1,

                /// <summary>
                /// 階の列を表します。
                /// </summary>
                階 = 2,

                /// <summary>
                /// 室情報の列を表します。
                /// </summary>
                室情報 = 3,

                /// <summary>
                /// 最大負荷(冷房(顕熱))の列を表します。
                /// </summary>
                最大負荷_冷房_顕熱 = 4,

                /// <summary>
                /// 最大負荷(冷房)の列を表します。
                /// </summary>
                最大負荷_冷房 = 5,

                /// <summary>
                /// 最大負荷(暖房)の列を表します。
                /// </summary>
                最大負荷_暖房 = 6,

                /// <summary>
                /// 必要能力(冷房(顕熱))の列を表します。
                /// </summary>
                必要能力_冷房_顕熱 = 7,

                /// <summary>
                /// 必要能力(冷房)の列を表します。
                /// </summary>
                必要能力_冷房 = 8,

                /// <summary>
                /// 必要能力(暖房)の列を表します。
                /// </summary>
                必要能力_暖房 = 9,

                /// <summary>
                /// 機器番号の列を表します。
                /// </summary>
                機器番号 = 10,

                /// <summary>
                /// 区分の列を表します。
                /// </summary>
                区分 = 11,

                /// <summary>
                /// 機器変更の列を表します。
                /// </summary>
                機器変更 = 12,

                /// <summary>
                /// 選定対象の列を表します。
                /// </summary>
                選定対象 = 13,

                /// <summary>
                /// 品名の列を表します。
                /// </summary>
                品名 = 14,

                /// <summary>
                /// 参考型番の列を表します。
                /// </summary>
                参考型番 = 15,

                /// <summary>
                /// セット型番の列を表します。
                /// </summary>
                セット型番 = 16,

                /// <summary>
                /// 運転方法の列を表します。
                /// </summary>
                運転方法 = 17,

                /// <summary>
                /// 台数の列を表します。
                /// </summary>
                台数 = 18,

                /// <summary>
                /// 定格能力(冷房)の列を表します。
                /// </summary>
                定格能力_冷房 = 19,

                /// <summary>
                /// 定格能力(暖房)の列を表します。
                /// </summary>
                定格能力_暖房 = 20,

                /// <summary>
                /// 合計能力(冷房)の列を表します。
                /// </summary>
                合計能力_冷房 = 21,

                /// <summary>
                /// 合計能力(暖房)の列を表します。
                /// </summary>
                合計能力_暖房 = 22,

                /// <summary>
                /// 定格消費電力(冷房、kW)の列を表します。
                /// </summary>
                定格消費電力_冷房_kW = 23,

                /// <summary>
                /// 定格消費電力(冷房、W)の列を表します。
                /// </summary>
                定格消費電力_冷房_W = 24,

                /// <summary>
                /// 定格消費電力(暖房、kW)の列を表します。
                /// </summary>
                定格消費電力_暖房_kW = 25,

                /// <summary>
                /// 定格消費電力(暖房、W)の列を表します。
                /// </summary>
                定格消費電力_暖房_W = 26,

                /// <summary>
                /// 定格ガス消費(冷房)の列を表します。
                /// </summary>
                定格ガス消費_冷房 = 27,

                /// <summary>
                /// 定格ガス消費(暖房)の列を表します。
                /// </summary>
                定格ガス消費_暖房 = 28,

                /// <summary>
                /// 電源(相[50Hz])の列を表します。
                /// </summary>
                電源_相_50Hz = 29,

                /// <summary>
                /// 電源(電圧[50Hz])の列を表します。
                /// </summary>
                電源_電圧_50Hz = 30,

                /// <summary>
                /// 電源(相[60Hz])の列を表します。
                /// </summary>
                電源_相_60Hz = 31,

                /// <summary>
                /// 電源(電圧[60Hz])の列を表します。
                /// </summary>
                電源_電圧_60Hz = 32,

                /// <summary>
                /// 非常用電源の列を表します。
                /// </summary>
                非常用電源 = 33,

                /// <summary>
                /// APFの列を表します。
                /// </summary>
                APF = 34,

                /// <summary>
                /// 送風量の列を表します。
                /// </summary>
                送風量 = 35,

                /// <summary>
                /// 付属品(ドレンアップ)の列を表します。
                /// </summary>
                付属品_ドレンアップ = 36,

                /// <summary>
                /// 付属品(加湿方式)の列を表します。
                /// </summary>
                付属品_加湿方式 = 37,

                /// <summary>
                /// 付属品(防振種類)の列を表します。
                /// </summary>
                付属品_防振種類 = 38,

                /// <summary>
                /// 付属品(フィルター種類)の列を表します。
                /// </summary>
                付属品_フィルター種類 = 39,

                /// <summary>
                /// リモコン(ワイヤード)の列を表します。
                /// </summary>
                リモコン_ワイヤード = 40,

                /// <summary>
                /// リモコン(ワイヤレス)の列を表します。
                /// </summary>
                リモコン_ワイヤレス = 41,

                /// <summary>
                /// 冷暖切替ユニット数の列を表します。
                /// </summary>
                冷暖切替ユニット数 = 42,

                /// <summary>
                /// 備考の列を表します。
                /// </summary>
                備考 = 43,

            }

            #endregion

            #region CanAddZoneAppliance [メソッド] 

            /// <summary>
            /// 行の追加ができるかどうかを取得します。
            /// </summary>
            public bool CanAddZoneAppliance()
            {
                //初期化
                var canAdd = false;

                //行リストが設定されているか確認します。
                if (RowItems.Any())
                {
                    // An empty grid gives no row to anchor the new unit to. A 室内機合計 row has no
                    // zone appliance to attach to.
                    canAdd = true;

                    //選択行に室内機合計が含まれているかチェックします。
                    foreach (var selectedRow in this.SelectedRows)
                    {
                        // Every selected row is checked, not only the active one, so a multi-row
                        // selection that touches a total row anywhere refuses the add.
                        var row = this.GetRowItem(selectedRow);
                        if (row.DataType == AcSelectionAppliance.DataTypes.室内機合計)
                        {
                            // 室内機合計の場合は行の追加はできません。
                            canAdd = false;
                            break;
                        }
                    }
                }

                // The result is false on an empty grid. With rows present it is true unless a
                // selected row is a 室内機合計 row. It is also true when nothing is selected, since the
                // loop then does not run.
                return canAdd;
            }

            #endregion

            #region AddZoneAppliance [メソッド] 

            /// <summary>
            /// ゾーン系統機器一覧グリッドに行を追加します。
            /// </summary>
            public bool AddZoneAppliance()
            {
                // The new manual unit is added as a VRF-type ApplianceInfo with an empty spec. It
                // is linked to the selected row's zone, or to the system's outdoor list when the
                // row has no zone.
                var selectedItem = this.GetRowItem(this.ActiveRow);
                // The new unit starts with an empty spec and the VRF added type. Its name, number
                // and values are then entered cell by cell in the grid.
                var info = new ApplianceInfo()
                {
                    Spec = new ApplianceSpec(),
                    AddedApplianceType = EqDataConstants.VAcTypes.VRF
                };
                // The appliance joins the project's appliance list before it is linked, so its uid
                // already exists when the link below records it.
                Project.Current.ApplianceContainer.AppInfos.Add(info);

                //ゾーン系統機器情報クラスの作成と追加
                if (selectedItem.IsAcZone)
                {
                    // The zone appliance record is looked up by the row's ZoneUid, and the new
                    // link record carries nothing but the appliance uid.
                    var app = Project.Current.ApplianceContainer.ZoneApps.TryItem(selectedItem.ZoneUid);
                    var zoneInfo = new ZoneApplianceInfo
                    {
                        ApplianceInfoUid = info.Uid
                    };
                    app.Infos.Add(zoneInfo);
                }
                else
                {
                    // A row without a zone is a system row, either an outdoor unit or an added
                    // outdoor unit. The uid therefore goes into the system's outdoor uid list, and
                    // the unit is listed among the system rows.
                    selectedItem.System.OutdoorApplianceInfoUids.Add(info.Uid);
                }

                // The new row is expected right after the zone's last row, ignoring the total row.
                // If that last row is a bare ゾーン row with no appliance, the new unit takes its
                // place, so the index is not advanced.
                var iItem = this.RowItems.LastOrDefault(item =>
                    item.ZoneUid == selectedItem.ZoneUid && item.DataType != AcSelectionAppliance.DataTypes.室内機合計);
                // For a system row selectedItem.ZoneUid is Guid.Empty. Every zone row carries its
                // zone's uid, so this search finds the last system row.
                var lastRow = this.RowItems.IndexOf(iItem);
                // Example: a zone whose unit rows sit at indices 3 and 4 gives lastRow 5, the slot
                // right after them. A zone shown as one bare ゾーン row at index 3 gives 3, because
                // the new unit takes that row's place.
                if (iItem.ApplianceInfo != null) lastRow++;

                //選択行の設定
                this.ActiveRow = lastRow;

                //選択列の設定
                this.ActiveColumn = (int)AcSelectionAppCols.機器番号;

                // Every path that reaches the end reports true.
                return true;
            }

            #endregion

            #region CanRemoveZoneAppliance [メソッド] 

            /// <summary>
            /// 行の削除ができるかどうかを取得します。
            /// </summary>
            public bool CanRemoveZoneAppliance()
            {
                //初期化
                var canRemove = false;

                //行リストが設定されているか確認します。
                if (RowItems.Any())
                {
                    // Only 手入力機器 rows may be removed. A single selected row of any other type
                    // blocks the whole removal.
                    canRemove = true;

                    //選択行が手入力機器のみかチェックします。
                    foreach (var selectedRow in this.SelectedRows)
                    {
                        // Only the data type is checked, so a mixed selection of added units and
                        // any other row type is refused as a whole.
                        if (this.GetRowItem(selectedRow).DataType != AcSelectionAppliance.DataTypes.手入力機器)
                        {
                            canRemove = false;
                            break;
                        }
                    }
                }

                // The result is false on an empty grid. It is true when every selected row is a
                // 手入力機器 row, and also when nothing is selected, since the loop then does not run.
                return canRemove;
            }

            #endregion

            #region RemoveZoneAppliance [メソッド] 

            /// <summary>
            /// ゾーン系統機器一覧グリッドから行を削除します。
            /// </summary>
            public bool RemoveZoneAppliance()
            {
                var status = true;

                // Each selected row is removed from the project model. The cached row list itself
                // is not edited here.
                foreach (var selectedRow in this.SelectedRows)
                {
                    var selectedItem = this.GetRowItem(selectedRow);
                    // The unit's link (zone link or system outdoor uid) is removed before the
                    // ApplianceInfo itself, so no uid is left pointing at a removed appliance.
                    if (selectedItem.IsAcZone)
                    {
                        //「行リスト」の削除
                        var app = Project.Current.ApplianceContainer.ZoneApps.TryItem(selectedItem.ZoneUid);
                        // The link to remove is found by appliance uid inside the zone appliance
                        // record of the row's zone.
                        var zoneInfo =
                            app.Infos.FirstOrDefault(info => info.ApplianceInfoUid == selectedItem.ApplianceInfo.Uid);
                        app.Infos.Remove(zoneInfo);
                    }
                    else
                    {
                        // A system row's unit has no zone link. It is unlinked from the system's
                        // outdoor uid list instead.
                        selectedItem.System.OutdoorApplianceInfoUids.Remove(selectedItem.ApplianceInfo.Uid);
                    }

                    // The appliance itself is removed last, after the step above has dropped its
                    // link.
                    Project.Current.ApplianceContainer.AppInfos.Remove(selectedItem.ApplianceInfo);
                }

                return status;
            }

            #endregion

            #region GetColumnsIsVisible [メソッド]

            /// <summary>
            /// 表示列を取得します。
            /// </summary>
            public bool GetColumnsIsVisible(int col)
            {
                // Visibility depends only on the column index and the project's power supply
                // frequency, never on a row.
                bool result = this.columnVisivility.IsVisible(col);

                return result;
            }

            #endregion

            #region MoveCursor [メソッド]

            /// <summary>
            /// カーソルを移動します。
            /// </summary>
            public void MoveCursor()
            {
                //初期化
                var activeColumn = this.ActiveColumn;

                //カーソルを移動したい場合
                if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz)
                {
                    //電源[50Hz]相の場合
                    if (activeColumn == (int)AcSelectionAppCols.電源_相_50Hz)
                    {
                        //電源[60Hz]相に移動させます。
                        activeColumn = (int)AcSelectionAppCols.電源_相_60Hz;
                    }
                    //電源[50Hz]電圧の場合
                    else if (activeColumn == (int)AcSelectionAppCols.電源_電圧_50Hz)
                    {
                        //電源[60Hz]電圧に移動させます。
                        activeColumn = (int)AcSelectionAppCols.電源_電圧_60Hz;
                    }
                }
                else if (Project.Current.BuildingInfo.PowerSupplyFrequency ==
                         ModelConstants.PowerSupplyFrequencys.Value50Hz)
                {
                    //電源[60Hz]相の場合
                    if (activeColumn == (int)AcSelectionAppCols.電源_相_60Hz)
                    {
                        //電源[50Hz]相に移動させます。
                        activeColumn = (int)AcSelectionAppCols.電源_相_50Hz;
                    }
                    //電源[60Hz]電圧の場合
                    else if (activeColumn == (int)AcSelectionAppCols.電源_電圧_60Hz)
                    {
                        //電源[50Hz]電圧に移動させます。
                        activeColumn = (int)AcSelectionAppCols.電源_電圧_50Hz;
                    }
                }

                // Example: at 60Hz a cursor on 電源_相_50Hz moves to 電源_相_60Hz, and one on 電源_電圧_50Hz
                // moves to 電源_電圧_60Hz; at 50Hz the reverse applies. Any other column, or any other
                // frequency value, leaves the cursor where it was. IsVisible hides the other
                // frequency's pair, so this keeps the cursor on a shown column.
                this.ActiveColumn = activeColumn;
            }

            #endregion

            #region GetCellTypeIsChanged [メソッド]

            /// <summary>
            /// セルの表示形式を変更するかどうかを確認します。
            /// </summary>
            public bool GetCellTypeIsChanged(int row, int col)
            {
                // The row object at this index decides. A true result means the cell's display
                // type changes, and false keeps the default type.
                var air = this.GetRowItem(row);

                //名称列(編集)を表示しない場合
                if (col == (int)AcSelectionAppCols.系統ゾーン_編集 &&
                    !air.IsZoneNameEditDisplayed)
                {
                    // The edit column is swapped on every row that is not a zone's first row,
                    // including system rows. This matches IsValueVisible, which hides the same
                    // cell on those rows.
                    return true;
                }

                // These types show no button or selection combo in the change and target columns.
                // Package-type indoor units are included because their selection follows the
                // outdoor unit.
                if (col == (int)AcSelectionAppCols.機器変更 ||
                    col == (int)AcSelectionAppCols.選定対象)
                {
                    if (air.DataType == AcSelectionAppliance.DataTypes.ゾーン ||
                        (air.DataType == AcSelectionAppliance.DataTypes.室内機 && air.System.IsOutdoorAppliancePackageType == true)
                        || air.DataType == AcSelectionAppliance.DataTypes.外気処理機 || air.DataType == AcSelectionAppliance.DataTypes.手入力機器)
                    {
                        // These are the same four row kinds for which IsValueVisible hides the
                        // 選定対象 value and IsLocked locks the 選定対象 and 機器変更 cells.
                        return true;
                    }
                }

                // A total row shows only the name and the two total capacity columns.
                if (air.DataType == AcSelectionAppliance.DataTypes.室内機合計 &&
                         col != (int)AcSelectionAppCols.品名 &&
                         col != (int)AcSelectionAppCols.合計能力_冷房 &&
                         col != (int)AcSelectionAppCols.合計能力_暖房)
                {
                    // This covers every other column of a total row, so a 室内機合計 row keeps the
                    // normal type only for 品名 and the two total capacity columns.
                    return true;
                }

                // Any cell not caught above keeps its normal type.
                return false;
            }

            #endregion

            #region CreateAcApplianceGridRowItems　[メソッド]

            /// <summary>
            /// グリッドにバインドされるリストを作成します。
            /// </summary>
            public IList<AcSelectionAppliance> CreateAcApplianceGridRowItems(AcSystem system)
            {
                // A new list is built on each call. RowItems caches one such list for the active
                // system, while the search code calls this for other systems too.
                var rowItems = new List<AcSelectionAppliance>();
                // A null system gives an empty list.
                if (system != null)
                {
                    // Outdoor rows come before indoor rows. GetFirstApplianceInfo and
                    // GetRowItemIndexFromApplianceInfo rely on this same order when they index
                    // rows.
                    rowItems.AddRange(this.GetOutdoorApplianceInfoList(system));
                    rowItems.AddRange(this.GetIndoorApplianceInfoList(system));
                }

                return rowItems;
            }

            /// <summary>
            /// 室外機の機器一覧を取得します。
            /// </summary>
            private IList<AcSelectionAppliance> GetOutdoorApplianceInfoList(AcSystem system)
            {
                var rowItems = new List<AcSelectionAppliance>();

                // Only the first outdoor row has isFirst set, which controls whether the system's
                // load and name cells are shown on that row.
                var isFirst = true;

                // 先に選定対象になった機器が先に表示されるようにソートする
                var applianceEnumerable = system.OutdoorApplianceInfoList
                    .Where(info => info.IsAddedAppliance == false)
                    .ToList();
                // その後追加した機器を表示するようにソートする
                applianceEnumerable.AddRange(system.OutdoorApplianceInfoList
                    .Where(info => info.IsAddedAppliance == true));

                // Example: units A (added), B, C (added) and D give rows B, D, A, C. The order of
                // OutdoorApplianceInfoList is kept inside each group.
                foreach (var info in applianceEnumerable)
                {
                    // Added outdoor units get the 手入力機器 type, so they can be removed and their
                    // button and target cells are locked.
                    var type = info.IsAddedAppliance
                        ? AcSelectionAppliance.DataTypes.手入力機器
                        : AcSelectionAppliance.DataTypes.室外機;
                    // The system constructor leaves the row without a zone, so ZoneUid is
                    // Guid.Empty and IsAcZone is false on every outdoor row.
                    var selectionAppliance = new AcSelectionAppliance(type, system, isFirst, info);
                    rowItems.Add(selectionAppliance);
                    isFirst = false;
                }

                return rowItems;
            }

            /// <summary>
            /// 室内機の機器一覧を取得します。
            /// </summary>
            private IList<AcSelectionAppliance> GetIndoorApplianceInfoList(AcSystem system)
            {
                // 選定する系統のゾーンを取得する
                var rowItems = new List<AcSelectionAppliance>();
                // Zones are taken from AcContainer.Zones in their stored order and filtered by the
                // system uid, so the zone blocks appear in that order.
                foreach (var zone in Project.Current.AcContainer.Zones.Where(item => item.SystemUid == system.Uid))
                {
                    // 選定する系統のゾーンの一覧を取得する
                    var appInfos = ApplianceContainer.GetZoneApplianceInfos(Project.Current, zone.Uid, true);

                    // 取得した機器から室内機、外気処理機、機器の順で並べる
                    var indoorApplianceInfos = appInfos.Where(info => info.IsAcAppliance).ToList();
                    // Rows are ordered indoor units first, then outdoor air treatment units, then
                    // manually added units. The OR of the flags decides which list an appliance
                    // falls into.
                    indoorApplianceInfos.AddRange(appInfos.Where(info => info.IsVAppliance &&
                                                                         ApplianceGroup.IsOutdoorAirTreatment(info
                                                                             .SelectionInfo.Group.EqCategoryCode)));
                    indoorApplianceInfos.AddRange(appInfos.Where(info => info.IsAcAddedAppliance));

                    // A zone with no units still gets one ゾーン row, so every zone of the system
                    // stays visible.
                    if (indoorApplianceInfos.Any())
                    {
                        // isFirst is reset for each zone. The first unit row of each zone
                        // therefore carries IsRoomDisplayed and shows the zone's name and load
                        // cells, while later rows of the same zone leave them blank.
                        var isFirst = true;
                        foreach (var info in indoorApplianceInfos)
                        {
                            // The checks run in this order: the added flag wins over the
                            // outdoor-air category, and any other appliance stays 室内機.
                            var dataType = AcSelectionAppliance.DataTypes.室内機;
                            if (info.IsAcAddedAppliance)
                            {
                                dataType = AcSelectionAppliance.DataTypes.手入力機器;
                            }
                            else if (ApplianceGroup.IsOutdoorAirTreatment(info.SelectionInfo.Group.EqCategoryCode))
                            {
                                dataType = AcSelectionAppliance.DataTypes.外気処理機;
                            }

                            // Zone unit rows pass no total capacity. Only 室内機合計 rows need one, and
                            // their constructor branch reads it with .Value.
                            var selectionAppliance = new AcSelectionAppliance(dataType, zone, isFirst, info, null);
                            rowItems.Add(selectionAppliance);
                            isFirst = false;
                        }
                    }
                    else
                    {
                        // The two-argument constructor marks the row as room displayed, so the
                        // bare zone row still shows its name and load.
                        var selectionAppliance = new AcSelectionAppliance(AcSelectionAppliance.DataTypes.ゾーン, zone);
                        rowItems.Add(selectionAppliance);
                    }
                }

                //マルチタイプの場合は室内機合計を追加
                if (system.IsOutdoorApplianceMultiType == true)
                {
                    //室内機が登録されている場合
                    if (rowItems.Any(app => app.DataType != AcSelectionAppliance.DataTypes.ゾーン))
                    {
                        // 選定する系統のゾーンを取得する
                        var zone = Project.Current.AcContainer.Zones.LastOrDefault(z => z.SystemUid == system.Uid);
                        // The zone found here cannot be null. Rows exist only for zones of this
                        // system, and this branch requires at least one non-ゾーン row. The total row
                        // belongs to the last zone, carries no appliance and is not room
                        // displayed, so its name and load cells stay blank.
                        var app = new AcSelectionAppliance(AcSelectionAppliance.DataTypes.室内機合計, zone,
                            false, null, system.TotalIndoorCapacity);
                        rowItems.Add(app);
                    }
                }

                return rowItems;
            }

            #endregion

            #region GetAutoSelectionTargetList [メソッド]

            /// <summary>
            /// 選定対象アイテムリストを取得します。
            /// </summary>
            public IList<string> GetAutoSelectionTargetList(int row)
            {
                // Returns the display names of the row's targets, as set by Initialize: four for
                // 室内機 rows and two for every other row.
                var app = this.GetRowItem(row);
                return app.AutoSelectionTargets.Select(item => item.DisplayName()).ToArray();
            }

            #endregion

            #region GetSpecItemList [メソッド]

            /// <summary>
            /// 仕様項目アイテムリストを取得します。
            /// </summary>
            public IList<string> GetSpecItemList(ApplianceSpecItemKeys specItemKey, int row)
            {
                // The base choices come from the spec item definition. ToList makes a new list, so
                // inserting the catalog value below leaves the definition's own list untouched.
                var itemList = ApplianceSpecItemCollection.Current[specItemKey].InputTextList?.ToList() ?? new List<string>();

                var item = this.GetRowItem(row);
                if (item != null)
                {
                    // Only a row whose appliance was picked from a maker catalog can add a catalog
                    // value to the choices.
                    if (item.ApplianceInfo?.SelectionInfo?.MakerCatalog?.Entity != null)
                    {
                        // 旧型表示設定
                        var oldTypeVisible = AppConfig.Current.GetValue("ACOldApplianceVisible", true);
                        // The condition reduces to oldTypeVisible or IsLatest. With the
                        // ACOldApplianceVisible setting off (its default is on), only a latest
                        // catalog adds its value.
                        if (oldTypeVisible || (!oldTypeVisible && item.ApplianceInfo.SelectionInfo.MakerCatalog.IsLatest))
                        {
                            // The catalog spec must have the same key as the row's spec and
                            // support the building's power supply frequency. Otherwise spec is
                            // null and nothing is added.
                            var spec = item.ApplianceInfo.SelectionInfo.MakerCatalog.Entity.ApplianceSpecs.FirstOrDefault(
                                item1 => item1.Key == item.ApplianceInfo.Spec.Key
                                         && ApplianceContainer.ContainsPowerSupply(item1, Project.Current.BuildingInfo.PowerSupplyFrequency));
                            var str = spec?.GetStringValue(specItemKey);
                            if (string.IsNullOrWhiteSpace(str) == false)
                            {
                                if (itemList.Contains(str) == false)
                                {
                                    // Example: a base list 'A', 'B' and a catalog value 'C' give
                                    // 'C', 'A', 'B'. A catalog value 'B' leaves the list as it is,
                                    // because the value is already present.
                                    itemList.Insert(0, str);
                                }
                            }
                        }
                    }
                }

                return itemList;
            }

            #endregion

            #region GetSearchGridRowItems [メソッド]

            /// <summary>
            /// グリッドにバインドされるリストを作成します。
            /// </summary>
            private IEnumerable<AcSelectionAppliance> GetSearchGridRowItems()
            {
                // Rows are built for every system, not only the active one, so search and replace
                // cover the whole project. Rows without an ApplianceInfo (ゾーン and 室内機合計) are
                // dropped.
                var rowItems = Project.Current.AcContainer.Systems.SelectMany(system => CreateAcApplianceGridRowItems(system))
                    .Where(item => item.ApplianceInfo != null);

                // 「外気処理機」は表示しない
                return rowItems.Where(item => item.DataType != AcSelectionAppliance.DataTypes.外気処理機);
            }

            /// <summary>
            /// グリッドにバインドされるリストを作成します。
            /// </summary>
            private IList<ApplianceInfo> GetSearchApplianceInfoList()
            {
                // The rows are rebuilt for every system on each call, so the candidates reflect
                // the current project even when the cached grid rows are older.
                var rowItems = GetSearchGridRowItems();

                // The order follows the Systems order, then each system's row order. MoveNextRow
                // walks the appliances in exactly this order.
                return rowItems.Select(item => item.ApplianceInfo).ToList();
            }

            #endregion

            #region Replace [メソッド]

            /// <summary>
            ///置換対象の文字列を、置換する文字列で置換します。
            /// </summary>
            public bool Replace(string searchString, string replacementString, bool isPerfectMatch)
            {
                var result = false;

                // 「品名」列を選択している場合のみ置換を許可
                if (this.ActiveColumn == (int)AcSelectionAppCols.品名)
                {
                    // Only the active row is replaced. ReplaceModelName checks its 品名, so a
                    // non-matching row fails without any change.
                    var rowItem = GetRowItem(this.ActiveRow);
                    // On success the cursor moves on to the next match. On failure the not-found
                    // message below is shown and the cursor stays where it was.
                    if (ReplaceModelName(rowItem, searchString, replacementString, isPerfectMatch))
                    {
                        // After a successful replace, the cursor moves on to the next match. That
                        // lets repeated Replace calls step through the occurrences one at a time.
                        this.MoveNextRow(searchString, isPerfectMatch);
                        result = true;
                    }
                }

                if (!result)
                {
                    // The "not found" message appears both when the active column is not 品名 and
                    // when the active row holds no match.
                    vm.ShowMessage("一致するデータが見つかりません。", "置換");
                }

                return result;
            }

            #endregion

            #region ReplaceAll [メソッド]

            /// <summary>
            ///置換対象の文字列を全て、置換する文字列で置換します。
            /// </summary>
            public bool ReplaceAll(string searchString, string replacementString, bool isPerfectMatch)
            {
                var result = true;

                // Every system's appliance rows are covered, with outdoor-air rows left out. The
                // cursor and the active system are not changed.
                var rowItems = GetSearchGridRowItems();

                foreach (var rowItem in rowItems)
                {
                    // Each row is tried on its own, so one failing row does not stop the rows
                    // after it from being replaced.
                    if (!ReplaceModelName(rowItem, searchString, replacementString, isPerfectMatch))
                    {
                        // ReplaceAll keeps going after a row fails to match, so every row is
                        // tried. It returns false if at least one row was not replaced.
                        result = false;
                    }
                }

                // An empty candidate set returns true, because no row fails.
                return result;
            }

            #endregion

            #region ReplaceModelName [メソッド]

            /// <summary>
            ///検索対象の文字列で、選択行の置換対象の文字列を置換する文字列に置換します。
            /// </summary>
            private bool ReplaceModelName(AcSelectionAppliance acSelectionAppliace, string searchString,
                string replacementString, bool isPerfectMatch)
            {
                var updated = false;

                // SearchAndReplaceViewModel does the matching and rewrites the appliance's name.
                // This row wrapper only reacts to the result.
                if (SearchAndReplaceViewModel.ReplaceModelName(acSelectionAppliace.ApplianceInfo, searchString, replacementString, isPerfectMatch))
                {
                    updated = true;
                    // A name changed by replace no longer matches an automatic choice, so the
                    // row's selection target is switched to 手動.
                    acSelectionAppliace.AutoSelectionTarget =
                        ModelConstants.AutoSelectionTargets.手動.DisplayName();
                }

                return updated;
            }

            #endregion

            #region GetReplacementCount [メソッド]

            /// <summary>
            ///置換した数を取得します。
            /// </summary>
            public int GetReplacementCount(string searchString, bool isPerfectMatch)
            {
                var count = 0;

                // The count uses the same candidate set as search and replace: every system's rows
                // that have an appliance, excluding 外気処理機 rows.
                var nameList = GetSearchApplianceInfoList().Select(info => info.Spec.GetStringValue(ApplianceSpecItemKeys.Name));

                // The names are read from each appliance's Name spec item, the same item that the
                // 品名 column shows through Model.
                count = SearchAndReplaceViewModel.GetReplacementCount(nameList, searchString, isPerfectMatch);

                // A zero count shows the message. The count is still returned to the caller either
                // way.
                if (count == 0)
                {
                    vm.ShowMessage("置換対象が見つかりません。", "すべて置換");
                }

                return count;
            }

            #endregion

            #region SearchNext [メソッド]

            /// <summary>
            ///検索対象の文字列で、置換対象の文字列を表示させます。
            /// </summary>
            public bool SearchNext(string searchString, bool isPerfectMatch)
            {
                var searched = false;

                // An empty or null search string is refused before any walk, and the not-found
                // message below is shown for it.
                if (!string.IsNullOrEmpty(searchString) && MoveNextRow(searchString, isPerfectMatch))
                {
                    searched = true;
                }

                if (!searched)
                {
                    vm.ShowMessage("検索対象が見つかりません。", "検索");
                }

                return searched;
            }

            /// <summary>
            /// 検索対象の文字列で、置換対象の文字列を表示させます。
            /// </summary>
            private bool MoveNextRow(string searchString, bool isPerfectMatch)
            {
                var searched = false;

                // The candidate list is built once per call and fixes the ring order used by
                // GetNextApplianceInfo.
                var appInfoList = this.GetSearchApplianceInfoList();

                // The walk starts from the first qualifying appliance at or after the search start
                // row, found by GetFirstApplianceInfo, which may look past the active system.
                var firstAppInfo = this.GetFirstApplianceInfo();
                // When no appliance qualifies anywhere, there is nothing to search and the method
                // returns false.
                if (firstAppInfo != null)
                {
                    var appInfo = firstAppInfo;
                    // The candidates are searched in a ring that starts at the first appliance
                    // after the cursor. The loop stops on the first match or when the walk comes
                    // back to the start, so each appliance is tested at most once per call.
                    do
                    {
                        if (SearchAndReplaceViewModel.SearchModelName(appInfo, searchString, isPerfectMatch))
                        {
                            searched = true;
                            // GetRowItemIndexFromApplianceInfo also makes the matching appliance's
                            // system active, so the row index refers to that system's rows.
                            this.ActiveRow = GetRowItemIndexFromApplianceInfo(appInfo);
                            // Putting the cursor on 品名 makes the next search start after this row,
                            // because GetStartRow advances whenever the column is at or right of
                            // 品名.
                            this.ActiveColumn = (int)AcSelectionAppCols.品名;
                            break;
                        }

                        // Example: with candidates A, B, C and a first appliance B, the loop tests
                        // B, then C, then A, and stops when the ring comes back to B.
                        appInfo = GetNextApplianceInfo(appInfo, appInfoList);
                    } while (appInfo != firstAppInfo);
                }

                return searched;
            }

            /// <summary>
            /// 検索開始行のインデックスを、空調機器のインデックスで取得します。
            /// </summary>
            private int GetStartRow()
            {
                // The search starts on the active row itself unless the cursor already sits at or
                // right of 品名.
                var startRow = this.ActiveRow;

                // アクティブ行のアクティブ列が置換対象の文字列である場合
                var replacementIndex = (int)AcSelectionAppCols.品名;
                if (this.ActiveColumn >= replacementIndex)
                {
                    // 置換対象機器の行の場合
                    startRow++;
                    // Wrapping with RowCount means a search that starts on the last row with the
                    // cursor at or past 品名 continues from row 0 instead of re-matching the row it
                    // is already on.
                    startRow %= this.RowCount;
                }

                // Example: with 5 rows, ActiveRow 4 and the cursor on 品名, the start row is 0. With
                // the cursor on 機器番号 it stays 4, and the active row itself is tested first.
                return startRow;
            }

            /// <summary>
            ///系統情報のインデックスを取得します。
            /// </summary>
            private int GetSystemIndex(int systemIndex, int row)
            {
                var startSystemIndex = systemIndex;

                // アクティブ行のアクティブ列が置換対象の文字列である場合
                var replacementIndex = (int)AcSelectionAppCols.品名;
                // The system index only advances when the row index has wrapped to 0. This is how
                // the search walks from the end of one system's rows into the next system, and
                // from the last system back to the first.
                if (row == 0 && this.ActiveColumn >= replacementIndex)
                {
                    startSystemIndex++;
                    // Example: with 3 systems, index 2 and row 0 give 0, so the walk goes from the
                    // last system back to the first.
                    startSystemIndex %= Project.Current.AcContainer.Systems.Count;
                }

                // When the active column is left of 品名, the index never advances, so the walk
                // stays inside the starting system.
                return startSystemIndex;
            }

            /// <summary>
            /// データの最初の空調機器を取得します。
            /// </summary>
            private ApplianceInfo GetFirstApplianceInfo()
            {
                ApplianceInfo firstAppInfo = null;

                // グリッドのアクティブ行取得
                var startRow = this.GetStartRow();

                // アクティブシステムのインデックスの取得
                var startSystemIndex = Project.Current.AcContainer.Systems.IndexOf(Project.Current.AcContainer.ActiveSystem);
                // If the start row wrapped to 0, the start system is already the next one, because
                // the search has left the active system's last row.
                startSystemIndex = this.GetSystemIndex(startSystemIndex, startRow);

                var index = startRow;
                var systemIndex = startSystemIndex;
                // -1 never equals a real system index, so the first pass always builds the rows of
                // the start system.
                var prevSystemIndex = -1;
                IList<AcSelectionAppliance> rowItems = new List<AcSelectionAppliance>();

                // Each system's rows are rebuilt only when the system index changes, so rowItems
                // stays valid while the index moves within one system. The loop stops once it
                // returns to the starting row and system. If no row anywhere has an ApplianceInfo,
                // it returns null after one full cycle.
                do
                {
                    if (systemIndex != prevSystemIndex)
                    {
                        // The rows are rebuilt from the model instead of read from RowItems,
                        // because the walk can move into systems that are not active.
                        rowItems = this.CreateAcApplianceGridRowItems(Project.Current.AcContainer.Systems[systemIndex]);
                    }

                    if (rowItems.Count > 0)
                    {
                        // Here index is a row index from the active grid (GetStartRow), but it is
                        // applied to another system's row list. That list can be shorter, so the
                        // index is only meaningful while it stays below rowItems.Count.
                        var appInfo = rowItems[index].ApplianceInfo;
                        // Only rows that hold an appliance and are not 外気処理機 rows qualify. This is
                        // the same candidate set that search and replace use.
                        if (appInfo != null &&
                            rowItems[index].DataType != AcSelectionAppliance.DataTypes.外気処理機)
                        {
                            firstAppInfo = appInfo;
                            break;
                        }

                        index++;
                        // Example: in a system of 4 rows, index 3 becomes 0. When the column is at
                        // or right of 品名, the GetSystemIndex call that follows then moves on to
                        // the next system.
                        index %= rowItems.Count;
                        // prevSystemIndex records the system just scanned, so the rows are rebuilt
                        // only after GetSystemIndex has changed the index.
                        prevSystemIndex = systemIndex;
                        systemIndex = this.GetSystemIndex(systemIndex, index);
                    }
                    else
                    {
                        // A system with no rows is skipped by resetting to row 0. GetSystemIndex
                        // then advances to the next system because the row is 0.
                        index = 0;
                        prevSystemIndex = systemIndex;
                        systemIndex = this.GetSystemIndex(systemIndex, index);
                    }
                } while (index != startRow || systemIndex != startSystemIndex);

                return firstAppInfo;
            }

            /// <summary>
            /// 次の空調機器を取得します。
            /// </summary>
            private ApplianceInfo GetNextApplianceInfo(ApplianceInfo appInfo, IList<ApplianceInfo> appInfoList)
            {
                ApplianceInfo nextAppInfo;

                // If appInfo is not in the list, IndexOf gives -1. Incrementing that gives 0, so
                // the walk restarts from the first appliance. An empty list would make the modulo
                // divide by zero.
                var index = appInfoList.IndexOf(appInfo);
                // Example: in a list of 3, index 2 becomes 3 and then 0, so the last appliance is
                // followed by the first.
                index++;
                index %= appInfoList.Count;
                nextAppInfo = appInfoList[index];

                return nextAppInfo;
            }

            /// <summary>
            /// 空調機器の行のインデックスを取得します。
            /// </summary>
            private int GetRowItemIndexFromApplianceInfo(ApplianceInfo appInfo)
            {
                var rowIndex = 0;

                // The active system is only a starting value; both branches below replace it.
                var system = Project.Current.AcContainer.ActiveSystem;
                var zoneApp = Project.Current.ApplianceContainer.ZoneApps.FirstOrDefault(item =>
                    item.Infos.Any(info => info.ApplianceInfoUid == appInfo.Uid));
                if (zoneApp != null)
                    system = zoneApp.System;
                else
                    system = Project.Current.AcContainer.Systems.FirstOrDefault(sys =>
                        sys.OutdoorApplianceInfoUids.Contains(appInfo.Uid));
                // The system that owns the found appliance is made active before the row index is
                // computed, so the returned index refers to that system's rows. The zone link is
                // checked first; otherwise the appliance is looked up among each system's outdoor
                // unit uids.
                Project.Current.AcContainer.ActiveSystem = system;

                // The rows are built afresh for the found system in the same order
                // CreateAcApplianceGridRowItems gives RowItems, so the index matches the grid once
                // it shows that system.
                var rowItems = CreateAcApplianceGridRowItems(system);
                var acSelectionAppliance = rowItems.FirstOrDefault(item => item.ApplianceInfo?.Uid == appInfo.Uid);

                // If no row holds the appliance, IndexOf gives -1.
                rowIndex = rowItems.IndexOf(acSelectionAppliance);

                return rowIndex;
            }

            #endregion

            #region Redraw [メソッド]

            /// <summary>
            /// グリッド表示 他
            /// </summary>
            public override void Redraw()
            {
                // Both redraw paths call OnBindReset on the owning view model right after the base
                // class has redrawn.
                base.Redraw();

                vm.OnBindReset();
            }

            /// <summary>
            /// グリッド表示 行
            /// </summary>
            public override void RedrawRow()
            {
                base.RedrawRow();

                vm.OnBindReset();
            }

            #endregion

            #region InitDic [メソッド]

            /// <summary>
            /// プロパティ名とグリッドのバインドに必要な列情報を初期化します。
            /// </summary>
            protected override void InitDic()
            {
                // Each column index, taken from AcSelectionAppCols, is mapped to the name of the
                // AcSelectionAppliance property it binds and, for numbers, to a display format
                // string.
                var dictionary = this.GridColInfo.Dictionary;
                var type = typeof(AcSelectionAppliance);

                // The edit column binds the boolean IsNameDirectInput, while the column next to it
                // binds the name text. IsLocked opens the text column only when direct input is
                // on.
                dictionary.Add((int)AcSelectionAppCols.系統ゾーン_編集,
                    new GridValueColInfo(nameof(AcSelectionAppliance.IsNameDirectInput), type));
                dictionary.Add((int)AcSelectionAppCols.系統ゾーン_名称,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Name), type));

                dictionary.Add((int)AcSelectionAppCols.階, new GridValueColInfo(nameof(AcSelectionAppliance.Floor), type));
                dictionary.Add((int)AcSelectionAppCols.室情報,
                    new GridValueColInfo(nameof(AcSelectionAppliance.RoomName), type));

                // The load columns use whole-number formats. The capacity columns below use two
                // decimals.
                dictionary.Add((int)AcSelectionAppCols.最大負荷_冷房_顕熱,
                    new GridValueColInfo(nameof(AcSelectionAppliance.MaxLoadCoolingSH), type,
                        "##,###,##0"));
                dictionary.Add((int)AcSelectionAppCols.最大負荷_冷房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.MaxLoadCooling), type,
                        "##,###,##0"));
                dictionary.Add((int)AcSelectionAppCols.最大負荷_暖房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.MaxLoadHeating), type,
                        "##,###,##0"));

                dictionary.Add((int)AcSelectionAppCols.必要能力_冷房_顕熱,
                    new GridValueColInfo(nameof(AcSelectionAppliance.NecessaryCoolingSHCapacity), type,
                        "#,##0.00"));
                dictionary.Add((int)AcSelectionAppCols.必要能力_冷房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.NecessaryCoolingCapacity), type,
                        "#,##0.00"));
                dictionary.Add((int)AcSelectionAppCols.必要能力_暖房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.NecessaryHeatingCapacity), type,
                        "#,##0.00"));

                dictionary.Add((int)AcSelectionAppCols.機器番号,
                    new GridValueColInfo(nameof(AcSelectionAppliance.MachineNumber), type));
                dictionary.Add((int)AcSelectionAppCols.区分,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Classification), type));

                // 機器変更列
                dictionary.Add((int)AcSelectionAppCols.機器変更,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Button), type));

                //選定対象
                dictionary.Add((int)AcSelectionAppCols.選定対象,
                    new GridValueColInfo(nameof(AcSelectionAppliance.AutoSelectionTarget), type));

                // 品名 binds Model, whose Name spec item is the value that search and replace match
                // and rewrite.
                dictionary.Add((int)AcSelectionAppCols.品名, new GridValueColInfo(nameof(AcSelectionAppliance.Model), type));
                dictionary.Add((int)AcSelectionAppCols.参考型番,
                    new GridValueColInfo(nameof(AcSelectionAppliance.ModelNumber), type));
                dictionary.Add((int)AcSelectionAppCols.セット型番,
                    new GridValueColInfo(nameof(AcSelectionAppliance.SetModelNumber), type));
                dictionary.Add((int)AcSelectionAppCols.運転方法,
                    new GridValueColInfo(nameof(AcSelectionAppliance.OperationMethod), type));
                // 台数 binds MachineCount. Its setter flags the zone for reselection on multi-type
                // indoor rows when the value changes.
                dictionary.Add((int)AcSelectionAppCols.台数,
                    new GridValueColInfo(nameof(AcSelectionAppliance.MachineCount), type,
                        "#0"));
                dictionary.Add((int)AcSelectionAppCols.定格能力_冷房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.CoolingCapacity), type,
                        "#,##0.00"));
                dictionary.Add((int)AcSelectionAppCols.定格能力_暖房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.HeatingCapacity), type,
                        "#,##0.00"));

                // The total columns bind computed properties: the rated capacity times the count,
                // or the system total captured on a 室内機合計 row.
                dictionary.Add((int)AcSelectionAppCols.合計能力_冷房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.TotalCoolingCapacity), type,
                        "###,##0.00"));
                dictionary.Add((int)AcSelectionAppCols.合計能力_暖房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.TotalHeatingCapacity), type,
                        "###,##0.00"));

                // Each consumption value has a kW column and a W column bound to separate spec
                // items. The cell view locks one of the pair when the other holds a value.
                dictionary.Add((int)AcSelectionAppCols.定格消費電力_冷房_kW,
                    new GridValueColInfo(nameof(AcSelectionAppliance.PowerConsumptionCoolingkW), type,
                        "##0.000"));
                dictionary.Add((int)AcSelectionAppCols.定格消費電力_冷房_W,
                    new GridValueColInfo(nameof(AcSelectionAppliance.PowerConsumptionCoolingW), type,
                        "###,##0"));
                dictionary.Add((int)AcSelectionAppCols.定格消費電力_暖房_kW,
                    new GridValueColInfo(nameof(AcSelectionAppliance.PowerConsumptionHeatingkW), type,
                        "##0.000"));
                dictionary.Add((int)AcSelectionAppCols.定格消費電力_暖房_W,
                    new GridValueColInfo(nameof(AcSelectionAppliance.PowerConsumptionHeatingW), type,
                        "###,##0"));

                dictionary.Add((int)AcSelectionAppCols.定格ガス消費_冷房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.GasConsumptionCooling), type,
                        "###,##0.000"));
                dictionary.Add((int)AcSelectionAppCols.定格ガス消費_暖房,
                    new GridValueColInfo(nameof(AcSelectionAppliance.GasConsumptionHeating), type,
                        "###,##0.000"));
                // The 50Hz and 60Hz columns bind the same Phase and Voltage properties, and only
                // their visibility differs by frequency. After a frequency change the other pair
                // therefore shows the same stored values.
                dictionary.Add((int)AcSelectionAppCols.電源_相_50Hz,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Phase), type,
                        "0"));
                dictionary.Add((int)AcSelectionAppCols.電源_電圧_50Hz,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Voltage), type,
                        "#,##0"));
                dictionary.Add((int)AcSelectionAppCols.電源_相_60Hz,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Phase), type,
                        "0"));
                dictionary.Add((int)AcSelectionAppCols.電源_電圧_60Hz,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Voltage), type,
                        "#,##0"));

                dictionary.Add((int)AcSelectionAppCols.非常用電源,
                    new GridValueColInfo(nameof(AcSelectionAppliance.IsEmergencyPowerSupply), type));

                dictionary.Add((int)AcSelectionAppCols.APF,
                    new GridValueColInfo(nameof(AcSelectionAppliance.APF), type,
                        "#0.0"));
                dictionary.Add((int)AcSelectionAppCols.送風量,
                    new GridValueColInfo(nameof(AcSelectionAppliance.AirVolume), type));
                dictionary.Add((int)AcSelectionAppCols.付属品_ドレンアップ,
                    new GridValueColInfo(nameof(AcSelectionAppliance.IsDrainUp), type));

                dictionary.Add((int)AcSelectionAppCols.付属品_加湿方式,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Humidifier), type));
                dictionary.Add((int)AcSelectionAppCols.付属品_防振種類,
                    new GridValueColInfo(nameof(AcSelectionAppliance.VibrationIsolation), type));
                dictionary.Add((int)AcSelectionAppCols.付属品_フィルター種類,
                    new GridValueColInfo(nameof(AcSelectionAppliance.Filter), type));

                dictionary.Add((int)AcSelectionAppCols.リモコン_ワイヤード,
                    new GridValueColInfo(nameof(AcSelectionAppliance.WiredRemoteControllerNum), type,
                        "#0"));
                dictionary.Add((int)AcSelectionAppCols.リモコン_ワイヤレス,
                    new GridValueColInfo(nameof(AcSelectionAppliance.WirelessRemoteController), type,
                        "#0"));
                dictionary.Add((int)AcSelectionAppCols.冷暖切替ユニット数,
                    new GridValueColInfo(nameof(AcSelectionAppliance.UnitSystem), type,
                        "#0"));
                dictionary.Add((int)AcSelectionAppCols.備考, new GridValueColInfo(nameof(AcSelectionAppliance.Remark), type));
            }

            #endregion
        }

        #endregion

        #region AcSelectionAppliance [クラス] 

        /// <summary>
        /// 空調年間計算機器選定機器読込 グリッドのアイテムを表します。
        /// </summary>
        public class AcSelectionAppliance
        {
            #region フィールド [宣言]

            /// <summary>
            /// Load source for the 最大負荷 columns: the zone's load on zone rows and the system load
            /// on system rows.
            /// </summary>
            private readonly ILoadValue loadValue;
            /// <summary>
            /// Set only for 室内機合計 rows, from the system's total indoor capacity.
            /// </summary>
            private readonly AcCapacity indoorTotalCapacity;
            /// <summary>
            /// Set only for 外気処理機 rows. The capacity getters read it under the maker correction
            /// basis.
            /// </summary>
            private readonly AcCapacity acOutdoorAirUnitCapacity;

            #endregion

            #region DataTypes　[列挙型]

            /// <summary>
            /// データ種類を定義します。
            /// </summary>
            public enum DataTypes
            {
                /// <summary>
                /// ゾーンのみ
                /// </summary>
                ゾーン,

                /// <summary>
                /// 室外機
                /// </summary>
                室外機,

                /// <summary>
                /// 室内機
                /// </summary>
                室内機,

                /// <summary>
                /// 外気処理機
                /// </summary>
                外気処理機,

                /// <summary>
                /// 手入力機器
                /// </summary>
                手入力機器,

                /// <summary>
                /// 室内機合計
                /// </summary>
                室内機合計,
            }

            #endregion

            #region AcSelectionAppliance [コンストラクタ]

            // ゾーン行 設定コンストラクタ //   
            /// <summary>
            /// AcSelectionAppliance クラスの新しいインスタンスを初期化します。
            /// </summary>
            public AcSelectionAppliance(DataTypes dataType, AcZone acZone)
                : this(dataType, acZone, true, null, null)
            {
                // This constructor chains to the full constructor, which already calls Initialize,
                // so Initialize runs twice. Both runs produce the same target list.
                this.Initialize();
            }

            // 機器行 設定コンストラクタ //   
            /// <summary>
            /// AcSelectionAppliance クラスの新しいインスタンスを初期化します。
            /// </summary>
            public AcSelectionAppliance(DataTypes dataType, AcZone acZone, bool isRoomDisplayed, ApplianceInfo applianceInfo, AcCapacity? indoorTotalCapacity)
            {
                this.DataType = dataType;

                // The system is resolved from the zone's SystemUid, so zone rows never depend on
                // the active system.
                this.System = Project.Current.AcContainer.Systems.FirstOrDefault(item => item.Uid == acZone.SystemUid);
                this.AcZone = acZone;
                // Every row of the zone reads its max load from this zone load, and so does the
                // total row attached to the system's last zone.
                this.loadValue = acZone.LoadValue;
                this.ApplianceInfo = applianceInfo;

                this.IsRoomDisplayed = isRoomDisplayed;

                if (this.DataType == DataTypes.室内機)
                {
                    // A ZoneApps entry shares its Uid with its zone, so this picks the zone's
                    // appliance record.
                    var zoneAppliance = Project.Current.ApplianceContainer.ZoneApps.FirstOrDefault(item => item.Uid == this.AcZone?.Uid);
                    if (zoneAppliance != null)
                    {
                        // The link record found here carries the indoor capacity that the 必要能力
                        // getters read under the maker correction basis. It stays null when the
                        // appliance is not linked in this zone.
                        this.ZoneApplianceInfo = zoneAppliance.Infos.FirstOrDefault(item => item.ApplianceInfoUid == this.ApplianceInfo?.Uid);
                    }
                }
                else if (this.DataType == DataTypes.外気処理機)
                {
                    // 外気処理機のアプライアンス取得
                    this.acOutdoorAirUnitCapacity = GetOutdoorAirUnitCapacity(
                        Project.Current, this.ApplianceInfo, this.System, this.AcZone.Uid);
                }
                else if (this.DataType == DataTypes.室内機合計)
                {
                    // indoorTotalCapacity must be non-null for 室内機合計 rows, otherwise .Value
                    // throws. Only GetIndoorApplianceInfoList creates these rows, and it passes
                    // the system total.
                    this.indoorTotalCapacity = indoorTotalCapacity.Value;
                }

                this.Initialize();
            }

            // 機器行 設定コンストラクタ //   
            /// <summary>
            /// AcSelectionAppliance クラスの新しいインスタンスを初期化します。
            /// </summary>
            public AcSelectionAppliance(DataTypes dataType, AcSystem system, bool isRoomDisplayed, ApplianceInfo applianceInfo)
            {
                this.DataType = dataType;

                // System rows get the system directly and leave AcZone unset, so ZoneUid is
                // Guid.Empty and IsAcZone is false.
                this.System = system;

                if (this.AcZone == null)
                {
                    // A system row takes its load from the system load. AcZone is always null
                    // here, so this branch always runs.
                    this.loadValue = system.SystemLoad.LoadValue;
                }
                this.ApplianceInfo = applianceInfo;

                this.IsRoomDisplayed = isRoomDisplayed;

                this.Initialize();
            }
            #endregion

            #region Initialize [メソッド] 

            /// <summary>
            /// ゾーン系統機器一覧グリッドにバインドされるアイテムの定義を初期化します。
            /// </summary>
            public void Initialize()
            {
                if (this.DataType == DataTypes.室内機)
                {
                    // Indoor units offer four selection targets. Every other type offers 手動 and
                    // 能力_1台固定.
                    this.AutoSelectionTargets = new[]
                    {
                        ModelConstants.AutoSelectionTargets.手動,
                        ModelConstants.AutoSelectionTargets.最小台数,
                        ModelConstants.AutoSelectionTargets.能力,
                        ModelConstants.AutoSelectionTargets.台数
                    };
                }
                else
                {
                    this.AutoSelectionTargets = new[]
                    {
                        ModelConstants.AutoSelectionTargets.手動,
                        ModelConstants.AutoSelectionTargets.能力_1台固定
                    };
                }
            }

            #endregion

            #region SystemRowDataType [プロパティ] 

            /// <summary>
            /// データタイプを取得します。
            /// </summary>
            public DataTypes DataType { get; }

            #endregion

            #region AcSelectionAppliance [プロパティ] 

            /// <summary>
            /// 空調ゾーンを取得します。
            /// </summary>
            public AcZone AcZone { get; }

            /// <summary>
            /// 室内機ゾーン空調機器情報を設定もしくは取得します。
            /// </summary>
            public ZoneApplianceInfo ZoneApplianceInfo { get; private set; }

            /// <summary>
            /// 空調ゾーンを使用しているかどうかを取得します。
            /// </summary>
            public bool IsAcZone
            {
                get { return (this.AcZone != null); }
            }

            /// <summary>
            /// 室情報の表示を行うかどうかを取得します。
            /// </summary>
            public bool IsRoomDisplayed { get; }

            /// <summary>
            /// 選定対象アイテムリストを取得します。
            /// </summary>
            public ModelConstants.AutoSelectionTargets[] AutoSelectionTargets { get; private set; }

            /// <summary>
            /// ゾーン名称が編集可能かどうかを取得します。
            /// </summary>
            public bool IsZoneNameEditDisplayed
            {
                // True for a zone's first unit row and for a bare ゾーン row. False for later unit
                // rows, total rows and all system rows.
                get { return this.IsAcZone && this.IsRoomDisplayed; }
            }

            /// <summary>
            /// ゾーンUidを取得します。
            /// </summary>
            public Guid ZoneUid
            {
                // Guid.Empty marks every system row, which lets AddZoneAppliance treat the outdoor
                // rows as one group.
                get { return this.AcZone == null ? Guid.Empty : this.AcZone.Uid; }
            }

            /// <summary>
            /// 名称の入力もしくはコンボボックスからの選択かを取得または設定します。
            /// </summary>
            public bool IsNameDirectInput
            {
                get
                {
                    // System rows report false and ignore writes, since the flag belongs to the
                    // zone.
                    return this.AcZone != null && this.AcZone.IsNameDirectInput;
                }
                set
                {
                    if (this.IsAcZone) this.AcZone.IsNameDirectInput = value;
                }
            }

            /// <summary>
            /// 指定ゾーン名を取得または設定します。
            /// </summary>
            public string Name
            {
                // System rows show the system name, and the setter ignores writes on them.
                get { return this.IsAcZone ? this.AcZone.Name : this.System?.Name; }
                set { if (this.IsAcZone) this.AcZone.Name = value; }
            }

            /// <summary>
            /// 階を取得します。
            /// </summary>
            public string Floor
            {
                get
                {
                    // Zone rows show the joined floor names of their zone, and system rows show
                    // the system's outdoor floor.
                    return this.IsAcZone
                        ? AcZone.GetJoinZoneFloorName(Project.Current, this.ZoneUid)
                        : this.System?.OutdoorFloor?.Name;
                }
            }

            /// <summary>
            /// 室情報を取得します。
            /// </summary>
            public string RoomName
            {
                get
                {
                    // Only zone rows show room names; system rows show nothing here.
                    return this.IsAcZone
                        ? AcZone.GetJoinZoneRoomName(Project.Current, this.ZoneUid, true)
                        : null;
                }
            }

            /// <summary>
            /// システムを取得します。
            /// </summary>
            public AcSystem System { get; }

            #endregion

            #region 必要能力　[プロパティ]

            /// <summary>
            /// 最大負荷(冷房(顕熱))を取得します。
            /// </summary>
            public decimal? MaxLoadCoolingSH
            {
                get { return this.loadValue?.MaxLoadCoolingSH; }
            }

            /// <summary>
            /// 最大負荷(冷房)を取得します。
            /// </summary>
            public decimal? MaxLoadCooling
            {
                get { return this.loadValue?.MaxLoadCooling; }
            }

            /// <summary>
            /// 最大負荷(暖房)を取得します。
            /// </summary>
            public decimal? MaxLoadHeating
            {
                get { return this.loadValue?.MaxLoadHeating; }
            }

            /// <summary>
            /// 必要能力(冷房(顕熱))を取得します。
            /// </summary>
            public decimal? NecessaryCoolingSHCapacity
            {
                get
                {
                    // Under the maker correction basis, required capacity comes from the selection
                    // result per unit type. Otherwise it is the system or zone load.
                    if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        if (this.DataType == DataTypes.室内機)
                        {
                            // Under the maker basis only indoor rows show a sensible-cooling
                            // requirement. Every other row type falls through to the null below.
                            return this.ZoneApplianceInfo?.AcIndoorUnitCapacity?.RequiredRatedCapacityCoolingSH;
                        }
                    }
                    else
                    {
                        // システムゾーンの場合はシステム負荷を取得
                        if (this.IsAcZone == false)
                            return this.System?.SystemLoad?.NecessaryCoolingSHCapacity;
                        // 空調ゾーンの場合はゾーン負荷を取得
                        return this.AcZone?.LoadValue?.NecessaryCoolingSHCapacity;
                    }

                    return null;
                }
            }

            /// <summary>
            /// 必要能力(冷房)を取得します。
            /// </summary>
            public decimal? NecessaryCoolingCapacity
            {
                get
                {
                    // Under the maker basis, outdoor rows read the system's outdoor unit capacity
                    // and indoor rows read their zone link, while other row types give null. Under
                    // the other basis every row shows the system load or the zone load, depending
                    // on IsAcZone.
                    if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        switch (this.DataType)
                        {
                            case DataTypes.室外機:
                                return this.System?.AcOutdoorUnitCapacity?.RequiredRatedCapacityCooling;
                            case DataTypes.室内機:
                                return this.ZoneApplianceInfo?.AcIndoorUnitCapacity
                                    ?.RequiredRatedCapacityCooling;
                            default:
                                return null;
                        }
                    }
                    else
                    {
                        // システムゾーンの場合はシステム負荷を取得
                        if (this.IsAcZone == false)
                            return this.System?.SystemLoad?.NecessaryCoolingCapacity;
                        // 空調ゾーンの場合はゾーン負荷を取得
                        return this.AcZone?.LoadValue?.NecessaryCoolingCapacity;
                    }

                }
            }

            /// <summary>
            /// 必要能力(暖房)を取得します。
            /// </summary>
            public decimal? NecessaryHeatingCapacity
            {
                get
                {
                    // The same rule as the cooling requirement, applied to the heating values.
                    if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                    {
                        switch (this.DataType)
                        {
                            case DataTypes.室外機:
                                return this.System?.AcOutdoorUnitCapacity?.RequiredRatedCapacityHeating;
                            case DataTypes.室内機:
                                return this.ZoneApplianceInfo?.AcIndoorUnitCapacity
                                    ?.RequiredRatedCapacityHeating;
                            default:
                                return null;
                        }
                    }
                    else
                    {
                        // システムゾーンの場合はシステム負荷を取得
                        if (this.IsAcZone == false)
                            return this.System?.SystemLoad?.NecessaryHeatingCapacity;
                        // 空調ゾーンの場合はゾーン負荷を取得
                        return this.AcZone?.LoadValue?.NecessaryHeatingCapacity;
                    }
                }
            }

            #endregion

            #region ApplianceInfo [プロパティ] 

            /// <summary>
            /// 空調ゾーン系統機器一覧情報を取得します。
            /// </summary>
            public ApplianceInfo ApplianceInfo { get; }

            #endregion

            #region 機器　[プロパティ]

            /// <summary>
            /// 機器番号を取得もしくは設定します。
            /// </summary>
            public string MachineNumber
            {
                get { return this.ApplianceInfo?.Number; }
                set
                {
                    // Rows without an appliance ignore the written number.
                    if (this.ApplianceInfo != null) this.ApplianceInfo.Number = value;
                }
            }

            /// <summary>
            /// 区分を取得もしくは設定します。
            /// </summary>
            public string Classification
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Classification); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null) this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Classification, value);
                }
            }

            /// <summary>
            /// プロパティ公開用のダミーです。呼び出さないで下さい。
            /// </summary>
            public object Button
            {
                // The 機器変更 column binds this property only so that the column exists. Its value is
                // always null.
                get { return null; }
            }

            /// <summary>
            /// 選定対象を取得もしくは設定します。(コンボボックス)
            /// </summary>
            [GridUndeleteValue]
            [GridComboBoxCloseConfirm]
            public string AutoSelectionTarget
            {
                // On rows without an appliance the whole null-conditional chain short-circuits,
                // and the cell shows null.
                get { return this.ApplianceInfo?.AutoSelectionTarget.DisplayName(); }
                set
                {
                    // 1 is the count given to an automatic multi-type unit that has none yet.
                    var val = 1;

                    // Only outdoor and indoor rows take a selection target. Values outside the
                    // row's target list are ignored.
                    if (this.DataType != DataTypes.室外機 && this.DataType != DataTypes.室内機) return;
                    // Example: an indoor row accepts 最小台数, but an outdoor row, limited to 手動 and
                    // 能力_1台固定, ignores it and keeps its current target.
                    if (this.AutoSelectionTargets.Any(item => item.DisplayName() == value) == false) return;

                    if (this.ApplianceInfo != null)
                    {
                        // 同じ値ならそのまま終了
                        var selectionTarget = this.AutoSelectionTargets.FirstOrDefault(item => item.DisplayName() == value);
                        // Writing the current target again changes nothing, so no reselection flag
                        // is set and no partner is touched.
                        if (this.ApplianceInfo.AutoSelectionTarget != selectionTarget)
                        {
                            this.ApplianceInfo.AutoSelectionTarget = selectionTarget;

                            // For multi type, the change marks the system or zone for reselection.
                            // An automatic unit with no count starts with 1 unit.
                            if (this.System.IsOutdoorApplianceMultiType == true)
                            {
                                // マルチタイプ

                                if (this.DataType == DataTypes.室外機)
                                {
                                    // A directly input outdoor unit does not flag the system for
                                    // reselection.
                                    if (this.ApplianceInfo.IsDirectInput == false)
                                    {
                                        //系統情報の選定完了フラグのリセット（集計項目プロパティから設定）
                                        this.System.IsApplianceSelection = true;
                                    }
                                }
                                else if (this.DataType == DataTypes.室内機)
                                {
                                    // Indoor rows flag their zone's appliance record instead of
                                    // the system.
                                    var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps.TryItem(this.AcZone.Uid);

                                    // ゾーン系統機器選定完了フラグのリセット（集計項目プロパティから設定）
                                    zoneAppInfo.IsAcApplianceSelection = true;
                                }

                                if (this.ApplianceInfo.IsDirectInput == false)
                                {
                                    if (this.ApplianceInfo.Count.GetValueOrDefault() == 0)
                                    {
                                        this.ApplianceInfo.Count = val;
                                    }
                                }
                            }
                            else
                            {
                                // パッケージタイプ
                                // 室外機の変更に対して室内機にも設定する
                                if (this.DataType == DataTypes.室外機)
                                {
                                    // The package partner is the first AC appliance of the first
                                    // zone appliance record, in ZoneApps order, that belongs to
                                    // this system and has one. Its target then follows the outdoor
                                    // unit's.
                                    var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps
                                        .Where(zone => zone.SystemUid == this.System.Uid)
                                        .Where(zone => zone.Infos.Any(info => info.IsAcAppliance))
                                        .FirstOrDefault();
                                    var acAppInfo = zoneAppInfo.Infos.FirstOrDefault(info => info.IsAcAppliance);
                                    acAppInfo.ApplianceInfo.AutoSelectionTarget = selectionTarget;

                                    // Only a partner that is not direct input flags its zone for
                                    // reselection.
                                    if (acAppInfo.ApplianceInfo.IsDirectInput == false)
                                    {
                                        // ゾーン系統機器選定完了フラグのリセット（集計項目プロパティから設定）
                                        zoneAppInfo.IsAcApplianceSelection = true;
                                    }
                                }
                                // 室内機の変更に対して室外機にも設定する
                                else if (this.DataType == DataTypes.室内機)
                                {
                                    var outdoorAppInfo = this.System.OutdoorApplianceInfoList
                                        .FirstOrDefault(info => info.IsAddedAppliance == false);
                                    // An indoor change is copied to the first outdoor unit that
                                    // was not added by hand. No reselection flag is set in this
                                    // branch.
                                    outdoorAppInfo.AutoSelectionTarget = selectionTarget;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 品名を取得または設定します。
            /// </summary>
            public string Model
            {
                get
                {
                    // A total row has no appliance and shows a fixed label instead of a name.
                    if (this.DataType == DataTypes.室内機合計)
                    {
                        return "室内機 合計";
                    }
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Name);
                }
                set
                {
                    // Writes go to the Name spec item, the same item that search and replace
                    // match.
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Name, value);
                    }
                }
            }

            /// <summary>
            /// 参考型番を取得または設定します。
            /// </summary>
            public string ModelNumber
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Model); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Model, value);
                    }
                }
            }

            /// <summary>
            /// セット型番を取得または設定します。
            /// </summary>
            public string SetModelNumber
            {
                get
                {
                    // The package registration check also reads this item and requires both units
                    // of the pair to carry the same value.
                    return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.SetModelNumber1);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.SetModelNumber1, value);
                    }
                }
            }

            /// <summary>
            /// 運転方法を取得または設定します。
            /// </summary>
            public string OperationMethod
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.OperationMethod); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.OperationMethod, value);
                    }
                }
            }

            /// <summary>
            /// 台数を取得または設定します。
            /// </summary>
            public decimal? MachineCount
            {
                get { return this.ApplianceInfo?.Count; }
                set
                {
                    if (this.ApplianceInfo != null)
                    {
                        // The zone is flagged for reselection only when the value really changes.
                        // Rewriting the same count leaves selection untouched.
                        var isSameValue = this.ApplianceInfo.Count == value;
                        // The count is stored even when it is equal. Only the reselection flag
                        // depends on a real change.
                        this.ApplianceInfo.Count = value;
                        if (!isSameValue)
                        {
                            if (this.System.IsOutdoorApplianceMultiType == true &&
                                this.DataType == DataTypes.室内機)
                            {
                                var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps.TryItem(this.AcZone.Uid);

                                // ゾーン系統機器選定完了フラグのリセット（集計項目プロパティから設定）
                                zoneAppInfo.IsAcApplianceSelection = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 定格能力(冷房)を取得または設定します。
            /// </summary>
            public decimal? CoolingCapacity
            {
                get
                {
                    // An outdoor air unit's capacity is shown only under the maker correction
                    // basis and is derived by GetOutdoorAirUnitCapacity. Under the other basis the
                    // getter returns null, while the setter still stores a spec value.
                    if (this.DataType == DataTypes.外気処理機)
                    {
                        // Under the maker basis the value comes from acOutdoorAirUnitCapacity,
                        // computed once in the constructor.
                        return Project.Current.BuildingInfo.AcUnitSelectionCriteria ==
                               ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準
                            ? this.acOutdoorAirUnitCapacity.Cooling
                            : null;
                    }
                    else
                    {
                        // Every other row type reads the rated value from the spec.
                        return this.ApplianceInfo?.Spec?.CoolingCapacity;
                    }
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // 外気処理機の場合
                        if (this.DataType == DataTypes.外気処理機)
                        {
                            // 外気処理機は仕様値を直接保存
                            this.ApplianceInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.CoolingCapacity,
                                value);
                        }
                        else
                        {
                            // As with MachineCount, an unchanged value is stored again but sets no
                            // flag, and only multi-type indoor rows flag their zone.
                            var isSameValue = this.ApplianceInfo.Spec.CoolingCapacity == value;
                            this.ApplianceInfo.Spec.CoolingCapacity = value;
                            if (!isSameValue)
                            {
                                if (this.System.IsOutdoorApplianceMultiType == true &&
                                    this.DataType == DataTypes.室内機)
                                {
                                    var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps.TryItem(this.AcZone.Uid);
                                    // ゾーン系統機器選定完了フラグのリセット（集計項目プロパティから設定）
                                    zoneAppInfo.IsAcApplianceSelection = true;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 定格能力(暖房)を取得または設定します。
            /// </summary>
            public decimal? HeatingCapacity
            {
                get
                {
                    if (this.DataType == DataTypes.外気処理機)
                    {
                        return Project.Current.BuildingInfo.AcUnitSelectionCriteria ==
                               ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準
                            ? this.acOutdoorAirUnitCapacity.Heating
                            : null;
                    }
                    else
                    {
                        return this.ApplianceInfo?.Spec?.HeatingCapacity;
                    }
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // 外気処理機の場合
                        if (this.DataType == DataTypes.外気処理機)
                        {
                            // 外気処理機は仕様値を直接保存
                            this.ApplianceInfo.Spec.SetValue(
                                ApplianceSpecItemKeys.HeatingCapacity,
                                value);
                        }
                        else
                        {
                            // The same pattern as the cooling setter, applied to the heating
                            // rating.
                            var isSameValue = this.ApplianceInfo.Spec.HeatingCapacity == value;
                            this.ApplianceInfo.Spec.HeatingCapacity = value;
                            if (!isSameValue)
                            {
                                if (this.System.IsOutdoorApplianceMultiType == true &&
                                    this.DataType == DataTypes.室内機)
                                {
                                    var zoneAppInfo = Project.Current.ApplianceContainer.ZoneApps.TryItem(this.AcZone.Uid);
                                    // ゾーン系統機器選定完了フラグのリセット（集計項目プロパティから設定）
                                    zoneAppInfo.IsAcApplianceSelection = true;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// 合計能力(冷房)を算出します。
            /// </summary>
            public decimal? TotalCoolingCapacity
            {
                get
                {
                    if (this.DataType == DataTypes.室内機合計)
                    {
                        // A total row returns the system total captured at construction rather
                        // than a product of rating and count.
                        return this.indoorTotalCapacity.Cooling;
                    }
                    var coolingCapacity = this.CoolingCapacity;
                    var numberOfUnit = this.MachineCount;

                    // The total is rated capacity times count and is null if either is missing.
                    // For example, 5.6 × 3 = 16.8.
                    if (coolingCapacity.HasValue && numberOfUnit.HasValue)
                    {
                        return coolingCapacity.GetValueOrDefault() * numberOfUnit.GetValueOrDefault();
                    }

                    return null;
                }
            }

            /// <summary>
            /// 合計能力(暖房)を算出します。
            /// </summary>
            public decimal? TotalHeatingCapacity
            {
                get
                {
                    if (this.DataType == DataTypes.室内機合計)
                    {
                        return this.indoorTotalCapacity.Heating;
                    }
                    var heatingCapacity = this.HeatingCapacity;
                    var numberOfUnit = this.MachineCount;
                    // Example: a heating rating of 6.3 with 2 units gives 12.6. A missing rating
                    // or count gives null.
                    if (heatingCapacity.HasValue && numberOfUnit.HasValue)
                    {
                        return heatingCapacity.GetValueOrDefault() * numberOfUnit.GetValueOrDefault();
                    }

                    return null;
                }
            }

            /// <summary>
            /// 定格消費電力(冷房, kW)を取得または設定します。
            /// </summary>
            public decimal? PowerConsumptionCoolingkW
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerConsumptionCoolingkW); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionCoolingkW, value);
                        // 手入力機器の場合、もう一方の単位の値を初期化する。
                        if (this.DataType == DataTypes.手入力機器)
                        {
                            // Example: entering 1.2 kW on a 手入力機器 row clears the W value, so
                            // GetApplianceCellIsLocked then locks the W column only. Other row
                            // types keep both values.
                            this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionCoolingW, null);
                        }
                    }
                }
            }

            /// <summary>
            /// 定格消費電力(冷房, W)を取得または設定します。
            /// </summary>
            public decimal? PowerConsumptionCoolingW
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerConsumptionCoolingW); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionCoolingW, value);
                        // 手入力機器の場合、もう一方の単位の値を初期化する。
                        if (this.DataType == DataTypes.手入力機器)
                        {
                            // The mirror of the kW setter: a W entry clears kW on manual units.
                            this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionCoolingkW, null);
                        }
                    }
                }
            }

            /// <summary>
            /// 定格消費電力(暖房, kW)を取得または設定します。
            /// </summary>
            public decimal? PowerConsumptionHeatingkW
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerConsumptionHeatingkW); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionHeatingkW, value);
                        // 手入力機器の場合、もう一方の単位の値を初期化する。
                        if (this.DataType == DataTypes.手入力機器)
                        {
                            this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionHeatingW, null);
                        }
                    }
                }
            }

            /// <summary>
            /// 定格消費電力(暖房, W)を取得または設定します。
            /// </summary>
            public decimal? PowerConsumptionHeatingW
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerConsumptionHeatingW); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionHeatingW, value);
                        // 手入力機器の場合、もう一方の単位の値を初期化する。
                        if (this.DataType == DataTypes.手入力機器)
                        {
                            this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerConsumptionHeatingkW, null);
                        }
                    }
                }
            }

            /// <summary>
            /// 定格ガス消費量(冷房)を取得または設定します。
            /// </summary>
            public decimal? GasConsumptionCooling
            {
                // Gas consumption is stored under the ThermalLoad spec items.
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.ThermalLoadCooling); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ThermalLoadCooling, value);
                    }
                }
            }

            /// <summary>
            /// 定格ガス消費量(暖房)を取得または設定します。
            /// </summary>
            public decimal? GasConsumptionHeating
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.ThermalLoadHeating); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.ThermalLoadHeating, value);
                    }
                }
            }

            /// <summary>
            /// 相を取得または設定します。
            /// </summary>
            public decimal? Phase
            {
                // Both frequency columns read and write this one spec item.
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerSupplyPhase); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerSupplyPhase, value);
                    }
                }
            }

            /// <summary>
            /// 電圧を取得または設定します。
            /// </summary>
            public decimal? Voltage
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.PowerSupplyVoltage); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.PowerSupplyVoltage, value);
                    }

                }
            }

            /// <summary>
            /// 非常用電源を取得または設定します。
            /// </summary>
            public bool IsEmergencyPowerSupply
            {
                get
                {
                    // A missing appliance or spec reads as false.
                    return this.ApplianceInfo?.Spec != null &&
                           this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.EmergencyPowerSupply);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.EmergencyPowerSupply, value);
                    }
                }
            }

            /// <summary>
            /// APFを取得または設定します。
            /// </summary>
            public decimal? APF
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.APF); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.APF, value);
                    }
                }
            }

            /// <summary>
            /// 送風量を取得または設定します。
            /// </summary>
            public string AirVolume
            {
                // The same BlowSendOutputValue item serves as the airflow weight in
                // GetOutdoorAirUnitCapacity, so editing it here changes the outdoor-air shares.
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.BlowSendOutputValue); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.BlowSendOutputValue, value);
                    }
                }
            }

            /// <summary>
            /// ドレンアップを取得または設定します。
            /// </summary>
            public bool IsDrainUp
            {
                get
                {
                    return this.ApplianceInfo?.Spec != null &&
                           this.ApplianceInfo.Spec.GetBoolValue(ApplianceSpecItemKeys.DrainUpFan);
                }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.DrainUpFan, value);
                    }
                }
            }

            /// <summary>
            /// 加湿方式を取得または設定します。
            /// </summary>
            public string Humidifier
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.HumidifierType); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // Text longer than 255 characters is cut to fit the database length. An
                        // empty string is stored as null.
                        var str = string.IsNullOrEmpty(value) ? null : StringTools.Substring(value, 0, 255); // DB制限長対応
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.HumidifierType, str);
                    }
                }
            }

            /// <summary>
            /// 防振種類を取得または設定します。
            /// </summary>
            public string VibrationIsolation
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.VibrationIsolator); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // The same length and empty-value rule as Humidifier.
                        var str = string.IsNullOrEmpty(value) ? null : StringTools.Substring(value, 0, 255); // DB制限長対応
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.VibrationIsolator, str);
                    }
                }
            }

            /// <summary>
            /// フィルター種類を取得または設定します。
            /// </summary>
            public string Filter
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.FilterType); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        // The same length and empty-value rule as Humidifier.
                        var str = string.IsNullOrEmpty(value) ? null : StringTools.Substring(value, 0, 255); // DB制限長対応
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.FilterType, str);
                    }
                }
            }

            /// <summary>
            /// リモコン(ワイヤード)を取得もしくは設定します。
            /// </summary>
            public decimal? WiredRemoteControllerNum
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.WiredRemoteControllerNum); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.WiredRemoteControllerNum, value);
                    }
                }
            }

            /// <summary>
            /// リモコン(ワイヤレス)を取得もしくは設定します。
            /// </summary>
            public decimal? WirelessRemoteController
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.WirelessRemoteController); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.WirelessRemoteController, value);
                    }
                }
            }

            /// <summary>
            /// 冷暖切替ユニットを取得もしくは設定します。
            /// </summary>
            public decimal? UnitSystem
            {
                get { return this.ApplianceInfo?.Spec?.GetDecimalNValue(ApplianceSpecItemKeys.UnitSystem); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.UnitSystem, value);
                    }
                }
            }

            /// <summary>
            /// 備考
            /// </summary>
            public string Remark
            {
                get { return this.ApplianceInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.Remarks); }
                set
                {
                    if (this.ApplianceInfo?.Spec != null)
                    {
                        this.ApplianceInfo.Spec.SetValue(ApplianceSpecItemKeys.Remarks, value);
                    }
                }
            }

            #endregion

            #region GetOutdoorAirUnitCapacity [メソッド]

            /// <summary>
            /// 外気処理機の能力を取得します。
            /// </summary>
            private static AcCapacity GetOutdoorAirUnitCapacity(
                Project project, ApplianceInfo outdoorAirApplianceInfo, AcSystem acSystem, Guid acZoneUid)
            {
                // 戻り値（アプライアンス）を0として初期化する
                var returnAppliance = new AcCapacity() { Cooling = 0, Heating = 0 };

                // The result is 0/0 when the system has no indoor selection total or no outdoor
                // air units.
                if (acSystem.AcIndoorUnitCapacityTotal?.OutdoorAirUnitCapacities == null)
                {
                    // 室内機が選定されていない場合は０を返す
                    return returnAppliance;
                }

                // 外気機器が１つも存在しない場合何も行わない。
                if (!acSystem.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities.Any())
                {
                    return returnAppliance;
                }

                // 対象ゾーンの室ごとに処理する
                foreach (var acRoom in project.AcContainer.Rooms
                    .Where(item => item.ZoneUid == acZoneUid))
                {
                    // 選択された系統の室内機から、この室の外気機器を検索
                    var outdoorRoomAirUnitInfo = acSystem.AcIndoorUnitCapacityTotal.OutdoorAirUnitCapacities
                        .Where(item =>
                            item.Room.Uid == acRoom.Uid
                            && item.VSystems.Any(system =>
                                system.Uid == outdoorAirApplianceInfo.VSystemUid));

                    // 該当する外気機器を処理
                    foreach (var ahu in outdoorRoomAirUnitInfo)
                    {
                        // 換気系統から機器一覧の取得
                        var appInfoList = new List<ApplianceInfo>();

                        // One appliance is taken per ventilation system: the first whose
                        // VSystemUid matches. A ventilation system without one adds nothing.
                        foreach (var vSystem in ahu.VSystems)
                        {
                            var appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault(
                                info => info.VSystemUid != null && info.VSystemUid == vSystem.Uid);

                            if (appInfo != null)
                            {
                                appInfoList.Add(appInfo);
                            }
                        }

                        // The room's outdoor air heat load is split among the units of its
                        // ventilation systems in proportion to airflow, then divided by each
                        // unit's count. For example, a load of 10, airflow 300 out of a total of
                        // 600, and 2 units gives 10×300/2/600 = 2.5.
                        var totalCapacity = appInfoList.Sum(item =>
                            item.Spec.GetDecimalNValue(ApplianceSpecItemKeys.BlowSendOutputValue)).GetValueOrDefault();

                        // Every unit's share is computed, but only the unit being shown adds its
                        // share to the result.
                        foreach (var appInfo in appInfoList)
                        {
                            // The share starts from the whole room load of this record and is
                            // scaled down only when there is airflow to split by.
                            var capacity = new AcCapacity()
                                { Cooling = ahu.HeatLoadCooling, Heating = ahu.HeatLoadHeating };

                            // With zero total airflow, each unit gets the whole room load unsplit.
                            // A unit whose count is 0 is treated as one unit.
                            if (totalCapacity > 0)
                            {
                                var delivery = appInfo.Spec.GetDecimalNValue(ApplianceSpecItemKeys.BlowSendOutputValue);
                                // Math.Max with 1 turns a count of 0, or a missing count, into a
                                // divisor of 1.
                                var number = Math.Max(appInfo.Count.GetValueOrDefault(), 1);

                                // Each share is rounded to two decimals before it is added up.
                                capacity.Cooling = (capacity.Cooling * delivery / number / totalCapacity)
                                    .Round(2);

                                capacity.Heating = (capacity.Heating * delivery / number / totalCapacity)
                                    .Round(2);
                            }

                            // 対象の外気処理機だった場合、値を加算していく。
                            if (appInfo.Uid == outdoorAirApplianceInfo.Uid)
                            {
                                // The shares add up over every room of the zone and every matching
                                // record, so a unit serving two rooms gets both shares.
                                returnAppliance.Cooling += capacity.Cooling;
                                returnAppliance.Heating += capacity.Heating;
                            }
                        }
                    }
                }

                return returnAppliance;
            }
            #endregion
        }

        #endregion

        #region AcSelectionApplianceGridColumnVisibility [クラス] 

        /// <summary>
        /// 列の表示の可否を判断するための実装クラスです。
        /// </summary>
        public class AcSelectionApplianceGridColumnVisibility : IColumnVisibility
        {
            public bool IsVisible(int col)
            {
                // The false default is only the starting value handed to the plugin in param[2].
                bool? result = false;

                // The parameter array lets a plugin read the column and write its own result into
                // the last slot.
                var param = new object[] { this, col, result };
                // A plugin can decide visibility first. If it cancels, the value it writes into
                // param[2] is returned.
                if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), param))
                {
                    // A null written by the plugin becomes false.
                    return ((bool?)param[2]).GetValueOrDefault();
                }

                //電源[50Hz]の場合
                if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.電源_相_50Hz &&
                    col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.電源_電圧_50Hz)
                {
                    if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz)
                    {
                        // Example: at 60Hz, 電源_相_50Hz and 電源_電圧_50Hz, the two columns of this
                        // range, are hidden.
                        return false;
                    }
                }
                //電源[60Hz]の場合
                else if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.電源_相_60Hz &&
                         col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.電源_電圧_60Hz)
                {
                    if (Project.Current.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz)
                    {
                        return false;
                    }
                }

                // Every other column is shown. For a frequency value that is neither 50Hz nor
                // 60Hz, both pairs are shown.
                return true;
            }
        }
        #endregion

        #region AcSelectionApplianceGridCellView

        /// <summary>
        /// セルの表示の可否を判断するための実装クラスです。
        /// </summary>
        public class AcSelectionApplianceGridCellView : ICellView
        {
            /// <summary>
            /// セルの表示用グリッドを保持します。
            /// </summary>
            private readonly AcSelectionApplianceGrid viewModelGrid;

            public AcSelectionApplianceGridCellView(AcSelectionApplianceGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セルの入力の可否を判定し、true が指定座標セルが入力不可であることを示し、null
            /// が通常の入力可否判定を行うことを示す戻り値を返します。
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                bool? result = false;

                // The same plugin hook as IsVisible, with the row and column passed in and the
                // result read back from param[3].
                var param = new object[] { this, row, col, result };
                // A plugin can decide locking first. If it cancels, its param[3] value is returned
                // as is, including null.
                if (!PluginManager.Current.CallCanExecute(MethodBase.GetCurrentMethod(), param))
                {
                    return (bool?)param[3];
                }

                var air = this.viewModelGrid.GetRowItem(row);

                // A missing row leaves the decision to the grid's default rules.
                if (air == null) return null;

                // 名称列を編集する場合
                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_編集 ||
                    col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_名称)
                {
                    // Name cells are editable only on a zone's first row. The text column also
                    // needs direct input to be on.
                    if (!air.IsZoneNameEditDisplayed)
                    {
                        // Name cells lock on every row that is not a zone's first row, which
                        // includes all system rows.
                        return true;
                    }
                    if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_名称 && !air.IsNameDirectInput)
                    {
                        return true;
                    }

                    // A null return means the grid's default lock rules apply.
                    return null;
                }

                // 名称列以外の場合
                switch (air.DataType)
                {
                    // A bare zone row has no appliance, so every unit column from 機器番号 to 備考
                    // locks.
                    case AcSelectionAppliance.DataTypes.ゾーン:
                        // 機器番号～備考
                        if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.機器番号 &&
                            col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.備考)
                            return true;

                        // Columns left of 機器番号 fall through to the default null.
                        break;

                    case AcSelectionAppliance.DataTypes.室外機:
                        // Outdoor units keep their machine number locked, and every other column
                        // goes through the shared unit rules.
                        if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.機器番号)
                            return true;

                        return this.GetApplianceCellIsLocked(air, col);

                    case AcSelectionAppliance.DataTypes.室内機:
                        // Package-type indoor units lock the change and target cells, because the
                        // target follows the outdoor unit through the AutoSelectionTarget setter.
                        if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.機器変更 &&
                            air.System.IsOutdoorAppliancePackageType == true)
                            return true;

                        if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.選定対象 &&
                            air.System.IsOutdoorAppliancePackageType == true)
                            return true;

                        return this.GetApplianceCellIsLocked(air, col);

                    case AcSelectionAppliance.DataTypes.外気処理機:
                        // Outdoor-air rows lock every column other than the name columns handled
                        // above.
                        return true;

                    case AcSelectionAppliance.DataTypes.手入力機器:
                        // Manual units lock only the change and target cells. Every other column
                        // is left to the grid's default rules.
                        if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.機器変更 ||
                            col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.選定対象)
                            return true;

                        break;

                    case AcSelectionAppliance.DataTypes.室内機合計:
                        // A total row is read-only.
                        return true;
                }

                // Null means the grid applies its own default lock rules.
                return null;
            }

            /// <summary>
            /// セルがロックされているかどうかを取得します。
            /// </summary>
            private bool? GetApplianceCellIsLocked(AcSelectionAppliance acSelectionAppliance, int col)
            {
                // 定格消費電力(冷房、kW)
                // 定格消費電力(冷房、W)
                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_冷房_kW ||
                    col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_冷房_W)
                {
                    // A heating-only system locks the cooling power columns, and a cooling-only
                    // system locks the heating ones.
                    if (acSelectionAppliance.System.OutdoorSelectionInfo.Group.AcCapacityType == EqDataConstants.AcCapacityTypes.Heating)
                    {
                        // These capacity-type checks run before the value check below, so a
                        // matching pair stays locked even when both values are empty.
                        return true;
                    }
                }
                // 定格消費電力(暖房、kW)
                // 定格消費電力(暖房、W)
                else if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_暖房_kW ||
                         col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_暖房_W)
                {
                    if (acSelectionAppliance.System.OutdoorSelectionInfo.Group.AcCapacityType == EqDataConstants.AcCapacityTypes.Cooling)
                    {
                        return true;
                    }
                }

                //入力ロック確認
                // 定格消費電力(冷房、kW)
                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_冷房_kW)
                {
                    // Filling one unit of a pair locks the other one. With both empty, both stay
                    // open.
                    if (!(acSelectionAppliance.PowerConsumptionCoolingW.IsNullOrEmpty()))
                    {
                        return true;
                    }
                }
                // 定格消費電力(冷房、W)
                else if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_冷房_W)
                {
                    if (!(acSelectionAppliance.PowerConsumptionCoolingkW.IsNullOrEmpty()))
                    {
                        return true;
                    }
                }
                // 定格消費電力(暖房、kW)
                else if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_暖房_kW)
                {
                    if (!(acSelectionAppliance.PowerConsumptionHeatingW.IsNullOrEmpty()))
                    {
                        return true;
                    }
                }
                // 定格消費電力(暖房、W)
                else if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格消費電力_暖房_W)
                {
                    if (!(acSelectionAppliance.PowerConsumptionHeatingkW.IsNullOrEmpty()))
                    {
                        return true;
                    }
                }

                // 台数の列かつ、パッケージタイプの室内機または室外機かつ、
                // 選定対象がユーザー指定時のみ、ロックしない。
                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.台数)
                {
                    // The count can be edited only while the target is 手動. Indoor units of a
                    // multi-type system may also edit it under 能力.
                    if (acSelectionAppliance.System.IsOutdoorAppliancePackageType == true)
                    {
                        // Package-type units, outdoor or indoor, unlock the count only under 手動.
                        if (acSelectionAppliance.ApplianceInfo.AutoSelectionTarget != ModelConstants.AutoSelectionTargets.手動)
                        {
                            return true;
                        }
                    }
                    else if (acSelectionAppliance.DataType == AcSelectionAppliance.DataTypes.室外機)
                    {
                        // Multi-type outdoor units follow the same 手動-only rule.
                        if (acSelectionAppliance.ApplianceInfo.AutoSelectionTarget != ModelConstants.AutoSelectionTargets.手動)
                        {
                            return true;
                        }
                    }
                    else if (acSelectionAppliance.ApplianceInfo.AutoSelectionTarget != ModelConstants.AutoSelectionTargets.手動 &&
                             acSelectionAppliance.ApplianceInfo.AutoSelectionTarget != ModelConstants.AutoSelectionTargets.能力)
                    {
                        // Example: a multi-type indoor unit under 最小台数 or 台数 locks the count.
                        // Under 手動 or 能力 it stays editable.
                        return true;
                    }
                }

                // 品名～運転方法
                // 定格能力(冷房)
                // 定格能力(暖房)
                if ((col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.品名 &&
                     col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.運転方法) ||
                    col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格能力_冷房 ||
                    col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.定格能力_暖房)
                {
                    // Catalog-selected units keep their catalog name, model numbers and rated
                    // capacities. These columns open only for direct input.
                    if (!acSelectionAppliance.ApplianceInfo.IsDirectInput)
                    {
                        return true;
                    }
                }

                // Null when no rule above locks the cell.
                return null;
            }

            /// <summary>
            /// セルの値を表示するかどうかを判断します。
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var air = this.viewModelGrid.GetRowItem(row);

                // A missing row shows no values.
                if (air == null) return false;

                // 負荷値非表示の場合
                if (Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
                {
                    // Under the maker basis, only the columns from name to max load hide on rows
                    // that are not room displayed. The 必要能力 columns stay visible there, since they
                    // then come from each unit's own selection.
                    if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_編集 &&
                        col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.最大負荷_暖房 && !air.IsRoomDisplayed)
                    {
                        return false;
                    }
                }
                else
                {
                    // Under the other basis the 必要能力 columns hide on those rows too, since they
                    // show the same zone or system load as the room-displayed row.
                    if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_編集 &&
                        col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.必要能力_暖房 && !air.IsRoomDisplayed)
                    {
                        return false;
                    }
                }


                // 名称列を表示しない場合
                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.系統ゾーン_編集 && !air.IsZoneNameEditDisplayed)
                {
                    return false;
                }

                // パッケージタイプの室内機は、最大負荷と必要能力を非表示にする。
                if (col >= (int)AcSelectionApplianceGrid.AcSelectionAppCols.最大負荷_冷房_顕熱 &&
                    col <= (int)AcSelectionApplianceGrid.AcSelectionAppCols.必要能力_暖房)
                {
                    // Package-type indoor rows hide load and capacity, since the outdoor row
                    // already shows them.
                    if (air.System.IsOutdoorAppliancePackageType == true &&
                        air.DataType == AcSelectionAppliance.DataTypes.室内機)
                    {
                        return false;
                    }
                }

                if (col == (int)AcSelectionApplianceGrid.AcSelectionAppCols.選定対象)
                {
                    // These are the same four row kinds that GetCellTypeIsChanged swaps and
                    // IsLocked locks in the target column.
                    if (air.DataType == AcSelectionAppliance.DataTypes.ゾーン ||
                        (air.System.IsOutdoorAppliancePackageType == true &&
                         air.DataType == AcSelectionAppliance.DataTypes.室内機) ||
                         air.DataType == AcSelectionAppliance.DataTypes.外気処理機 ||
                         air.DataType == AcSelectionAppliance.DataTypes.手入力機器)
                    {
                        return false;
                    }
                }

                // Total rows show only 品名 and the two total capacity values.
                if (air.DataType == AcSelectionAppliance.DataTypes.室内機合計 &&
                         col != (int)AcSelectionApplianceGrid.AcSelectionAppCols.品名 &&
                         col != (int)AcSelectionApplianceGrid.AcSelectionAppCols.合計能力_冷房 &&
                         col != (int)AcSelectionApplianceGrid.AcSelectionAppCols.合計能力_暖房)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion
    }
}
