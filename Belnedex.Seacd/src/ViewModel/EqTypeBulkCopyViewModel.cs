/*
 * Builds the text for a confirmation dialog that sets a row's current appliance selection beside
 * the one now chosen in its series combo box, plus a line showing the paste system count. All work
 * happens once in the constructor. It picks a template by the row's system type and fills it from
 * the stored SelectionInfo (old) and the combo box value (new). For air-conditioning outdoor rows
 * it appends one line per indoor row. OK resets the main view binding and then closes; Cancel only
 * closes.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class EqTypeBulkCopyViewModel:ViewModelBase
    {
        /// <summary>
        /// Takes four placeholders: maker title, catalog equipment type name, catalog issue date
        /// and combined group name. The old and new strings both use it, so the two blocks line up
        /// label for label.
        /// </summary>
        private readonly string outputAcOutdoor = "メーカー: {0}" + "\n" +
                                     "機器種類: {1}" + "\n" +
                                     "カタログ年月: {2}" + "\n" +
                                     "室外機: {3}";

        /// <summary>
        /// Starts with a newline, so each indoor unit appended after the outdoor block lands on its
        /// own line.
        /// </summary>
        private readonly string outputAcIndoor = "\n" +
                                           "室内機: {0}";

        /// <summary>
        /// Same four-placeholder layout as the outdoor template, with only the last label changed
        /// for ventilation rows.
        /// </summary>
        private readonly string outputV = "メーカー: {0}" + "\n" +
                                   "機器種類: {1}" + "\n" +
                                   "カタログ年月: {2}" + "\n" +
                                   "換気機器: {3}";

        /// <summary>
        /// 貼付け系統数の表示
        /// </summary>
        private readonly string outputPasteCount = "↓ (系統数: {0})";

        /// <summary>
        /// 現在の系統数表示を取得
        /// </summary>
        public string CurrentString { get; private set; }

        /// <summary>
        /// 貼付け系統数欄画示文字列取得
        /// </summary>
        public string CopyString { get; private set; }
        
        /// <summary>
        /// 変更後の機器情報欄表示を取得
        /// </summary>
        public string NewString { get; private set; }

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        
        /// <param name="outdoorRowItem">室外機または換気機器の行</param>
        /// <param name="indoorRowItemList">室内機の行リスト</param>
        /// <param name="pasteCount">貼付け系統数</param>
        public EqTypeBulkCopyViewModel(EqTypeBulkChangeViewModel.EqTypeBulkChangeItem outdoorRowItem,
            System.Collections.Generic.List<EqTypeBulkChangeViewModel.EqTypeBulkChangeItem> indoorRowItemList, int pasteCount)
        {
            //UIパーツから取得した補器情報
            ApplianceSelectionInfo OldSelectedApplianceInfo = outdoorRowItem.ApplianceInfo.SelectionInfo;

            //変更後候補となる補器情報
            ApplianceSelectionInfo NewSelectedApplianceInfo = outdoorRowItem.SeriesComboBox.SelectedItem.Value;
           
            // Row types other than the two cases below match no case. CurrentString and NewString
            // then stay null, while CopyString and the commands are still set.
            EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.SystemTypes rowType = outdoorRowItem.SystemType;
            switch (rowType)
            {
                case EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.SystemTypes.空調系統_室外機:

                    // The old block reads the row's stored SelectionInfo. The last field comes
                    // from GetCombineGroupName, with "／" as the separator.
                    CurrentString = string.Format(outputAcOutdoor, OldSelectedApplianceInfo.MakerTitle,
                        OldSelectedApplianceInfo.CatalogEqTypeName, OldSelectedApplianceInfo.CatalogIssuedDate,
                        //室外機
                        AccessoryBulkSettingViewModel.GetCombineGroupName(OldSelectedApplianceInfo.Group.GroupNames,
                            OldSelectedApplianceInfo.CatalogEqTypeName,"／"));

                    // The new block reads the same fields from the series combo box selection
                    // rather than the stored SelectionInfo.
                    NewString = string.Format(outputAcOutdoor, NewSelectedApplianceInfo.MakerTitle,
                        NewSelectedApplianceInfo.CatalogEqTypeName, NewSelectedApplianceInfo.CatalogIssuedDate,
                        //室外機
                        AccessoryBulkSettingViewModel.GetCombineGroupName(NewSelectedApplianceInfo.Group.GroupNames,
                            NewSelectedApplianceInfo.CatalogEqTypeName,"／"));

                    // Indoor rows are read only in this case, so the list must be non-null here.
                    // An empty list leaves just the outdoor block.
                    foreach (var inItem in indoorRowItemList)
                    {
                        //室内機
                        CurrentString +=  string.Format(outputAcIndoor,
                            EqTypeBulkChangeViewModel.GetIndoorGroupName(inItem.ApplianceInfo.SelectionInfo,
                                inItem.OutdoorRowItem.ApplianceInfo.SelectionInfo));

                        // Each indoor name is resolved together with its own outdoor row, pairing
                        // stored info with stored info and combo selections with combo selections.
                        NewString += string.Format(outputAcIndoor,
                            EqTypeBulkChangeViewModel.GetIndoorGroupName
                                (inItem.SeriesComboBox.SelectedItem.Value, inItem.OutdoorRowItem.SeriesComboBox.SelectedItem.Value));
                    }

                    break;
                case EqTypeBulkChangeViewModel.EqTypeBulkChangeItem.SystemTypes.換気系統:

                    CurrentString = string.Format(outputV, OldSelectedApplianceInfo.MakerTitle,
                        OldSelectedApplianceInfo.CatalogEqTypeName, OldSelectedApplianceInfo.CatalogIssuedDate,
                        //換気機器
                        AccessoryBulkSettingViewModel.GetCombineGroupName(OldSelectedApplianceInfo.Group.GroupNames,
                            OldSelectedApplianceInfo.CatalogEqTypeName,"／"));

                    NewString = string.Format(outputV, NewSelectedApplianceInfo.MakerTitle,
                        NewSelectedApplianceInfo.CatalogEqTypeName, NewSelectedApplianceInfo.CatalogIssuedDate,
                        //換気機器
                        AccessoryBulkSettingViewModel.GetCombineGroupName(NewSelectedApplianceInfo.Group.GroupNames,
                            NewSelectedApplianceInfo.CatalogEqTypeName,"／"));
                    break;
            }

            // Example: pasteCount 3 gives "↓ (系統数: 3)". The count is formatted as given, with no
            // range check.
            CopyString = string.Format(outputPasteCount, pasteCount);
            OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
            // Cancel is always enabled and calls CloseView without resetting the main view
            // binding.
            CancelCommand = new DelegateCommand(() => true, () => { this.CloseView(); });
        }

        private bool OkCanExecute()
        {
            // OK is always enabled, because the dialog only confirms what was built in the
            // constructor.
            return true;
        }

        private void OkExecute()
        {
            // The binding reset runs before the dialog closes. The close goes through
            // EnterCloseView, not the CloseView that Cancel uses.
            WorkViewLogic.ResetMainViewBind();
            this.EnterCloseView();
        }
    }
}
