/*
 * Exposes WPF commands and helper methods that open modal dialogs for editing shared master data.
 * They cover outdoor and indoor conditions and room groups per version (R3 or R6), user-defined
 * indoor-unit and AC appliances, and regenerating appliance figure images. The condition and
 * room-group dialogs share one sequence: validate the work view, get the in-memory container and
 * its file path, try to lock the file, reload from the file when the lock is held, show the dialog
 * (read-only without the lock), save and rebind on OK, then release the lock. The condition
 * dialogs also publish their outcome through the static DialogResult and IsUpdateBuildingInfo
 * properties, which callers read after the Show method returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.DrawingObjects;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using static Belnedex.Seacd.ViewModel.UserEqTools;
using Microsoft.Win32;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace Belnedex.Seacd.Command
{
    /// <summary>
    /// Static holder: each command property is created once when the type initializes and is shared
    /// by every control bound to it.
    /// </summary>
    public static class MasterDataCommands
    {
        /// <summary>
        /// 屋外条件設定(R3版)へのコマンド
        /// </summary>
        public static ICommand OutdoorConditionR3 { get; } = new DelegateCommand(OutdoorConditionCanExecuteR3, OutdoorConditionExecuteR3);

        /// <summary>
        /// 屋外条件設定(R6版)へのコマンド
        /// </summary>
        public static ICommand OutdoorConditionR6 { get; } = new DelegateCommand(OutdoorConditionCanExecuteR6, OutdoorConditionExecuteR6);

        /// <summary>
        /// 屋内条件設定(R3版)へのコマンド
        /// </summary>
        public static ICommand IndoorConditionR3 { get; } = new DelegateCommand(IndoorConditionCanExecuteR3, IndoorConditionExecuteR3);

        /// <summary>
        /// 屋内条件設定(R6版)へのコマンド
        /// </summary>
        public static ICommand IndoorConditionR6 { get; } = new DelegateCommand(IndoorConditionCanExecuteR6, IndoorConditionExecuteR6);

        /// <summary>
        /// DialogResult値を取得する(true:OK,false:キャンセル)
        /// </summary>
        public static bool DialogResult { get; private set; } = false;

        /// <summary>
        /// 建物情報の更新があったか
        /// </summary>
        public static bool IsUpdateBuildingInfo { get; private set; } = false;

        #region 屋外条件・屋内条件設定

        /// <summary>
        /// 屋外条件設定(R3版)へのコマンド処理可否判定
        /// </summary>
        private static bool OutdoorConditionCanExecuteR3(object parameter)
        {
            // Returns false until master data is loaded, so the command cannot run while
            // MasterData.Current is null.
            return MasterData.Current != null;
        }

        /// <summary>
        /// 屋外条件設定(R3版)へのコマンド
        /// </summary>>
        private static void OutdoorConditionExecuteR3(object parameter)
        {
            // Passing a null project edits only the master container; no building condition
            // reaches the view model and no project is updated on OK.
            ShowOutdoorConditionView(ModelConstants.StabroNumbers.令和03年版, null);
        }

        /// <summary>
        /// 屋外条件設定(R6版)へのコマンド処理可否判定
        /// </summary>
        private static bool OutdoorConditionCanExecuteR6(object parameter)
        {
            return MasterData.Current != null;
        }

        /// <summary>
        /// 屋外条件設定(R6版)へのコマンド
        /// </summary>>
        private static void OutdoorConditionExecuteR6(object parameter)
        {
            ShowOutdoorConditionView(ModelConstants.StabroNumbers.令和06年版, null);
        }

        /// <summary>
        /// 屋外条件設定
        /// </summary>
        /// <param name="stabroNumber">スタブロ版番号</param>
        /// <param name="project">プロジェクト</param>
        public static void ShowOutdoorConditionView(ModelConstants.StabroNumbers stabroNumber, Project project)
        {
            // Runs first, before the file is locked or the container reloaded.
            WorkViewLogic.Validation();

            // The container is the object held by the current master data, so edits made in the
            // dialog change it directly. The path lies under the general master directory for the
            // given version.
            var container = MasterData.GetOutdoorConditionMasterContainer(MasterData.Current, stabroNumber);
            var path = OutdoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber);
            // A null result means the lock could not be taken, and that null is the only thing
            // that decides read-only mode below.
            var lockSet = FileLockSet.Lock(path);
            if (lockSet != null)
            {
                // The container is reloaded from the file only while the lock is held, so an
                // editable session starts from the file's current content; a read-only session
                // shows the in-memory data as it stands.
                container.RecreateMastarData(path, stabroNumber);
            }
            var isReadOnly = lockSet == null;

            var dialog = GetOutdoorConditionView(stabroNumber, isReadOnly);
            // With no project, null is passed in place of the building's outdoor condition.
            var viewModel = new OutdoorConditionViewModel(stabroNumber, container, project?.BuildingInfo.OutdoorCondition);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;

            // ShowDialog returns a nullable bool; a null result is treated as cancel.
            // IsUpdateBuildingInfo is copied on OK and on cancel alike.
            DialogResult = dialog.ShowDialog() ?? false;
            IsUpdateBuildingInfo = viewModel.IsUpdateBuildingInfo;
            // Saving, project update and main-view rebinding happen only when the dialog closed
            // with OK.
            if (dialog.DialogResult == true)
            {
                container.SaveUserJson(path);
                project?.Update();
                WorkViewLogic.ResetMainViewBind();
            }

            // The lock is released only after the dialog has closed and any save has finished; a
            // read-only session has no lock to release.
            lockSet?.Unlock();
        }

        /// <summary>
        /// スタブロ番号に対応した屋外条件設定画面を取得する
        /// </summary>
        /// <param name="stabroNumber">スタブロの版番号</param>
        /// <param name="isReadOnly">編集不可か</param>
        /// <returns>スタブロ番号ごとの屋外条件画面</returns>
        private static Window GetOutdoorConditionView(ModelConstants.StabroNumbers stabroNumber, bool isReadOnly)
        {
            // Picks the window class by version; any value other than R3 falls back to the R6
            // view.
            return stabroNumber switch{
                ModelConstants.StabroNumbers.令和03年版 => new Seacd.View.OutdoorConditionViewR03(isReadOnly),
                ModelConstants.StabroNumbers.令和06年版 => new Seacd.View.OutdoorConditionViewR06(isReadOnly),
                _ => new Seacd.View.OutdoorConditionViewR06(isReadOnly)
            };
        }

        /// <summary>
        /// 屋内条件設定(R3版)へのコマンド処理可否判定
        /// </summary>
        private static bool IndoorConditionCanExecuteR3(object parameter)
        {
            return MasterData.Current != null;
        }

        /// <summary>
        /// 屋内条件設定(R3版)へのコマンド
        /// </summary>>
        private static void IndoorConditionExecuteR3(object parameter)
        {
            // Same as the outdoor flow, but for indoor conditions and with no project attached.
            ShowIndoorConditionView(ModelConstants.StabroNumbers.令和03年版, null);
        }

        /// <summary>
        /// 屋内条件設定(R6版)へのコマンド処理可否判定
        /// </summary>
        private static bool IndoorConditionCanExecuteR6(object parameter)
        {
            return MasterData.Current != null;
        }

        /// <summary>
        /// 屋内条件設定(R6版)へのコマンド
        /// </summary>>
        private static void IndoorConditionExecuteR6(object parameter)
        {
            ShowIndoorConditionView(ModelConstants.StabroNumbers.令和06年版, null);
        }

        /// <summary>
        /// 屋内条件設定
        /// </summary>
        /// <param name="stabroNumber">スタブロ版番号</param>
        /// <param name="project">プロジェクト</param>
        public static void ShowIndoorConditionView(ModelConstants.StabroNumbers stabroNumber, Project project)
        {
            WorkViewLogic.Validation();

            // Indoor conditions go through the same lock, reload, dialog, save and unlock sequence
            // as ShowOutdoorConditionView.
            var container = MasterData.GetIndoorConditionMasterContainer(MasterData.Current, stabroNumber);
            var path = IndoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber);
            var lockSet = FileLockSet.Lock(path);
            if (lockSet != null)
            {
                container.RecreateMastarData(path, stabroNumber);
            }
            var isReadOnly = lockSet == null;

            // One indoor window class serves both versions; the version reaches only the view
            // model.
            var dialog = new IndoorConditionView(isReadOnly);
            var viewModel = new IndoorConditionViewModel(stabroNumber, container, project?.BuildingInfo.IndoorCondition);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;

            DialogResult = dialog.ShowDialog() ?? false;
            IsUpdateBuildingInfo = viewModel.IsUpdateBuildingInfo;
            // As in the outdoor flow, the user JSON is written back to the locked path only on OK.
            if (dialog.DialogResult == true)
            {
                container.SaveUserJson(path);
                project?.Update();
                WorkViewLogic.ResetMainViewBind();
            }

            lockSet?.Unlock();
        }

    #endregion


        /// <summary>
        /// 機器姿図更新へのコマンド
        /// </summary>
        public static ICommand UpdateFigureImages { get; } = new DelegateCommand(() => false, UpdateFigureImagesExecute);

        /// <summary>
        /// 機器姿図更新へのコマンド処理
        /// </summary>
        private static void UpdateFigureImagesExecute()
        {
            // Nothing happens unless the user answers Yes.
            if (MessageBox.Show("機器姿図を更新しますか?", " 機器姿図の更新", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                // The previous override cursor is kept so it can be restored once all images are
                // written.
                var oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // One SdoRoot serves as the parent for every DXF page converted in this run.
                var page = new SdoRoot();
                // Flattens the entities of every maker into one sequence, so every appliance
                // figure in the master data is processed.
                var entities = MasterData.Current.EqData.MakerContainer.Items.SelectMany(item => item.Entities);
                foreach (var entity in entities)
                {
                    foreach (var figure in entity.ApplianceFigures)
                    {
                        // R6版を優先して作成する。R6版がなければR3版を使用する
                        var dxfFilePath = figure.GetDxfFilePathV() ?? figure.GetDxfFilePathAC();

                        var sheetPage = DxfConverter.CreateDxfShapePage(dxfFilePath, page);
                        // All shapes of the page are gathered into one group so the whole figure
                        // is rendered as a single bitmap.
                        var group = sheetPage.Shapes.AddGroup(new SdoShapeList(sheetPage.Shapes), -1);
                        // Renders the group into a 64 by 64 bitmap on a transparent background.
                        var bitmap = DxfConverter.CreateBitmap(group, 64, 64, Color.Transparent);
                        // Writes the PNG to the figure's image path, replacing any image already
                        // there.
                        bitmap.Save(figure.GetImageFilePath(), System.Drawing.Imaging.ImageFormat.Png);
                    }
                }

                // Restores the cursor that was active before the update.
                Mouse.OverrideCursor = oldCursor;
            }
        }

        #region ユーザー設定の室内ユニット機器

        /// <summary>
        /// ユーザー設定の室内ユニット機器選定を追加のコマンド
        /// </summary>
        public static ICommand UserVApplianceView { get; } = new DelegateCommand(() => true, UserVApplianceViewExecute);

        /// <summary>
        /// 室内ユニット機器選定を追加
        /// </summary>
        public static void UserVApplianceViewExecute()
        {
            // Called with no arguments, so the dialog opens with no existing appliance info or
            // specs.
            ShowUserVApplianceDialogView();
        }

        /// <summary>
        ///  ユーザー設定の室内ユニット機器選定を追加
        /// </summary>
        public static void ShowUserVApplianceDialogView(ApplianceInfo applianceInfo = null, IList<ApplianceSpec> applianceSpecs = null)
        {
            // Unlike the condition dialogs, no file lock is taken here; the user appliance dialogs
            // open editable.
            WorkViewLogic.Validation();

            var dialog = new Seacd.View.UserVApplianceView();
            var viewModel = new UserVApplianceViewModel(applianceInfo, applianceSpecs);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;

            // The nullable return value is ignored; the dialog's own DialogResult is checked next.
            // The static DialogResult property is not changed here.
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                if (Project.Current != null)
                {
                    // Marks the open project's view cache as having changed user indoor-unit data;
                    // the step is skipped when no project is open.
                    Project.Current.ViewCache.UserVUpdated = true;
                }
                // Runs on OK even when no project is open.
                WorkViewLogic.ResetMainViewBind();
            }
        }

        #endregion

        #region ユーザー設定のAC機器

        /// <summary>
        /// ユーザー設定のAC室外ユニット機器選定を追加のコマンド
        /// </summary>
        public static ICommand UserAcMultiApplianceView { get; } = new DelegateCommand(() => true, UserAcMultiApplianceViewExecute);

        /// <summary>
        /// ユーザー設定の室内ユニット機器選定を追加
        /// </summary>
        public static void UserAcMultiApplianceViewExecute()
        {
            // Uses the defaults: the outdoor side is the one being edited and no existing
            // appliance is passed.
            ShowUserAcMultiApplianceDialogView();
        }

        /// <summary>
        ///  ユーザー設定の室内ユニット機器選定を追加
        /// </summary>
        public static void ShowUserAcMultiApplianceDialogView(bool isAcOutdoorAppliance = true, ApplianceInfo applianceInfo = null, IList<ApplianceSpec> applianceSpecs = null)
        {
            WorkViewLogic.Validation();

            // The parent view model is passed to both child view models so each side can reach it.
            var acViewModel = new UserAcMultiViewModel();
            var dialog = new Seacd.View.UserAcMultiView(isAcOutdoorAppliance)
                         {
                             DataContext = acViewModel,
                             Owner = MainView.Current
                         };
            // The flag decides which side receives the given appliance info and specs; the other
            // side starts with nulls. Example: editing an indoor unit passes false, so the outdoor
            // view model gets nulls and the indoor one gets the data.
            if (isAcOutdoorAppliance)
            {
                acViewModel.OutdoorVM = new UserAcMultiApplianceViewModel(acViewModel, isAcOutdoorAppliance: true, applianceInfo, applianceSpecs);
                dialog.outdoor.DataContext = acViewModel.OutdoorVM;

                acViewModel.IndoorVM = new UserAcMultiApplianceViewModel(acViewModel, isAcOutdoorAppliance: false, null, null);
                dialog.indoor.DataContext = acViewModel.IndoorVM;
            } else {
                acViewModel.OutdoorVM = new UserAcMultiApplianceViewModel(acViewModel, isAcOutdoorAppliance: true, null, null);
                dialog.outdoor.DataContext = acViewModel.OutdoorVM;

                acViewModel.IndoorVM = new UserAcMultiApplianceViewModel(acViewModel, isAcOutdoorAppliance: false, applianceInfo, applianceSpecs);
                dialog.indoor.DataContext = acViewModel.IndoorVM;
            }

            // When an existing appliance is edited, both sides set their equipment type from the
            // same SelectionInfo.
            if(applianceInfo != null)
            {
                acViewModel.OutdoorVM.SettingEqType(applianceInfo.SelectionInfo);
                acViewModel.IndoorVM.SettingEqType(applianceInfo.SelectionInfo);
            }

            // Called only after both child view models are created and set as the data contexts of
            // the outdoor and indoor parts.
            dialog.SetChildControls();

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                if (Project.Current != null)
                {
                    // Sets the same UserAcUpdated flag as the package dialog, so either AC dialog
                    // marks the project's AC data as changed.
                    Project.Current.ViewCache.UserAcUpdated = true;
                }
                WorkViewLogic.ResetMainViewBind();
            }
        }

        /// <summary>
        /// ユーザー設定のAC室外ユニット機器選定を追加のコマンド
        /// </summary>
        public static ICommand UserAcPackageApplianceView { get; } = new DelegateCommand(() => true, UserAcPackageApplianceViewExecute);

        /// <summary>
        /// ユーザー設定のAC室外ユニット機器選定を追加
        /// </summary>
        public static void UserAcPackageApplianceViewExecute()
        {
            // Uses the defaults, so the dialog starts with no outdoor or indoor appliance and no
            // package set data.
            ShowUserAcPackageApplianceDialogView();
        }

        /// <summary>
        /// ユーザー設定のAC室外ユニット機器選定を追加
        /// </summary>
        public static void ShowUserAcPackageApplianceDialogView(
            ApplianceInfo outdoorApplianceInfo = null,
            ApplianceInfo indoorApplianceInfo = null,
            IList<AcPackageSetData> acPackageSetDatas = null)
        {
            // Like the multi dialog, this takes no file lock and leaves the static DialogResult
            // unchanged.
            WorkViewLogic.Validation();
            
            var dialog = new Seacd.View.UserAcPackageApplianceView();
            // A single view model receives both appliance infos and the package set data; any of
            // them may be null.
            var viewModel = new UserAcPackageApplianceViewModel(outdoorApplianceInfo, indoorApplianceInfo, acPackageSetDatas);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                if (Project.Current != null)
                {
                    // Sets the project's UserAcUpdated flag on OK; skipped when no project is
                    // open.
                    Project.Current.ViewCache.UserAcUpdated = true;
                }
                WorkViewLogic.ResetMainViewBind();
            }
        }
        #endregion

        /// <summary>
        /// ユーザー設定の室内ユニット機器を追加するコマンド
        /// </summary>
        public static ICommand AddUserVAppliance { get; } = new RoutedCommand("AddUserVAppliance", typeof(MasterDataCommands));

        /// <summary>
        /// ユーザー設定のAC機器を追加するコマンド
        /// </summary>
        public static ICommand AddUserAcAppliance { get; } = new RoutedCommand("AddUserAcAppliance", typeof(MasterDataCommands));

        /// <summary>把握する室群情報の編集(R3版)のコマンド
        /// </summary>
        public static ICommand MasterDataRoomGroupR3 { get; } = new DelegateCommand(MasterDataRoomGroupR3CanExecute, MasterDataRoomGroupR3Execute);

        /// <summary>把握する室群情報の編集(R6版)のコマンド
        /// </summary>
        public static ICommand MasterDataRoomGroupR6 { get; } = new DelegateCommand(MasterDataRoomGroupR6CanExecute, MasterDataRoomGroupR6Execute);

        #region 把握する室群情報の編集

        /// <summary>把握する室群情報の編集(R3版)のコマンド処理可否判定
        /// </summary>
        private static bool MasterDataRoomGroupR3CanExecute(object parameter)
        {
            // Same rule as the condition commands: the command can run only while master data is
            // loaded.
            return MasterData.Current != null;
        }

        /// <summary>把握する室群情報の編集(R3版)のコマンド処理
        /// </summary>
        private static void MasterDataRoomGroupR3Execute(object parameter)
        {
            ShowMasterDataRoomGroupView(ModelConstants.StabroNumbers.令和03年版);
        }

        /// <summary>把握する室群情報の編集(R6版)のコマンド処理可否判定
        /// </summary>
        private static bool MasterDataRoomGroupR6CanExecute(object parameter)
        {
            return MasterData.Current != null;
        }

        /// <summary>把握する室群情報の編集(R6版)のコマンド処理
        /// </summary>
        private static void MasterDataRoomGroupR6Execute(object parameter)
        {
            ShowMasterDataRoomGroupView(ModelConstants.StabroNumbers.令和06年版);
        }

        /// <summary>
        /// 把握する室群情報の編集
        /// </summary>
        private static void ShowMasterDataRoomGroupView(ModelConstants.StabroNumbers stabroNumber)
        {
            // Room groups follow the condition-dialog sequence but load and save through
            // RoomGroupContainer instead of RecreateMastarData and SaveUserJson.
            WorkViewLogic.Validation();

            var master = MasterData.Current;
            var container = MasterData.GetRoomGroupContainer(master, stabroNumber);
            var path = RoomGroupContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber);
            // As in the condition dialogs, the room group data is reloaded from the file after the
            // lock is taken, so edits start from what another session saved.
            var lockSet = FileLockSet.Lock(path);
            if (lockSet != null)
            {
                // Only the Items collection is replaced with the freshly loaded one; the container
                // object and its other state stay in place.
                container.Items = RoomGroupContainer.LoadData(path).Items;
            }
            // Without the lock the dialog opens read-only on the items already in memory.
            var isReadOnly = lockSet == null;

            // The window receives the read-only flag directly, as in the condition dialogs.
            var dialog = new Seacd.View.RoomGroupView(isReadOnly);
            // The second argument is passed as null here: the groups are the master data's.
            var viewModel = new RoomGroupViewModel(MasterData.Current, null, container, isMasterData:true, stabroNumber);
            dialog.DataContext = viewModel;
            dialog.Owner = MainView.Current;

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                // Saved only on OK. No project is updated here, and neither static result property
                // is set by this dialog.
                container.SaveData(path);
                WorkViewLogic.ResetMainViewBind();
            }

            // Released after the dialog closes and any save is done; a read-only session has no
            // lock to release.
            lockSet?.Unlock();
        }
        #endregion
    }
}
