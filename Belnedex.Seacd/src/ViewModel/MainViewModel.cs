/*
 * Backs the main window: its title, navigation and work-view flags, the recent-file menu, the undo
 * and redo lists, the license display, configuration toggles, and project settings exposed as
 * booleans. Most properties read Project.Current or Root on every get and store nothing. The three
 * maximum error levels are the exception. Each of their getters starts one fetch through the
 * project's error container, keeps the last level reported, and raises PropertyChanged from its
 * callback when that level changes. Update re-arms these fetches, and ClearData also resets the
 * stored levels to None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Seacd.LicenseDialog;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.Properties;
using Belnedex.Seacd.View;

using ModelConstants = Belnedex.Seacd.Model.ModelConstants;


namespace Belnedex.Seacd.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Last level reported by the airflow callback. VAirflowMaxErrorLevel reads it, and
        /// ClearData resets it to None.
        /// </summary>
        private ErrorInfo.Levels vAirflowMaxErrorLevel = ErrorInfo.Levels.None;
        /// <summary>
        /// Becomes true once a fetch has been started since the last Update or ClearData, so
        /// repeated getter calls do not start another fetch.
        /// </summary>
        private bool vAirflowMaxErrorLevelUpdated = false;
        /// <summary>
        /// The same pair of cached level and started flag, here for ventilation equipment selection
        /// and, below, for air-conditioning selection.
        /// </summary>
        private ErrorInfo.Levels vSelectionMaxErrorLevel = ErrorInfo.Levels.None;
        private bool vSelectionMaxErrorLevelUpdated = false;
        private ErrorInfo.Levels acSelectionMaxErrorLevel = ErrorInfo.Levels.None;
        private bool acSelectionMaxErrorLevelUpdated = false;


        public MainViewModel()
        {
            // The recent-file command can always execute. The checks for a usable open command and
            // a selected entry happen inside RecentFileOpenExecute.
            RecentFileOpenCommand = new DelegateCommand(CanRecentFileOpenExecute, RecentFileOpenExecute);
        }


        // 表題
        public string WindowTitle
        {
            get
            {
                // Example: with Root.Title T and, in normal mode, a project whose FileTitle is
                // Plan, the result is Plan - T. Without a project it is just T.
                string title = Root.Title; // 標準の表題
                // B-LOOP mode is checked first, so it wins when both start modes are set. Both
                // special modes leave the file name out of the title.
                if(Project.IsCurrent)
                {
                    // B-LOOPモードの場合
                    if(Root.Current.StartParam.IsBloopMode)
                    {
                        title = "B-LOOPモード" + " - " + title;
                    }
                    // データリンクモードの場合
                    else if(Root.Current.StartParam.IsDataLinkMode)
                    {
                        title = "データリンクモード" + " - " + title;
                    }
                    else
                    {
                        title = Project.Current.FileTitle + " - " + title;
                    }
                }
                return title;
            }
        }



        // 現在のプロジェクトの有無
        public bool IsCurrentProject
        {
            get { return Project.IsCurrent; }
        }



        // 履歴ファイルを開くコマンド
        public ICommand RecentFileOpenCommand { get; private set; }



        private bool CanRecentFileOpenExecute()
        {
            return true;
        }


        private void RecentFileOpenExecute()
        {
            // Does nothing when the open-file command is not set or when no recent entry is
            // selected.
            if(AppCommands.OpenFile == null)
            {
                return;
            }
            if(SelectedFileAccessInfo == null)
            {
                return;
            }
            // The path is captured before the selection is cleared. The reset is then announced so
            // the bound list shows no selected entry.
            string filePath = SelectedFileAccessInfo.FilePath;
            SelectedFileAccessInfo = null;
            OnPropertyChanged("SelectedFileAccessInfo");
            // The open runs as a deferred action. It rechecks CanExecute with the path, and after
            // opening it clears any override cursor so the normal cursor returns.
            Action action = () =>
            {
                if(AppCommands.OpenFile.CanExecute(filePath) == false)
                {
                    return;
                }
                AppCommands.OpenFile.Execute(filePath);
                Mouse.OverrideCursor = null;
            };
            MainView mwin = MainView.Current;
            // When the ribbon application menu exists, its drop-down is closed first and the
            // action is handed to it. Otherwise the file is opened at once.
            if(mwin != null && mwin.ribbonApplicationMenu != null)
                mwin.ribbonApplicationMenu.CloseDropDownAndInvoke(action);
            else
                action();
        }



        // 選択した最近使ったファイル情報
        public FileAccessInfo SelectedFileAccessInfo
        {
            get; set;
        }



        // 最近使ったファイル
        public IList<FileAccessInfo> FileAccessInfos
        {
            // Re-read from FileAccessInfo on every get, so this list is not cached here, unlike on
            // the start screen.
            get { return FileAccessInfo.GetItems(); }
        }



        // ナビの可視性
        public Visibility NaviSelecterVisibility
        {
            get
            {
                // Collapsed rather than Hidden, so the navigation takes no layout space when no
                // project is open.
                if(!Project.IsCurrent)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        // 建物概要のワーク画面が表示されているかどうか
        public bool IsWorkViewBuildingInfo
        {
            // Each work-view flag is false without a project. Otherwise it compares the project's
            // active work view key with one fixed key.
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.建物概要; }
        }

        // 諸元入力のワーク画面が表示されているかどうか
        public bool IsWorkViewRoomElement
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.諸元入力; }
        }

        // 換気機器設計のワーク画面が表示されているかどうか
        public bool IsWorkViewVDesign
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.換気機器設計; }
        }

        // エアフローのワーク画面が表示されているかどうか
        public bool IsWorkViewVAirflow
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.エアフロー; }
        }

        // 簡易ダクト抵抗のワーク画面が表示されているかどうか
        public bool IsWorkViewVDuctResistance
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.換気簡易ダクト抵抗; }
        }

        // 換気機器選定のワーク画面が表示されているかどうか
        public bool IsWorkViewVSelection
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.換気機器選定; }
        }

        // 負荷確認のワーク画面が表示されているかどうか
        public bool IsWorkViewLoadResult
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.負荷確認; }
        }

        // 空調選定のワーク画面が表示されているかどうか
        public bool IsWorkViewAcSelection
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.空調選定; }
        }

        // CAD出力プレビューのワーク画面が表示されているかどうか
        public bool IsCadOutputPreView
        {
            get { return Project.IsCurrent && Project.Current.ViewCache.ActiveWorkViewKey == ModelConstants.WorkViewKeys.CAD出力プレビュー; }
        }



        // 換気機器設計のエラーレベル
        public int VAirflowMaxErrorLevel
        {
            get
            {
                // The flag is set before the project check. With no project, no fetch starts until
                // Update or ClearData clears the flag again.
                if(!vAirflowMaxErrorLevelUpdated)
                {
                    vAirflowMaxErrorLevelUpdated = true;
                    if(Project.IsCurrent)
                    {
                        // The getter returns the level stored at the moment Run returns. If a
                        // later callback changes that level, it raises PropertyChanged, and
                        // bindings re-read this getter, which then returns the new level without
                        // starting another fetch.
                        Project.Current.ErrorInfoContainer.VAirflowErrorInfosTask.Run(VAirflowMaxErrorLevelCallBack);
                    }
                }
                return (int)vAirflowMaxErrorLevel;
            }
        }


        private void VAirflowMaxErrorLevelCallBack(IEnumerable<ErrorInfo> errorInfos)
        {
            // A result that arrives after the project has been closed is dropped.
            if(!Project.IsCurrent)
            {
                return;
            }
            ErrorInfo.Levels maxErrorLevel = ErrorInfoContainer.GetMaxErrorLevel(errorInfos);
            // PropertyChanged is raised only on an actual change, so an unchanged level triggers
            // no rebinding.
            if(maxErrorLevel != vAirflowMaxErrorLevel)
            {
                vAirflowMaxErrorLevel = maxErrorLevel;
                OnPropertyChanged("VAirflowMaxErrorLevel");
            }
        }


        // 換気機器選定のエラーレベル
        public int VSelectionMaxErrorLevel
        {
            get
            {
                // Follows the same pattern as the airflow level, fed by the ventilation selection
                // error task.
                if(!vSelectionMaxErrorLevelUpdated)
                {
                    vSelectionMaxErrorLevelUpdated = true;
                    if(Project.IsCurrent)
                    {
                        Project.Current.ErrorInfoContainer.VSelectionErrorInfosTask.Run(VSelectionMaxErrorLevelCallBack);
                    }
                }
                return (int)vSelectionMaxErrorLevel;
            }
        }


        private void VSelectionMaxErrorLevelCallBack(IEnumerable<ErrorInfo> errorInfos)
        {
            if(!Project.IsCurrent)
            {
                return;
            }
            ErrorInfo.Levels maxErrorLevel = ErrorInfoContainer.GetMaxErrorLevel(errorInfos);
            if(maxErrorLevel != vSelectionMaxErrorLevel)
            {
                vSelectionMaxErrorLevel = maxErrorLevel;
                OnPropertyChanged("VSelectionMaxErrorLevel");
            }
        }


        // 空調選定のエラーレベル
        public int AcSelectionMaxErrorLevel
        {
            get
            {
                // Follows the same pattern again, fed by the air-conditioning selection error
                // task.
                if(!acSelectionMaxErrorLevelUpdated)
                {
                    acSelectionMaxErrorLevelUpdated = true;
                    if(Project.IsCurrent)
                    {
                        Project.Current.ErrorInfoContainer.AcSelectionErrorInfosTask.Run(this.ACSelectionMaxErrorLevelCallBack);
                    }
                }
                return (int)acSelectionMaxErrorLevel;
            }
        }


        private void ACSelectionMaxErrorLevelCallBack(IEnumerable<ErrorInfo> errorInfos)
        {
            if(!Project.IsCurrent)
            {
                return;
            }
            ErrorInfo.Levels maxErrorLevel = ErrorInfoContainer.GetMaxErrorLevel(errorInfos);
            if(maxErrorLevel != acSelectionMaxErrorLevel)
            {
                acSelectionMaxErrorLevel = maxErrorLevel;
                OnPropertyChanged("AcSelectionMaxErrorLevel");
            }
        }



        // 各種換気量基準のビューを開いているかどうか
        public bool IsVentilationStandardView
        {
            get
            {
                if(Project.IsCurrent)
                {
                    // True when any of the project's cached dialogs is a VentilationStandardView.
                    return Project.Current.ViewCache.DialogCaches.Any(item => item is VentilationStandardView);
                }
                return false;
            }
        }
        // 各種換気量計算のビューを開いているかどうか
        public bool IsVentilationCountView
        {
            get
            {
                if(Project.IsCurrent)
                {
                    return Project.Current.ViewCache.DialogCaches.Any(item => item is VentilationCountView);
                }
                return false;
            }
        }



        // 元に戻せる更新範囲の有無
        public bool CanUndoRanges
        {
            // Uses the same checks as the undo and redo edit commands, so the ribbon lists and the
            // commands agree.
            get { return EditCommands.CanUndoExecute(); }
        }

        // やり直せる更新範囲の有無
        public bool CanRedoRanges
        {
            get { return EditCommands.CanRedoExecute(); }
        }

        // 元に戻せる更新範囲
        public IEnumerable<DoRecorder> UndoRanges
        {
            get
            {
                // Returns null, not an empty sequence, when there is no project or no do-record
                // server.
                if(!Project.IsCurrent || Project.Current.DoRecordServer == null)
                {
                    return null;
                }
                // Returned in the reverse of the server's enumeration order.
                return Project.Current.DoRecordServer.UndoRecorders.Reverse();
            }
        }

        // やり直せる更新範囲
        public IEnumerable<DoRecorder> RedoRanges
        {
            get
            {
                if(!Project.IsCurrent || Project.Current.DoRecordServer == null)
                {
                    return null;
                }
                return Project.Current.DoRecordServer.RedoRecorders.Reverse();
            }
        }



        // メッセージ情報
        public string MessageStatusBarContent { get; set; }



        // ライセンス情報
        public string LicenseShortInfo
        {
            get
            {
                // The license text, brush and visibility are all recomputed from
                // Root.LicenseManager on every get. The initial values are overwritten at once.
                string licenseShortInfo = "";
                licenseShortInfo = LicenseMessage.GetShortMessage(Root.LicenseManager);
                return licenseShortInfo;
            }
        }


        // ライセンス情報の詳細
        public string LicenseToolTipInfo
        {
            get
            {
                string detail = null;
                detail = LicenseMessage.GetLongMessage(Root.LicenseManager);
                return detail;
            }
        }


        // ライセンス情報の文字色
        public Brush LicenseInfoForeground
        {
            get
            {
                Brush foreground = null;
                foreground = LicenseMessage.GetMessageBrush(Root.LicenseManager);
                return foreground;
            }
        }


        // ライセンス情報の可視性
        public Visibility LicenseInfoVisibility
        {
            get
            {
                Visibility visibility = Visibility.Hidden;
                visibility = LicenseMessage.GetMessageVisibility(Root.LicenseManager);
                return visibility;
            }
        }



        // 起動時に更新確認を行うか
        public bool IsCheckedUpdateCheckStart
        {
            // Stored under the StartingUpdateChecked key and defaults to true when unset. The
            // setter writes the configuration without raising PropertyChanged.
            get { return AppConfig.Current.GetValue("StartingUpdateChecked", true); }
            set { AppConfig.Current.SetValue("StartingUpdateChecked", value); }
        }

        // 起動時に更新確認を行うかが有効かどうか
        public bool IsEnabledUpdateCheckStart
        {
            // Enabled only while the update-check command can execute.
            get { return SupportCommands.UpdateCheck.CanExecute(null); }
        }



        // 上書き保存メニューの表題
        public string FileSaveMenuHeader
        {
            get
            {
                // In B-LOOP mode the save item is labeled as a temporary save instead of an
                // overwrite save.
                if(!Root.Current.StartParam.IsBloopMode)
                {
                    return "上書き保存";
                }
                else
                {
                    return "一時保存";
                }
            }
        }



        // プロジェクト
        public Project Project
        {
            get { return Project.Current; }
        }



        // 令和3年版(固定値)
        public ModelConstants.StabroNumbers StabroNumberR3
        {
            // A fixed value, independent of the project.
            get { return ModelConstants.StabroNumbers.令和03年版; }
        }


        // 公表令和6年版か
        public bool IsStabroNumberR06
        {
            // The null-conditional read makes this false, rather than an exception, when no
            // project is open. The same holds for the edition, selection mode, frequency and paper
            // size flags below.
            get { return Project.Current?.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和06年版; }
        }


        // 令和6年版(固定値)
        public ModelConstants.StabroNumbers StabroNumberR6
        {
            get { return ModelConstants.StabroNumbers.令和06年版; }
        }


        // 公表令和3年版か
        public bool IsStabroNumberR03
        {
            get { return Project.Current?.BuildingInfo.StabroNumber == ModelConstants.StabroNumbers.令和03年版; }
        }


        // 簡易選定ベースモードが選択されているか
        public bool IsSelectionSimpleMode
        {
            get { return Project.Current?.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード; }
        }

        // 簡易選定拡張モードが選択されているか
        public bool IsSelectionSimpleModeType2
        {
            get { return Project.Current?.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.簡易選定モード_熱負荷; }
        }

        // 詳細モードが選択されているか
        public bool IsSelectionDetailMode
        {
            get { return Project.Current?.BuildingInfo.SelectionMode == ModelConstants.SelectionModes.詳細選定モード; }
        }



        // 50Hz
        public bool IsPowerSupplyFrequency50Hz
        {
            get { return Project.Current?.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value50Hz; }
        }

        // 60Hz
        public bool IsPowerSupplyFrequency60Hz
        {
            get { return Project.Current?.BuildingInfo.PowerSupplyFrequency == ModelConstants.PowerSupplyFrequencys.Value60Hz; }
        }

        // A4
        public bool IsVAirflowPageSizeA4
        {
            get { return Project.Current?.VAirflowContainer.PaperSizeType == ModelConstants.PaperSizeTypes.A4; }
        }

        // A3
        public bool IsVAirflowPageSizeA3
        {
            get { return Project.Current?.VAirflowContainer.PaperSizeType == ModelConstants.PaperSizeTypes.A3; }
        }

        // A2
        public bool IsVAirflowPageSizeA2
        {
            get { return Project.Current?.VAirflowContainer.PaperSizeType == ModelConstants.PaperSizeTypes.A2; }
        }



        // Enterで右へ移動する
        public bool IsEnterKeyMoveToRight
        {
            // Both Enter-key flags read the same IsEnterKeyMoveToRight key with a default of true,
            // so exactly one of them is true. With no stored value, Enter moves right.
            get { return AppConfig.Current.GetValue("IsEnterKeyMoveToRight", true); }
        }

        // Enterで下へ移動する
        public bool IsEnterKeyMoveToDown
        {
            get { return !AppConfig.Current.GetValue("IsEnterKeyMoveToRight", true); }
        }



        public override void Update()
        {
            // Only the started flags are cleared. The stored levels stay visible until the next
            // callbacks replace them.
            vAirflowMaxErrorLevelUpdated = false;
            vSelectionMaxErrorLevelUpdated = false;
            acSelectionMaxErrorLevelUpdated = false;
        }



        public override void ClearData()
        {
            // Unlike Update, this also resets each level to None, and it raises no
            // PropertyChanged.
            vAirflowMaxErrorLevel = ErrorInfo.Levels.None;
            vAirflowMaxErrorLevelUpdated = false;

            vSelectionMaxErrorLevel = ErrorInfo.Levels.None;
            vSelectionMaxErrorLevelUpdated = false;

            acSelectionMaxErrorLevel = ErrorInfo.Levels.None;
            acSelectionMaxErrorLevelUpdated = false;
        }
    }
}
