/*
 * View model for creating or editing an air-conditioning system. The screen edits a copy of the
 * system. Two child view models, one picking by catalog and one by model number, are watched so
 * that a valid outdoor-unit selection from either becomes SelectedTreeNode. OK checks that the
 * capacity-ratio minimum does not exceed the maximum and then closes with a true result. The
 * caller then runs SetValueToProject, which either adds the new system and makes it active, or
 * copies the edited fields onto the project's existing system, which it finds by Uid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 空調系統の作成・編集の画面の ViewModel。画面では系統の複製を編集し、OK のあと SetValueToProject で案件に反映する。
    /// </summary>
    public class AcSystemViewModel : ViewModelBase
    {
        /// <summary>
        /// The child view models are set through Watch, which moves the PropertyChanged
        /// subscription from the old child to the new one.
        /// </summary>
        private AcSystemCatalogViewModel acSystemCatalogViewModel;
        private AcSystemModelNumberViewModel acSystemModelNumberViewModel;
        private Guid? selectedApplianceMakerUid;

        /// <summary>最後に室外機を選んだカタログ（次に系統を作るときの初期選択）</summary>
        public static VSelectionViewModel.SelectionCatalogInfo SelectCatalogInfo { get; set; }

        /// <summary>
        /// 室外機を選べるカタログ（空調機器のあるカタログ。旧カタログは設定で表示するときだけ）
        /// </summary>
        public static IList<ApplianceMakerCatalog> OutdoorAppMakerCatalogList
        {
            get
            {
                // Old catalogs are listed only when the app setting turns them on. Makers are
                // ordered by ViewOrder, and each maker's catalogs keep their own order.
                bool isOldVisible = AppConfig.Current.GetValue(AppConfigConstants.ACOldApplianceVisible, false);
                return MasterData.Current.EqData.MakerContainer.Items
                    .OrderBy(maker => maker.ViewOrder)
                    .SelectMany(maker => maker.Catalogs)
                    .Where(catalog => catalog.AcApplianceExists && (catalog.IsLatest || isOldVisible))
                    .ToList();
            }
        }

        /// <param name="project">案件</param>
        /// <param name="system">編集する系統（案件の系統の複製、作成なら新しい系統）</param>
        /// <param name="isCreate">系統の作成なら true</param>
        public AcSystemViewModel(Project project, AcSystem system, bool isCreate)
        {
            Project = project;
            System = system;
            IsCreate = isCreate;
            // Both commands can always run. Cancel closes without a true result.
            OkCommand = new DelegateCommand(() => true, OkExecute);
            CancelCommand = new DelegateCommand(() => true, CloseView);
        }

        public Project Project { get; }

        /// <summary>編集中の系統</summary>
        public AcSystem System { get; }

        public bool IsCreate { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>カタログから室外機を選ぶ画面の ViewModel</summary>
        public AcSystemCatalogViewModel AcSystemCatalogViewModel
        {
            get { return acSystemCatalogViewModel; }
            set { acSystemCatalogViewModel = Watch(acSystemCatalogViewModel, value); }
        }

        /// <summary>型番から室外機を選ぶ画面の ViewModel</summary>
        public AcSystemModelNumberViewModel AcSystemModelNumberViewModel
        {
            get { return acSystemModelNumberViewModel; }
            set { acSystemModelNumberViewModel = Watch(acSystemModelNumberViewModel, value); }
        }

        /// <summary>選んでいる室外機のメーカー</summary>
        public Guid? SelectedApplianceMakerUid
        {
            get { return selectedApplianceMakerUid; }
            set
            {
                if (selectedApplianceMakerUid != value)
                {
                    selectedApplianceMakerUid = value;
                    OnPropertyChanged(nameof(SelectedApplianceMakerUid));
                }
            }
        }

        /// <summary>最後に選んだ室外機（カタログまたは型番の画面で選んだもの）</summary>
        public ApplianceInfoTreeNode SelectedTreeNode { get; private set; }

        /// <summary>
        /// 子の画面の室外機の選択を見張ります。
        /// </summary>
        private T Watch<T>(T oldViewModel, T newViewModel) where T : ViewModelBase
        {
            // Unsubscribing the replaced child stops it from still updating SelectedTreeNode after
            // it has been swapped out.
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= child_PropertyChanged;
            }
            if (newViewModel != null)
            {
                newViewModel.PropertyChanged += child_PropertyChanged;
            }
            return newViewModel;
        }

        private void child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SelectedTreeNode))
            {
                return;
            }
            ApplianceInfoTreeNode node = null;
            // The model-number child's node is cast to ApplianceInfoTreeNode. A node of any other
            // type becomes null and is ignored.
            if (sender == acSystemCatalogViewModel)
            {
                node = acSystemCatalogViewModel.SelectedTreeNode;
            }
            else if (sender == acSystemModelNumberViewModel)
            {
                node = acSystemModelNumberViewModel.SelectedTreeNode as ApplianceInfoTreeNode;
            }
            // A node without selection info never replaces an earlier valid selection, so
            // SelectedTreeNode holds the last valid pick from either child.
            if (node?.SelectionInfo != null)
            {
                SelectedTreeNode = node;
            }
        }

        /// <summary>
        /// 作成する系統に、選んだ室外機の種類の表題符号（番号）と配管長の既定値を入れます。
        /// </summary>
        /// <returns>値を入れたとき true</returns>
        public bool SetSystemNumberAndDefaultPineLength()
        {
            // The last valid pick is preferred. If there is none, the catalog child's current node
            // is used.
            var selectionInfo = SelectedTreeNode?.SelectionInfo ?? acSystemCatalogViewModel?.SelectedTreeNode?.SelectionInfo;
            // Editing an existing system never renumbers it or resets its pipe length here. A
            // selection without a group is also skipped.
            if (!IsCreate || selectionInfo?.Group == null)
            {
                return false;
            }
            EqDataConstants.EqCategoryCodes eqCategoryCode = selectionInfo.Group.EqCategoryCode;
            // The number and the default pipe length both depend on the category code of the
            // selected outdoor unit.
            System.Number = AcSystem.GetMissingNumber(Project, eqCategoryCode);
            System.Correction.OutdoorPipeLength = AcSystemCorrection.GetDefaultPipeLength(eqCategoryCode);
            return true;
        }

        /// <summary>
        /// 室内機があるため室外機を変えられないことを知らせます。
        /// </summary>
        public void ShowOutdoorMessage()
        {
            Messenger.Send(new MessengerMessage(MessageConstants.空調選定_室外機設定_内容, MessageConstants.空調選定_室外機設定_タイトル,
                MessageBoxButton.OK, MessageBoxImage.Warning));
        }

        private void OkExecute()
        {
            // The ratio check runs even when IsOutdoorApplianceCapacityRatio is off. For example,
            // a minimum of 120 against a maximum of 100 keeps the dialog open with a warning.
            var condition = System.OutdoorCalcCondition;
            if (condition.OutdoorApplianceCapacityRatioMin > condition.OutdoorApplianceCapacityRatioMax)
            {
                Messenger.Send(new MessengerMessage("接続容量比の最小が最大を超えています。変更してください。", Root.Title,
                    MessageBoxButton.OK, MessageBoxImage.Warning));
                return;
            }
            EnterCloseView();
        }

        /// <summary>
        /// 編集した系統を案件に反映します（作成なら系統を加えて選択中にする）。元に戻す記録の中で呼ぶ。
        /// </summary>
        public void SetValueToProject()
        {
            // The same fallback as in SetSystemNumberAndDefaultPineLength, so both methods see the
            // same selection.
            var selectionInfo = SelectedTreeNode?.SelectionInfo ?? acSystemCatalogViewModel?.SelectedTreeNode?.SelectionInfo;
            // With no new selection the system keeps its current outdoor selection info. Otherwise
            // the selection is added to the project's appliance container and the returned info is
            // used.
            ApplianceSelectionInfo outdoorSelectionInfo = selectionInfo == null ? System.OutdoorSelectionInfo : Project.ApplianceContainer.AddSelectionInfo(selectionInfo);
            if (selectionInfo != null)
            {
                // The chosen catalog is stored statically, so the next system created starts from
                // this catalog.
                SelectCatalogInfo = new VSelectionViewModel.SelectionCatalogInfo(selectionInfo.MakerUid, selectionInfo.CatalogEqTypeKey,
                    selectionInfo.CatalogIssuedDate, selectionInfo.Group?.Key, null);
            }

            // A new system is the edited object itself, so it is added as it is and becomes the
            // active system.
            if (IsCreate)
            {
                System.OutdoorSelectionInfo = outdoorSelectionInfo;
                Project.AcContainer.Systems.Add(System);
                Project.AcContainer.ActiveSystem = System;
                return;
            }

            // Editing copies values onto the project's own system, found by Uid. If that system
            // has been removed, nothing is applied.
            AcSystem target = Project.AcContainer.Systems.TryItem(System.Uid);
            if (target == null)
            {
                return;
            }
            // Renumbering happens only when the number changed, so an unchanged number leaves the
            // outdoor unit numbers as they are.
            if (target.Number != System.Number)
            {
                // 選定結果の室外機の番号も系統の番号にする（室内機は計算で系統の番号に付け替わる）
                target.Number = System.Number;
                target.SetAppInfoNumber(target.OutdoorApplianceInfoList);
            }
            // Only the listed fields are copied. Anything else edited on the copy is not written
            // back.
            target.Name = System.Name;
            target.OutdoorSelectionInfo = outdoorSelectionInfo;
            target.Correction.OutdoorPipeLength = System.Correction.OutdoorPipeLength;
            target.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio = System.OutdoorCalcCondition.IsOutdoorApplianceCapacityRatio;
            target.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin = System.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin;
            target.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax = System.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax;
            target.IndoorCalcCondition.IsSelectionSensibleHeatRatio = System.IndoorCalcCondition.IsSelectionSensibleHeatRatio;
            target.IndoorCalcCondition.SensibleHeatRatio = System.IndoorCalcCondition.SensibleHeatRatio;
            target.IndoorCalcCondition.IsSelectionFromSensibleHeating = System.IndoorCalcCondition.IsSelectionFromSensibleHeating;
            target.IndoorCalcCondition.IsMaxCapacityLimit = System.IndoorCalcCondition.IsMaxCapacityLimit;
            target.IndoorCalcCondition.MaxCapacity = System.IndoorCalcCondition.MaxCapacity;
            target.IndoorCalcCondition.IsUnitSeparate = System.IndoorCalcCondition.IsUnitSeparate;
        }
    }
}
