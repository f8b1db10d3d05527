/*
 * Builds the rows and column layout of a load-summary grid for the active air-conditioning system,
 * with one row per system, zone and room. AcSelectionZoneGrid assembles its rows lazily from
 * Project.Current in a fixed order: the system, then each zone followed by its rooms. It also maps
 * each column index to a property name and number format on AcSelectionZone, which reads its
 * values from whichever system, zone or room it wraps. Which columns show depends on the project's
 * selection mode, and which cells show depends on the row kind and whether the room is air
 * conditioned. The peak-time helpers and both visibility classes rely on the numeric order of
 * AcSelectionZoneCols, so column indexes, dictionary keys and range checks must change together.
 * The outer view model owns the grid, finds the row index of a selected model object and raises
 * the column and grid updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// 負荷計算の居室リストグリッドのビューモデル
    /// </summary>
    public class AcSelectionZoneGridViewModel : ViewModelBase
    {

        /// <summary>
        /// 居室ゾーンリスト一覧表
        /// </summary>
        public class AcSelectionZoneGrid : AbstractGrid<AcSelectionZone>
        {
            /// <summary>
            /// 列のリスト
            /// </summary>
            public enum AcSelectionZoneCols
            {
                /// <summary>
                /// Each member's integer value is its column index. InitDic uses it as the
                /// dictionary key, the peak-time helpers add an offset to each group's 9時 member,
                /// and the visibility classes test contiguous ranges; for example, 室内負荷_冷房_顕熱_9時 is
                /// 7 and 負荷合計_暖房 is 41. Inserting or reordering a member shifts every index after
                /// it, so the four hourly members of each group must stay adjacent and in 9, 12,
                /// 14, 16 order.
                /// </summary>
                系統_ゾーン名,
                室情報_階,
                室情報_室番号,
                室情報_室名,
                室情報_室面積,
                室情報_室容積,
                室情報_設計用屋内条件,
                室内負荷_冷房_顕熱_9時,
                室内負荷_冷房_顕熱_12時,
                室内負荷_冷房_顕熱_14時,
                室内負荷_冷房_顕熱_16時,
                室内負荷_冷房_潜熱_9時,
                室内負荷_冷房_潜熱_12時,
                室内負荷_冷房_潜熱_14時,
                室内負荷_冷房_潜熱_16時,
                室内負荷_暖房,
                外気負荷_冷房_顕熱_9時,
                外気負荷_冷房_顕熱_12時,
                外気負荷_冷房_顕熱_14時,
                外気負荷_冷房_顕熱_16時,
                外気負荷_冷房_潜熱_9時,
                外気負荷_冷房_潜熱_12時,
                外気負荷_冷房_潜熱_14時,
                外気負荷_冷房_潜熱_16時,
                外気負荷_冷房_9時,
                外気負荷_冷房_12時,
                外気負荷_冷房_14時,
                外気負荷_冷房_16時,
                外気負荷_暖房,
                負荷合計_冷房_顕熱_9時,
                負荷合計_冷房_顕熱_12時,
                負荷合計_冷房_顕熱_14時,
                負荷合計_冷房_顕熱_16時,
                負荷合計_冷房_潜熱_9時,
                負荷合計_冷房_潜熱_12時,
                負荷合計_冷房_潜熱_14時,
                負荷合計_冷房_潜熱_16時,
                負荷合計_冷房_9時,
                負荷合計_冷房_12時,
                負荷合計_冷房_14時,
                負荷合計_冷房_16時,
                負荷合計_暖房,
                簡易熱負荷_冷房_単位負荷,
                簡易熱負荷_合計_合計,
                簡易熱負荷_暖房_単位負荷,
                簡易熱負荷_暖房_合計
            }

            /// <summary>
            /// GetColumnsIsVisible and MoveCursor both use this one instance, so both apply the
            /// same mode-dependent hiding rules.
            /// </summary>
            private readonly IColumnVisibility columnVisivility;

            public AcSelectionZoneGrid()
            {
                columnVisivility = new AcSelectionZoneGridColumnVisibility();
                // The cell view receives this grid so it can look up the row item for a row number
                // when it decides cell visibility.
                CellView = new AcSelectionZoneGridCellView(this);
            }

            /// <summary>
            /// 行アイテムのリスト
            /// </summary>
            public override IList<AcSelectionZone> RowItems
            {
                get
                {
                    // The list is built only when rowItemList is null and is then returned
                    // unchanged, so it reflects Project.Current as it was when this getter found
                    // the cache empty.
                    if (rowItemList == null)
                    {
                        var list = new List<AcSelectionZone>();

                        var system = Project.Current.AcContainer.ActiveSystem;
                        // With no active system, or with a system that has no outdoor appliance
                        // UIDs, the grid gets an empty list rather than null.
                        if (system != null && system.OutdoorApplianceInfoUids.Any())
                        {
                            // The system summary row is added before anything else, so it is row 0
                            // whenever the list has any rows.
                            var systemInfo = new AcSelectionZone(system);
                            list.Add(systemInfo);

                            // Zones are filtered by SystemUid and keep the container's enumeration
                            // order. Each zone row is followed directly by its own room rows,
                            // giving for example: system, zone A, room A1, room A2, zone B, room
                            // B1.
                            var zones = Project.Current.AcContainer.Zones.Where(item => item.SystemUid == system.Uid);
                            foreach (var zone in zones)
                            {
                                var acZone = new AcSelectionZone(zone);
                                list.Add(acZone);
                                var rooms = AcContainer.GetAcZoneRooms(Project.Current, zone.Uid);
                                foreach (var room in rooms)
                                {
                                    var acRoom = new AcSelectionZone(room);
                                    list.Add(acRoom);

                                }
                            }
                        }

                        rowItemList = list;
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 室内ピーク時刻 顕熱列の時刻の列番号を取得
            /// </summary>
            public int? GetIndoorMaxSHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                var time = item.LoadValue.IndoorCoolingSHTime.MaxTimeType;
                // The peak column is the group's first hourly column plus the integer value of the
                // peak time type. This only works if the time type's values run 0 to 3 in the same
                // 9, 12, 14, 16 order as the columns; a value of 2 gives 7 + 2 = 9, the
                // 室内負荷_冷房_顕熱_14時 column. Despite the nullable return type, this method has no null
                // return path.
                int col = (int)AcSelectionZoneCols.室内負荷_冷房_顕熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 室内ピーク時刻 潜熱列の時刻の列番号を取得
            /// </summary>
            public int? GetIndoorMaxLHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                var time = item.LoadValue.IndoorCoolingLHTime.MaxTimeType;
                // The same offset rule applies to the indoor latent group: 11 plus the time value,
                // so 9時 through 16時 map to columns 11 to 14.
                int col = (int)AcSelectionZoneCols.室内負荷_冷房_潜熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 外気ピーク時刻 顕熱列の時刻の列番号を取得
            /// </summary>
            public int? GetOutdoorMaxSHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                // A room connected to outdoor-air-processing air conditioning gets no outdoor peak
                // column, so callers must handle a null index. System and zone rows never take
                // this branch, because IsOAAConnection is false for them.
                if (item.IsOAAConnection)
                {
                    return null;
                }
                // Unlike the indoor helpers, this reads the peak from the row's computed
                // OutdoorAirCoolingSHTime property rather than from a LoadValue property. With
                // base 16, a time value of 3 gives column 19.
                var time = item.OutdoorAirCoolingSHTime.MaxTimeType;
                int col = (int)AcSelectionZoneCols.外気負荷_冷房_顕熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 外気ピーク時刻 潜熱列の時刻の列番号を取得
            /// </summary>
            public int? GetOutdoorMaxLHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                // Rooms tied to outdoor-air processing get null here, as in the outdoor sensible
                // helper.
                if (item.IsOAAConnection)
                {
                    return null;
                }
                var time = item.OutdoorAirCoolingLHTime.MaxTimeType;
                // The base column is 20, so results fall in 20 to 23.
                int col = (int)AcSelectionZoneCols.外気負荷_冷房_潜熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 外気ピーク時刻 冷房列の時刻の列番号を取得
            /// </summary>
            public int? GetOutdoorMaxLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                if (item.IsOAAConnection)
                {
                    return null;
                }
                var time = item.OutdoorAirCoolingTime.MaxTimeType;
                // The base column for the combined outdoor cooling group is 24, so results fall in
                // 24 to 27.
                int col = (int)AcSelectionZoneCols.外気負荷_冷房_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 負荷合計ピーク時刻 顕熱列の時刻の列番号を取得
            /// </summary>
            public int? GetTotalMaxSHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                var time = item.LoadValue.TotalCoolingSHTime.MaxTimeType;
                // Totals apply to every row kind and have no null branch; base 29 gives columns 29
                // to 32.
                int? col = (int)AcSelectionZoneCols.負荷合計_冷房_顕熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 負荷合計ピーク時刻 潜熱列の時刻の列番号を取得
            /// </summary>
            public int? GetTotalMaxLHLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                var time = item.LoadValue.TotalCoolingLHTime.MaxTimeType;
                // The base column is 33, so results fall in 33 to 36.
                int col = (int)AcSelectionZoneCols.負荷合計_冷房_潜熱_9時 + (int)time;
                return col;
            }

            /// <summary>
            /// 負荷合計ピーク時刻 冷房列の時刻の列番号を取得
            /// </summary>
            public int? GetTotalMaxLoadTimeValueCol(int row)
            {
                var item = GetRowItem(row);
                var time = item.LoadValue.TotalCoolingTime.MaxTimeType;
                // The base column is 37, so results fall in 37 to 40.
                int col = (int)AcSelectionZoneCols.負荷合計_冷房_9時 + (int)time;
                return col;
            }

            public bool GetColumnsIsVisible(int col)
            {
                // Only the project's selection mode decides the answer; the row plays no part.
                return this.columnVisivility.IsVisible(col);
            }

            public void MoveCursor()
            {
                // Passes the same mode-dependent visibility object to the base MoveCursor
                // overload.
                MoveCursor(this.columnVisivility);
            }

            protected override void InitDic()
            {


                // Each key is an AcSelectionZoneCols value, and each name string must equal a
                // property name on AcSelectionZone, because every entry is built from that name
                // and the AcSelectionZone type. A property and its string here must be renamed
                // together.
                var dic = GridColInfo.Dictionary;
                var zoneGridItemType = typeof(AcSelectionZone);
                // 列辞書にセットしていく。キーは列インデックスと対応付ける
                dic.Add((int)AcSelectionZoneCols.系統_ゾーン名, new GridValueColInfo("Name", zoneGridItemType));
                dic.Add((int)AcSelectionZoneCols.室情報_階, new GridValueColInfo("Floor", zoneGridItemType));
                dic.Add((int)AcSelectionZoneCols.室情報_室番号, new GridValueColInfo("Number", zoneGridItemType));
                dic.Add((int)AcSelectionZoneCols.室情報_室名, new GridValueColInfo("RoomName", zoneGridItemType));
                // These are .NET custom numeric formats: an area of 1234.5 shows as 1,234.50, and
                // under ###,##0.0 a volume of 1234.56 shows as 1,234.6.
                dic.Add((int)AcSelectionZoneCols.室情報_室面積, new GridValueColInfo("Area", zoneGridItemType, "#,##0.00"));
                dic.Add((int)AcSelectionZoneCols.室情報_室容積, new GridValueColInfo("Volume", zoneGridItemType, "###,##0.0"));
                dic.Add((int)AcSelectionZoneCols.室情報_設計用屋内条件, new GridValueColInfo("IndoorCondition", zoneGridItemType, "###,##0.0"));
                // The hourly load columns drop decimals: 12345.6 under #,###,##0 shows as 12,346.
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_顕熱_9時, new GridValueColInfo("IndoorCoolingSH9", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_顕熱_12時, new GridValueColInfo("IndoorCoolingSH12", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_顕熱_14時, new GridValueColInfo("IndoorCoolingSH14", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_顕熱_16時, new GridValueColInfo("IndoorCoolingSH16", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_潜熱_9時, new GridValueColInfo("IndoorCoolingLH9", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_潜熱_12時, new GridValueColInfo("IndoorCoolingLH12", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_潜熱_14時, new GridValueColInfo("IndoorCoolingLH14", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_冷房_潜熱_16時, new GridValueColInfo("IndoorCoolingLH16", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.室内負荷_暖房, new GridValueColInfo("IndoorHeating", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_顕熱_9時, new GridValueColInfo("OutdoorAirCoolingSH9", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_顕熱_12時, new GridValueColInfo("OutdoorAirCoolingSH12", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_顕熱_14時, new GridValueColInfo("OutdoorAirCoolingSH14", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_顕熱_16時, new GridValueColInfo("OutdoorAirCoolingSH16", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_潜熱_9時, new GridValueColInfo("OutdoorAirCoolingLH9", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_潜熱_12時, new GridValueColInfo("OutdoorAirCoolingLH12", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_潜熱_14時, new GridValueColInfo("OutdoorAirCoolingLH14", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_潜熱_16時, new GridValueColInfo("OutdoorAirCoolingLH16", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_9時, new GridValueColInfo("OutdoorAirCooling9", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_12時, new GridValueColInfo("OutdoorAirCooling12", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_14時, new GridValueColInfo("OutdoorAirCooling14", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_冷房_16時, new GridValueColInfo("OutdoorAirCooling16", zoneGridItemType, "#,###,##0"));
                dic.Add((int)AcSelectionZoneCols.外気負荷_暖房, new GridValueColInfo("OutdoorAirHeating", zoneGridItemType, "#,###,##0"));

                // The total columns use ##,###,##0, which formats ordinary values the same way;
                // for example, 1234567 shows as 1,234,567.
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_顕熱_9時, new GridValueColInfo("TotalCoolingSH9", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_顕熱_12時, new GridValueColInfo("TotalCoolingSH12", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_顕熱_14時, new GridValueColInfo("TotalCoolingSH14", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_顕熱_16時, new GridValueColInfo("TotalCoolingSH16", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_潜熱_9時, new GridValueColInfo("TotalCoolingLH9", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_潜熱_12時, new GridValueColInfo("TotalCoolingLH12", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_潜熱_14時, new GridValueColInfo("TotalCoolingLH14", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_潜熱_16時, new GridValueColInfo("TotalCoolingLH16", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_9時, new GridValueColInfo("TotalCooling9", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_12時, new GridValueColInfo("TotalCooling12", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_14時, new GridValueColInfo("TotalCooling14", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_冷房_16時, new GridValueColInfo("TotalCooling16", zoneGridItemType, "##,###,##0"));
                dic.Add((int)AcSelectionZoneCols.負荷合計_暖房, new GridValueColInfo("TotalHeating", zoneGridItemType, "##,###,##0"));

                // 簡易熱負荷
                dic.Add((int)AcSelectionZoneCols.簡易熱負荷_冷房_単位負荷, new GridValueColInfo("SimpleUnitCooling", zoneGridItemType, "##0.0"));
                dic.Add((int)AcSelectionZoneCols.簡易熱負荷_合計_合計, new GridValueColInfo("SimpleTotalCooling", zoneGridItemType, "##,###,##0"));
                // The simple unit-load columns keep one decimal, so 85.24 under ##0.0 shows as
                // 85.2, while the simple totals drop decimals as the other totals do.
                dic.Add((int)AcSelectionZoneCols.簡易熱負荷_暖房_単位負荷, new GridValueColInfo("SimpleUnitHeating", zoneGridItemType, "##0.0"));
                dic.Add((int)AcSelectionZoneCols.簡易熱負荷_暖房_合計, new GridValueColInfo("SimpleTotalHeating", zoneGridItemType, "##,###,##0"));
            }
        }

        /// <summary>
        /// １行分格納するクラス
        /// </summary>
        public class AcSelectionZone
        {
            /// <summary>
            /// Each instance wraps one kind of row. A system row sets only system, a zone row sets
            /// acZone plus the system found by its SystemUid, and a room row sets acRoom plus the
            /// system from AcRoom.GetAcSystem. IsAcZone and IsAcRoom test these fields, so every
            /// property branches on which one is non-null.
            /// </summary>
            private readonly AcSystem system;
            private readonly AcZone acZone;
            private readonly AcRoom acRoom;

            /// <summary>
            /// コンストラクタ(系統)
            /// </summary>
            public AcSelectionZone(AcSystem system)
            {
                this.system = system;
                // The system row's LoadValue is captured once here from SystemLoad; the load
                // columns of this row read through it.
                LoadValue = system.SystemLoad.LoadValue;
            }

            /// <summary>
            /// コンストラクタ(ゾーン)
            /// </summary>
            public AcSelectionZone(AcZone acZone)
            {
                var systems = Project.Current.AcContainer.Systems;
                // FirstOrDefault leaves system null when no system has the zone's SystemUid. For
                // zone and room rows, none of the properties below read system, because the zone
                // or room branch always returns first.
                system = systems.FirstOrDefault(item => item.Uid == acZone.SystemUid);
                this.acZone = acZone;
                LoadValue = acZone.LoadValue;
            }

            /// <summary>
            /// コンストラクタ(室)
            /// </summary>
            public AcSelectionZone(AcRoom acRoom)
            {
                // A room row takes its load values from the AcRoom wrapper, while the room's own
                // details (floor, number, name, area, volume) come from acRoom.Room.
                this.acRoom = acRoom;
                system = AcRoom.GetAcSystem(Project.Current, acRoom);
                LoadValue = acRoom.LoadValue;
            }

            #region ビルディング情報

            /// <summary>
            /// ゾーンの場合はそのAcZone.Uidを、
            /// それ以外はEmptyとなる
            /// </summary>
            public Guid ZoneUid => acZone?.Uid ?? new Guid();
            /// <summary>
            /// ゾーンかどうか
            /// </summary>
            public bool IsAcZone => acZone != null;

            /// <summary>
            /// 居室の場合はその室のUidを、
            /// それ以外はEmptyを設定
            /// </summary>
            public Guid RoomUid => acRoom?.Uid ?? new Guid();

            /// <summary>
            /// 居室かどうか
            /// </summary>
            public bool IsAcRoom => acRoom != null;

            /// <summary>
            /// 居室及びそれが、外気処理空調の連結対象である場合にはTrue
            /// </summary>
            public bool IsOAAConnection
            {
                get
                {
                    // Only room rows can be connected, so system and zone rows always report
                    // false.
                    return this.IsAcRoom && this.acRoom.IsOAAConnection;
                }
            }

            /// <summary>
            /// 一覧表示に表示する項目名 ゾーン名を返す
            /// </summary>
            public string Name
            {
                get
                {
                    // Zone rows show the zone name and the system row shows the system name. Room
                    // rows return null because their text appears in RoomName instead.
                    if (IsAcZone)
                    {
                        return acZone.Name;
                    }
                    if (IsAcRoom)
                    {
                        return null;
                    }
                    return system?.Name;
                }
            }

            public string Floor
            {
                get
                {
                    // A room row shows its room's floor, a zone row leaves the cell empty, and the
                    // system row shows the system's outdoor floor name.
                    if (IsAcRoom)
                    {
                        return acRoom.Room?.Floor?.Name;
                    }
                    if (IsAcZone)
                    {
                        return null;
                    }
                    if (!IsAcRoom && !IsAcZone)
                    {
                        return this.system?.OutdoorFloor?.Name;
                    }
                    return null;
                }
            }
            public string Number => this.acRoom?.Room.Number;

            public string RoomName
            {
                get
                {
                    if (IsAcRoom)
                    {
                        return acRoom.Room?.Name;
                    }
                    return null;
                }
            }

            public decimal? Area
            {
                get
                {
                    // The three row kinds read area from three different sources: a zone from its
                    // load totals, a room from the room itself, and the system row from
                    // SystemLoad.TotalArea.
                    if (IsAcZone)
                    {
                        return acZone.LoadValue.TotalArea;
                    }
                    if (IsAcRoom)
                    {
                        return acRoom.Room?.Area;
                    }
                    return this.system?.SystemLoad.TotalArea;
                }
            }

            public decimal? Volume => this.acRoom?.Room?.Volume;

            public bool IsAirCondition => IsAcRoom && acRoom.Room.IsAirCondition;
            public string IndoorCondition => this.acRoom?.Room?.IndoorCondition?.Name;

            public LoadValue LoadValue { get; }

            /// <summary>
            /// 外気負荷_冷房_顕熱 のピーク時刻（9～16時で一番値が高い時刻）
            /// </summary>
            public LoadTimeValue OutdoorAirCoolingSHTime => LoadValue?.GetOutdoorAirCoolingSHTime();

            /// <summary>
            /// 外気負荷_冷房_潜熱 のピーク時刻（9～16時で一番値が高い時刻）
            /// </summary>
            public LoadTimeValue OutdoorAirCoolingLHTime => LoadValue?.GetOutdoorAirCoolingLHTime();

            /// <summary>
            /// 外気負荷_冷房 のピーク時刻（9～16時で一番値が高い時刻）
            /// </summary>
            public LoadTimeValue OutdoorAirCoolingTime => LoadValue?.GetOutdoorAirCoolingTime();

            /// <summary>
            /// 室内負荷_冷房_顕熱_9時
            /// </summary>
            public decimal? IndoorCoolingSH9 => LoadValue?.GetIndoorCoolingSHTime()?.Value9;

            /// <summary>
            /// 室内負荷_冷房_顕熱_12時
            /// </summary>
            public decimal? IndoorCoolingSH12 => LoadValue?.GetIndoorCoolingSHTime()?.Value12;

            /// <summary>
            /// 室内負荷_冷房_顕熱_14時
            /// </summary>
            public decimal? IndoorCoolingSH14 => LoadValue?.GetIndoorCoolingSHTime()?.Value14;

            /// <summary>
            /// 室内負荷_冷房_顕熱_16時
            /// </summary>
            public decimal? IndoorCoolingSH16 => LoadValue?.GetIndoorCoolingSHTime()?.Value16;

            /// <summary>
            /// 室内負荷_冷房_潜熱_9時
            /// </summary>
            public decimal? IndoorCoolingLH9 => LoadValue?.GetIndoorCoolingLHTime()?.Value9;

            /// <summary>
            /// 室内負荷_冷房_潜熱_12時
            /// </summary>
            public decimal? IndoorCoolingLH12 => LoadValue?.GetIndoorCoolingLHTime()?.Value12;

            /// <summary>
            /// 室内負荷_冷房_潜熱_14時
            /// </summary>
            public decimal? IndoorCoolingLH14 => LoadValue?.GetIndoorCoolingLHTime()?.Value14;

            /// <summary>
            /// 室内負荷_冷房_潜熱_16時
            /// </summary>
            public decimal? IndoorCoolingLH16 => LoadValue?.GetIndoorCoolingLHTime()?.Value16;

            /// <summary>
            /// 室内負荷_暖房
            /// </summary>
            public decimal? IndoorHeating => LoadValue?.IndoorHeating;

            /// <summary>
            /// 外気負荷_冷房_顕熱_9時
            /// </summary>
            public decimal? OutdoorAirCoolingSH9 => OutdoorAirCoolingSHTime?.Value9;

            /// <summary>
            /// 外気負荷_冷房_顕熱_12時
            /// </summary>
            public decimal? OutdoorAirCoolingSH12 => OutdoorAirCoolingSHTime?.Value12;

            /// <summary>
            /// 外気負荷_冷房_顕熱_14時
            /// </summary>
            public decimal? OutdoorAirCoolingSH14 => OutdoorAirCoolingSHTime?.Value14;

            /// <summary>
            /// 外気負荷_冷房_顕熱_16時
            /// </summary>
            public decimal? OutdoorAirCoolingSH16 => OutdoorAirCoolingSHTime?.Value16;
            /// <summary>
            /// 外気負荷_冷房_潜熱_9時
            /// </summary>
            public decimal? OutdoorAirCoolingLH9 => OutdoorAirCoolingLHTime?.Value9;

            /// <summary>
            /// 外気負荷_冷房_潜熱_12時
            /// </summary>
            public decimal? OutdoorAirCoolingLH12 => OutdoorAirCoolingLHTime?.Value12;

            /// <summary>
            /// 外気負荷_冷房_潜熱_14時
            /// </summary>
            public decimal? OutdoorAirCoolingLH14 => OutdoorAirCoolingLHTime?.Value14;

            /// <summary>
            /// 外気負荷_冷房_潜熱_16時
            /// </summary>
            public decimal? OutdoorAirCoolingLH16 => OutdoorAirCoolingLHTime?.Value16;

            /// <summary>
            /// 外気負荷_冷房_9時
            /// </summary>
            public decimal? OutdoorAirCooling9 => OutdoorAirCoolingTime?.Value9;

            /// <summary>
            /// 外気負荷_冷房_12時
            /// </summary>
            public decimal? OutdoorAirCooling12 => OutdoorAirCoolingTime?.Value12;

            /// <summary>
            /// 外気負荷_冷房_14時
            /// </summary>
            public decimal? OutdoorAirCooling14 => OutdoorAirCoolingTime?.Value14;

            /// <summary>
            /// 外気負荷_冷房_16時
            /// </summary>
            public decimal? OutdoorAirCooling16 => OutdoorAirCoolingTime?.Value16;

            /// <summary>
            /// 外気負荷_暖房
            /// </summary>
            public decimal? OutdoorAirHeating => LoadValue.GetOutdoorAirHeating();

            /// <summary>
            /// 負荷合計_冷房_顕熱_9時
            /// </summary>
            public decimal? TotalCoolingSH9 => LoadValue?.TotalCoolingSHTime?.Value9;

            /// <summary>
            /// 負荷合計_冷房_顕熱_12時
            /// </summary>
            public decimal? TotalCoolingSH12 => LoadValue?.TotalCoolingSHTime?.Value12;

            /// <summary>
            /// 負荷合計_冷房_顕熱_14時
            /// </summary>
            public decimal? TotalCoolingSH14 => LoadValue?.TotalCoolingSHTime?.Value14;

            /// <summary>
            /// 負荷合計_冷房_顕熱_16時
            /// </summary>
            public decimal? TotalCoolingSH16 => LoadValue?.TotalCoolingSHTime?.Value16;
            /// <summary>
            /// 負荷合計_冷房_潜熱_9時
            /// </summary>
            public decimal? TotalCoolingLH9 => LoadValue?.TotalCoolingLHTime?.Value9;

            /// <summary>
            /// 負荷合計_冷房_潜熱_12時
            /// </summary>
            public decimal? TotalCoolingLH12 => LoadValue?.TotalCoolingLHTime?.Value12;

            /// <summary>
            /// 負荷合計_冷房_潜熱_14時
            /// </summary>
            public decimal? TotalCoolingLH14 => LoadValue?.TotalCoolingLHTime?.Value14;

            /// <summary>
            /// 負荷合計_冷房_潜熱_16時
            /// </summary>
            public decimal? TotalCoolingLH16 => LoadValue?.TotalCoolingLHTime?.Value16;

            /// <summary>
            /// 負荷合計_冷房_9時
            /// </summary>
            public decimal? TotalCooling9 => LoadValue?.TotalCoolingTime?.Value9;

            /// <summary>
            /// 負荷合計_冷房_12時
            /// </summary>
            public decimal? TotalCooling12 => LoadValue?.TotalCoolingTime?.Value12;

            /// <summary>
            /// 負荷合計_冷房_14時
            /// </summary>
            public decimal? TotalCooling14 => LoadValue?.TotalCoolingTime?.Value14;

            /// <summary>
            /// 負荷合計_冷房_16時
            /// </summary>
            public decimal? TotalCooling16 => LoadValue?.TotalCoolingTime?.Value16;
            /// <summary>
            /// 負荷合計_暖房
            /// </summary>
            public decimal? TotalHeating => LoadValue?.TotalHeating;

            /// <summary>
            /// 簡易熱負荷_冷房_単位負荷
            /// </summary>
            public decimal? SimpleUnitCooling
            {
                get
                {
                    // A room row reads the simple unit value from the room's own LoadValue
                    // (acRoom.Room), not from the row's LoadValue taken from acRoom, and a missing
                    // Room yields null. Zones use their LoadValue, and the system row uses
                    // SystemLoad. SimpleTotalCooling, by contrast, always reads the row's
                    // LoadValue.
                    if (IsAcRoom)
                    {
                        return acRoom.Room?.LoadValue.SimpleUnitCooling;
                    }
                    if (IsAcZone)
                    {
                        return acZone.LoadValue.SimpleUnitCooling;
                    }
                    return system.SystemLoad.SimpleUnitCooling;
                }
            }

            /// <summary>
            /// 簡易熱負荷_合計_合計
            /// </summary>
            public decimal? SimpleTotalCooling => LoadValue.SimpleTotalCooling;

            /// <summary>
            /// 簡易熱負荷_暖房_単位負荷
            /// </summary>
            public decimal? SimpleUnitHeating
            {
                get
                {
                    // This uses the same three sources as SimpleUnitCooling: the room's own
                    // LoadValue, the zone's LoadValue or the system's SystemLoad.
                    if (IsAcRoom)
                    {
                        return acRoom.Room?.LoadValue.SimpleUnitHeating;
                    }
                    if (IsAcZone)
                    {
                        return acZone.LoadValue.SimpleUnitHeating;
                    }
                    return system.SystemLoad.SimpleUnitHeating;
                }
            }

            /// <summary>
            /// 簡易熱負荷_暖房_合計
            /// </summary>
            public decimal? SimpleTotalHeating => LoadValue.SimpleTotalHeating;
            #endregion

            public override string ToString()
            {
                // Only room rows have a RoomName, so system and zone rows return null here.
                return RoomName;
            }
        }

        /// <summary>
        /// 表示する列を決める
        /// </summary>
        public class AcSelectionZoneGridColumnVisibility : IColumnVisibility
        {
            public bool IsVisible(int col)
            {
                // Columns 0 to 6 (name and room information) are visible in both modes. Outside
                // simple selection mode, the four simple-load columns 42 to 45 are hidden; in
                // simple mode, the detailed load columns 7 to 41 are hidden instead, so the two
                // modes show separate sets of load columns.
                if (Project.Current.BuildingInfo.SelectionMode != ModelConstants.SelectionModes.簡易選定モード)
                {
                    // These range tests depend on enum order, so any member added between the
                    // bounds is hidden along with them.
                    if (col >= (int)AcSelectionZoneGrid.AcSelectionZoneCols.簡易熱負荷_冷房_単位負荷 && col <= (int)AcSelectionZoneGrid.AcSelectionZoneCols.簡易熱負荷_暖房_合計)
                    {
                        return false;
                    }
                }
                else
                {
                    if (col >= (int)AcSelectionZoneGrid.AcSelectionZoneCols.室内負荷_冷房_顕熱_9時 && col <= (int)AcSelectionZoneGrid.AcSelectionZoneCols.負荷合計_暖房)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 各セルの読み取り制御クラス
        /// </summary>
        public class AcSelectionZoneGridCellView : ICellView
        {
            private readonly AcSelectionZoneGrid viewModelGrid;

            public AcSelectionZoneGridCellView(AcSelectionZoneGrid viewModelGrid)
            {
                // Keeps the owning grid so each visibility check can fetch the row item for a row
                // number.
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セルの編集制御
            /// </summary>
            public bool? IsLocked(int row, int col)
            {
                // Gives no lock decision for any cell.
                return null;
            }

            public bool IsValueVisible(int row, int col)
            {
                var rowinfo = this.viewModelGrid.GetRowItem(row);
                if (rowinfo == null)
                {
                    // A row number with no item shows no values.
                    return false;
                }
                // System and zone rows always fail this test, so their indoor condition cells are
                // hidden while their indoor load cells stay visible. A room row that is not air
                // conditioned hides both its indoor condition and its indoor load columns 7 to 15.
                // This method never hides outdoor or total load columns.
                if (!rowinfo.IsAirCondition)
                {
                    if (col == (int)AcSelectionZoneGrid.AcSelectionZoneCols.室情報_設計用屋内条件)
                    {
                        return false;

                    }
                    // The upper bound 室内負荷_暖房 (15) adds indoor heating to the eight indoor cooling
                    // columns.
                    if (rowinfo.IsAcRoom && col >= (int)AcSelectionZoneGrid.AcSelectionZoneCols.室内負荷_冷房_顕熱_9時 && col <= (int)AcSelectionZoneGrid.AcSelectionZoneCols.室内負荷_暖房)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public AcSelectionZoneGridViewModel()
        {
            // The grid is created once here, and its private setter keeps it fixed for the view
            // model's lifetime.
            AcZoneGrid = new AcSelectionZoneGrid();
        }

        /// <summary>
        /// ゾーンのリスト
        /// </summary>
        public AcSelectionZoneGrid AcZoneGrid { get; private set; }

        /// <summary>
        /// 引数に入れたオブジェクトのアイテムインデックスを取得する
        /// </summary>
        public int GetRowIndex(object selectedObject, AcZone selectedObjectZone)
        {
            int rowIndex = -1;
            AcSelectionZone rowItem = null;

            // A zone selection matches the zone's own row by ZoneUid. Any object that is neither
            // AcZone nor ApplianceInfo leaves rowItem null, so the method returns -1.
            if (selectedObject is AcZone)
            {
                var zone = selectedObject as AcZone;
                rowItem = AcZoneGrid.RowItems.FirstOrDefault(item => item.ZoneUid == zone.Uid);
            }
            else if (selectedObject is ApplianceInfo)
            {
                // An appliance matches the row of the zone passed in selectedObjectZone. When that
                // zone is null, the lookup uses new Guid(), the same value every non-zone row
                // reports as ZoneUid, so it matches the first non-zone row in RowItems, which is
                // the system row.
                var zoneUid = selectedObjectZone?.Uid ?? new Guid();
                rowItem = AcZoneGrid.RowItems.FirstOrDefault(item => item.ZoneUid == zoneUid);
            }

            if (rowItem != null)
            {
                // IndexOf finds the row in the cached list that the lookup above used.
                rowIndex = AcZoneGrid.RowItems.IndexOf(rowItem);
            }
            return rowIndex;
        }
        /// <summary>
        /// 描画を行うためのUpdate
        /// </summary>
        public override void Update()
        {
            // IsVisible recomputes column visibility from the selection mode on every call, so
            // this notification lets bound views read it again before the grid itself updates.
            UpdateColumnDiplay();
            AcZoneGrid.Update();
        }

        public void UpdateColumnDiplay()
        {
            // Raises a property-change notification named AbstractGridBase.UpdateGridColumn rather
            // than a property of this view model.
            OnPropertyChanged(AbstractGridBase.UpdateGridColumn);
        }
    }
}
