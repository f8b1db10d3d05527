/*
 * Builds the room-selection list for air-conditioning selection: for each non-rooftop floor it
 * caches one ViewRoom wrapper per enabled room that is air-conditioned or has outdoor-air
 * treatment equipment, and exposes the wrappers of the chosen floor. Toggling a ViewRoom's
 * IsSelected makes the owning view model re-raise RoomInfoText. RoomInfoText then re-aggregates
 * ventilation volume, ventilation and AC systems, heat-exchanger presence and load totals over the
 * selected rooms. Update only marks the cache stale; the next read of ViewRoomDictionary rebuilds
 * it and carries selections over by room Uid.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
    public class AcSelectionRoomListViewModel : ViewModelBase
    {
        /// <summary>
        /// Brushes for the legend, taken from ViewRoom.TimeBrushes by the numeric value of each
        /// TimeTypes member, so the legend colours match the per-room TimeBrush.
        /// </summary>
        public Brush TimeBrush9 { get; } = ViewRoom.TimeBrushes[(int)TimeTypes.Time9];

        public Brush TimeBrush12 { get; } = ViewRoom.TimeBrushes[(int)TimeTypes.Time12];

        public Brush TimeBrush14 { get; } = ViewRoom.TimeBrushes[(int)TimeTypes.Time14];

        public Brush TimeBrush16 { get; } = ViewRoom.TimeBrushes[(int)TimeTypes.Time16];

        public AcSelectionRoomListViewModel()
        {
        }

        /// <summary>
        /// Cache of ViewRoom lists keyed by floor Uid, filled lazily by ViewRoomDictionary and
        /// invalidated through isDictionaryUpdated.
        /// </summary>
        private IDictionary<Guid, IList<ViewRoom>> viewRoomDictionary;

        /// <summary>
        /// Rebuilds the cache only while isDictionaryUpdated is false; every later read returns the
        /// same lists and wrappers until Update clears the flag again.
        /// </summary>
        private IDictionary<Guid, IList<ViewRoom>> ViewRoomDictionary
        {
            get
            {
                if (!this.isDictionaryUpdated)
                {
                    IDictionary<Guid, IList<ViewRoom>> oldViewRoomDictionary = null;
                    if (this.viewRoomDictionary == null)
                    {
                        this.viewRoomDictionary = new Dictionary<Guid, IList<ViewRoom>>();
                    }
                    else
                    {
                        // The copy is taken before Clear because the old lists are the only record
                        // of which rooms the user had selected.
                        oldViewRoomDictionary = new Dictionary<Guid, IList<ViewRoom>>(this.viewRoomDictionary);
                        this.viewRoomDictionary.Clear();
                    }
                    foreach (Floor floor in this.Floors)
                    {
                        var viewRoomList = new List<ViewRoom>();
                        // Disabled rooms are dropped in the loop below, so a floor whose rooms are
                        // all disabled still gets an entry with an empty list.
                        IList<Room> airConditionRooms = this.GetAirConditionRoomList(floor);
                        IList<ViewRoom> oldViewRoomList = new List<ViewRoom>();
                        if (oldViewRoomDictionary != null)
                        {
                            // A floor that was not in the previous build has no earlier
                            // selections, so every room on it starts unselected.
                            if (oldViewRoomDictionary.ContainsKey(floor.Uid))
                            {
                                oldViewRoomList = oldViewRoomDictionary[floor.Uid];
                            }
                        }
                        foreach (Room room in airConditionRooms)
                        {
                            if (room.IsEnabled == false)
                            {
                                continue;
                            }
                            bool isSelected = false;
                            // Selection is matched by room Uid, not by wrapper instance, because
                            // each rebuild creates new ViewRoom objects; a room selected on one
                            // floor keeps its state only if it is still on that floor.
                            ViewRoom oldViewRoom = oldViewRoomList.FirstOrDefault(item => item.Room.Uid == room.Uid);
                            if (oldViewRoom != null)
                            {
                                isSelected = oldViewRoom.IsSelected;
                            }
                            var viewRoom = new ViewRoom(this, room, isSelected);
                            viewRoomList.Add(viewRoom);
                        }
                        this.viewRoomDictionary.Add(floor.Uid, viewRoomList);
                    }
                    // Set only after every floor is rebuilt; the field starts false, so the first
                    // read always builds the cache.
                    this.isDictionaryUpdated = true;
                }
                return this.viewRoomDictionary;
            }
        }

        /// <summary>
        /// Rooftop floors are filtered out on every call, so the list follows the project's floor
        /// container live rather than being cached.
        /// </summary>
        public IEnumerable<Floor> Floors
        {
            get
            {
                return Project.Current.FloorContainer.Items.Where(item => !item.IsRoofTop);
            }
        }

        private Guid selectedFloorUid;

        /// <summary>
        /// If the stored floor is no longer among Floors, the getter falls back to the first floor,
        /// or to Guid.Empty when there are no floors; it never returns null.
        /// </summary>
        public Guid? SelectedFloorUid
        {
            get
            {
                Guid floorUid = this.selectedFloorUid;
                if (!this.Floors.Any(floor => floor.Uid == floorUid))
                {
                    floorUid = this.Floors.FirstOrDefault()?.Uid ?? default(Guid);
                }
                return floorUid;
            }
            set
            {
                // A null assignment is ignored and leaves the previous floor selected.
                if (value.HasValue)
                {
                    this.selectedFloorUid = value.GetValueOrDefault();
                    // ビューモデルをリセット
                    this.OnBindReset();
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the selected floor has no cache entry, e.g.
        /// when the project has no non-rooftop floors and the key is Guid.Empty.
        /// </summary>
        public IEnumerable<ViewRoom> ViewRooms
        {
            get
            {
                IEnumerable<ViewRoom> viewRooms = null;
                if (this.ViewRoomDictionary.ContainsKey(this.SelectedFloorUid.GetValueOrDefault()))
                {
                    viewRooms = this.ViewRoomDictionary[this.SelectedFloorUid.GetValueOrDefault()];
                }
                return viewRooms;
            }
        }

        public string RoomInfoText
        {
            get
            {
                string text = null;
                IEnumerable<Room> selectedRoomList = null;
                if (this.ViewRooms != null)
                {
                    // This query is deferred, so each Any and foreach below re-reads the selection
                    // flags of the current wrappers.
                    selectedRoomList = this.ViewRooms
                               .Where(item => item.IsSelected)
                               .Select(viewRoom => viewRoom.Room);
                }
                if (selectedRoomList != null && selectedRoomList.Any())
                {
                    string heatExchangerCountText = null;
                    decimal totalVentilationVolume = 0;
                    LoadTimeValue totalCoolingLoadTime = new LoadTimeValue();
                    decimal totalHeating = 0;
                    decimal simpleTotalCooling = 0;
                    decimal simpleTotalHeating = 0;

                    // Picks one of three labels: none of the selected rooms has a heat exchanger,
                    // all of them do, or the set is mixed (e.g. three rooms with one exchanger
                    // gives the mixed label).
                    if (selectedRoomList.Any(room => HeatExchangerExists(room)) == false)
                    {
                        heatExchangerCountText = "無";
                    }
                    else if (selectedRoomList.Any(room => !HeatExchangerExists(room)) == false)
                    {
                        heatExchangerCountText = "有";
                    }
                    else
                    {
                        heatExchangerCountText = "有、無";
                    }

                    // A set, so a ventilation appliance shared by several selected rooms' systems
                    // is listed only once.
                    var appInfos = new HashSet<ApplianceInfo>();

                    foreach (Room room in selectedRoomList)
                    {
                        // Rooms with no designed ventilation volume count as zero.
                        totalVentilationVolume += room.Ventilation.DesigningVentilationVolume.GetValueOrDefault();
                        ILoadValue loadValue = room.GetLoadValue();

                        // Sums the cooling load hour by hour across rooms, so the later lines show
                        // the combined load at each time slot, not the sum of each room's own
                        // peak.
                        foreach (var timeType in (TimeTypes[])Enum.GetValues(typeof(TimeTypes)))
                        {
                            decimal? sum = MathUtilities.AddValue(totalCoolingLoadTime.GetValue(timeType), loadValue.TotalCoolingTime.GetValue(timeType).GetValueOrDefault());
                            totalCoolingLoadTime.SetValue(timeType, sum);
                        }
                        totalHeating += loadValue.TotalHeating.GetValueOrDefault();
                        simpleTotalCooling += room.LoadValue.SimpleTotalCooling.GetValueOrDefault();
                        simpleTotalHeating += room.LoadValue.SimpleTotalHeating.GetValueOrDefault();
                        // Takes every appliance whose ventilation-system Uid belongs to one of
                        // this room's ventilation systems; an appliance with no system Uid is
                        // compared as Guid.Empty.
                        var systemInfos = Project.Current.ApplianceContainer.AppInfos
                                                 .Where(info => (VContainer.GetVSystems(Project.Current, room.Uid).Select(x => x.Uid))
                                                 .Contains(info.VSystemUid.GetValueOrDefault()));
                        // Appliances with a blank number are left out because only numbers are
                        // shown in the system list.
                        foreach (ApplianceInfo info in systemInfos.Where(info => string.IsNullOrWhiteSpace(info.Number) == false))
                        {
                            appInfos.Add(info);
                        }
                    }
                    List<string> systemNumbers = appInfos.Select(info => info.Number).ToList();
                    // Sorted with TextTools.CompareNumberTo, then joined with the Japanese comma.
                    systemNumbers.Sort(TextTools.CompareNumberTo);
                    string systemNumberText = string.Join("、", systemNumbers);
                    // text starts as null; C# string concatenation treats null as empty, so the
                    // first += yields just the new line.
                    text += "設計換気量: " + totalVentilationVolume.ToString("#,##0") + " m²/h";
                    text += Environment.NewLine;
                    text += "換気系統: " + systemNumberText;
                    text += Environment.NewLine;
                    text += "熱交換器: " + heatExchangerCountText;
                    string systemNumber = null;
                    // Only the first AC-container room matching any selected room decides the AC
                    // system shown, so one system number appears even when the selected rooms
                    // belong to different systems.
                    var acRoom = Project.Current.AcContainer.Rooms.FirstOrDefault(item => selectedRoomList.Any(item2 => item2.Uid == item.Room.Uid));
                    if (acRoom != null)
                    {
                        systemNumber = AcRoom.GetAcSystem(Project.Current, acRoom).Number;
                    }
                    text += Environment.NewLine;
                    text += "空調系統: " + (string.IsNullOrWhiteSpace(systemNumber) ? "未設定" : systemNumber);
                    // Detailed mode reports per-hour cooling totals and heating from
                    // GetLoadValue(); the simple selection mode reports the SimpleTotalCooling and
                    // SimpleTotalHeating sums instead. Both sets of totals are accumulated above
                    // whichever branch runs.
                    if (Project.Current.BuildingInfo.SelectionMode != SelectionModes.簡易選定モード)
                    {
                        text += Environment.NewLine;
                        text += "【冷房負荷の集計】";
                        text += Environment.NewLine;
                        text += GetLoadValue(totalCoolingLoadTime, TimeTypes.Time9) + "、";
                        text += GetLoadValue(totalCoolingLoadTime, TimeTypes.Time12);
                        text += Environment.NewLine;
                        text += GetLoadValue(totalCoolingLoadTime, TimeTypes.Time14) + "、";
                        text += GetLoadValue(totalCoolingLoadTime, TimeTypes.Time16);
                        text += Environment.NewLine;
                        text += "【暖房負荷の集計】";
                        text += Environment.NewLine;
                        // Converts W to kW: 12,345 W becomes 12.345, which is passed to
                        // MathUtilities.RoundUp with 2 and printed with two decimals.
                        decimal totalHeatingValue = totalHeating / 1000;
                        totalHeatingValue = MathUtilities.RoundUp(totalHeatingValue, 2);
                        text += totalHeatingValue.ToString("#,##0.00") + " kW";
                    }
                    else
                    {
                        decimal simpleTotalCoolingValue = simpleTotalCooling / 1000;
                        simpleTotalCoolingValue = MathUtilities.RoundUp(simpleTotalCoolingValue, 2);
                        text += Environment.NewLine;
                        text += "[冷房負荷の集計]";
                        text += Environment.NewLine;
                        text += simpleTotalCoolingValue.ToString("#,##0.00") + " kW";

                        decimal simpleTotalHeatingValue = simpleTotalHeating / 1000;
                        simpleTotalHeatingValue = MathUtilities.RoundUp(simpleTotalHeatingValue, 2);
                        text += Environment.NewLine;
                        text += "[暖房負荷の集計]";
                        text += Environment.NewLine;
                        text += simpleTotalHeatingValue.ToString("#,##0.00") + " kW";
                    }
                }
                else
                {
                    // Shown when there is no floor entry or no room on the selected floor is
                    // selected.
                    text = "室が選択されていません。";
                }
                return text;
            }
        }

        /// 選定対象となる室一覧を取得します。
        private IList<Room> GetAirConditionRoomList(Floor floor)
        {
            // A room qualifies if it is air-conditioned, or if it is not but ApplianceContainer
            // reports an outdoor-air treatment appliance for it.
            var airconditionRooms = new List<Room>();
            foreach (Room room in floor.Rooms)
            {
                if (room.IsAirCondition)
                {
                    airconditionRooms.Add(room);
                }
                else
                {
                    if (ApplianceContainer.OutdoorAirTeatmentApplianceExists(Project.Current, room.Uid))
                    {
                        airconditionRooms.Add(room);
                    }
                }
            }
            return airconditionRooms;
        }

        /// <summary>
        /// Formats one time slot of a summed load as "&lt;hour&gt;時: &lt;kW&gt; kW", with the hour
        /// from LoadTimeValue.GetTime and W converted to kW the same way as the heating total.
        /// </summary>
        private string GetLoadValue(LoadTimeValue totalLoadValue, TimeTypes timeType)
        {
            decimal value = totalLoadValue.GetValue(timeType).GetValueOrDefault() / 1000;
            value = MathUtilities.RoundUp(value, 2);
            var text = LoadTimeValue.GetTime(timeType).ToString() + "時: " + value.ToString("#,##0.00") + " kW";
            return text;
        }

        /// <summary>
        /// True when any appliance that has selection info and sits on one of the room's
        /// ventilation systems belongs to a group whose category code has a heat-exchange function.
        /// The Uid query is deferred and is re-run for each appliance tested.
        /// </summary>
        private bool HeatExchangerExists(Room room)
        {
            var systemUids = VContainer.GetVSystems(Project.Current, room.Uid).Select(x => x.Uid);
            var infos = Project.Current.ApplianceContainer.AppInfos
                .Where(info => info.SelectionInfo != null && systemUids.Contains(info.VSystemUid.GetValueOrDefault()));
            return infos.Any(info => ApplianceGroup.HasHeatExchangeFunction(info.SelectionInfo.Group.EqCategoryCode));
        }

        /// <summary>
        /// One selectable row in the list; it reads its room and project state live on each
        /// property access and reports selection changes to its owning view model.
        /// </summary>
        public class ViewRoom
        {
            /// <summary>
            /// Indexed by (int)TimeTypes, so entry order must follow the enum order used for the
            /// Time9, Time12, Time14 and Time16 legend brushes.
            /// </summary>
            public static readonly Brush[] TimeBrushes = new Brush[]
            {
                new SolidColorBrush(Colors.Blue),
                new SolidColorBrush(Colors.Green),
                new SolidColorBrush(Colors.Yellow),
                new SolidColorBrush(Colors.Orange)
            };

            private static readonly Brush nonAcRoomBorderBrush = new SolidColorBrush(Colors.Gray);

            private readonly ViewModelBase vm;

            private bool isSelected;

            public ViewRoom(ViewModelBase vm, Room room, bool isSelected)
            {
                this.vm = vm;

                this.Room = room;
                this.isSelected = isSelected;
                this.AcSystemChangeCommand = new DelegateCommand(this.AcSystemChangeCanExecute, this.AcSystemChangeExecute);
            }

            public Room Room { get; }

            public ICommand AcSystemChangeCommand { get; private set; }

            /// <summary>
            /// Air-conditioned rooms are coloured by the time slot of their peak cooling load;
            /// other listed rooms, which are there through outdoor-air equipment, get the gray
            /// brush.
            /// </summary>
            public Brush TimeBrush
            {
                get
                {
                    Brush brush;
                    if (this.Room.IsAirCondition)
                    {
                        ILoadValue LoadValue = this.Room.GetLoadValue();
                        TimeTypes timeType = LoadValue.TotalCoolingTime.MaxTimeType;
                        brush = TimeBrushes[(int)timeType];
                    }
                    else
                    {
                        brush = nonAcRoomBorderBrush;
                    }
                    return brush;
                }
            }

            public AcSystem AcSystem
            {
                get
                {
                    return this.GetAcSystem(this.Room);
                }
            }

            public bool IsAcSystemContains
            {
                get
                {
                    return this.AcSystem != null;
                }
            }

            private const int MaxAcSystemNameLengthOfButton = 10;

            /// <summary>
            /// Label fallback chain: the system number, else its name, else "系統 " plus its
            /// one-based position in the project's system list. Returns null when the room has no
            /// AC system.
            /// </summary>
            private string GetAcSystemNameOfButtonFullText()
            {
                string text = null;

                AcSystem acSystem = this.AcSystem;
                if (acSystem != null)
                {
                    text = acSystem.Number;
                    if (string.IsNullOrEmpty(text))
                    {
                        text = acSystem.Name;
                        if (string.IsNullOrEmpty(text))
                        {
                            int index = Project.Current.AcContainer.Systems.IndexOf(acSystem);
                            text = "系統 " + (index + 1).ToString();
                        }
                    }
                }

                return text;
            }

            /// <summary>
            /// Keeps at most the first 10 characters and always appends "...", so "A-1" becomes
            /// "A-1..." and a 12-character name becomes its first 10 characters plus "...".
            /// </summary>
            public string AcSystemNameOfButton
            {
                get
                {
                    string name = this.GetAcSystemNameOfButtonFullText();
                    if (name != null)
                    {
                        if (name.Length > MaxAcSystemNameLengthOfButton)
                        {
                            name = name.Substring(0, MaxAcSystemNameLengthOfButton);
                        }
                        name += "...";
                    }
                    return name;
                }
            }

            /// <summary>
            /// Non-null only when the full label is longer than the button limit, so short labels
            /// get no tooltip.
            /// </summary>
            public string AcSystemNameOfToolTip
            {
                get
                {
                    string toolTip = null;
                    string name = this.GetAcSystemNameOfButtonFullText();
                    if (name != null && name.Length > MaxAcSystemNameLengthOfButton)
                    {
                        toolTip = name;
                    }
                    return toolTip;
                }
            }

            public string Text
            {
                get
                {
                    // A room with no floor gets an empty floor name, leaving a leading space
                    // before the room name.
                    string floorName = this.Room.Floor != null ? this.Room.Floor.Name : "";
                    string text = floorName + " " + this.Room.Name;
                    text += Environment.NewLine;
                    text += this.Room.IsAirCondition ? "空調室" : "非空調室";
                    text += Environment.NewLine;
                    text += "室面積: " + this.Room.Area.GetValueOrDefault().ToString("#,##0") + " m²";
                    text += Environment.NewLine;
                    // Load lines are added only for air-conditioned rooms; detailed mode shows the
                    // peak cooling value with its hour, simple mode shows the simple totals in W.
                    if (this.Room.IsAirCondition)
                    {
                        if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                        {
                            ILoadValue LoadValue = this.Room.GetLoadValue();
                            text += "冷房負荷: " + LoadValue.TotalCoolingTime.MaxValue.GetValueOrDefault().ToString("#,##0") + " W";
                            text += " (" + LoadValue.TotalCoolingTime.MaxTime.ToString() + "時)";
                            text += Environment.NewLine;
                            text += "暖房負荷: " + LoadValue.TotalHeating.GetValueOrDefault().ToString("#,##0") + " W";
                        }
                        else
                        {
                            RoomLoad roomLoad = this.Room.LoadValue;
                            text += "冷房負荷: " + roomLoad.SimpleTotalCooling.GetValueOrDefault().ToString("#,##0") + " W";
                            text += Environment.NewLine;
                            text += "暖房負荷: " + roomLoad.SimpleTotalHeating.GetValueOrDefault().ToString("#,##0") + " W";
                        }
                    }
                    return text;
                }
            }

            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    // The event is raised only on a real change and is sent through the owning
                    // view model, so the bound summary text is recomputed.
                    if (this.isSelected != value)
                    {
                        this.isSelected = value;
                        this.vm.RaisePropertyChangedEvent(nameof(AcSelectionRoomListViewModel.RoomInfoText));
                    }
                }
            }

            /// <summary>
            /// Enabled only while a project is open, the room belongs to an AC system, and that
            /// system is not already the active one.
            /// </summary>
            private bool AcSystemChangeCanExecute()
            {
                bool canMove = false;
                var acSystem = this.AcSystem;
                if (Project.IsCurrent && acSystem != null && acSystem != Project.Current.AcContainer.ActiveSystem)
                {
                    canMove = true;
                }
                return canMove;
            }

            /// <summary>
            /// The room is selected first so it stays selected in the summary; the active system is
            /// then switched and the owning view model is reset.
            /// </summary>
            private void AcSystemChangeExecute()
            {
                this.IsSelected = true;
                if (Project.IsCurrent)
                {
                    Project.Current.AcContainer.ActiveSystem = this.AcSystem;
                    this.vm.OnBindReset();
                }
            }

            /// <summary>
            /// Looks up the AC-container room by this room's Uid; returns null when no project is
            /// open or the room has no AC entry.
            /// </summary>
            private AcSystem GetAcSystem(Room room)
            {
                AcSystem acSystem = null;
                if (Project.IsCurrent)
                {
                    AcRoom acRoom = Project.Current.AcContainer.Rooms.TryItem(room.Uid);
                    if (acRoom != null)
                    {
                        acSystem = AcRoom.GetAcSystem(Project.Current, acRoom);
                    }
                }
                return acSystem;
            }

            /// <summary>
            /// Null-conditional, so a wrapper without a room yields null rather than throwing.
            /// </summary>
            public override string ToString()
            {
                return this.Room?.ToString();
            }
        }

        /// <summary>
        /// False until the cache is built and again after each Update; read and set only by
        /// ViewRoomDictionary.
        /// </summary>
        private bool isDictionaryUpdated;

        /// <summary>
        /// Only invalidates the cache; no rebuild happens until ViewRooms or another reader touches
        /// ViewRoomDictionary, and selections survive that rebuild for rooms still present on the
        /// same floor.
        /// </summary>
        public override void Update()
        {
            this.isDictionaryUpdated = false;
        }
    }
}
