/*
 * Lets the user swap the air-conditioning appliance spec of an existing appliance for another spec
 * from the same maker catalog and group. The list of choices is built lazily:
 * AcMasterApplianceSpecList loads the catalog specs once, CatalogExists decides whether any choice
 * may be offered, and AcApplianceItems wraps each spec with a remark that tells apart specs of
 * equal capacity. On OK with a changed key, the chosen spec is deep-cloned, merged with the user's
 * inputs and written either to the main appliance (multi type) or to the sub appliance, with the
 * main one rebuilt from it (separate type).
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.EqDataModel;

using Belnedex.Seacd.Logic;


namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// Dialog view model, opened with the current spec key so the matching list row starts out
    /// selected.
    /// </summary>
    internal class AcAppChangeViewModel : ViewModelBase
    {
        #region public class AcApplianceItem
        /// <summary>
        /// Read-only row for the appliance list; each column reads straight through to the wrapped
        /// ApplianceSpec, so the row shows whatever the spec holds.
        /// </summary>
        public class AcApplianceItem
        {
            public AcApplianceItem(ApplianceSpec appSpec, string remark)
            {
                this.ApplianceSpec = appSpec;
                this.Remark = remark;
            }

            public ApplianceSpec ApplianceSpec { get; }

            public string Key
            {
                get { return ApplianceSpec.Key; }
            }

            public string ModelNumber
            {
                get { return ApplianceSpec.GetStringValue( ApplianceSpecItemKeys.ModelNumber ); }
            }

            public string SetModelNumber
            {
                get { return ApplianceSpec.GetStringValue( ApplianceSpecItemKeys.SetModelNumber ); }
            }

            public string Model
            {
                get { return ApplianceSpec.GetStringValue( ApplianceSpecItemKeys.Classification ); }
            }

            public decimal? CoolingCapacity
            {
                get { return ApplianceSpec.CoolingCapacity; }
            }

            public decimal? HeatingCapacity
            {
                get { return ApplianceSpec.HeatingCapacity; }
            }

            public string PowerSupplyFrequency
            {
                get { return ApplianceSpec.PowerSupplyFrequencyKey; }
            }

            public decimal? Phase
            {
                get { return ApplianceSpec.GetDecimalNValue( ApplianceSpecItemKeys.Phase ); }
            }

            public decimal? Voltage
            {
                get { return ApplianceSpec.GetDecimalNValue( ApplianceSpecItemKeys.Voltage ); }
            }

            public string Remark { get; }
        }
        #endregion



        /// <summary>
        /// Read once from the current project's building info in the constructor; it filters the
        /// catalog specs and is passed on to the package indoor lookup.
        /// </summary>
        private readonly ModelConstants.PowerSupplyFrequencys powerSupplyFrequensy;

        /// <summary>
        /// Lazy cache for AcApplianceItems; it stays null until a catalog is found.
        /// </summary>
        private IList<AcApplianceItem> acApplianceItemList;
        /// <summary>
        /// Lazy cache of the catalog specs for the maker catalog, group and frequency.
        /// </summary>
        private IList<ApplianceSpec> acMasterApplianceSpecList;

        private readonly ApplianceInfo mainApplianceInfo;
        private readonly ApplianceInfo subApplianceInfo;
        private readonly string key;
        private readonly bool? isMultiType;
        /// <summary>
        /// Spec items whose values are written into a row's remark when specs of equal capacity
        /// differ in them.
        /// </summary>
        private static readonly ApplianceSpecItemKeys[] remarkAppSpecKeys = {
            ApplianceSpecItemKeys.SetModelNumber, ApplianceSpecItemKeys.OutdoorUnitHeatingCapacity
        };


        /// <summary>
        /// The order matters: the fields and the frequency must be set before SelectedItem is
        /// computed, because that triggers the lazy list build, which reads mainApplianceInfo and
        /// powerSupplyFrequensy.
        /// </summary>
        public AcAppChangeViewModel(ApplianceInfo mainApplianceInfo, ApplianceInfo subApplianceInfo, string key)
        {
            powerSupplyFrequensy = Project.Current.BuildingInfo.PowerSupplyFrequency;

            this.mainApplianceInfo = mainApplianceInfo;
            this.subApplianceInfo = subApplianceInfo;
            this.key = key;

            // Null when no list row has the given key, which leaves OK disabled until the user
            // picks a row.
            SelectedItem = AcApplianceItems.FirstOrDefault( item => item.Key == key );

            // A null subApplianceInfo means the multi type; otherwise the main/sub pair is the
            // separate type, which OkExecute handles in its second branch.
            this.isMultiType = subApplianceInfo == null
                ? new bool?( true )
                : new bool?( false );

            OkCommand = new DelegateCommand( OkCanExecute, OkExecute );
            CancelCommand = new DelegateCommand( () => true, () => { CloseView(); } );
        }


        public AcApplianceItem SelectedItem { get; set; }

        public IList<AcApplianceItem> AcApplianceItems
        {
            get
            {
                // The finished list is cached only here, after the catalog check passes.
                if( acApplianceItemList == null ) {
                    var list = new List<AcApplianceItem>();

                    // The empty list is returned without being cached, so the next read checks the
                    // catalog again.
                    if( ! CatalogExists ) {
                        return list;
                    }

                    ApplianceSelectionInfo selectionInfo = mainApplianceInfo.SelectionInfo;
                    // Rows are shown in ascending cooling capacity; null capacities sort first
                    // under the default LINQ comparer.
                    List<ApplianceSpec> sortedAppSpecList = AcMasterApplianceSpecList
                        .OrderBy( item => item.CoolingCapacity )
                        .ToList();

                    foreach( ApplianceSpec appSpec in sortedAppSpecList ) {
                        // The group always includes appSpec itself, so a spec with no
                        // equal-capacity twin yields a group of one and an empty remark.
                        IEnumerable<ApplianceSpec> sameCapApps =
                            sortedAppSpecList.Where( item => item.CoolingCapacity == appSpec.CoolingCapacity
                                && item.HeatingCapacity == appSpec.HeatingCapacity );

                        string remark = GetRemark( appSpec, sameCapApps );

                        list.Add( new AcApplianceItem( appSpec, remark ) );
                    }

                    acApplianceItemList = list;
                }

                return acApplianceItemList;
            }
        }

        /// <summary>
        /// False when there is no selection info, maker or catalog; when the maker is not maker
        /// data and its number differs from the building's; when the catalog is not the latest and
        /// the "ACOldApplianceVisible" setting (default true) is off; or when the catalog holds no
        /// spec for this group and frequency.
        /// </summary>
        public bool CatalogExists
        {
            get
            {
                ApplianceSelectionInfo appSelInfo = mainApplianceInfo.SelectionInfo;
                if( appSelInfo?.Maker == null || appSelInfo.MakerCatalog == null ) {
                    return false;
                }

                if( ! appSelInfo.Maker.IsMakerData
                    && appSelInfo.Maker.StabroNumber != (int)Project.Current.BuildingInfo.StabroNumber ) {
                    // オーナーズのメーカーでスタブロ外。
                    return false;
                }

                if( ! appSelInfo.MakerCatalog.IsLatest
                    && ! AppConfig.Current.GetValue( "ACOldApplianceVisible", true ) ) {
                    return false;
                }

                // This is the first read of AcMasterApplianceSpecList, so it loads the cache; the
                // earlier checks ensure SelectionInfo and MakerCatalog are not null here.
                if( ! AcMasterApplianceSpecList.Any() ) {
                    return false;
                }

                return true;
            }
        }


        /// <summary>
        /// Needs mainApplianceInfo.SelectionInfo to be non-null; callers reach it only through
        /// CatalogExists, which checks that first.
        /// </summary>
        private IList<ApplianceSpec> AcMasterApplianceSpecList
        {
            get
            {
                if( acMasterApplianceSpecList == null ) {
                    ApplianceSelectionInfo appSelInfo = mainApplianceInfo.SelectionInfo;
                    acMasterApplianceSpecList = ApplianceSelectionLogic.GetApplianceSpecs(
                        appSelInfo.MakerCatalog, appSelInfo.Group, powerSupplyFrequensy );
                }

                return acMasterApplianceSpecList;
            }
        }


        public System.Windows.Input.ICommand OkCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }



        /// <summary>
        /// For each remark key, the equal-capacity specs are grouped by that key's value. When they
        /// hold more than one distinct value, "Name=value" for appSpec is added. Example: two specs
        /// of equal cooling and heating capacity with different set model numbers but the same
        /// outdoor heating capacity give one item for the set model number only. Items are joined
        /// with "、", and the result is an empty string when nothing differs.
        /// </summary>
        private string GetRemark(ApplianceSpec appSpec, IEnumerable<ApplianceSpec> appSpecList)
        {
            string remark = null;
            var remarkItemList = new List<string>();

            foreach( ApplianceSpecItemKeys appSpecKey in remarkAppSpecKeys ) {
                var groupedSpecs = appSpecList.GroupBy( item => item.GetObjectValue( appSpecKey ) );
                if( groupedSpecs.Count() > 1 ) {
                    ApplianceSpecItem appSpecItem = ApplianceSpecItemCollection.Current[appSpecKey];
                    string item = appSpecItem.Name + "=" + appSpec.GetStringValue( appSpecKey );
                    remarkItemList.Add( item );
                }
            }

            remark = String.Join( "、", remarkItemList );
            return remark;
        }

        /// <summary>
        /// For a non-AC appliance it returns 手動. An existing 手動 or 台数 target is kept without
        /// asking. Any other target makes it ask the user: Yes gives 台数, No gives 手動, and Cancel
        /// gives None, which makes OkExecute stop without closing.
        /// </summary>
        private ModelConstants.AutoSelectionTargets GetMultiAutoSelectionTarget(ApplianceInfo appInfo)
        {
            if( appInfo.IsAcAppliance ) {
                if( appInfo.AutoSelectionTarget == ModelConstants.AutoSelectionTargets.手動 ||
                    appInfo.AutoSelectionTarget == ModelConstants.AutoSelectionTargets.台数 ) {
                    return appInfo.AutoSelectionTarget;
                }

                // The prompt says the capacity has changed and asks whether to switch the
                // selection target to 台数 and recalculate.
                var msgResult = ShowMessage( "機器能力が変更されました。選定対象を台数にし再計算しますか？\n\n「はい」...台数\n「いいえ」...手動",
                    "空調機器選定", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Information );
                if( msgResult == System.Windows.MessageBoxResult.Yes ) {
                    return ModelConstants.AutoSelectionTargets.台数;
                }
                else if( msgResult == System.Windows.MessageBoxResult.No ) {
                    return ModelConstants.AutoSelectionTargets.手動;
                }
                else {
                    return ModelConstants.AutoSelectionTargets.None;
                }
            }

            return ModelConstants.AutoSelectionTargets.手動;
        }

        private System.Windows.MessageBoxResult ShowMessage(string message, string caption
            , System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            // Goes through the Messenger so the view shows the box, and returns the button the
            // user chose.
            return Messenger.Send( new MessengerMessage( message, caption, button, icon ) );
        }


        /// <summary>
        /// OK is enabled only while a row is selected.
        /// </summary>
        private bool OkCanExecute()
        {
            return SelectedItem != null;
        }

        private void OkExecute()
        {
            // Picking the same key as on entry changes nothing and only closes the dialog.
            if( SelectedItem.Key != key && isMultiType.HasValue ) {

                if( isMultiType.Value ) {  // マルチ
                    var selectedT = GetMultiAutoSelectionTarget( mainApplianceInfo );
                    // None means the user cancelled the prompt: the dialog stays open and nothing
                    // is changed.
                    if( selectedT == ModelConstants.AutoSelectionTargets.None ) {
                        return;
                    }

                    // The clone is made with project recording paused, so the catalog spec itself
                    // is never handed to the model.
                    Project.PauseRecord();
                    ApplianceSpec selectedSpec = SelectedItem.ApplianceSpec.DeepClone<ApplianceSpec>();
                    Project.ResumeRecord();


                    // The user-entered spec items are carried from the old spec into the clone
                    // before the selection settings are applied and the clone replaces the main
                    // spec.
                    ApplianceSelectionLogic.UpdateUserInputSpecItems( selectedSpec, mainApplianceInfo.Spec );
                    ApplianceSelectionLogic.SetAcAppliacneSpec( selectedSpec, mainApplianceInfo.SelectionInfo );
                    mainApplianceInfo.Spec = selectedSpec;

                    mainApplianceInfo.AutoSelectionTarget = selectedT;

                    // Only the first zone appliance that references the main appliance's Uid is
                    // flagged; the loop stops there.
                    foreach( ZoneAppliance zoneApp in Project.Current.ApplianceContainer.ZoneApps ) {
                        ZoneApplianceInfo zoneAppInfo = zoneApp.Infos
                            .FirstOrDefault( x => x.ApplianceInfoUid == mainApplianceInfo.Uid );
                        if( zoneAppInfo != null ) {
                            zoneApp.IsAcApplianceSelection = true;
                            break;
                        }
                    }
                }
                else {  // 分離
                    // Separate type: the chosen spec goes to the sub appliance, and the main
                    // appliance is rebuilt to match it.
                    Project.PauseRecord();
                    ApplianceSpec selectedSpec = SelectedItem.ApplianceSpec.DeepClone<ApplianceSpec>();
                    Project.ResumeRecord();


                    ApplianceSelectionLogic.UpdateUserInputSpecItems( selectedSpec, subApplianceInfo.Spec );
                    ApplianceSelectionLogic.SetAcAppliacneSpec( selectedSpec, subApplianceInfo.SelectionInfo );

                    // The main appliance's count and spec are taken from the package indoor info
                    // worked out for the chosen spec.
                    ApplianceInfo packageIndoorAppInfo = ApplianceSelectionLogic.GetPackageIndoorApplianceInfo(
                        mainApplianceInfo.SelectionInfo, selectedSpec, powerSupplyFrequensy );
                    mainApplianceInfo.Count = packageIndoorAppInfo.Count;
                    // The previous main spec is kept so its user inputs can be copied onto the new
                    // spec before it is dropped.
                    ApplianceSpec packageIndoorSpecBack = mainApplianceInfo.Spec;
                    mainApplianceInfo.Spec = packageIndoorAppInfo.Spec;
                    ApplianceSelectionLogic.UpdateUserInputSpecItems( mainApplianceInfo.Spec, packageIndoorSpecBack );
                    // Both appliances are set to 手動 after a separate-type change, with no prompt.
                    mainApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.手動;

                    subApplianceInfo.Spec = selectedSpec;
                    subApplianceInfo.AutoSelectionTarget = ModelConstants.AutoSelectionTargets.手動;
                }

                // Used only when a new spec was applied; an unchanged key closes through CloseView
                // instead.
                EnterCloseView();
            }
            else {
                CloseView();
            }
        }


        /// <summary>
        /// The dialog has nothing to refresh on update.
        /// </summary>
        public override void Update()
        {
            ;
        }
    }
}
