/*
 * Opens the drawing application's settings, selection and editing dialogs and writes what they
 * return into Project.Current, exposing each entry point as a static ICommand. Most execute
 * methods first call WorkViewLogic.Validation. They then build a view, set its DataContext to a
 * fresh view model and its Owner, and show it modally; the two ventilation tables are instead
 * shown modeless and reused from the project's dialog cache. Project edits are bracketed by a
 * DoRecordServer record, opened either before the dialog (and cancelled on a non-OK result) or
 * only after OK. Inside the record Project.Current.Update runs before EndRecord, and many paths
 * finish with WorkViewLogic.ResetMainViewBind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace Belnedex.Seacd.Command
{
    /// <summary>
    /// Holds two kinds of commands. DelegateCommand instances point at the private
    /// CanExecute/Execute pairs defined here. RoutedCommand instances carry no logic of their own:
    /// in WPF they run whatever CommandBinding catches them on the element tree. The public Show...
    /// methods serve those bindings and other callers.
    /// </summary>
    public static class ViewCommands
    {
        #region 基本図面の各種設定

        /// <summary>
        /// 設計基準表のダイアログを表示
        /// </summary>
        private static void ShowDesignStandardExecute() =>
            ShowDesignStandardView(Project.Current, true);

        /// <summary>
        /// 設計基準表のダイアログを表示
        /// </summary>
        /// <param name="isReadOnly">読み取り専用かどうか</param>
        /// <returns>編集後設計基準</returns>
        public static Project ShowDesignStandardView(Project project, bool isReadOnly)
        {
            // Unlike most dialogs here, Validation is not called first. The isReadOnly flag goes
            // to the view model, so the same dialog serves both viewing and editing.
            var design = new DesignStandardView(false);
            var viewModel = new DesignStandardViewModel(project, isReadOnly, ModelConstants.StabroNumbers.None);
            design.DataContext = viewModel;
            design.Owner = MainView.Current;
            design.ShowDialog();
            // On OK the view model's Project is returned, which may be a different object from the
            // one passed in. On any other result the argument comes back unchanged, so callers can
            // always assign the return value.
            if (design.DialogResult == true)
            {
                project = viewModel.Project;
            }
            return project;
        }

        /// <summary>
        /// Dialog title handed to AppTableReamkEdit by the ventilation remark command.
        /// </summary>
        public const string VAppTableReamkDialogTitle = "換気機器表の特記事項";

        /// <summary>
        /// Dialog title handed to AppTableReamkEdit by the air-conditioning remark command.
        /// </summary>
        public const string AcAppTableReamkDialogTitle = "空調機器表の特記事項";

        /// <summary>
        /// 階を編集できるかどうか
        /// </summary>
        /// <returns></returns>
        private static bool CanFloorEdit() => WorkViewCommands.IsFloorItemExist();

        /// <summary>
        /// 階の情報をダイアログで編集する
        /// </summary>
        private static void FloorEditExecute()
        {
            // 階の編集をする前に、平面図の変更を確定
            WorkViewLogic.Validation();

            // The command is only enabled when WorkViewCommands.IsFloorItemExist returns true (see
            // CanFloorEdit).
            var view = new FloorEditView();
            var viewModel = new FloorEditViewModel(Project.Current);
            view.DataContext = viewModel;
            view.Owner = MainView.Current;

            // The record is opened before ShowDialog, so changes made to Project.Current while the
            // dialog is open fall inside it. Opening it after the dialog closed would leave those
            // changes out of the record.
            DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("階の編集: 編集");
            view.ShowDialog();

            // OK keeps the changes: Update must run before EndRecord so the recalculated state is
            // part of the record. Any other result, including closing the window, cancels the
            // record.
            if (view.DialogResult == true)
            {
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                // Rebinding comes after the record is closed, so the main view shows the committed
                // project.
                WorkViewLogic.ResetMainViewBind();
            }
            else
            {
                // The false argument differs from AcUnitFactorExecute, which passes true and then
                // recalculates.
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }
        }

        #endregion

        #region 換気機器図の各種設定

        #region 基準登録

        /// <summary>
        /// ダクトサイズの基準登録ダイアログを表示。
        /// </summary>
        private static void VentilationStandardViewExecute()
        {
            // Runs before the cached window is looked up, so the table opens on confirmed data
            // even when an existing window is only being restored.
            WorkViewLogic.Validation();

            // The first cached VentilationStandardView is reused when one exists. Only when none
            // is cached is a new one created and owned by the main window.
            var window = Project.Current.ViewCache.DialogCaches.FirstOrDefault(item => item is VentilationStandardView);
            if (window == null)
            {
                window = new VentilationStandardView();
                window.Owner = MainView.Current;
            }

            // A minimized window is restored instead of shown again. Otherwise Show is used, not
            // ShowDialog, so the table stays open next to the main window.
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            else
            {
                window.Show();
            }

            // Activate brings the window to the front in both branches, including when it was
            // already visible behind other windows.
            window.Activate();
            // Rebinding runs as soon as the modeless window is up, without waiting for it to
            // close.
            WorkViewLogic.ResetMainViewBind();
        }

        #endregion

        #region 必要換気量集計表

        /// <summary>
        /// 必要換気量集計表ダイアログを表示
        /// </summary>
        private static void VentilationCountViewExecute()
        {
            // Same reuse pattern as VentilationStandardViewExecute, except that a new window
            // receives Project.Current in its constructor.
            WorkViewLogic.Validation();

            // Finds the first cached VentilationCountView. A window found here keeps the project
            // it was built with.
            var window = Project.Current.ViewCache.DialogCaches.FirstOrDefault(
                item => item is VentilationCountView);
            if (window == null)
            {
                window = new VentilationCountView(Project.Current);
                window.Owner = MainView.Current;
            }

            // Restore when minimized, otherwise Show modeless; either way the window is then
            // activated.
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            else
            {
                window.Show();
            }

            window.Activate();
            WorkViewLogic.ResetMainViewBind();
        }

        #endregion

        #region 機器表の特記事項の入力

        /// <summary>
        /// Reads the three ventilation remark texts as the dialog's initial values and passes a
        /// setter that writes them back. The recording, update and rebinding happen in
        /// AppTableReamkEdit.
        /// </summary>
        private static void VAppTableRemarkEditExecute()
        {
            WorkViewLogic.Validation();

            string remarkLeft = Project.Current.Properties.VAppTableRemarkLeft;
            string remarkCenter = Project.Current.Properties.VAppTableRemarkCenter;
            string remarkRight = Project.Current.Properties.VAppTableRemarkRight;

            // The lambda reads Project.Current when it is invoked, not when it is created, so it
            // writes to whatever project is current after the dialog closes.
            Action<string, string, string> remarkSet = (left, center, right) =>
            {
                Project.Current.Properties.VAppTableRemarkLeft = left;
                Project.Current.Properties.VAppTableRemarkCenter = center;
                Project.Current.Properties.VAppTableRemarkRight = right;
            };

            // The non-null record name means the write-back is recorded and followed by
            // Project.Current.Update.
            AppTableReamkEdit(VAppTableReamkDialogTitle,
                remarkLeft, remarkCenter, remarkRight, remarkSet, "換気機器表: 特記事項");
        }

        /// <summary>
        /// Mirror of VAppTableRemarkEditExecute for the air-conditioning table: same flow,
        /// different properties, title and record name.
        /// </summary>
        private static void AcAppTableRemarkEditExecute()
        {
            WorkViewLogic.Validation();

            string remarkLeft = Project.Current.Properties.AcAppTableRemarkLeft;
            string remarkCenter = Project.Current.Properties.AcAppTableRemarkCenter;
            string remarkRight = Project.Current.Properties.AcAppTableRemarkRight;

            // Writes all three air-conditioning remark fields together, so left, center and right
            // are always updated as a set.
            Action<string, string, string> remarkSet = (left, center, right) =>
            {
                Project.Current.Properties.AcAppTableRemarkLeft = left;
                Project.Current.Properties.AcAppTableRemarkCenter = center;
                Project.Current.Properties.AcAppTableRemarkRight = right;
            };

            // Uses its own record name so undo history can tell the two tables apart.
            AppTableReamkEdit(AcAppTableReamkDialogTitle,
                remarkLeft, remarkCenter, remarkRight, remarkSet, "空調機器表: 特記事項");
        }

        /// <summary>
        /// Shared remark editor. The dialog only edits copies held by AppTableRemarkViewModel, and
        /// nothing reaches the project until OK, when remarkSet receives the edited texts. A null
        /// functionConstant applies the texts without opening a record or calling Update. A
        /// non-null one is used as the record name. Cancelling leaves the project untouched and
        /// skips rebinding.
        /// </summary>
        public static void AppTableReamkEdit(string title, string remarkLeft, string remarkCenter, string remarkRight,
            Action<string, string, string> remarkSet, string functionConstant)
        {
            AppTableRemarkView view = new AppTableRemarkView();
            AppTableRemarkViewModel viewModel = new AppTableRemarkViewModel(remarkLeft, remarkCenter, remarkRight);
            view.Title = title;
            view.DataContext = viewModel;
            view.Owner = MainView.Current;
            view.ShowDialog();
            // The record opens only after OK because the dialog has not touched the project.
            // Cancel therefore needs no CancelRecord.
            if (view.DialogResult == true)
            {
                // どうりゅ録を作成
                if (functionConstant != null)
                {
                    DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord(functionConstant);
                    remarkSet.Invoke(viewModel.RemarkLeft, viewModel.RemarkCenter, viewModel.RemarkRight);
                    // Update sits between the setter and EndRecord so any recalculation caused by
                    // the new remarks falls inside the same record.
                    Project.Current.Update();
                    Project.Current.DoRecordServer.EndRecord(doRecorder);
                }
                else
                {
                    remarkSet.Invoke(viewModel.RemarkLeft, viewModel.RemarkCenter, viewModel.RemarkRight);
                }

                // Rebinding runs in both the recorded and unrecorded paths.
                WorkViewLogic.ResetMainViewBind();
            }
        }

        #endregion
        #region 機器表

        #region 換気機器選定

        /// <summary>
        /// 換気機器選定ダイアログを表示
        /// 変更することになっていたら、入力した内容で機器情報を変更
        /// </summary>
        /// <param name="vApplianceInfo">対象機器</param>
        /// <returns>OKボタン押下の場合にTrueを返す</returns>
        public static bool ShowVSelectionDialogView(VSelectionViewModel.VApplianceInfo vApplianceInfo)
        {
            // No Validation here. The main view model, the result list and the PQ curve view model
            // are each built separately and bound to their nested views by hand.
            VSelectionViewModel viewModel = new VSelectionViewModel(Project.Current, vApplianceInfo);
            VSelectionView view = new VSelectionView();
            view.DataContext = viewModel;
            view.Owner = MainView.Current;

            // The result list view model must exist before the catalog and model-number
            // DataContexts are set below, because those child view models are read from it.
            viewModel.VSelectionResultListViewModel = new VSelectionResultListViewModel(Project.Current, vApplianceInfo);
            view.vSelectionResultListView.DataContext = viewModel.VSelectionResultListViewModel;

            viewModel.VPqCurveViewModel = new VPqCurveViewModel(vApplianceInfo.VSystem);
            view.vPqCurveView.DataContext = viewModel.VPqCurveViewModel;

            view.vSelectionResultListView.vSelectionCatalogView.DataContext = viewModel.VSelectionResultListViewModel.VSelectionCatalogViewModel;
            view.vSelectionResultListView.vSelectionModelNumberView.DataContext = viewModel.VSelectionResultListViewModel.VSelectionModelNumberViewModel;

            // Order matters: the result list's child controls are set up, then its spec items are
            // initialised, and only then does the outer view set up its own children, just before
            // the dialog opens.
            view.vSelectionResultListView.SetChildControls();
            viewModel.VSelectionResultListViewModel.InitializeSpecItem();

            view.SetChildControls();
            view.ShowDialog();

            // The record is opened only after OK, so a cancelled selection leaves no record and
            // needs no CancelRecord.
            if (view.DialogResult == true)
            {
                DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("換気機器選定: 機器変更");
                TreeNodeBase selectedNode = null;
                // The inner result list's tab picks the source: 0 takes the catalog tree's
                // selected node, 1 the model-number tree's. Any other index leaves selectedNode
                // null when it is passed to UpdateVAppInfo.
                switch (viewModel.VSelectionResultListViewModel.SelectedTabIndex)
                {
                    case 0:
                        selectedNode = viewModel.VSelectionResultListViewModel.VSelectionCatalogViewModel.SelectedTreeNode;
                        break;
                    case 1:
                        selectedNode = viewModel.VSelectionResultListViewModel.VSelectionModelNumberViewModel.SelectedTreeNode;
                        break;
                }
                // Stores the outer view model's tab index, not the inner result-list index used by
                // the switch above.
                vApplianceInfo.VSystem.LatestSelectionViewIndex = viewModel.SelectedTabIndex;
                VSelectionViewModel.UpdateVAppInfo(Project.Current, vApplianceInfo, selectedNode, viewModel.VSelectionResultListViewModel.SelectedSpecItem);

                // The PQ curve is saved inside the same record as the appliance update, so both
                // are undone together.
                viewModel.VPqCurveViewModel.Save();

                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                // Unlike most success paths here, ResetMainViewBind is not called.
                return true;
            }

            return false;
        }

        #endregion 換気機器選定

        #region 換気機器の給排気先設定ダイアログ

        /// <summary>
        /// 換気機器の給排気先設定ダイアログ表示
        /// </summary>
        /// <param name="node">エアフローノード</param>
        public static void ShowVAirflowAppSettingDialogView(VAirflowNode node)
        {
            // A null node returns silently without showing anything.
            if (node == null)
            {
                return;
            }
            // The node's GarariUid must be in the VContainer's Gararis. A null GarariUid is looked
            // up as its type's default value. When the lookup fails, a warning is shown and no
            // dialog opens.
            if (!Project.Current.VContainer.Gararis.Contains(node.GarariUid.GetValueOrDefault()))
            {
                MessageBox.Show("ガラリノードを読み取れません。ガラリノードを再作成してください。",
                    "エアフロー", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // No record is opened and DialogResult is not read here, so whatever the dialog
            // changes is handled by its view model.
            VAirflowAppSettingView view = new VAirflowAppSettingView();
            VAirflowAppSettingViewModel viewModel = new VAirflowAppSettingViewModel(Project.Current, node);
            view.DataContext = viewModel;
            view.Owner = MainView.Current;
            view.ShowDialog();
        }

        #endregion 換気機器の給排気先設定ダイアログ

        #region 部材編集

        /// <summary>
        /// 部材の情報をダイアログで編集する
        /// </summary>
        private static void VDuctElementEditExecute()
        {
            // Same record-around-dialog pattern as FloorEditExecute: the record opens before
            // ShowDialog, OK updates and ends it, and any other result cancels it.
            WorkViewLogic.Validation();

            VDuctElementEditView view = new VDuctElementEditView();
            VDuctElementEditViewModel viewModel = new VDuctElementEditViewModel(Project.Current);
            view.DataContext = viewModel;
            view.Owner = MainView.Current;

            DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("部材編集: 編集");
            view.ShowDialog();
            if (view.DialogResult == true)
            {
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                WorkViewLogic.ResetMainViewBind();
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }
        }

        #endregion 部材編集

        #endregion 機器表

        #endregion 換気機器図の各種設定

        #region 空調図

        #region 系統ダイアログ

        /// <summary>
        /// 空調機器選定ダイアログを表示
        /// 作成するボタンを押したら新規系統にしてOK（プロジェクトへ設定はCloseで行わないでここでしている）
        /// 変更するボタンを押したら選択系統にしてOK（プロジェクトへ設定は同上）
        /// 削除するボタンを押したら選択系統に削除扱いにして、ダイアログ閉じてNG（プロジェクトへ設定はCloseで行っている）
        /// </summary>
        /// <param name="acSystem">対象となる空調系統</param>
        /// <param name="isCreate">作成かどうか（編集ならfalse）</param>
        /// <returns>OKボタン押下の場合はTrue、削除で閉じる場合はFalseを返す</returns>
        public static bool ShowAcSystemView(AcSystem acSystem, bool isCreate)
        {
            // コピーの間はどうりゅ録への記録を止める
            Project.PauseRecord();

            // 引数のオブジェクトで参照を切るためディープコピー
            var system = acSystem.DeepClone<AcSystem>();

            // Recording resumes straight after the clone, so only the clone's construction is
            // excluded and the dialog's own work is still recorded normally.
            Project.ResumeRecord();

            // On create, the outdoor selection info is taken from the last system that has one.
            // The capacity-ratio bounds and indoor options are then set from AppConfig. If no
            // system has outdoor selection info, none of these defaults are applied and the clone
            // keeps its own values.
            if (isCreate)
            {
                // 室外機の選定情報がある最後の系統を探す
                var copySystem = Project.Current.AcContainer.Systems.LastOrDefault(item => item.OutdoorSelectionInfo != null);
                if (copySystem != null)
                {
                    // 室外機の選定情報を引っ張ってくる
                    system.OutdoorSelectionInfo = copySystem.OutdoorSelectionInfo;

                    // 室外機の容量比の既定値を設定から読み込む
                    string outdoorApplianceCapacityRatioMin = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMin");
                    // The config value is stored as a string and converted with ToNullableDecimal.
                    system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMin = outdoorApplianceCapacityRatioMin.ToNullableDecimal();
                    string outdoorApplianceCapacityRatioMax = AppConfig.Current.GetValue("DefaultOutdoorApplianceCapacityRatioMax");
                    system.OutdoorCalcCondition.OutdoorApplianceCapacityRatioMax = outdoorApplianceCapacityRatioMax.ToNullableDecimal();

                    // 室内機の能力選定設定を設定から読み込む
                    system.IndoorCalcCondition.IsUnitSeparate = AppConfig.Current.GetValue("IsAcIndoorUnitSeparate", false);
                    system.IndoorCalcCondition.IsMaxCapacityLimit = AppConfig.Current.GetValue("IsAcIndoorMaxCapacityLimit", true);
                }
            }

            AcSystemView view = new AcSystemView();
            // The view model and both child view models all receive the cloned system, not
            // acSystem. Edits in any tab therefore stay off the project until SetValueToProject.
            AcSystemViewModel viewModel = new AcSystemViewModel(Project.Current, system, isCreate);

            view.Title = isCreate ? "空調系統の新規作成" : "空調系統のプロパティ";
            view.DataContext = viewModel;
            view.Owner = MainView.Current;

            // The catalog and model-number view models are created and bound before
            // SetChildControls, which needs both DataContexts in place.
            viewModel.AcSystemCatalogViewModel = new AcSystemCatalogViewModel(Project.Current, system, isCreate);
            view.acSystemCatalogView.DataContext = viewModel.AcSystemCatalogViewModel;

            viewModel.AcSystemModelNumberViewModel = new AcSystemModelNumberViewModel(Project.Current, system, isCreate);
            view.acSystemModelNumberView.DataContext = viewModel.AcSystemModelNumberViewModel;
            view.SetChildControls();

            view.ShowDialog();

            // Only OK reaches the project. The record is opened after the dialog closes, so every
            // project change made by SetValueToProject and Update lands in one record named for
            // create or edit.
            if (view.DialogResult == true)
            {
                // 空調系統のダイアログでOKしたらどうりゅ録作成して変更処理
                string doRecordAcAppChange = isCreate ? "空調機器選定: 系統の新規作成" : "空調機器選定: 系統の編集";
                DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord(doRecordAcAppChange);

                viewModel.SetValueToProject();

                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                return true;
            }

            // Any non-OK close returns false, including the delete path described in the summary.
            return false;
        }

        #endregion 系統ダイアログ

        #region 機器変更ダイアログ

        /// <summary>
        /// 空調機器図の機器変更ダイアログを表示
        /// 選択肢を操作すると値が反映されプレビューが変化する
        /// 変更するボタンを押した時にプロパティが更新される
        /// </summary>
        /// <param name="mainApplianceInfo">対象となる機器情報</param>
        /// <param name="subApplianceInfo"></param>
        /// <param name="modelNumber"></param>
        public static void ShowAcAppChangeView(ApplianceInfo mainApplianceInfo, ApplianceInfo subApplianceInfo, string modelNumber)
        {
            // Receives the main and sub appliance plus a model number and records the change under
            // a single fixed name. Like FloorEditExecute, the record is opened before the dialog
            // so live edits are captured, and it is cancelled on any non-OK result.
            AcAppChangeView view = new AcAppChangeView();
            AcAppChangeViewModel viewModel = new AcAppChangeViewModel(mainApplianceInfo, subApplianceInfo, modelNumber);
            view.DataContext = viewModel;
            view.Owner = MainView.Current;

            DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("空調機器選定: 機器変更");
            view.ShowDialog();
            if (view.DialogResult == true)
            {
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                WorkViewLogic.ResetMainViewBind();
            }
            else
            {
                Project.Current.DoRecordServer.CancelRecord(doRecorder, false);
            }
        }

        #endregion 機器変更ダイアログ

        #region 設定ダイアログ
        #region 機器表オプション

        /// <summary>
        /// 機器表オプションのダイアログを表示
        /// </summary>
        private static bool AppTableOptionCanExecute(object parameter) => Project.IsCurrent;

        /// <summary>
        /// 機器表オプションのダイアログを表示
        /// </summary>
        private static void AppTableOptionExecute(object parameter)
        {
            // The master file path is fixed under GeneralMasterDirPath. The container is refreshed
            // from it before the lock is tried, so the dialog sees the latest saved custom tables.
            WorkViewLogic.Validation();

            string filePath = Path.Combine(Root.Current.GeneralMasterDirPath, "AppTableCustom2.json");
            MasterData.Current.ApplianceTableCustomContainer.UpdateUserJson(filePath);
            // isUser is true exactly when Lock returned null. Only when a lock object came back
            // (isUser false) is the edited master container written back to the file after OK.
            FileLockSet fileLockSet = FileLockSet.Lock(filePath);
            bool isUser = fileLockSet == null;

            var view = new AppTableOptionView();
            // The dialog gets deep clones of the master container and of the project's custom
            // table. Edits therefore stay isolated until OK, and cancel leaves both sources
            // untouched.
            var model = new AppTableOptionViewModel(
                isUser,
                MasterData.Current.ApplianceTableCustomContainer.DeepClone<ApplianceTableCustomContainer>(),
                Project.Current.ApplianceTableCustom.DeepClone<ApplianceTableCustom>());
            view.DataContext = model;
            // The owner is the window that contains the command parameter, not MainView.Current,
            // so the dialog is parented to wherever the command was invoked.
            view.Owner = Window.GetWindow(parameter as DependencyObject);
            view.ShowDialog();

            if (view.DialogResult == true)
            {
                var proj = Project.Current;
                DoRecorder doRecorder = proj.DoRecordServer.BeginRecord("機器表オプション: 編集");
                // The project's custom table is replaced and Update called only when the content
                // differs. Otherwise the record is opened and ended with no change inside it.
                if (!proj.ApplianceTableCustom.CompareContent(model.ApplyItem))
                {
                    proj.ApplianceTableCustom = model.ApplyItem;
                    proj.Update();
                }
                proj.DoRecordServer.EndRecord(doRecorder);

                // After saving the master file it is reloaded, so MasterData matches what was just
                // written.
                if (!isUser)
                {
                    model.MasterCustomContainer.SaveUserJson(filePath);
                    MasterData.Current.ApplianceTableCustomContainer.UpdateUserJson(filePath);
                }

                // The applied item's Uid is persisted on every OK, whether or not content changed.
                AppConfig.Current.SetValue("AppTableCustomLatestApplyUid", model.ApplyItem.Uid.ToString());
                AppConfig.Current.SaveFile();
                WorkViewLogic.ResetMainViewBind();
            }

            // The lock is released on both OK and cancel, but only when one was taken.
            if (fileLockSet != null)
            {
                fileLockSet.Unlock();
            }
        }

        #endregion 機器表オプション

        #region アクセサリ一括指定

        /// <summary>
        /// アクセサリ一括指定のダイアログを表示
        /// </summary>
        private static bool AccessoryBulkSettingCanExecute()
        {
            // Enabled only for a current project with at least one appliance that is not an added
            // appliance. An empty AppInfos list or one holding only added appliances disables it.
            if (Project.IsCurrent)
            {
                return
                    Project.Current.ApplianceContainer.AppInfos
                        .Where(info => !info.IsAddedAppliance).Any();
            }

            return false;
        }

        /// <summary>
        /// アクセサリ一括指定のダイアログを表示
        /// </summary>
        private static void AccessoryBulkSettingExecute()
        {
            WorkViewLogic.Validation();

            // No DialogResult check and no record here, so the view model carries the whole effect
            // of the dialog.
            var view = new AccessoryBulkSettingView();
            var model = new AccessoryBulkSettingViewModel(Project.Current);
            view.DataContext = model;
            view.Owner = MainView.Current;
            view.ShowDialog();
        }

        #endregion アクセサリ一括指定

        #region テキスト入力

        /// <summary>
        /// Returns the entered name on OK and null on any other result, so callers can tell cancel
        /// apart from an empty string. maxLength and isEnabled go to the view, title and initial
        /// name to the view model.
        /// </summary>
        public static string ShowTextInputDialogView(string title, string name, int maxLength = 255, bool isEnabled = true)
        {
            WorkViewLogic.Validation();

            var view = new TextInputView(maxLength, isEnabled);
            var model = new TextInputViewModel(title, name);
            view.DataContext = model;
            view.Owner = MainView.Current;
            view.ShowDialog();

            if (view.DialogResult == true)
            {
                return model.Name;
            }
            return null;
        }

        #endregion

        #region エンター押してセル移動

        /// <summary>
        /// Both Enter-direction commands are enabled whenever a project is open. Their parameter is
        /// unused.
        /// </summary>
        public static bool EnterKeyMoveToRightCanExecute(object obj) => Project.IsCurrent;

        // エンター押してセル移動（右方向）
        public static void EnterKeyMoveToRightExecute(object obj)
        {
            SetEnterKeyMove(true);
        }

        public static bool EnterKeyMoveToDownCanExecute(object obj) => Project.IsCurrent;

        // エンター押してセル移動（下方向）
        public static void EnterKeyMoveToDownExecute(object obj)
        {
            SetEnterKeyMove(false);
        }

        /// <summary>
        /// The direction is saved to the config file at once rather than kept per project. The
        /// rebind passes true, unlike every other ResetMainViewBind call here.
        /// </summary>
        private static void SetEnterKeyMove(bool isRight)
        {
            WorkViewLogic.Validation();
            AppConfig.Current.SetValue("IsEnterKeyMoveToRight", isRight);
            AppConfig.Current.SaveFile();
            WorkViewLogic.ResetMainViewBind(true);
        }

        #endregion
        #region 機種種別一括変更

        /// <summary>
        /// 機種種別一括変更のダイアログを表示
        /// </summary>
        private static bool EqTypeBulkChangeCanExecute()
        {
            // Enabled when a current project has either an AC system with outdoor selection info
            // or a non-added appliance. Example: a project with only added appliances and no
            // selected outdoor units stays disabled.
            if (Project.IsCurrent)
            {
                return
                    Project.Current.AcContainer.Systems.Any(item => item.OutdoorSelectionInfo != null)
                    || Project.Current.ApplianceContainer.AppInfos.Any(item => !item.IsAddedAppliance);
            }

            return false;
        }

        /// <summary>
        /// 機種種別一括変更のダイアログを表示
        /// </summary>
        private static void EqTypeBulkChangeExecute()
        {
            WorkViewLogic.Validation();

            // Receives the project and MasterData.Current.EqData. Nothing is recorded or rebound
            // here after the dialog closes.
            var view = new EqTypeBulkChangeView();
            var model = new EqTypeBulkChangeViewModel(Project.Current, MasterData.Current.EqData);
            view.DataContext = model;
            view.Owner = MainView.Current;
            view.ShowDialog();
        }

        #endregion 機種種別一括変更
        #region 特殊換気詳細

        /// <summary>
        /// The dialog works on a view model built from the room. The result is assigned to
        /// room.Ventilation only after OK, inside a record opened at that point, so cancel needs no
        /// rollback.
        /// </summary>
        public static void ShowSpecialVentilationDetailView(Room room)
        {
            WorkViewLogic.Validation();

            var view = new SpecialVentilationDetailView();
            var model = new SpecialVentilationDetailViewModel(Project.Current, room);
            view.DataContext = model;
            view.Owner = MainView.Current;
            view.ShowDialog();

            if (view.DialogResult == true)
            {
                DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("諸元入力: 特殊換気詳細");
                room.Ventilation.SpecialVentilationDetail = model.SpecialVentilationDetail;
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                WorkViewLogic.ResetMainViewBind();
            }
        }

        #endregion
        #region 室仕様データ編集

        /// <summary>
        /// 室仕様データを編集できるかどうか
        /// </summary>
        /// <returns></returns>
        public static bool RoomGroupCanExecute()
        {
            // Equivalent to returning Project.IsCurrent.
            if (Project.IsCurrent)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 室仕様データ編集のダイアログを表示
        /// </summary>
        public static void RoomGroupExecute()
        {
            WorkViewLogic.Validation();

            var proj = Project.Current;
            // Both the view and the view model get false, and the view model also receives the
            // building's StabroNumber. Only OK triggers a rebind; no record is opened here.
            var view = new RoomGroupView(false);
            var model = new RoomGroupViewModel(
                MasterData.Current, proj, proj.RoomGroupContainer, false, proj.BuildingInfo.StabroNumber);
            view.DataContext = model;
            view.Owner = MainView.Current;
            view.ShowDialog();

            if (view.DialogResult == true)
            {
                WorkViewLogic.ResetMainViewBind();
            }
        }

        #endregion

        #region メーカー補正係数設定

        /// <summary>
        /// メーカー補正係数を設定できるかどうか
        /// </summary>
        /// <returns></returns>
        private static bool AcUnitFactorCanExecute()
        {
            // Enabled only when the selection criterion is the maker-correction-factor basis and
            // at least one zone belongs to a system with a non-added outdoor appliance. Example:
            // systems A (non-added outdoor unit) and B (only added units); a zone on B alone
            // leaves it disabled, a zone on A enables it.
            if (Project.IsCurrent && Project.Current.BuildingInfo.AcUnitSelectionCriteria == ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {
                // 選定基準がメーカー補正係数の場合のみ、設定可能にする
                IEnumerable<AcSystem> acSystems = Project.Current.AcContainer.Systems
                    .Where(item => item.OutdoorApplianceInfoList.Any(app => !app.IsAcAddedAppliance));
                if (acSystems.Any() && Project.Current.AcContainer.Zones.Any(zone => acSystems.Any(system => system.Uid == zone.SystemUid)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// メーカー補正係数設定のダイアログを表示
        /// </summary>
        private static void AcUnitFactorExecute()
        {
            WorkViewLogic.Validation();

            var view = new AcUnitFactorView();
            var model = new AcUnitFactorViewModel(Project.Current);
            view.DataContext = model;
            view.Owner = MainView.Current;

            // The record wraps the dialog. On OK, SetIsApplianceSelection runs before Update so
            // both fall inside the record.
            DoRecorder doRecorder = Project.Current.DoRecordServer.BeginRecord("メーカー補正値設定: 設定");
            view.ShowDialog();
            if (view.DialogResult == true)
            {
                BuildingInfoViewModel.SetIsApplianceSelection(Project.Current);
                Project.Current.Update();
                Project.Current.DoRecordServer.EndRecord(doRecorder);

                WorkViewLogic.ResetMainViewBind();
            }
            else
            {
                // Cancel differs from the other dialogs: it passes true to CancelRecord and then
                // runs the view model's ReCalcExecute.
                Project.Current.DoRecordServer.CancelRecord(doRecorder, true);
                model.ReCalcExecute();
            }
        }
        #endregion

        #endregion 設定ダイアログ
        #endregion 空調図

        #region 換気機器図のダイアログ

        /// <summary>
        /// 換気機器の機器変更ダイアログを表示
        /// 変更するボタンを押したら、選んだ機器で機器情報を変更（記録と再計算は呼び出し元で行う）
        /// </summary>
        /// <param name="vAppInfoList">対象機器</param>
        /// <returns>OKボタン押下の場合にTrueを返す</returns>
        public static bool ShowVAppChangeDialogView(IReadOnlyList<VAppChangeViewModel.VApplianceInfo> vAppInfoList)
        {
            // Unlike ShowVSelectionDialogView, no record is opened and Update is not called here.
            // On OK only UpdateVAppInfo runs with the view model's change list.
            var viewModel = new VAppChangeViewModel(Project.Current, vAppInfoList);
            var view = new VAppChangeView();
            view.DataContext = viewModel;
            view.Owner = MainView.Current;
            view.ShowDialog();
            if (view.DialogResult == true)
            {
                VAppChangeViewModel.UpdateVAppInfo(Project.Current, viewModel.VAppChangeDataList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ダクト（風量）の編集ダイアログを表示
        /// 編集結果は gridDatas に残り、呼び出し元が案件へ反映する
        /// </summary>
        /// <param name="gridDatas">編集するダクト情報</param>
        /// <returns>OKボタン押下の場合にTrueを返す</returns>
        public static bool ShowDuctEditDialogView(IReadOnlyList<DuctSettingViewModel.DuctGridData> gridDatas)
        {
            // The result is simply whether the dialog closed with OK; the view model is discarded
            // afterwards.
            var viewModel = new DuctSettingViewModel(Project.Current, gridDatas);
            var view = new DuctSettingView();
            view.DataContext = viewModel;
            view.Owner = MainView.Current;
            view.ShowDialog();
            return view.DialogResult == true;
        }

        /// <summary>
        /// 新しい系統を置いたとき、ダクト（風量）の編集ダイアログに続けて換気機器の機器変更ダイアログを表示
        /// ダクトの編集結果は gridDatas のダクトに残る
        /// </summary>
        /// <param name="gridDatas">編集するダクト情報</param>
        /// <param name="vApplianceInfo">置いた機器</param>
        /// <returns>両方のダイアログでOKボタン押下の場合にTrueを返す</returns>
        public static bool ShowDuctEditDialogAndVAppChangeDialogView(IReadOnlyList<DuctSettingViewModel.DuctGridData> gridDatas, VAppChangeViewModel.VApplianceInfo vApplianceInfo)
        {
            // The && short-circuits: if the duct dialog is not confirmed, the appliance dialog
            // never opens and false is returned. The single appliance is wrapped in a one-element
            // array.
            return ShowDuctEditDialogView(gridDatas)
                && ShowVAppChangeDialogView(new VAppChangeViewModel.VApplianceInfo[] { vApplianceInfo });
        }

        /// <summary>
        /// 室内への排気先設定ダイアログを表示
        /// OKボタンで exhaustDuctInfo の排気先が書き換わる
        /// </summary>
        /// <param name="ductInfos">ダクト編集ダイアログの行</param>
        /// <param name="exhaustDuctInfo">排気先を設定するダクト</param>
        /// <returns>OKボタン押下の場合にTrueを返す</returns>
        public static bool ShowVExhaustDestinationView(IList<DuctSettingViewModel.DuctInfo> ductInfos, DuctSettingViewModel.DuctInfo exhaustDuctInfo)
        {
            // Owner is the currently active application window when there is one, such as an open
            // duct dialog, and MainView.Current otherwise, so this dialog stacks above whichever
            // window opened it.
            var viewModel = new VExhaustDestinationViewModel(ductInfos, exhaustDuctInfo);
            var view = new VExhaustDestinationView();
            view.DataContext = viewModel;
            view.Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? MainView.Current;
            view.ShowDialog();
            return view.DialogResult == true;
        }

        #endregion 換気機器図のダイアログ

        /// <summary>
        /// 換気機器の機器変更（換気機器図で選んだ機器）
        /// </summary>
        public static ICommand VApplianceChange { get; } = new RoutedCommand("VApplianceChange", typeof(ViewCommands));

        /// <summary>
        /// 換気機器の再選定（換気機器図）
        /// </summary>
        public static ICommand VApplianceReSelection { get; } = new RoutedCommand("VApplianceReSelection", typeof(ViewCommands));

        /// <summary>
        /// ダクト情報（風量）の変更（換気機器図で選んだダクト）
        /// </summary>
        public static ICommand DuctConfiguration { get; } = new RoutedCommand("DuctConfiguration", typeof(ViewCommands));

        /// <summary>
        /// 全体表示のカスタムコマンド
        /// </summary>
        public static ICommand ZoomAll { get; } = new RoutedCommand("ZoomAll", typeof(ViewCommands));

        /// <summary>
        /// 前ページへ移動
        /// </summary>
        public static ICommand PrevPage { get; } = new RoutedCommand("PrevPage", typeof(ViewCommands));

        /// <summary>
        /// 次ページへ移動
        /// </summary>
        public static ICommand NextPage { get; } = new RoutedCommand("NextPage", typeof(ViewCommands));

        /// <summary>
        /// 階を編集するコマンド
        /// </summary>
        public static ICommand FloorEdit { get; set; } = new DelegateCommand(CanFloorEdit, FloorEditExecute);

        /// <summary>
        /// 設計基準表を表示するコマンド
        /// </summary>
        public static ICommand DesignStandard { get; set; } = new DelegateCommand(() => Project.IsCurrent, ShowDesignStandardExecute);

        /// <summary>
        /// 給気量を入力するためのコマンド
        /// 換気機器表内にあるコントロールのタグをパラメータとして受け取る
        /// </summary>
        public static ICommand VAirflowSetting { get; } = new RoutedCommand("VAirflowSetting", typeof(ViewCommands));

        /// <summary>
        /// 特殊給排ファンに給排気先セットするコマンド
        /// </summary>
        public static ICommand SetExhaustDestinations { get; } = new RoutedCommand("SetExhaustDestinations", typeof(ViewCommands));

        /// <summary>
        /// 部材編集コマンド
        /// </summary>
        public static ICommand VDuctElementEdit { get; set; } = new DelegateCommand(() => Project.IsCurrent, VDuctElementEditExecute);

        /// <summary>
        /// 換気機器選定を実行するためのコマンド
        /// </summary>
        public static ICommand VSelection { get; } = new RoutedCommand("VSelection", typeof(ViewCommands));

        /// <summary>
        /// 機器表の特記事項データの編集
        /// </summary>
        public static ICommand VAppTableRemarkEdit { get; } = new DelegateCommand(() => Project.IsCurrent, VAppTableRemarkEditExecute);

        /// <summary>
        /// ダクト名再設定を実行するためのコマンド
        /// </summary>
        public static ICommand ResetDuctName { get; } = new RoutedCommand("ResetDuctName", typeof(ViewCommands));

        /// <summary>
        /// 空調系統の作成を実行するためのコマンド
        /// </summary>
        public static ICommand AcSystemCreate { get; } = new RoutedCommand("AcSystemCreate", typeof(ViewCommands));

        /// <summary>
        /// 空調系統の編集を実行するためのコマンド
        /// </summary>
        public static ICommand AcSystemEdit { get; } = new RoutedCommand("AcSystemEdit", typeof(ViewCommands));

        /// <summary>
        /// 空調機器の変更を実行するためのコマンド
        /// </summary>
        public static ICommand AcApplianceChange { get; } = new RoutedCommand("AcApplianceChange", typeof(ViewCommands));

        /// <summary>
        /// 空調機器表の特記事項データの編集
        /// </summary>
        public static ICommand AcAppTableRemarkEdit { get; } = new DelegateCommand(() => Project.IsCurrent, AcAppTableRemarkEditExecute);

        /// <summary>
        /// 空調系統図の配置全体再配置を実行するためのコマンド
        /// </summary>
        public static ICommand ResetAcDiagramLayout { get; } = new RoutedCommand("ResetAcDiagramLayout", typeof(ViewCommands));

        /// <summary>
        /// 機器表オプションを実行するためのコマンド
        /// </summary>
        public static ICommand AppTableOption = new DelegateCommand(AppTableOptionCanExecute, AppTableOptionExecute);

        /// <summary>
        /// 設計基準表(換気計算シート)を表示するコマンド
        /// </summary>
        public static ICommand VentilationStandardView { get; } = new DelegateCommand(() => Project.IsCurrent, VentilationStandardViewExecute);

        /// <summary>
        /// 換気量集計表を表示するコマンド
        /// </summary>
        public static ICommand VentilationCountView { get; } = new DelegateCommand(() => Project.IsCurrent, VentilationCountViewExecute);

        /// <summary>
        /// 作図ウィンドウのレイアウトを初期化するコマンド
        /// </summary>
        public static ICommand ResetWindowLayout { get; } = new RoutedCommand("ResetWindowLayout", typeof(ViewCommands));

        /// <summary>
        /// アクセサリ一括指定コマンド
        /// </summary>
        public static ICommand AccessoryBulkSetting { get; } = new DelegateCommand(AccessoryBulkSettingCanExecute, AccessoryBulkSettingExecute);

        /// <summary>
        /// 口番号再設定を実行するためのコマンド
        /// </summary>
        public static ICommand VAppReNumber { get; } = new RoutedCommand("VAppReNumber", typeof(ViewCommands));

        /// <summary>
        /// エンター押してセル移動（右方向）を実行するためのコマンド
        /// </summary>
        public static ICommand EnterKeyMoveToRight { get; } = new DelegateCommand(EnterKeyMoveToRightCanExecute, EnterKeyMoveToRightExecute);

        /// <summary>
        /// エンター押してセル移動（下方向）を実行するためのコマンド
        /// </summary>
        public static ICommand EnterKeyMoveToDown { get; } = new DelegateCommand(EnterKeyMoveToDownCanExecute, EnterKeyMoveToDownExecute);

        /// <summary>
        /// 改修の機種種別を一括変更を実行するためのコマンド
        /// </summary>
        public static ICommand EqTypeBulkChange { get; } = new DelegateCommand(EqTypeBulkChangeCanExecute, EqTypeBulkChangeExecute);

        /// <summary>
        /// 室仕様データ編集のダイアログを表示
        /// </summary>
        public static ICommand RoomGroup { get; } = new DelegateCommand(RoomGroupCanExecute, RoomGroupExecute);

        /// <summary>
        /// メーカー補正値設定のコマンド
        /// </summary>
        public static ICommand AcUnitFactor { get; } = new DelegateCommand(AcUnitFactorCanExecute, AcUnitFactorExecute);
    }

}
