/*
 * Backs the system selection list of the air-conditioning equipment selection screen. Systems
 * wraps each AcSystem from Project.Current.AcContainer.Systems in a ViewAcSystem; the list is
 * built on first read and discarded by Update. The selection is the container's ActiveSystem
 * itself. Error information is requested through AcSelectionErrorInfosTask.Run. Its callback
 * stores the result and raises ErrorLevel on each list item, and each item filters the stored
 * errors down to its own system. The create, edit, delete and reorder commands change the
 * container, call Update and reset bindings. Delete and reorder group their model changes in a
 * DoRecordServer record.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 空調機器選定:系統選択リストのViewModel
    /// </summary>
    internal class AcSelectionSystemListViewModel : ViewModelBase
    {
        /// <summary>
        /// Cached wrappers for the list. Null means the list is rebuilt from the container on the
        /// next read.
        /// </summary>
        private ObservableCollection<ViewAcSystem> systems;

        /// <summary>
        /// Latest errors delivered by ErrorInfosCallBack. It stays null until the first delivery,
        /// and ClearData sets it back to null.
        /// </summary>
        private IEnumerable<ErrorInfo> errorInfos;
        /// <summary>
        /// Set once an error request has been made since the last Update. It keeps every read of
        /// ErrorInfos from starting another request.
        /// </summary>
        private bool errorInfosUpdated;

        /// <summary>
        /// 空調機器選定:系統選択リストのViewModel
        /// </summary>
        public AcSelectionSystemListViewModel()
        {
        }

        /// <summary>
        /// 系統リスト
        /// </summary>
        public ObservableCollection<ViewAcSystem> Systems
        {
            get
            {
                if (this.systems == null)
                {
                    this.systems = new ObservableCollection<ViewAcSystem>();
                    // One wrapper per system, in container order.
                    foreach (var system in Project.Current.AcContainer.Systems)
                    {
                        this.systems.Add(new ViewAcSystem(this, system));
                    }
                }

                return this.systems;
            }
        }

        /// <summary>
        /// 選択系統
        /// </summary>
        public AcSystem SelectedSystem
        {
            get
            {
                return Project.Current.AcContainer.ActiveSystem;
            }
            set
            {
                // Assigning the system that is already active does nothing, so no binding reset
                // happens.
                if (value != Project.Current.AcContainer.ActiveSystem)
                {
                    Project.Current.AcContainer.ActiveSystem = value;
                    this.OnBindReset();
                }
            }
        }

        /// <summary>
        /// エラー情報
        /// </summary>
        public IEnumerable<ErrorInfo> ErrorInfos
        {
            get
            {
                // The first read after Update starts a request and at once returns the previously
                // stored errors, which may be null. New results arrive later through
                // ErrorInfosCallBack.
                if (!this.errorInfosUpdated)
                {
                    // The flag is set even when no project is open, so no request is made until
                    // the next Update.
                    this.errorInfosUpdated = true;
                    if (Project.IsCurrent)
                    {
                        Project.Current.ErrorInfoContainer.AcSelectionErrorInfosTask.Run(this.ErrorInfosCallBack);
                    }
                }

                return this.errorInfos;
            }
        }

        /// <summary>
        /// エラー情報の更新を受け取ります。
        /// </summary>
        /// <param name="errorInfos">エラー情報</param>
        private void ErrorInfosCallBack(IEnumerable<ErrorInfo> errorInfos)
        {
            // Results that arrive when no project is current are dropped.
            if (!Project.IsCurrent)
            {
                return;
            }

            this.errorInfos = errorInfos;
            if (Systems != null)
            {
                // Raising ErrorLevel on every wrapper makes the list read the levels again. While
                // errorInfosUpdated stays true, those reads return the stored result without
                // starting another request.
                foreach (ViewAcSystem viewSystem in Systems)
                {
                    viewSystem.OnPropertyChanged("ErrorLevel");
                }
            }
        }

        /// <summary>
        /// 新規系統作成コマンドのImplementation
        /// </summary>
        public void CreateExecuted()
        {
            var system = new AcSystem(false);
            // ShowAcSystemView receives the new system with true as its second argument. The list
            // is rebuilt only when the call returns true.
            if (ViewCommands.ShowAcSystemView(system, true))
            {
                this.Update();
                this.OnBindReset();
            }
        }

        /// <summary>
        /// 選択系統編集コマンドのCanExecute
        /// </summary>
        public bool EditCanExecute()
        {
            var canExecute = false;
            // Editing needs an active system.
            if (this.SelectedSystem != null)
            {
                canExecute = true;
            }

            return canExecute;
        }

        /// <summary>
        /// 選択系統編集コマンドのImplementation
        /// </summary>
        public void EditExecuted()
        {
            // The active system is passed with false as the second argument. The list is rebuilt
            // only when the call returns true.
            if (ViewCommands.ShowAcSystemView(this.SelectedSystem, false))
            {
                this.Update();
                this.OnBindReset();
            }
        }

        /// <summary>
        /// 系統削除コマンドのCanExecute
        /// </summary>
        public bool DeleteCanExecute()
        {
            var canExecute = false;

            // Deleting needs an active system.
            if (this.SelectedSystem != null)
            {
                canExecute = true;
            }

            return canExecute;
        }

        /// <summary>
        /// 系統削除コマンドのImplementation
        /// </summary>
        public void DeleteExecuted()
        {
            // The position is taken before removal so that a neighbouring system can be selected
            // afterwards.
            var index = Project.Current.AcContainer.Systems.IndexOf(this.SelectedSystem);
            // The query is deferred, so Count and ElementAtOrDefault re-run it against the current
            // ZoneApps on every call. Setting SystemUid to null or removing a zone app drops it
            // from later results. Walking from the last index down keeps the indexes still to be
            // visited valid.
            var zoneAppList = from item in Project.Current.ApplianceContainer.ZoneApps
                              where item.SystemUid == SelectedSystem.Uid
                              select item;

            // Everything removed below, through Project.Update, is grouped in one undo record for
            // the system deletion.
            DoRecorder record = Project.Current.DoRecordServer.BeginRecord("空調機器選定: 系統の削除");

            for (int i = zoneAppList.Count() - 1; i >= 0; i--)
            {
                var zoneApp = zoneAppList.ElementAtOrDefault(i);
                var infoList = zoneApp.Infos;
                // Each appliance info is removed from the zone app and from the appliance
                // container, from the end backwards.
                for (int j = infoList.Count() - 1; j >= 0; j--)
                {
                    var zoneAppInfo = infoList.ElementAtOrDefault(j);
                    zoneApp.Infos.Remove(zoneAppInfo);
                    Project.Current.ApplianceContainer.RemoveAppInfo(zoneAppInfo.ApplianceInfoUid);
                }

                // Detaches the zone app from the system being deleted.
                zoneApp.SystemUid = null;

                var rooms = from item in Project.Current.AcContainer.Rooms
                            where item.ZoneUid == zoneApp.Uid
                            select item;
                // ToList takes a snapshot because rooms are removed from AcContainer.Rooms, the
                // collection the query reads, inside the loop.
                foreach (AcRoom room in rooms.ToList<AcRoom>())
                {
                    Project.Current.AcContainer.Rooms.Remove(room);
                }

                // Zones are keyed by the zone app's Uid.
                Project.Current.AcContainer.Zones.Remove(zoneApp.Uid);
                // The zone app itself is removed from ZoneApps only when no infos remain on it.
                if (!zoneApp.Infos.Any())
                {
                    Project.Current.ApplianceContainer.ZoneApps.Remove(zoneApp);
                }
            }

            var outdoorUids = this.SelectedSystem.OutdoorApplianceInfoUids;
            // The outdoor appliance infos are removed from the end backwards. Each one leaves the
            // system's uid list and the appliance container.
            for (int i = outdoorUids.Count() - 1; i >= 0; i--)
            {
                Guid appInfoUid = outdoorUids[i];
                this.SelectedSystem.OutdoorApplianceInfoUids.Remove(appInfoUid);
                Project.Current.ApplianceContainer.RemoveAppInfo(appInfoUid);
            }

            {
                AcSystem sy = this.SelectedSystem;
                // The system's load entry is keyed by its Uid.
                Project.Current.AcContainer.SystemLoads.Remove(sy.Uid);
            }

            Project.Current.AcContainer.Systems.Remove(this.SelectedSystem);

            {
                var project = Project.Current;
                project.Update();
            }

            Project.Current.DoRecordServer.EndRecord(record);

            // Discarding the wrappers makes the next read of Systems rebuild the list without the
            // deleted system.
            this.Update();

            if (Project.Current.AcContainer.Systems.Any())
            {
                // Example: deleting the last of 3 systems (index 2) leaves Count 2, so index
                // becomes 1. Deleting index 0 of 3 selects the system that moved into index 0.
                if (index == Project.Current.AcContainer.Systems.Count)
                {
                    index = Project.Current.AcContainer.Systems.Count - 1;
                }

                // The setter calls OnBindReset only when this differs from ActiveSystem. When no
                // systems remain, the else branch resets the bindings itself.
                this.SelectedSystem = Project.Current.AcContainer.Systems[index];
            }
            else
            {
                this.OnBindReset();
            }
        }

        /// <summary>
        /// リスト順序を上へ移動コマンドのCanExecute
        /// </summary>
        public bool MoveFrontCanExecute()
        {
            var state = true;
            AcSystem first = Project.Current.AcContainer.Systems.FirstOrDefault();
            // Moving up is disabled when nothing is selected or the selection is already first,
            // which includes a list of one.
            if (this.SelectedSystem == null || this.SelectedSystem == first)
            {
                state = false;
            }

            return state;
        }

        /// <summary>
        /// リスト順序を上へ移動コマンドのImplementation
        /// </summary>
        public void MoveFrontExecuted()
        {
            var sys = this.SelectedSystem;
            var currentIndex = Project.Current.AcContainer.Systems.IndexOf(sys);

            DoRecorder record = Project.Current.DoRecordServer.BeginRecord("空調機器選定: 系統を上へ移動");
            Project.Current.AcContainer.Systems.Remove(sys);
            // Example: a system at index 3 is removed and inserted at index 2, so it swaps places
            // with the system before it.
            Project.Current.AcContainer.Systems.Insert(currentIndex - 1, sys);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.Update();

            this.OnBindReset();
        }

        /// <summary>
        /// リスト順序を下へ移動コマンドのCanExecute
        /// </summary>
        public bool MoveBackCanExecute()
        {
            var state = true;
            AcSystem last = Project.Current.AcContainer.Systems.LastOrDefault();
            // Moving down is disabled when nothing is selected or the selection is already last.
            if (this.SelectedSystem == null || this.SelectedSystem == last)
            {
                state = false;
            }

            return state;
        }

        /// <summary>
        /// リスト順序を下へ移動コマンドのImplementation
        /// </summary>
        public void MoveBackExecuted()
        {
            var sys = this.SelectedSystem;
            var currentIndex = Project.Current.AcContainer.Systems.IndexOf(sys);

            DoRecorder record = Project.Current.DoRecordServer.BeginRecord("空調機器選定: 系統を下へ移動");
            Project.Current.AcContainer.Systems.Remove(sys);
            // Example: a system at index 1 is removed, so the later items shift down one place.
            // Inserting it at index 2 puts it after the system that was at index 2. Because it is
            // not last, index 2 is at most Count after the removal.
            Project.Current.AcContainer.Systems.Insert(currentIndex + 1, sys);
            Project.Current.Update();
            Project.Current.DoRecordServer.EndRecord(record);

            this.Update();
            this.OnBindReset();
        }

        /// <summary>
        /// 更新を通知
        /// </summary>
        public override void Update()
        {
            // Drops the wrapper list and allows a new error request on the next read of
            // ErrorInfos.
            this.systems = null;
            this.errorInfosUpdated = false;
        }

        /// <summary>
        /// データを破棄する。
        /// </summary>
        public override void ClearData()
        {
            this.errorInfos = null;
            // Setting the flag to true makes ErrorInfos return null without requesting anything
            // until Update runs again.
            this.errorInfosUpdated = true;
        }

        /// <summary>
        /// 系統リストの表示項目
        /// </summary>
        public class ViewAcSystem : INotifyPropertyChanged
        {
            /// <summary>
            /// プロパティ値が変更された場合に発生します。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// 系統リストの表示項目の初期化を行います。
            /// </summary>
            /// <param name="vm">ビューモデル</param>
            /// <param name="system">系統情報</param>
            public ViewAcSystem(AcSelectionSystemListViewModel vm, AcSystem system)
            {
                // The view model is kept so that ErrorLevel can read the errors it shares across
                // all items.
                this.Vm = vm;
                this.System = system;
            }

            /// <summary>
            /// ビューモデル
            /// </summary>
            public AcSelectionSystemListViewModel Vm { get; private set; }

            /// <summary>
            /// 系統情報
            /// </summary>
            public AcSystem System { get; private set; }

            /// <summary>
            /// 表示テキスト（系統番号＋系統名称）
            /// </summary>
            public string Text
            {
                get
                {
                    // Example: number "1" with name "A" gives "1", a newline, then "A". A blank or
                    // whitespace-only name gives the number alone.
                    var txt = this.System.Number;
                    if (!string.IsNullOrWhiteSpace(this.System.Name))
                    {
                        txt += Environment.NewLine + this.System.Name;
                    }

                    return txt;
                }
            }

            /// <summary>
            /// エラーレベル
            /// </summary>
            public ErrorInfo.Levels ErrorLevel
            {
                get
                {
                    var level = ErrorInfo.Levels.None;
                    // Reading Vm.ErrorInfos may itself start an error request if none has been
                    // made since the last Update.
                    IEnumerable<ErrorInfo> errorInfos = Vm.ErrorInfos;
                    if (errorInfos != null)
                    {
                        // Takes the highest level among the errors for this system. The level
                        // stays None while no error list has arrived.
                        var versingErrorInfo = errorInfos.Where(x => x.AcSystem == this.System);
                        level = ErrorInfoContainer.GetMaxErrorLevel(versingErrorInfo);
                    }

                    return level;
                }
            }

            /// <summary>
            /// プロパティ値の変更を通知します。
            /// </summary>
            /// <param name="propertyName">プロパティ名</param>
            public void OnPropertyChanged(string propertyName)
            {
                // The event is raised only when something has subscribed.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 文字列表現
            /// </summary>
            /// <returns>自身の文字列表現</returns>
            public override string ToString()
            {
                return this.System?.ToString();
            }
        }
    }
}
