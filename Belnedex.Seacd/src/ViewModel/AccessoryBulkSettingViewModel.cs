/*
 * Backs a bulk accessory-settings dialog: one grid row per equipment selection, with edits written
 * back to every appliance linked to that selection. Two nested grids build their rows lazily on
 * the first read of RowItems, one from selections passing ApplianceGroup.IsVAppliance and one from
 * those passing IsAcAppliance, sorted and labelled alike. Each row item reads its appliances' spec
 * values once at construction. Where they disagree it shows the multiValueText marker (null for
 * drain-up) and a combo list headed by that marker. OkExecute copies each field not left at the
 * marker onto every appliance inside one undo record, then updates the project and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

using Belnedex.EqDataModel;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Owns both grids; each grid keeps a back reference to this instance to reach Project and to
    /// call OnBindReset when it redraws.
    /// </summary>
    internal class AccessoryBulkSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Marker shown in a cell when the appliances under one selection hold different values. It
        /// is placed first in that cell's combo list, and any field still equal to it is skipped on
        /// apply, so leaving the cell untouched keeps each appliance's own value.
        /// </summary>
        private static readonly string multiValueText = "(複数の種類)";

        public AccessoryBulkSettingViewModel(Project project)
        {
            // Stored before anything else; the grids reach it later through their vm reference
            // when RowItems is first read.
            this.Project = project;

            // グリッドは先に作成する
            this.VAccessoryBulkSettingGrid = new VAccessoryGrid(this);
            this.AcAccessoryBulkSettingGrid = new AcAccessoryGrid(this);

            // OK applies the edits; Cancel only closes the view, so nothing held in the grids
            // reaches the appliances. Both commands get a predicate lambda that always returns
            // true.
            this.OkCommand = new DelegateCommand(() => true, () => OkExecute());
            this.CancelCommand = new DelegateCommand(() => true, () => CloseView());
        }

        #region プロパティ

        /// <summary>
        /// プロジェクト
        /// </summary>
        public Project Project { get; }

        #endregion

        #region グリッド

        /// <summary>
        /// 室外機/室内機のグリッド
        /// </summary>
        public VAccessoryGrid VAccessoryBulkSettingGrid { get; }

        /// <summary>
        /// 空冷ヒートポンプエアコンのグリッド
        /// </summary>
        public AcAccessoryGrid AcAccessoryBulkSettingGrid { get; }

        #endregion

        #region コマンド

        /// <summary>
        /// 設定で表示
        /// </summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// 閉じる
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion

        /// <summary>
        /// 実行
        /// </summary>
        private void OkExecute()
        {
            // All spec writes and Project.Update run between BeginRecord and EndRecord, so they
            // are grouped into the one record carrying this label.
            var recorder = Project.DoRecordServer.BeginRecord("付属品の一括設定: 設定");
            // The V grid rows are applied before the Ac grid rows; both write into the Spec of
            // each matching appliance.
            VAccessoryUpdate();
            AcAccessoryUpdate();
            // Called once after every row has been written, rather than per appliance, and still
            // inside the record.
            Project.Update();
            Project.DoRecordServer.EndRecord(recorder);

            // Rebinding the main view and closing happen after the record is closed. OK closes
            // through EnterCloseView, whereas Cancel uses CloseView.
            WorkViewLogic.ResetMainViewBind();
            EnterCloseView();
        }

        #region private func

        /// <summary>
        /// 室外機/室内機の付属品一括設定を機器に適用する
        /// </summary>
        private void VAccessoryUpdate()
        {
            // Reading RowItems returns the cached rows the grid displayed; if they were never
            // built, this read builds them fresh from the current specs.
            foreach (var rowItem in this.VAccessoryBulkSettingGrid.RowItems)
            {
                // Matches appliances by selection Uid, the same key the row was built from. The
                // query is deferred and evaluated when the inner loop runs.
                IEnumerable<ApplianceInfo> appInfoList = Project.ApplianceContainer.AppInfos.Where((info) => info.SelectionInfoUid == rowItem.SelectionInfo.Uid);

                foreach (var appInfo in appInfoList)
                {
                    // A field still at the marker is skipped. Any other value is written,
                    // including null: an emptied cell is stored as null by the property setter and
                    // is then passed to SetValue as null.
                    if (rowItem.InstallationMethod != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.INSTALL_METHOD, rowItem.InstallationMethod);
                    }

                    if (rowItem.VibrationIsolation != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.VIBR_RESISTANCE, rowItem.VibrationIsolation);
                    }
                    if (rowItem.Filter != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.ACCESSORIES_FILTER, rowItem.Filter);
                    }
                }
            }
        }

        /// <summary>
        /// 空冷ヒートポンプエアコンの付属品一括設定を機器に適用する
        /// </summary>
        private void AcAccessoryUpdate()
        {
            foreach (var rowItem in this.AcAccessoryBulkSettingGrid.RowItems)
            {
                IEnumerable<ApplianceInfo> appInfoList = Project.ApplianceContainer.AppInfos.Where((info) => info.SelectionInfoUid == rowItem.SelectionInfo.Uid);

                foreach (var appInfo in appInfoList)
                {
                    // Drain-up has no marker text; null is its mixed state, set by SetAccessory
                    // when the appliances disagree, so only true or false is written to all
                    // appliances of the row.
                    if (rowItem.IsDrainUp != null)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.DRAIN_UP, rowItem.IsDrainUp);
                    }
                    // Humidifier, vibration and filter follow the same marker rule as the V grid
                    // fields.
                    if (rowItem.Humidifier != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.ACCESSORIES_HUMIDIFIER, rowItem.Humidifier);
                    }
                    if (rowItem.VibrationIsolation != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.VIBR_RESISTANCE, rowItem.VibrationIsolation);
                    }
                    if (rowItem.Filter != multiValueText)
                    {
                        appInfo.Spec.SetValue(ApplianceSpecItemKeys.ACCESSORIES_FILTER, rowItem.Filter);
                    }
                }
            }
        }

        /// <summary>
        /// 問い合わせメッセージダイアログを表示します。
        /// </summary>
        /// <param name="message">問い合わせメッセージ</param>
        /// <param name="caption">見出し</param>
        /// <returns>選択結果</returns>
        private MessageBoxResult ShowMessage(string message, string caption)
        {
            // Builds a Yes/No request with an exclamation icon and returns whatever the messenger
            // reports as the user's choice.
            var req = new MessengerMessage(
                    message,
                    caption,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation
                );

            return this.Messenger.Send(req);
        }

        /// <summary>
        /// グループ名結合文字列取得
        /// </summary>
        /// <param name="groupNames">グループ名リスト</param>
        /// <param name="eqTypeName">機器種類名</param>
        /// <param name="separeter">区切り文字</param>
        /// <returns>結合文字列</returns>
        public static string GetCombineGroupName(string[] groupNames, string eqTypeName, string separeter = "／")
        {
            // Joins the filtered names with the separator, a full-width slash by default. Example:
            // groupNames {"A", "B", "C"} with eqTypeName "X" gives "A／B／C"; with groupNames null
            // the result is an empty string.
            return string.Join(separeter, GetGroupNames(groupNames, eqTypeName));
        }

        /// <summary>
        /// グループ名リスト取得
        /// </summary>
        /// <param name="groupNames">グループ名リスト</param>
        /// <param name="eqTypeName">機器種類名</param>
        /// <returns>グループ名リスト</returns>
        public static string[] GetGroupNames(string[] groupNames, string eqTypeName)
        {
            // Drops blank entries, and drops the first remaining entry when it equals the
            // equipment type name after known suffixes are stripped. Null groupNames yields an
            // empty array.
            var list = new List<string>();
            if (groupNames != null)
            {
                // A null type name is treated as empty, so no suffix is removed and the skip test
                // below cannot match.
                eqTypeName = eqTypeName ?? "";
                if (!string.IsNullOrWhiteSpace(eqTypeName))
                {
                    // Suffixes are tested in this order, each at most once. Example: "X(寒冷地)(R32)"
                    // loses "(R32)" then "(寒冷地)" and becomes "X"; "X(R32)(寒冷地)" only loses "(寒冷地)"
                    // and stays "X(R32)", because "(R32)" was checked while it was not yet at the
                    // end.
                    var suffixList = new string[] { "(R32)", "(寒冷地)" };
                    foreach (var suffix in suffixList)
                    {
                        if (eqTypeName.EndsWith(suffix))
                        {
                            eqTypeName = eqTypeName.Remove(eqTypeName.Length - suffix.Length, suffix.Length);
                        }
                    }
                }

                // Whitespace-only entries are removed before the comparison, so a blank first
                // entry does not prevent the match.
                var notEmptyGroupNames = groupNames.Where((item) => !string.IsNullOrWhiteSpace(item)).ToArray();
                // Only the first non-blank name is compared, by exact ordinal string equality.
                // Example: {"", "RoomAC", "Wall"} with eqTypeName "RoomAC(R32)" strips to
                // "RoomAC", skips it and returns {"Wall"}; an empty array gives null from
                // FirstOrDefault, which never matches.
                var skip = notEmptyGroupNames.FirstOrDefault() == eqTypeName ? 1 : 0;
                for (var i = skip; i < notEmptyGroupNames.Length; i++)
                {
                    list.Add(notEmptyGroupNames[i]);
                }
            }
            return list.ToArray();
        }
        #endregion #region private func

        #region グリッド

        /// <summary>
        /// 室外機/室内機のグリッド
        /// </summary>
        public class VAccessoryGrid : AbstractGrid<VAccessoryItem>
        {
            /// <summary>
            /// Back reference used to reach the project when rows are built and to trigger
            /// rebinding on redraw.
            /// </summary>
            private readonly AccessoryBulkSettingViewModel vm;

            public VAccessoryGrid(AccessoryBulkSettingViewModel vm)
            {
                this.vm = vm;
                // The cell view reads row flags through this grid to hide repeated maker and type
                // labels.
                CellView = new VAccessoryGridCellView(this);
            }

            /// <summary>
            /// グリッドに表示する機器情報
            /// </summary>
            public override IList<VAccessoryItem> RowItems
            {

                get
                {
                    // rowItemList caches the rows: they are built on the first read and returned
                    // unchanged afterwards, so OkExecute reads the same item objects the grid
                    // shows. Selections with no linked appliance are excluded, so every row starts
                    // with at least one appliance.
                    if (rowItemList == null)
                    {
                        var list = new List<VAccessoryItem>();
                        // Order: maker ViewOrder (a selection without a maker sorts last via
                        // int.MaxValue), then MakerUid to keep one maker's rows together when view
                        // orders tie, then catalog type name, then category code.
                        var selectionInfoList = vm.Project.ApplianceContainer.SelectionInfos
                            .Where((ApplianceSelectionInfo info) =>
                                ApplianceGroup.IsVAppliance(info.Group.EqCategoryCode)
                                && vm.Project.ApplianceContainer.AppInfos.Any((appInfo) => appInfo.SelectionInfoUid == info.Uid)
                            )
                            .OrderBy((info) => info.Maker?.ViewOrder ?? int.MaxValue)
                            .ThenBy((info) => info.MakerUid)
                            .ThenBy((info) => info.CatalogEqTypeName)
                            .ThenBy((info) => info.Group.EqCategoryCode);
                        bool isMakerVisible = true;
                        bool isCatalogEqTypeVisible = true;
                        string prevMakerTitle = "";
                        string prevCatalogEqTypeName = "";
                        foreach (var selectionInfo in selectionInfoList)
                        {
                            // Labels are shown only where they change from the previous row,
                            // comparing MakerTitle text rather than MakerUid. Example rows (M1,
                            // T1), (M1, T1), (M1, T2), (M2, T2) give maker visibility yes, no, no,
                            // yes and type visibility yes, no, yes, yes, since a new maker always
                            // re-shows the type.
                            isMakerVisible = prevMakerTitle != selectionInfo.MakerTitle;
                            isCatalogEqTypeVisible = isMakerVisible || prevCatalogEqTypeName != selectionInfo.CatalogEqTypeName;
                            // The previous values are updated after the flags are computed, so
                            // each row compares against the row directly before it.
                            prevMakerTitle = selectionInfo.MakerTitle;
                            prevCatalogEqTypeName = selectionInfo.CatalogEqTypeName;
                            // Each item reads its appliances' specs in its constructor, so
                            // building the rows also computes every combo list.
                            var item = new VAccessoryItem(vm.Project, selectionInfo)
                            {
                                IsMakerVisible = isMakerVisible,
                                IsCatalogEqTypeVisible = isCatalogEqTypeVisible
                            };
                            list.Add(item);
                        }

                        rowItemList = list;
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 据付方式リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>据付方式リスト</returns>
            public IList<string> GetInstallationMethodList(int row)
            {
                // Returns the list computed when the row was built; it is not refreshed after
                // edits and is null if the row had no appliances at construction.
                var item = GetRowItem(row);
                return item.InstallationMethodList;
            }

            /// <summary>
            /// 付属品_防振種類リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>付属品_防振種類リスト</returns>
            public IList<string> GetVibrationIsolationList(int row)
            {
                var item = GetRowItem(row);
                return item.VibrationIsolationList;
            }

            /// <summary>
            /// 付属品_フィルター種類リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>付属品_フィルター種類リスト</returns>
            public IList<string> GetFilterList(int row)
            {
                var item = GetRowItem(row);
                return item.FilterList;
            }

            /// <summary>
            /// セルに値を設定できるか判定
            /// </summary>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                // Every cell is accepted regardless of row, column or value.
                var item = GetRowItem(row);
                return true;
            }

            #region private func


            /// <summary>
            /// 列番号順に列情報を登録
            /// </summary>
            protected override void InitDic()
            {
                // Keys are the enum ordinals, so the order of VAccessoryCols fixes column
                // positions, and each column binds to a VAccessoryItem property by name; renaming
                // a property requires changing the string here.
                var dic = GridColInfo.Dictionary;
                var valType = typeof(VAccessoryItem);
                dic.Add((int)VAccessoryCols.メーカー, new GridValueColInfo("MakerTitle", valType));
                dic.Add((int)VAccessoryCols.機器種類, new GridValueColInfo("CatalogEqTypeName", valType));
                dic.Add((int)VAccessoryCols.シリーズ, new GridValueColInfo("ApplianceName", valType));
                dic.Add((int)VAccessoryCols.カタログ年月, new GridValueColInfo("CatalogIssuedDate", valType));
                dic.Add((int)VAccessoryCols.区分, new GridValueColInfo("Classification", valType));
                dic.Add((int)VAccessoryCols.据付方式, new GridValueColInfo("InstallationMethod", valType));
                dic.Add((int)VAccessoryCols.付属品_防振種類, new GridValueColInfo("VibrationIsolation", valType));
                dic.Add((int)VAccessoryCols.付属品_フィルター種類, new GridValueColInfo("Filter", valType));
            }

            #endregion

            public override void Redraw()
            {
                // Both redraw paths rebind the whole view through the owning view model instead of
                // refreshing single cells.
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                vm.OnBindReset();
            }

            /// <summary>
            /// Ordinal values 0 to 7 are the column indices used by InitDic and by the cell view's
            /// cast of col.
            /// </summary>
            public enum VAccessoryCols
            {
                メーカー,
                機器種類,
                シリーズ,
                カタログ年月,
                区分,
                据付方式,
                付属品_防振種類,
                付属品_フィルター種類
            }
        }

        /// <summary>
        /// 室外機/室内機グリッド項目
        /// </summary>
        public class VAccessoryItem
        {
            /// <summary>
            /// Used only during construction to find the appliances linked to the selection.
            /// </summary>
            readonly Project project;
            #region private field
            private string installationMethod;
            private string vibrationIsolation;
            private string filter;
            #endregion

            public VAccessoryItem(Project project, ApplianceSelectionInfo selectionInfo)
            {
                this.project = project;
                SelectionInfo = selectionInfo;
                // Classification and accessory values are read once here from the current specs;
                // later spec changes do not update the item.
                SetClassification();
                SetAccessory();
            }

            #region プロパティ

            public string MakerTitle { get { return SelectionInfo.MakerTitle; } }
            /// <summary>
            /// Set by the grid after construction by comparing with the previous row's maker title.
            /// </summary>
            public bool IsMakerVisible { get; set; }

            public string CatalogEqTypeName { get { return SelectionInfo.CatalogEqTypeName; } }
            public bool IsCatalogEqTypeVisible { get; set; }

            /// <summary>
            /// 機器名称
            /// </summary>
            public string ApplianceName
            {
                get
                {
                    // Computed on every read from the selection's group names, minus a leading
                    // name that repeats the type name.
                    return GetCombineGroupName(SelectionInfo.Group.GroupNames, SelectionInfo.CatalogEqTypeName);
                }
            }

            /// <summary>
            /// カタログ年月
            /// </summary>
            public string CatalogIssuedDate { get { return SelectionInfo.CatalogIssuedDate; } }

            /// <summary>
            /// 区分
            /// </summary>
            public string Classification { get; private set; }

            /// <summary>
            /// 据付方式
            /// </summary>
            public string InstallationMethod
            {
                get { return installationMethod; }
                set
                {
                    // Null or empty input is stored as null; other text goes through
                    // StringTools.Substring(value, 0, 255) before storing. The same rule applies
                    // to VibrationIsolation and Filter, and also to the marker and grouped values
                    // assigned in SetAccessory.
                    if (!string.IsNullOrEmpty(value))
                    {
                        installationMethod = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        installationMethod = null;
                    }
                }
            }

            /// <summary>
            /// 付属品_防振種類
            /// </summary>
            public string VibrationIsolation
            {
                get { return vibrationIsolation; }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        vibrationIsolation = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        vibrationIsolation = null;
                    }
                }
            }

            /// <summary>
            /// 付属品_フィルター種類
            /// </summary>
            public string Filter
            {
                get { return filter; }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        filter = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        filter = null;
                    }
                }
            }

            /// <summary>
            /// 据付方式リスト
            /// </summary>
            public IList<string> InstallationMethodList { get; private set; }

            /// <summary>
            /// 付属品_防振種類リスト
            /// </summary>
            public IList<string> VibrationIsolationList { get; private set; }

            /// <summary>
            /// 付属品_フィルター種類リスト
            /// </summary>
            public IList<string> FilterList { get; private set; }

            /// <summary>
            /// 選定情報
            /// </summary>
            public ApplianceSelectionInfo SelectionInfo { get; }

            #endregion

            #region private func

            /// <summary>
            /// 区分を設定
            /// </summary>
            private void SetClassification()
            {
                // Takes the classification of the first linked appliance only; it is null when
                // there is no such appliance or its Spec is null, and the other appliances are not
                // consulted.
                ApplianceInfo appInfo = project.ApplianceContainer.AppInfos.FirstOrDefault((x) => x.SelectionInfoUid == SelectionInfo.Uid);

                Classification = appInfo?.Spec?.GetStringValue(ApplianceSpecItemKeys.VAC_CLASSIFICATION);
            }

            /// <summary>
            /// 付属品情報を設定
            /// </summary>
            private void SetAccessory()
            {
                // Deferred query: each GroupBy, Count, FirstOrDefault and the combo list builder
                // enumerate it again.
                IEnumerable<ApplianceInfo> appInfoList = project.ApplianceContainer.AppInfos.Where((info) => info.SelectionInfoUid == SelectionInfo.Uid);

                // With no linked appliance, the values and lists all stay null.
                if (appInfoList.Any() == true)
                {
                    // 据付方式
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.INSTALL_METHOD;
                        // Appliances are grouped by the field's string value; null forms a group
                        // of its own. Example: values "Floor", "Floor", "Wall" give two groups, so
                        // the cell shows the marker and the list is headed by it; three "Floor"
                        // values give one group and the cell shows "Floor".
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.InstallationMethodList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, true);
                            this.InstallationMethod = multiValueText;
                        }
                        else
                        {
                            this.InstallationMethodList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, false);
                            // The single group's key is the shared value, which may be null; the
                            // list is built with false, so no marker is added.
                            this.InstallationMethod = groups.FirstOrDefault().Key;
                        }
                    }

                    // 付属品_防振種類
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.VIBR_RESISTANCE;
                        // Same grouping rule as the installation method, for the vibration spec
                        // key.
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.VibrationIsolationList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, true);
                            this.VibrationIsolation = multiValueText;
                        }
                        else
                        {
                            this.VibrationIsolationList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, false);
                            this.VibrationIsolation = groups.FirstOrDefault().Key;
                        }
                    }

                    // 付属品_フィルター種類
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.ACCESSORIES_FILTER;
                        // Same grouping rule again, for the filter spec key.
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.FilterList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, true);
                            this.Filter = multiValueText;
                        }
                        else
                        {
                            this.FilterList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.OUT_AND_INDOOR, false);
                            this.Filter = groups.FirstOrDefault().Key;
                        }
                    }
                }
            }
            #endregion

            /// <summary>
            /// Has an empty body; applying values is done by OkExecute.
            /// </summary>
            public virtual void Update()
            {
            }
        }

        /// <summary>
        /// 室外機/室内機グリッドのセルビュー
        /// </summary>
        public class VAccessoryGridCellView : ICellView
        {
            /// <summary>
            /// Grid whose row items supply the visibility flags.
            /// </summary>
            private readonly VAccessoryGrid viewModelGrid;

            public VAccessoryGridCellView(VAccessoryGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// Returns null for every row and column.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                var item = viewModelGrid.GetRowItem(row);
                return null;
            }

            /// <summary>
            /// A missing row item hides the value. For the maker and type columns the flags
            /// computed in RowItems decide, so repeated labels are left blank; every other column
            /// is visible.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var item = this.viewModelGrid.GetRowItem(row);
                if (item == null) { return false; }

                // The column index is cast to the enum, so it depends on InitDic registering
                // columns by the same ordinals.
                switch ((VAccessoryGrid.VAccessoryCols)col)
                {
                    case VAccessoryGrid.VAccessoryCols.メーカー:       return item.IsMakerVisible;
                    case VAccessoryGrid.VAccessoryCols.機器種類:       return item.IsCatalogEqTypeVisible;

                    default: return true;
                }
            }
        }
        
        /// <summary>
        /// 機器のグリッド
        /// </summary>
        public class AcAccessoryGrid : AbstractGrid<AcAccessoryItem>
        {
            /// <summary>
            /// Same role as in VAccessoryGrid: reaches the project and triggers rebinding.
            /// </summary>
            private readonly AccessoryBulkSettingViewModel vm;

            public AcAccessoryGrid(AccessoryBulkSettingViewModel vm)
            {
                this.vm = vm;
                CellView = new AcAccessoryGridCellView(this);
            }

            /// <summary>
            /// グリッドに表示する機器情報
            /// </summary>
            public override IList<AcAccessoryItem> RowItems
            {

                get
                {
                    // Built and cached exactly as in VAccessoryGrid, but keeping selections that
                    // pass ApplianceGroup.IsAcAppliance and creating AcAccessoryItem rows.
                    if (rowItemList == null)
                    {
                        var list = new List<AcAccessoryItem>();
                        var selectionInfoList = vm.Project.ApplianceContainer.SelectionInfos
                            .Where((ApplianceSelectionInfo info) => 
                               ApplianceGroup.IsAcAppliance(info.Group.EqCategoryCode)
                               && vm.Project.ApplianceContainer.AppInfos.Any((appInfo) => appInfo.SelectionInfoUid == info.Uid)
                            )
                            .OrderBy((info) => info.Maker?.ViewOrder ?? int.MaxValue)
                            .ThenBy((info) => info.MakerUid)
                            .ThenBy((info) => info.CatalogEqTypeName)
                            .ThenBy((info) => info.Group.EqCategoryCode);
                        bool isMakerVisible = true;
                        bool isCatalogEqTypeVisible = true;
                        string prevMakerTitle = "";
                        string prevCatalogEqTypeName = "";
                        foreach (var selectionInfo in selectionInfoList)
                        {
                            // Same label-suppression rule as the V grid: maker shown when its
                            // title changes, type shown when the maker is shown or the type name
                            // changes.
                            isMakerVisible = prevMakerTitle != selectionInfo.MakerTitle;
                            isCatalogEqTypeVisible = isMakerVisible || prevCatalogEqTypeName != selectionInfo.CatalogEqTypeName;
                            prevMakerTitle = selectionInfo.MakerTitle;
                            prevCatalogEqTypeName = selectionInfo.CatalogEqTypeName;
                            var item = new AcAccessoryItem(vm.Project, selectionInfo)
                            {
                                IsMakerVisible = isMakerVisible,
                                IsCatalogEqTypeVisible = isCatalogEqTypeVisible
                            };
                            list.Add(item);
                        }

                        rowItemList = list;
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 加湿方式リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>加湿方式リスト</returns>
            public IList<string> GetHumidifierList(int row)
            {
                // Humidifier combo items of that row, built once at construction.
                var item = GetRowItem(row);
                return item.HumidifierList;
            }

            /// <summary>
            /// 付属品_防振種類リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>付属品_防振種類リスト</returns>
            public IList<string> GetVibrationIsolationList(int row)
            {
                var item = GetRowItem(row);
                return item.VibrationIsolationList;
            }

            /// <summary>
            /// 付属品_フィルター種類リストを取得
            /// </summary>
            /// <param name="row">行</param>
            /// <returns>付属品_フィルター種類リスト</returns>
            public IList<string> GetFilterList(int row)
            {
                var item = GetRowItem(row);
                return item.FilterList;
            }

            /// <summary>
            /// セルに値を設定できるか判定
            /// </summary>
            public override bool CanSetItemValue(int row, int col, object value)
            {
                // Every cell is accepted, as in the V grid.
                var item = GetRowItem(row);
                return true;
            }

            #region private func


            /// <summary>
            /// 列番号順に列情報を登録
            /// </summary>
            protected override void InitDic()
            {
                // Column order is fixed by AcAccessoryCols ordinals; compared with the V grid, the
                // installation method column is replaced by drain-up and humidifier columns, and
                // IsDrainUp binds a nullable bool.
                var dic = GridColInfo.Dictionary;
                var valType = typeof(AcAccessoryItem);
                dic.Add((int)AcAccessoryCols.メーカー, new GridValueColInfo("MakerTitle", valType));
                dic.Add((int)AcAccessoryCols.機器種類, new GridValueColInfo("CatalogEqTypeName", valType));
                dic.Add((int)AcAccessoryCols.シリーズ, new GridValueColInfo("ApplianceName", valType));
                dic.Add((int)AcAccessoryCols.カタログ年月, new GridValueColInfo("CatalogIssuedDate", valType));
                dic.Add((int)AcAccessoryCols.区分, new GridValueColInfo("Classification", valType));
                dic.Add((int)AcAccessoryCols.付属品_ドレンアップ, new GridValueColInfo("IsDrainUp", valType));
                dic.Add((int)AcAccessoryCols.付属品_加湿方式, new GridValueColInfo("Humidifier", valType));
                dic.Add((int)AcAccessoryCols.付属品_防振種類, new GridValueColInfo("VibrationIsolation", valType));
                dic.Add((int)AcAccessoryCols.付属品_フィルター種類, new GridValueColInfo("Filter", valType));
            }

            #endregion

            public override void Redraw()
            {
                vm.OnBindReset();
            }

            public override void RedrawRow()
            {
                vm.OnBindReset();
            }

            /// <summary>
            /// Ordinals 0 to 8 are the column indices shared with InitDic and the cell view.
            /// </summary>
            public enum AcAccessoryCols
            {
                メーカー,
                機器種類,
                シリーズ,
                カタログ年月,
                区分,
                付属品_ドレンアップ,
                付属品_加湿方式,
                付属品_防振種類,
                付属品_フィルター種類
            }
        }

        /// <summary>
        /// 機器グリッド項目
        /// </summary>
        public class AcAccessoryItem
        {
            /// <summary>
            /// Used only while SetAccessory reads the linked appliances.
            /// </summary>
            readonly Project project;
            #region private field
            private bool? isDrainUp;
            private string humidifier;
            private string vibrationIsolation;
            private string filter;
            #endregion

            public AcAccessoryItem(Project project, ApplianceSelectionInfo selectionInfo)
            {
                this.project = project;
                SelectionInfo = selectionInfo;
                // Only accessory values are read here; Classification is computed from the
                // category code on each read.
                SetAccessory();
            }

            #region プロパティ

            public string MakerTitle { get { return SelectionInfo.MakerTitle; } }
            public bool IsMakerVisible { get; set; }

            public string CatalogEqTypeName { get { return SelectionInfo.CatalogEqTypeName; } }
            public bool IsCatalogEqTypeVisible { get; set; }

            /// <summary>
            /// 機器名称
            /// </summary>
            public string ApplianceName
            {
                get
                {
                    return GetCombineGroupName(SelectionInfo.Group.GroupNames, SelectionInfo.CatalogEqTypeName);
                }
            }

            /// <summary>
            /// カタログ年月
            /// </summary>
            public string CatalogIssuedDate { get { return SelectionInfo.CatalogIssuedDate; } }

            /// <summary>
            /// 区分
            /// </summary>
            public string Classification
            {
                get
                {
                    // Outdoor is tested before indoor, so a category code passing both checks is
                    // shown as 室外機; one passing neither gives an empty string.
                    if (ApplianceGroup.IsAcOutdoorAppliance(SelectionInfo.Group.EqCategoryCode))
                    {
                        return "室外機";
                    }
                    else if (ApplianceGroup.IsAcIndoorAppliance(SelectionInfo.Group.EqCategoryCode))
                    {
                        return "室内機";
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }

            /// <summary>
            /// ドレンアップ有無
            /// </summary>
            public bool? IsDrainUp
            {
                // Stored as given without trimming; null means the linked appliances disagree, and
                // OkExecute skips a null value.
                get { return isDrainUp; }
                set
                {
                    isDrainUp = value;
                }
            }

            /// <summary>
            /// 加湿方式
            /// </summary>
            public string Humidifier
            {
                get { return humidifier; }
                set
                {
                    // Same storing rule as the V item: empty becomes null, other text goes through
                    // StringTools.Substring(value, 0, 255).
                    if (!string.IsNullOrEmpty(value))
                    {
                        humidifier = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        humidifier = null;
                    }
                }
            }

            /// <summary>
            /// 付属品_防振種類
            /// </summary>
            public string VibrationIsolation
            {
                get { return vibrationIsolation;  }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        vibrationIsolation = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        vibrationIsolation = null;
                    }
                }
            }

            /// <summary>
            /// 付属品_フィルター種類
            /// </summary>
            public string Filter
            {
                get { return filter; }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        filter = StringTools.Substring(value, 0, 255);
                    }
                    else
                    {
                        filter = null;
                    }
                }
            }

            /// <summary>
            /// 加湿方式リスト
            /// </summary>
            public IList<string> HumidifierList { get; private set; }

            /// <summary>
            /// 付属品_防振種類リスト
            /// </summary>
            public IList<string> VibrationIsolationList { get; private set; }

            /// <summary>
            /// 付属品_フィルター種類リスト
            /// </summary>
            public IList<string> FilterList { get; private set; }

            /// <summary>
            /// 選定情報
            /// </summary>
            public ApplianceSelectionInfo SelectionInfo { get; }

            #endregion

            #region private func

            /// <summary>
            /// 付属品情報を設定
            /// </summary>
            private void SetAccessory()
            {
                // Deferred query re-enumerated by each grouping and list call below.
                IEnumerable<ApplianceInfo> appInfoList = project.ApplianceContainer.AppInfos.Where((item) => item.SelectionInfoUid == SelectionInfo.Uid);

                if (appInfoList.Any() == true)
                {
                    // ドレンアップ
                    {
                        // 複数の機器のドレンアップ項目値が異なるかを確認
                        var specItemKey = ApplianceSpecItemKeys.DRAIN_UP;
                        // Grouped by the boolean spec value; more than one group leaves IsDrainUp
                        // null as its mixed state, otherwise it takes the shared value. Example:
                        // true, true, false gives null; false, false gives false. Drain-up gets no
                        // combo list.
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetBoolValue(specItemKey);
                        });
                        if (groups.Count() > 1)
                        {
                            this.IsDrainUp = null;
                        }
                        else
                        {
                            this.IsDrainUp = groups.FirstOrDefault().Key;
                        }
                    }

                    // 加湿方式
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.ACCESSORIES_HUMIDIFIER;
                        // From here on the same marker rule as the V item applies, but lists are
                        // built with VAcTypes.ACAC, which selects the ACOldApplianceVisible
                        // setting in GetComboBoxItemList.
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.HumidifierList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, true);
                            this.Humidifier = multiValueText;
                        }
                        else
                        {
                            this.HumidifierList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, false);
                            this.Humidifier = groups.FirstOrDefault().Key;
                        }
                    }

                    // 付属品_防振種類
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.VIBR_RESISTANCE;
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.VibrationIsolationList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, true);
                            this.VibrationIsolation = multiValueText;
                        }
                        else
                        {
                            this.VibrationIsolationList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, false);
                            this.VibrationIsolation = groups.FirstOrDefault().Key;
                        }
                    }

                    // 付属品_フィルター種類
                    {
                        // 複数の機器の項目値が異なるかを確認
                        ApplianceSpecItemKeys specItemKey = ApplianceSpecItemKeys.ACCESSORIES_FILTER;
                        var groups = appInfoList.GroupBy((item) => {
                            return item.Spec.GetStringValue(specItemKey);
                        });

                        if (groups.Count() > 1)
                        {
                            this.FilterList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, true);
                            this.Filter = multiValueText;
                        }
                        else
                        {
                            this.FilterList = GridCommonTools.GetComboBoxItemList(project, appInfoList, specItemKey, EqDataConstants.VAcTypes.ACAC, false);
                            this.Filter = groups.FirstOrDefault().Key;
                        }
                    }
                }
            }
            #endregion

            /// <summary>
            /// Has an empty body, as in VAccessoryItem.
            /// </summary>
            public virtual void Update()
            {
            }
        }
        
        /// <summary>
        /// 機器グリッドのセルビュー
        /// </summary>
        public class AcAccessoryGridCellView : ICellView
        {
            private readonly AcAccessoryGrid viewModelGrid;

            public AcAccessoryGridCellView(AcAccessoryGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// Returns null for every cell, as in the V grid's cell view.
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                var item = viewModelGrid.GetRowItem(row);
                return null;
            }

            /// <summary>
            /// Same visibility rule as VAccessoryGridCellView, using AcAccessoryCols ordinals.
            /// </summary>
            public bool IsValueVisible(int row, int col)
            {
                var item = this.viewModelGrid.GetRowItem(row);
                if (item == null) { return false; }

                switch ((AcAccessoryGrid.AcAccessoryCols)col)
                {
                    case AcAccessoryGrid.AcAccessoryCols.メーカー:       return item.IsMakerVisible;
                    case AcAccessoryGrid.AcAccessoryCols.機器種類:       return item.IsCatalogEqTypeVisible;

                    default: return true;
                }
            }
        }

        /// <summary>
        /// グリッド制御用ツールクラス
        /// </summary>
        private static class GridCommonTools
        {
            /// <summary>
            /// コンボボックスリストを取得
            /// </summary>
            /// <param name="project">プロジェクト情報</param>
            /// <param name="applianceInfos">機器情報</param>
            /// <param name="specItemKey">項目キー</param>
            /// <param name="vAcType">エアコンタイプ</param>
            /// <param name="isAddMultiValue">"(複数の種類)"を追加する場合true、しない場合false</param>
            /// <returns>コンボボックスの項目リスト</returns>
            public static IList<string> GetComboBoxItemList(
                Project project,
                IEnumerable<ApplianceInfo> applianceInfos,
                ApplianceSpecItemKeys specItemKey,
                EqDataConstants.VAcTypes vAcType,
                bool isAddMultiValue)
            {
                // Starts from the spec item's defined input texts; ToList makes a new list, so the
                // inserts below do not alter the shared definition. A missing text list gives an
                // empty start.
                var items = ApplianceSpecItemCollection.Current[specItemKey].InputTextList?.ToList() ?? new List<string>();
                var items2 = new List<string>();
                // Collects extra values taken from each appliance's catalog spec that are not
                // already defined, keeping first-seen order and no duplicates.
                foreach (var applianceInfo in applianceInfos)
                {
                    // Appliances without a catalog entity contribute nothing.
                    if (applianceInfo.SelectionInfo?.MakerCatalog?.Entity != null)
                    {
                        // The setting is read per appliance with true as default; OUT_AND_INDOOR
                        // reads VOldApplianceVisible and any other type reads
                        // ACOldApplianceVisible.
                        var stockExist = (vAcType == EqDataConstants.VAcTypes.OUT_AND_INDOOR)
                            ? AppConfig.Current.GetValue("VOldApplianceVisible", true)
                            : AppConfig.Current.GetValue("ACOldApplianceVisible", true);
                        // Amounts to stockExist || IsLatest: with the setting off, only appliances
                        // whose catalog is the latest contribute values.
                        if (stockExist || (!stockExist && applianceInfo.SelectionInfo.MakerCatalog.IsLatest))
                        {
                            ApplianceSpec applianceSpec = applianceInfo.SelectionInfo.MakerCatalog.Entity.ApplianceSpecs.FirstOrDefault((item) =>
                                    {
                                        // Picks the first catalog spec with the same Key as the
                                        // appliance's spec that also supports the building's power
                                        // supply frequency; with no match the value is null and
                                        // nothing is added.
                                        return item.Key == applianceInfo.Spec.Key && ApplianceContainer.ContainsPowerSupply(item, project.BuildingInfo.PowerSupplyFrequency);
                                    }
                            );
                            string value = applianceSpec?.GetStringValue(specItemKey);

                            // Blank values and values already in either list are skipped.
                            if (!string.IsNullOrWhiteSpace(value) && !items.Contains(value) && !items2.Contains(value))
                            {
                                items2.Add(value);
                            }

                        }
                    }
                }

                if (items2.Any())
                {
                    // Catalog-derived values go ahead of the defined texts. Example: defined {"A",
                    // "B"} and catalog values "C", "A", "C" give items2 {"C"} and a result {"C",
                    // "A", "B"}; with isAddMultiValue true it becomes {marker, "C", "A", "B"}.
                    items.InsertRange(0, items2);
                }

                if (isAddMultiValue == true)
                {
                    // The marker goes at index 0, ahead of every other entry, so a mixed cell's
                    // current value matches the list's first item.
                    items.Insert(0, multiValueText);
                }
                return items;
            }
        }
        #endregion
    }
}
