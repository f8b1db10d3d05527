/*
 * Imports rooms and building data from a STABRO load-calculation document into the current
 * project, backing the import dialog. The constructor builds one list of room entries from the
 * document and one from the project's rooms, and passes both to ImportGrid. The grid pairs them
 * under the selected MatchConditions and caches one row list per condition in the view model. Each
 * ImportCondition row asks the static IDocumentComparable, a DocumentComparableR06 bound to the
 * newest view model, which categories differ, and that sets its initial update check. On OK,
 * OkExecute checks that something is selected and that the place-name and room limits hold, then
 * asks for confirmation. After that, UpdateRoomR06 copies building info, the outdoor condition,
 * and each checked row's differing categories into the project.
 */
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.Stabro.AcLoad7.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Belnedex.Seacd.ViewModel
{
    /// <summary>
    /// STABRO取込画面のビューモデルクラスR06
    /// </summary>
    public class StabroFileImportViewModelR06 : ViewModelBase
    {
        /// <summary>
        /// ドキュメントからSeaCD室負荷へ入力させる文字列
        /// </summary>
        /// <remarks>取込、比較の両方を行う場合はクラスに分けた方が良い</remarks>
        public interface IDocumentComparable
        {
            /// <summary>
            /// 室データが一致しているか
            /// </summary>
            /// <param name="importFloorName"></param>
            /// <param name="importRoom"></param>
            /// <param name="seacdFloorName"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom);

            /// <summary>
            /// 換気データが一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsVentilationEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 空調データが一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsAirConditionEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 設計用屋内条件が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsIndoorConditionEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 照明負荷が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsLightingLoadEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 人体負荷が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsHumanLoadEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// その他の内部発熱負荷が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsOtherLoadEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 室内負荷（顕熱）が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsIndoorSHEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 室内負荷（潜熱）が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsIndoorLHEqual(Room importRoom, Room seacdRoom);

            /// <summary>
            /// 室外負荷（顕熱）が一致しているか
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            bool IsOutdoorTHEqual(Room importRoom, Room seacdRoom);
        }

        /// <summary>
        /// ドキュメントからSeaCD室負荷へ入力させる文字列
        /// </summary>
        /// <remarks>取込、比較の両方を行う場合はクラスに分けた方が良い</remarks>
        public class DocumentComparableR06 : IDocumentComparable
        {
            /// <summary>
            /// Owning view model. IsVentilationEqual reads its MatchCondition and its grid lists
            /// when a room's ventilation systems are shared with other rooms, so the comparison
            /// pairs the other rooms the same way the grid does.
            /// </summary>
            private readonly StabroFileImportViewModelR06 vm;

            /// <summary>
            /// コンストラクター
            /// </summary>
            /// <param name="vm"></param>
            public DocumentComparableR06(StabroFileImportViewModelR06 vm)
            {
                this.vm = vm;
            }

            /// <summary>
            /// 室データが一致しているか？
            /// </summary>
            /// <param name="importFloorName"></param>
            /// <param name="importRoom"></param>
            /// <param name="seacdFloorName"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsRoomEqual(string importFloorName, Room importRoom, string seacdFloorName, Room seacdRoom)
            {
                // Rooms are equal only when all the identity and size values match and the
                // imported room is air-conditioned. A non-air-conditioned import therefore always
                // shows a difference.
                return ((importFloorName == seacdFloorName)
                    && (importRoom.Name == seacdRoom.Name)
                    && (importRoom.Number == seacdRoom.Number)
                    && (importRoom.Area == seacdRoom.Area)
                    && (importRoom.FloorHeight == seacdRoom.FloorHeight)
                    && (importRoom.CeilingHeight == seacdRoom.CeilingHeight)
                    && (importRoom.Volume == seacdRoom.Volume)
                    && (importRoom.IsAirCondition == true));
            }

            /// <summary>
            /// 換気データが一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsVentilationEqual(Room importRoom, Room seacdRoom)
            {
                // Per-person and count values are compared first with exact equality. If any of
                // them differs, the method returns false without looking at any design air volumes
                // or ventilation systems.
                var isEquals
                    = ((importRoom.Ventilation.PeopleDensity == seacdRoom.Ventilation.PeopleDensity)
                    && (importRoom.Ventilation.PeopleCount == seacdRoom.Ventilation.PeopleCount)
                    && (importRoom.Ventilation.PeopleAirVolume == seacdRoom.Ventilation.PeopleAirVolume)
                    && (importRoom.Ventilation.VentilationCount == seacdRoom.Ventilation.VentilationCount)
                    && (importRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency == seacdRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency)
                    && (importRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency == seacdRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency));
                // Returning early here also skips the system queries below, which scan the
                // project's design rooms several times.
                if (!isEquals)
                {
                    return isEquals;
                }
                // These are the design-room links that tie this project room to ventilation
                // systems. The query is deferred, so it is evaluated again by Any and again by the
                // Join below.
                var designRooms = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == seacdRoom.Uid);
                if (designRooms.Any())
                {
                    // Join yields one system for each design-room link whose VSystemUid matches a
                    // system Uid. A room linked twice to the same system yields that system twice,
                    // and the sums below then count it twice.
                    var systems = designRooms.Join(
                        Project.Current.VContainer.Systems,
                        designRoom => designRoom.VSystemUid,
                        system => system.Uid,
                        (designRoom, system) => { return system; });
                    // When no link resolves to a known system, control falls through to the direct
                    // comparison of the room's own design ventilation volume at the end.
                    if (systems.Any())
                    {
                        // 給排気方式が同じ系統系について、給排気風量を確認
                        var supplyAirVolume = 0M;
                        // When the room has no supply systems, both supply totals stay 0 and
                        // compare as equal. The same holds for the exhaust totals, so only the
                        // side that has systems can make the result false.
                        var importSupplyAirVolume = 0M;
                        var exhaustAirVolume = 0M;
                        var importExhaustAirVolume = 0M;
                        // The match condition is read once so that every matched room nearby uses
                        // the same rule.
                        var condition = vm.MatchCondition.Value;

                        // 給気
                        var supplySystems = systems.Where(item => item.IsSupply);
                        // Supply and exhaust are checked separately, and a system marked both
                        // IsSupply and IsExhaust takes part in both checks.
                        if (supplySystems.Any())
                        {
                            // The project side is Count times SupplyAirVolume, summed over every
                            // supply system of the room, with a null volume counted as 0. For
                            // example, a system with Count 2 and volume 100 plus a system with
                            // Count 1 and volume 50 gives 250.
                            supplyAirVolume = supplySystems.Sum(item => (item.Count * item.SupplyAirVolume.GetValueOrDefault()));
                            // The import side starts from this room's imported design volume. A
                            // null volume counts as 0.
                            importSupplyAirVolume = importRoom.Ventilation.DesigningVentilationVolume.GetValueOrDefault();
                            // Only systems marked IsSameApp widen the totals to other rooms on the
                            // same system. For any other system, the room is compared on its own
                            // volumes.
                            foreach (var supplySystem in supplySystems.Where(item => item.IsSameApp))
                            {
                                // These are the other rooms on this system, found through their
                                // design-room links. The room being compared is excluded so that
                                // its volume is not added twice.
                                var filterRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == supplySystem.Uid && item.RoomUid != seacdRoom.Uid);
                                foreach (var otherRoom in filterRooms)
                                {
                                    // These are the other room's supply systems apart from the
                                    // current one, so the current system's volume, already in the
                                    // total, is not added again.
                                    var supplyRoomSystems = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)
                                        .Join(
                                        Project.Current.VContainer.Systems.Where(item => item.IsSupply && item.Uid != supplySystem.Uid),
                                        designRoom => designRoom.VSystemUid,
                                        system => system.Uid,
                                        (designRoom, system) => { return system; });
                                    // Every supply system the other room is linked to adds to the
                                    // project total, even a system this room does not use.
                                    supplyAirVolume += supplyRoomSystems.Sum(item => (item.Count * item.SupplyAirVolume.GetValueOrDefault()));

                                    // The other room's project entry is found by Uid in the grid's
                                    // project list. If it is missing, FirstOrDefault gives null,
                                    // GetMatchRoom then returns null, and nothing is added on the
                                    // import side.
                                    var otherImportRoom = vm.ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                    // The match uses the same condition value as the grid rows, so
                                    // the imported partner found here is the one the grid shows
                                    // for that room.
                                    var otherMatchRoom = vm.ImportEditGrid.GetMatchRoom(condition, vm.ImportEditGrid.ImportRoomInfoList, otherImportRoom);
                                    // A project room with no imported partner adds to the project
                                    // total but not to the import total, so the two totals then
                                    // differ unless other values make up for it.
                                    if (otherMatchRoom != null)
                                    {
                                        // The partner's imported design volume is added in full,
                                        // not split across its systems. A room that shares more
                                        // than one IsSameApp system with this room adds its volume
                                        // once for each shared system.
                                        importSupplyAirVolume += otherMatchRoom.Room.Ventilation.DesigningVentilationVolume.GetValueOrDefault();
                                    }
                                }
                            }
                        }

                        // 排気
                        var exhaustSystems = systems.Where(item => item.IsExhaust);
                        // Exhaust is checked in the same way as supply, using IsExhaust systems
                        // and ExhaustAirVolume.
                        if (exhaustSystems.Any())
                        {
                            // For example, one exhaust system with Count 3 and volume 40 gives a
                            // project exhaust total of 120.
                            exhaustAirVolume = exhaustSystems.Sum(item => (item.Count * item.ExhaustAirVolume.GetValueOrDefault()));
                            // Supply and exhaust both start from the same imported design volume,
                            // because the document carries one design volume for each room.
                            importExhaustAirVolume = importRoom.Ventilation.DesigningVentilationVolume.GetValueOrDefault();
                            // As with supply, only IsSameApp exhaust systems pull in the other
                            // rooms linked to them.
                            foreach (var exhaustSystem in exhaustSystems.Where(item => item.IsSameApp))
                            {
                                // The other rooms on this exhaust system, excluding the room being
                                // compared.
                                var filterRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == exhaustSystem.Uid && item.RoomUid != seacdRoom.Uid);
                                foreach (var otherRoom in filterRooms)
                                {
                                    // The other room's exhaust systems apart from the current one,
                                    // so the current system is not counted twice.
                                    var exhaustRoomSystems = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == otherRoom.RoomUid)
                                        .Join(
                                        Project.Current.VContainer.Systems.Where(item => item.IsExhaust && item.Uid != exhaustSystem.Uid),
                                        designRoom => designRoom.VSystemUid,
                                        system => system.Uid,
                                        (designRoom, system) => { return system; });
                                    // The other room's exhaust systems add to the project total
                                    // even when this room is not linked to them.
                                    exhaustAirVolume += exhaustRoomSystems.Sum(item => (item.Count * item.ExhaustAirVolume.GetValueOrDefault()));

                                    // The other room's partner is looked up in the same way as for
                                    // supply. A missing entry adds nothing to the import total.
                                    var otherImportRoom = vm.ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(item => item.Room.Uid == otherRoom.RoomUid);
                                    var otherMatchRoom = vm.ImportEditGrid.GetMatchRoom(condition, vm.ImportEditGrid.ImportRoomInfoList, otherImportRoom);
                                    if (otherMatchRoom != null)
                                    {
                                        importExhaustAirVolume += otherMatchRoom.Room.Ventilation.DesigningVentilationVolume.GetValueOrDefault();
                                    }
                                }
                            }
                        }

                        // For example, room A (imported 200) and room B (imported 100) are both
                        // linked only to one IsSameApp supply system with Count 1 and volume 300.
                        // Room B has no other supply system, so the project total is 300 and the
                        // import total is 200 + 100 = 300, which counts as equal.
                        return ((supplyAirVolume == importSupplyAirVolume)
                            && (exhaustAirVolume == importExhaustAirVolume));
                    }
                }
                // This is reached when the room has no design-room links or none of them resolves
                // to a system. The nullable values compare equal when both are null, and unequal
                // when only one is null.
                return (importRoom.Ventilation.DesigningVentilationVolume == seacdRoom.Ventilation.DesigningVentilationVolume);
            }

            /// <summary>
            /// 空調データが一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsAirConditionEqual(Room importRoom, Room seacdRoom)
            {
                // When the imported room is not air-conditioned, this is false whatever the
                // project room holds. UpdateAirCondition then sets the project room to
                // air-conditioned.
                return ((importRoom.IsAirCondition == true)
                    && (importRoom.AirConditionCalcType == seacdRoom.AirConditionCalcType));
            }

            /// <summary>
            /// 設計用屋内条件が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorConditionEqual(Room importRoom, Room seacdRoom)
            {
                // Only the name and the DB, RH, H and X of both seasons are compared. WB and
                // IsDirectInput are copied by UpdateIndoorCondition but not compared here.
                return (importRoom.IndoorCondition.Name == seacdRoom.IndoorCondition.Name)
                    && (importRoom.IndoorCondition.Summer.DB == seacdRoom.IndoorCondition.Summer.DB)
                    && (importRoom.IndoorCondition.Summer.RH == seacdRoom.IndoorCondition.Summer.RH)
                    && (importRoom.IndoorCondition.Summer.H == seacdRoom.IndoorCondition.Summer.H)
                    && (importRoom.IndoorCondition.Summer.X == seacdRoom.IndoorCondition.Summer.X)
                    && (importRoom.IndoorCondition.Winter.DB == seacdRoom.IndoorCondition.Winter.DB)
                    && (importRoom.IndoorCondition.Winter.RH == seacdRoom.IndoorCondition.Winter.RH)
                    && (importRoom.IndoorCondition.Winter.H == seacdRoom.IndoorCondition.Winter.H)
                    && (importRoom.IndoorCondition.Winter.X == seacdRoom.IndoorCondition.Winter.X);
            }

            /// <summary>
            /// 照明負荷が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsLightingLoadEqual(Room importRoom, Room seacdRoom)
            {
                // The name and every numeric lighting value are compared exactly. IsDirectInput
                // and IsClacByPower are copied on update but play no part in this comparison.
                return (importRoom.Lighting.Name == seacdRoom.Lighting.Name)
                    && (importRoom.Lighting.OnePower == seacdRoom.Lighting.OnePower)
                    && (importRoom.Lighting.Count == seacdRoom.Lighting.Count)
                    && (importRoom.Lighting.LightingFormType == seacdRoom.Lighting.LightingFormType)
                    && (importRoom.Lighting.StandardIllumination == seacdRoom.Lighting.StandardIllumination)
                    && (importRoom.Lighting.StandardPower == seacdRoom.Lighting.StandardPower)
                    && (importRoom.Lighting.Illumination == seacdRoom.Lighting.Illumination)
                    && (importRoom.Lighting.AppRevise == seacdRoom.Lighting.AppRevise)
                    && (importRoom.Lighting.Power == seacdRoom.Lighting.Power)
                    && (importRoom.Lighting.PowerTotal == seacdRoom.Lighting.PowerTotal);
            }

            /// <summary>
            /// 人体負荷が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsHumanLoadEqual(Room importRoom, Room seacdRoom)
            {
                // The name and the sensible and latent values are compared. IsDirectInput is
                // copied on update but not compared.
                return (importRoom.Human.Name == seacdRoom.Human.Name)
                    && (importRoom.Human.ValueSH == seacdRoom.Human.ValueSH)
                    && (importRoom.Human.ValueLH == seacdRoom.Human.ValueLH);
            }

            /// <summary>
            /// その他の内部発熱負荷が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsOtherLoadEqual(Room importRoom, Room seacdRoom)
            {
                // The name, both appliance power and load-rate pairs, and the resulting sensible
                // and latent values are compared. IsDirectInput is copied on update only.
                return (importRoom.OtherInnerHeat.Name == seacdRoom.OtherInnerHeat.Name)
                    && (importRoom.OtherInnerHeat.AppPower == seacdRoom.OtherInnerHeat.AppPower)
                    && (importRoom.OtherInnerHeat.AppLoadRate == seacdRoom.OtherInnerHeat.AppLoadRate)
                    && (importRoom.OtherInnerHeat.LargeAppPower == seacdRoom.OtherInnerHeat.LargeAppPower)
                    && (importRoom.OtherInnerHeat.LargeAppLoadRate == seacdRoom.OtherInnerHeat.LargeAppLoadRate)
                    && (importRoom.OtherInnerHeat.ValueSH == seacdRoom.OtherInnerHeat.ValueSH)
                    && (importRoom.OtherInnerHeat.ValueLH == seacdRoom.OtherInnerHeat.ValueLH);
            }

            /// <summary>
            /// 室内負荷（顕熱）が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorSHEqual(Room importRoom, Room seacdRoom)
            {
                // The three load comparisons always return false, so IsAllMatch is never true for
                // a pair. Every matched row is therefore checked by default, and its loads are
                // always copied.
                return false;
            }

            /// <summary>
            /// 室内負荷（潜熱）が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsIndoorLHEqual(Room importRoom, Room seacdRoom)
            {
                return false;
            }

            /// <summary>
            /// 室外負荷（顕熱）が一致しているか？
            /// </summary>
            /// <param name="importRoom"></param>
            /// <param name="seacdRoom"></param>
            /// <returns></returns>
            public bool IsOutdoorTHEqual(Room importRoom, Room seacdRoom)
            {
                return false;
            }
        }

        /// <summary>
        /// 取込グリッド
        /// </summary>
        public class ImportGrid : AbstractGrid<ImportCondition>
        {
            /// <summary>
            /// 取込グリッドの列
            /// </summary>
            public enum ImportCols : int
            {
                /// <summary>
                /// Column indexes of the import grid. InitDic binds each index to an
                /// ImportCondition property, and IsLocked and IsMatch test columns by these values.
                /// </summary>
                STABRO_階 = 0,
                STABRO_室番号 = 1,
                STABRO_室名 = 2,
                /// <summary>
                /// The update check column is the only column that ImportGridCellView can lock.
                /// </summary>
                更新する = 3,
                /// <summary>
                /// Columns 4 to 6 show the project side. IsMatch reports, for these three only,
                /// whether the shown value equals the imported one.
                /// </summary>
                SeACD_階 = 4,
                SeACD_室番号 = 5,
                SeACD_室名 = 6,
                /// <summary>
                /// From this column on, each column shows a difference marker for one comparison
                /// category, produced by ImportCondition.GetUpdatedString.
                /// </summary>
                室情報 = 7,
                換気情報 = 8,
                空調情報 = 9,
                設計用屋内条件 = 10,
                照明負荷 = 11,
                人体負荷 = 12,
                その他の内部発熱負荷 = 13,
                室内負荷_顕熱 = 14,
                室内負荷_潜熱 = 15,
                /// <summary>
                /// The outdoor-load column is bound to UpdatedOutdoorSH, which reads
                /// IsOutdoorTHEqual.
                /// </summary>
                室外負荷_全熱 = 16,
            }

            /// <summary>
            /// Owning view model. It holds the per-condition row cache and the current
            /// MatchCondition that RowItems reads, and it receives the redraw requests.
            /// </summary>
            private readonly StabroFileImportViewModelR06 vm;

            /// <summary>
            /// コンストラクター
            /// </summary>
            /// <param name="vm"></param>
            /// <param name="importRoomInfoList"></param>
            /// <param name="seacdRoomInfoList"></param>
            public ImportGrid(StabroFileImportViewModelR06 vm, List<ImportRoomInfo> importRoomInfoList, List<ImportRoomInfo> seacdRoomInfoList)
            {
                this.vm = vm;
                ImportRoomInfoList = importRoomInfoList;
                SeacdRoomInfoList = seacdRoomInfoList;
                // The cell view holds this grid so that it can read row items when it decides
                // which cells are locked.
                CellView = new ImportGridCellView(this);
            }

            /// <summary>
            /// 行データ
            /// </summary>
            public override IList<ImportCondition> RowItems
            {
                get
                {
                    // The rows are built only once for each match condition and kept in
                    // vm.importConditionDic. Switching back to an earlier condition reuses the
                    // same rows, but every unmatched row that differs is checked again for update,
                    // so any box the user cleared is set back.
                    if (rowItemList == null)
                    {
                        // The cache belongs to the view model, so it outlives any one read of the
                        // rows and keeps every row list already built, keyed by condition.
                        if (vm.importConditionDic == null)
                        {
                            vm.importConditionDic = new Dictionary<MatchConditions, IList<ImportCondition>>();
                        }
                        // A match condition must be set before the rows are first read, since its
                        // Value is taken from the nullable.
                        var condition = vm.MatchCondition.Value;
                        if (!vm.importConditionDic.ContainsKey(condition))
                        {
                            var conditionList = new List<ImportCondition>();
                            // First there is one row for each project room, paired with its match
                            // if it has one. Then one row is added for each imported room that has
                            // no match, marked as new. An imported room that matches more than one
                            // project room can appear in more than one row.
                            foreach (var seacdRoomInfo in SeacdRoomInfoList)
                            {
                                // The partner is searched in the imported list. When no imported
                                // room matches, importRoomInfo is null and the row becomes
                                // project-only.
                                var importRoomInfo = GetMatchRoom(condition, ImportRoomInfoList, seacdRoomInfo);
                                // Each row compares its pair once, here, through the static
                                // comparer. Later edits to IsUpdate do not change its comparison
                                // flags.
                                conditionList.Add(new ImportCondition(importRoomInfo, seacdRoomInfo, DocumentComparable));
                            }
                            foreach (var importRoomInfo in ImportRoomInfoList)
                            {
                                // The reverse lookup uses the same condition. Because it only
                                // tests for any match, imported rooms already paired above are
                                // skipped.
                                var seacdRoomInfo = GetMatchRoom(condition, SeacdRoomInfoList, importRoomInfo);
                                if (seacdRoomInfo == null)
                                {
                                    // These rows have no project room, so they are import-only and
                                    // shown as new additions.
                                    conditionList.Add(new ImportCondition(importRoomInfo, null, DocumentComparable));
                                }
                            }
                            // The list is stored under its condition. Switching back later takes
                            // the reuse branch below instead of building the list again.
                            vm.importConditionDic[condition] = conditionList;
                        }
                        else
                        {
                            // Reused rows keep the comparison flags they got when they were built.
                            // Only their update check is reset.
                            foreach (var item in vm.importConditionDic[condition])
                            {
                                if (!item.IsSeacdOnly && !item.IsAllMatch)
                                {
                                    item.IsUpdate = true;
                                }
                            }
                        }
                        // rowItemList is filled only while it is null, so this property returns
                        // the same list until something clears that field.
                        rowItemList = vm.importConditionDic[condition];
                    }
                    return rowItemList;
                }
            }

            /// <summary>
            /// 取込み室リスト
            /// </summary>
            public List<ImportRoomInfo> ImportRoomInfoList { get; private set; }

            /// <summary>
            /// SeaCD室リスト
            /// </summary>
            public List<ImportRoomInfo> SeacdRoomInfoList { get; private set; }

            /// <summary>
            /// 条件に一致する室を取得する
            /// </summary>
            /// <param name="condition"></param>
            /// <param name="roomInfoList"></param>
            /// <param name="roomInfo"></param>
            /// <returns></returns>
            public ImportRoomInfo GetMatchRoom(MatchConditions condition, List<ImportRoomInfo> roomInfoList, ImportRoomInfo roomInfo)
            {
                // Returns null when there is no list, when the room info is null through a failed
                // lookup, or when its room is null. With these rules, the first matching entry
                // wins when there are duplicates.
                if ((roomInfoList == null) || (roomInfo == null) || (roomInfo.Room == null))
                {
                    // Null input gives no match instead of an exception. This covers
                    // FirstOrDefault lookups in IsVentilationEqual and UpdateVentilation that
                    // found no project entry.
                    return null;
                }
                // Every condition requires the floor names to be equal, and string equality here
                // is exact and case-sensitive.
                switch (condition)
                {
                    case MatchConditions.HitAll:
                        // HitAll requires floor, number and name to be equal. For example, a
                        // project room on 1F numbered 101 and named Office matches an imported
                        // room with the same three values, but not one named Office A.
                        return roomInfoList.FirstOrDefault(x => (x.FloorName == roomInfo.FloorName)
                            && (x.Room.Number == roomInfo.Room.Number)
                            && (x.Room.Name == roomInfo.Room.Name));
                    // Only floor and number must match, so a room whose name was changed still
                    // pairs with its project room.
                    case MatchConditions.HitFloorRoomNumber:
                        return roomInfoList.FirstOrDefault(x => (x.FloorName == roomInfo.FloorName)
                            && (x.Room.Number == roomInfo.Room.Number));
                    // Only floor and name must match, so a room whose number was changed still
                    // pairs.
                    case MatchConditions.HitFloorRoomName:
                        return roomInfoList.FirstOrDefault(x => (x.FloorName == roomInfo.FloorName)
                            && (x.Room.Name == roomInfo.Room.Name));
                    default:
                        // An unknown condition gives no match, so every room becomes unmatched and
                        // each imported room would be shown as new.
                        return null;
                }
            }

            /// <summary>
            /// 行データが存在するか
            /// </summary>
            /// <param name="row"></param>
            /// <returns></returns>
            public override bool RowItemExists(int row)
            {
                // Reading RowItems here builds the row list for the current condition if it has
                // not been built yet.
                return row < RowItems.Count;
            }

            /// <summary>
            /// 再描画
            /// </summary>
            public override void Redraw()
            {
                // A full redraw is delegated to the view model, which rebinds the whole view.
                vm.OnBindReset();
            }

            /// <summary>
            /// 行の再描画
            /// </summary>
            public override void RedrawRow()
            {
                // A row redraw only raises PropertyChanged with the UpdateGridRow name instead of
                // resetting all bindings.
                vm.OnPropertyChanged(AbstractGridBase.UpdateGridRow);
            }

            /// <summary>
            /// 列情報の初期化
            /// </summary>
            protected override void InitDic()
            {
                // Each entry pairs a column index with the name of an ImportCondition property and
                // that type. The names are given as strings, so renaming a property in
                // ImportCondition needs the same change here.
                var dic = GridColInfo.Dictionary;
                var type = typeof(ImportCondition);
                dic.Add((int)ImportCols.STABRO_階, new GridValueColInfo("ImportFloorName", type, null, null, null));
                dic.Add((int)ImportCols.STABRO_室番号, new GridValueColInfo("ImportRoomNo", type, null, null, null));
                dic.Add((int)ImportCols.STABRO_室名, new GridValueColInfo("ImportRoomName", type, null, null, null));
                dic.Add((int)ImportCols.更新する, new GridValueColInfo("IsUpdate", type, null, null, null));
                dic.Add((int)ImportCols.SeACD_階, new GridValueColInfo("SeacdFloorName", type, null, null, null));
                dic.Add((int)ImportCols.SeACD_室番号, new GridValueColInfo("SeacdRoomNo", type, null, null, null));
                dic.Add((int)ImportCols.SeACD_室名, new GridValueColInfo("SeacdRoomName", type, null, null, null));
                // The category columns bind to the Updated* properties, which turn the comparison
                // flags into display strings.
                dic.Add((int)ImportCols.室情報, new GridValueColInfo("UpdatedRoomInfo", type, null, null, null));
                dic.Add((int)ImportCols.換気情報, new GridValueColInfo("UpdatedVentilation", type, null, null, null));
                dic.Add((int)ImportCols.空調情報, new GridValueColInfo("UpdatedAirCondition", type, null, null, null));
                dic.Add((int)ImportCols.設計用屋内条件, new GridValueColInfo("UpdatedIndoorCondition", type, null, null, null));
                dic.Add((int)ImportCols.照明負荷, new GridValueColInfo("UpdatedLightingLoad", type, null, null, null));
                dic.Add((int)ImportCols.人体負荷, new GridValueColInfo("UpdatedHumanLoad", type, null, null, null));
                dic.Add((int)ImportCols.その他の内部発熱負荷, new GridValueColInfo("UpdatedOtherLoad", type, null, null, null));
                dic.Add((int)ImportCols.室内負荷_顕熱, new GridValueColInfo("UpdatedIndoorSH", type, null, null, null));
                dic.Add((int)ImportCols.室内負荷_潜熱, new GridValueColInfo("UpdatedIndoorLH", type, null, null, null));
                dic.Add((int)ImportCols.室外負荷_全熱, new GridValueColInfo("UpdatedOutdoorSH", type, null, null, null));
            }
        }

        /// <summary>
        /// 取込グリッドのセル表示
        /// </summary>
        public class ImportGridCellView : ICellView
        {
            /// <summary>
            /// The grid whose row items this view reads. It is set once in the constructor and
            /// never changed.
            /// </summary>
            private readonly ImportGrid viewModelGrid;

            /// <summary>
            /// コンストラクター
            /// </summary>
            /// <param name="viewModelGrid"></param>
            public ImportGridCellView(ImportGrid viewModelGrid)
            {
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セルがロックされているか
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool? IsLocked(int row, int col)
            {
                // The row item is fetched for every cell, including cells in columns that are
                // never locked.
                var item = viewModelGrid.GetRowItem(row);
                // Only the update check column can be locked. A project-only row has nothing to
                // import, and a fully matching row has nothing to change, so their checks cannot
                // be toggled.
                if (col == (int)ImportGrid.ImportCols.更新する)
                {
                    if (item.IsSeacdOnly)
                    {
                        return true;
                    }
                    if (item.IsAllMatch)
                    {
                        return true;
                    }
                }
                // A null result makes no lock decision for the cell. Only the two cases above
                // return true.
                return null;
            }

            /// <summary>
            /// 値を表示するか
            /// </summary>
            /// <param name="row"></param>
            /// <param name="col"></param>
            /// <returns></returns>
            public bool IsValueVisible(int row, int col)
            {
                // Every cell shows its value. No cell is hidden by this view.
                return true;
            }
        }

        /// <summary>
        /// 取込み行データ
        /// </summary>
        public class ImportCondition
        {
            /// <summary>
            /// These are the raw floor names taken from the room entries. Each stays null when its
            /// side of the row is missing.
            /// </summary>
            private string importFloorName;

            private string seacdFloorName;

            /// <summary>
            /// コンストラクター
            /// </summary>
            /// <param name="importRoomInfo"></param>
            /// <param name="seacdRoomInfo"></param>
            /// <param name="DocumentComparable"></param>
            public ImportCondition(ImportRoomInfo importRoomInfo, ImportRoomInfo seacdRoomInfo, IDocumentComparable DocumentComparable)
            {
                // A null imported entry leaves ImportRoom null, which makes the row project-only.
                if (importRoomInfo != null)
                {
                    importFloorName = importRoomInfo.FloorName;
                    ImportRoom = importRoomInfo.Room;
                }
                // A null project entry leaves SeacdRoom null, which makes the row import-only and
                // a candidate for adding a new room.
                if (seacdRoomInfo != null)
                {
                    seacdFloorName = seacdRoomInfo.FloorName;
                    SeacdRoom = seacdRoomInfo.Room;
                }
                // CheckMatch must run after both rooms are assigned, because it tests them for
                // null and reads ImportFloorName and SeacdFloorName.
                CheckMatch(DocumentComparable);
                // A row that has an imported room and at least one difference starts out checked
                // for update.
                if (!IsSeacdOnly && !IsAllMatch)
                {
                    IsUpdate = true;
                }
            }

            /// <summary>
            /// 取込み階名
            /// </summary>
            public string ImportFloorName
            {
                get
                {
                    if (!IsSeacdOnly)
                    {
                        // A floor name made only of spaces also counts as blank here.
                        if (!string.IsNullOrWhiteSpace(importFloorName))
                        {
                            return importFloorName;
                        }
                        // An imported room with a blank floor name is shown as "未設定", which is
                        // also the name GetFloorUid gives the floor it creates. Because the getter
                        // never returns blank for an imported row, the blank-name branch in
                        // GetFloorUid is reached only through rows that have no imported room.
                        return "未設定";
                    }
                    // A project-only row has no imported floor name.
                    return null;
                }
            }

            /// <summary>
            /// 取込み室
            /// </summary>
            public Room ImportRoom { get; }

            /// <summary>
            /// 取込み室番号
            /// </summary>
            public string ImportRoomNo
            {
                // ImportRoomNo is null on a project-only row, while ImportRoomName shows a
                // placeholder instead.
                get { return ImportRoom?.Number; }
            }

            /// <summary>
            /// 取込み室名
            /// </summary>
            public string ImportRoomName
            {
                get
                {
                    if (!IsSeacdOnly)
                    {
                        return ImportRoom?.Name;
                    }
                    // A project-only row shows the placeholder "(更新データなし)" in the imported name
                    // column.
                    return "(更新データなし)";
                }
            }

            /// <summary>
            /// SeaCD室
            /// </summary>
            public Room SeacdRoom { get; }

            /// <summary>
            /// 更新する
            /// </summary>
            public bool IsUpdate { get; set; }

            /// <summary>
            /// SeaCD階名
            /// </summary>
            public string SeacdFloorName
            {
                get
                {
                    if (!IsImportOnly)
                    {
                        return seacdFloorName;
                    }
                    // An import-only row shows "-" for the project floor and room number.
                    return "-";
                }
            }

            /// <summary>
            /// SeaCD室番号
            /// </summary>
            public string SeacdRoomNo
            {
                get
                {
                    if (!IsImportOnly)
                    {
                        return SeacdRoom?.Number;
                    }
                    return "-";
                }
            }

            /// <summary>
            /// SeaCD室名
            /// </summary>
            public string SeacdRoomName
            {
                get
                {
                    if (!IsImportOnly)
                    {
                        return SeacdRoom?.Name;
                    }
                    // An import-only row shows "(新規追加)" as the project room name.
                    return "(新規追加)";
                }
            }

            /// <summary>
            /// 室情報の更新表示
            /// </summary>
            public string UpdatedRoomInfo
            {
                // Each Updated* property passes the negated flag, so it shows a marker when its
                // category differs and the row has an imported room.
                get { return GetUpdatedString(!IsRoomEqual); }
            }

            /// <summary>
            /// 換気情報の更新表示
            /// </summary>
            public string UpdatedVentilation
            {
                get { return GetUpdatedString(!IsVentilationEqual); }
            }

            /// <summary>
            /// 空調情報の更新表示
            /// </summary>
            public string UpdatedAirCondition
            {
                get { return GetUpdatedString(!IsAirConditionEqual); }
            }

            /// <summary>
            /// 設計用屋内条件の更新表示
            /// </summary>
            public string UpdatedIndoorCondition
            {
                get { return GetUpdatedString(!IsIndoorConditionEqual); }
            }

            /// <summary>
            /// 照明負荷の更新表示
            /// </summary>
            public string UpdatedLightingLoad
            {
                get { return GetUpdatedString(!IsLightingLoadEqual); }
            }

            /// <summary>
            /// 人体負荷の更新表示
            /// </summary>
            public string UpdatedHumanLoad
            {
                get { return GetUpdatedString(!IsHumanLoadEqual); }
            }

            /// <summary>
            /// その他の内部発熱負荷の更新表示
            /// </summary>
            public string UpdatedOtherLoad
            {
                get { return GetUpdatedString(!IsOtherLoadEqual); }
            }

            /// <summary>
            /// 室内負荷（顕熱）の更新表示
            /// </summary>
            public string UpdatedIndoorSH
            {
                get { return GetUpdatedString(!IsIndoorSHEqual); }
            }

            /// <summary>
            /// 室内負荷（潜熱）の更新表示
            /// </summary>
            public string UpdatedIndoorLH
            {
                get { return GetUpdatedString(!IsIndoorLHEqual); }
            }

            /// <summary>
            /// 室外負荷の更新表示
            /// </summary>
            public string UpdatedOutdoorSH
            {
                // The outdoor-load display uses the IsOutdoorTHEqual flag, which
                // DocumentComparableR06 sets to false for every compared pair.
                get { return GetUpdatedString(!IsOutdoorTHEqual); }
            }

            /// <summary>
            /// These flags are set only by CheckMatch when the row is built. The Update* methods
            /// read them to decide which categories to copy.
            /// </summary>
            public bool IsRoomEqual { get; private set; }

            public bool IsVentilationEqual { get; private set; }

            public bool IsAirConditionEqual { get; private set; }

            public bool IsIndoorConditionEqual { get; private set; }

            public bool IsLightingLoadEqual { get; private set; }

            public bool IsHumanLoadEqual { get; private set; }

            public bool IsOtherLoadEqual { get; private set; }

            public bool IsIndoorSHEqual { get; private set; }

            public bool IsIndoorLHEqual { get; private set; }

            public bool IsOutdoorTHEqual { get; private set; }

            /// <summary>
            /// すべて一致しているか
            /// </summary>
            public bool IsAllMatch { get; private set; }

            /// <summary>
            /// 取込み側のみか
            /// </summary>
            public bool IsImportOnly
            {
                // An import-only row has no project partner, so UpdateRoomR06 adds its ImportRoom
                // to the project as a new room.
                get { return SeacdRoom == null; }
            }

            /// <summary>
            /// SeaCD側のみか
            /// </summary>
            public bool IsSeacdOnly
            {
                // A project-only row has no imported partner. Its update cell is locked and it
                // never takes part in the update.
                get { return ImportRoom == null; }
            }

            /// <summary>
            /// 階が一致しているか
            /// </summary>
            public bool IsMatchFoor
            {
                // These compare display values. On an import-only row the project side shows "-",
                // so these return false.
                get { return SeacdFloorName == ImportFloorName; }
            }

            /// <summary>
            /// 室番号が一致しているか
            /// </summary>
            public bool IsMatchRoomNo
            {
                // This compares display values. An import-only row shows "-" as its project
                // number, so it does not match an imported number other than "-".
                get { return SeacdRoomNo == ImportRoomNo; }
            }

            /// <summary>
            /// 室名が一致しているか
            /// </summary>
            public bool IsMatchRoomName
            {
                // On an import-only row, the project name shows "(新規追加)", so it matches only an
                // imported room with that same name.
                get { return SeacdRoomName == ImportRoomName; }
            }

            private string GetUpdatedString(bool value)
            {
                // A project-only row never shows a difference marker, even though all of its
                // categories count as unequal.
                return AppTableBase.GetBoolString(value && !IsSeacdOnly);
            }

            /// <summary>
            /// 一致状態を判定する
            /// </summary>
            /// <param name="documentCompare"></param>
            private void CheckMatch(IDocumentComparable documentCompare)
            {
                // The result stays null only when both rooms are present. In that case the
                // comparer decides each category on its own.
                bool? result = null;
                // When both rooms are missing, every category counts as equal. When only one side
                // exists, every category counts as different. The comparer is called only when
                // both rooms are present.
                if ((SeacdRoom == null) && (ImportRoom == null))
                {
                    result = true;
                }
                else if ((SeacdRoom == null) || (ImportRoom == null))
                {
                    result = false;
                }

                if (!result.HasValue)
                {
                    // The floor names passed here are the display values, so a blank imported
                    // floor name is compared as "未設定", while the project side passes its raw floor
                    // name.
                    IsRoomEqual = documentCompare.IsRoomEqual(ImportFloorName, ImportRoom, SeacdFloorName, SeacdRoom);
                    IsVentilationEqual = documentCompare.IsVentilationEqual(ImportRoom, SeacdRoom);
                    IsAirConditionEqual = documentCompare.IsAirConditionEqual(ImportRoom, SeacdRoom);
                    IsIndoorConditionEqual = documentCompare.IsIndoorConditionEqual(ImportRoom, SeacdRoom);
                    IsLightingLoadEqual = documentCompare.IsLightingLoadEqual(ImportRoom, SeacdRoom);
                    IsHumanLoadEqual = documentCompare.IsHumanLoadEqual(ImportRoom, SeacdRoom);
                    IsOtherLoadEqual = documentCompare.IsOtherLoadEqual(ImportRoom, SeacdRoom);
                    IsIndoorSHEqual = documentCompare.IsIndoorSHEqual(ImportRoom, SeacdRoom);
                    IsIndoorLHEqual = documentCompare.IsIndoorLHEqual(ImportRoom, SeacdRoom);
                    IsOutdoorTHEqual = documentCompare.IsOutdoorTHEqual(ImportRoom, SeacdRoom);
                    // IsAllMatch is true only when all ten categories compare equal.
                    IsAllMatch = IsRoomEqual && IsVentilationEqual && IsAirConditionEqual && IsIndoorConditionEqual
                        && IsLightingLoadEqual && IsHumanLoadEqual && IsOtherLoadEqual
                        && IsIndoorSHEqual && IsIndoorLHEqual && IsOutdoorTHEqual;
                    // Returning here keeps the blanket assignment below from overwriting the
                    // comparer's per-category results.
                    return;
                }

                var value = result.Value;
                // The same value goes to IsAllMatch and to all ten flags. For example, an
                // import-only row gets false everywhere, so every Update* method would treat every
                // category as different.
                IsAllMatch = value;
                IsOutdoorTHEqual = value;
                IsIndoorLHEqual = value;
                IsIndoorSHEqual = value;
                IsOtherLoadEqual = value;
                IsHumanLoadEqual = value;
                IsLightingLoadEqual = value;
                IsIndoorConditionEqual = value;
                IsAirConditionEqual = value;
                IsVentilationEqual = value;
                IsRoomEqual = value;
            }
        }

        /// <summary>
        /// 文字列候補リスト
        /// </summary>
        public List<NameValuePair<MatchConditions>> MatchConditionList { get; }
            = new List<NameValuePair<MatchConditions>>
            {
                new NameValuePair<MatchConditions>(MatchConditions.HitAll.DisplayName(), MatchConditions.HitAll),
                new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomNumber.DisplayName(), MatchConditions.HitFloorRoomNumber),
                new NameValuePair<MatchConditions>(MatchConditions.HitFloorRoomName.DisplayName(), MatchConditions.HitFloorRoomName)
            };

        /// <summary>
        /// 文字列が変更した場合にリストをクリアしてよいかの判断項目を加える
        /// </summary>
        private MatchConditions? matchCondition;

        /// <summary>
        /// 室比較固有データが同じかどうか
        /// </summary>
        private Dictionary<MatchConditions, IList<ImportCondition>> importConditionDic;

        /// <summary>
        /// 取込みプロジェクト
        /// </summary>
        private readonly Project project;

        /// <summary>
        /// 取込むドキュメント
        /// </summary>
        private readonly AlmDocument almDocument;

        /// <summary>
        /// 取込むドキュメント(室用途マスタ用)
        /// </summary>
        private readonly Stabro.AcLoad7.Model.AlmMaster almMaster;

        /// <summary>
        /// Building info is proposed for update by default. The constructor clears this when the
        /// project already has a subject.
        /// </summary>
        private bool isUpdateBuildingInfo = true;

        /// <summary>
        /// The outdoor condition is not proposed by default. The constructor sets this for a new
        /// project, or when the project's outdoor condition differs from the document's.
        /// </summary>
        private bool isUpdateOutdoorCondition;

        /// <summary>
        /// The room limit for the current edition is read once in the constructor. IsCheckRowCount
        /// and UpdateRoomR06 both test against it.
        /// </summary>
        private readonly int maxRoomCount;

        /// <summary>
        /// Rows get this comparer when RowItems builds them, so it must be assigned before the rows
        /// are first read.
        /// </summary>
        private static IDocumentComparable DocumentComparable;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="project"></param>
        /// <param name="almDocument"></param>
        /// <param name="almMaster"></param>
        /// <param name="stabroPath"></param>
        /// <param name="isNew">新規作成時の取込みか</param>
        public StabroFileImportViewModelR06(Project project, AlmDocument almDocument, Stabro.AcLoad7.Model.AlmMaster almMaster, string stabroPath, bool isNew = false)
            : base()
        {
            this.project = project;
            this.almDocument = almDocument;
            this.almMaster = almMaster;
            // The dialog starts from the condition stored in the project properties. OkExecute
            // writes the chosen condition back after a confirmed import.
            matchCondition = project.Properties.MatchCondition;
            // This static field is replaced each time a view model is created, so the rows use the
            // comparer of the newest instance.
            DocumentComparable = new DocumentComparableR06(this);

            // 取込み用データを取得
            var importRoomInfoList = StaborAlFileImportR06.CreateImportRoomInfoList(almDocument, almMaster, project);

            // SeaCDデータを取得
            var seacdRoomInfoList = new List<ImportRoomInfo>();
            // Every project room is wrapped in container order, and RowItems adds the project rows
            // first, so the grid lists them in that order.
            foreach (var seacdRoom in project.RoomContainer.Items)
            {
                seacdRoomInfoList.Add(new ImportRoomInfo(seacdRoom));
            }

            // The grid is created after the comparer is set. Its rows are not built here but on
            // the first read of RowItems.
            this.ImportEditGrid = new ImportGrid(this, importRoomInfoList, seacdRoomInfoList);

            // 取込みファイル名を取得
            this.FileName = System.IO.Path.GetFileName(stabroPath);

            // 建物基本情報のチェックを初期化
            if (!string.IsNullOrEmpty(project.BuildingInfo.Subject))
            {
                // When the project already has a subject, the dialog starts with the option not to
                // overwrite the building info selected.
                isUpdateBuildingInfo = false;
            }

            // 屋外条件のチェックを初期化
            if (isNew
                || (project.BuildingInfo.OutdoorCondition.Number != almDocument.OutdoorCondition.ID)
                || (project.BuildingInfo.OutdoorCondition.Name != almDocument.OutdoorCondition.Name))
            {
                // The outdoor condition is proposed when the project's number differs from the
                // document's ID or its name differs. For example, number 5 with a given name
                // against ID 5 with the same name is not proposed unless this is a new project.
                isUpdateOutdoorCondition = true;
            }

            // The room limit depends on the running edition mode.
            maxRoomCount = EditionManager.GetMaxRoomCount(Root.EditionMode);

            // OK can always be executed. All the checks happen in OkExecute, which reports
            // problems through message boxes.
            OkCommand = new DelegateCommand(
                () =>
                {
                    return true;
                },
                () =>
                {
                    OkExecute();
                });
            // Cancel only closes the view. UpdateRoomR06 is not called, so no import step runs.
            CancelCommand = new DelegateCommand(
                () =>
                {
                    return true;
                },
                () =>
                {
                    CloseView();
                });
        }

        #region 各種項目
        /// <summary>
        /// グリッド
        /// </summary>
        public ImportGrid ImportEditGrid { get; }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 第一条件に該当する項目を更新リストへ加える
        /// </summary>
        public bool IsUpdateBuildingInfo
        {
            get
            {
                return isUpdateBuildingInfo;
            }
            // Each setter acts only on true, which suits paired radio buttons: the pair's other
            // property changes the field. Setting false does nothing.
            set
            {
                if (value)
                {
                    isUpdateBuildingInfo = value;
                    // A full rebind refreshes both radio properties of the pair, since each reads
                    // the same field.
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// 第二条件に該当する項目を更新リストへ加えない
        /// </summary>
        public bool IsNotUpdateBuildingInfo
        {
            get
            {
                return !isUpdateBuildingInfo;
            }
            set
            {
                if (value)
                {
                    // Setting this to true stores false in the shared field, which deselects the
                    // paired update option.
                    isUpdateBuildingInfo = !value;
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// 第一条件に該当する項目を更新リストへ加える
        /// </summary>
        public bool IsUpdateOutdoorCondition
        {
            get
            {
                return isUpdateOutdoorCondition;
            }
            set
            {
                if (value)
                {
                    isUpdateOutdoorCondition = value;
                    // Like the building-info pair, the outdoor-condition pair shares one field,
                    // and a full rebind refreshes both options.
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// 第二条件に該当する項目を更新リストへ加えない
        /// </summary>
        public bool IsNotUpdateOutdoorCondition
        {
            get
            {
                return !isUpdateOutdoorCondition;
            }
            set
            {
                if (value)
                {
                    isUpdateOutdoorCondition = !value;
                    OnBindReset();
                }
            }
        }

        /// <summary>
        /// 名称が一致する室を探す条件
        /// </summary>
        public MatchConditions? MatchCondition
        {
            get { return matchCondition; }
            set
            {
                // Changing the condition rebuilds the grid rows from the cache for that condition.
                matchCondition = value;
                ImportEditGrid.Update();
                // The rebind makes the view read the new row list and the cell states for the new
                // condition.
                OnBindReset();
            }
        }

        /// <summary>
        /// OKボタン
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        public ICommand CancelCommand { get; }
        #endregion

        #region 各種関数
        /// <summary>
        /// 数値属性が一致しているか
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool IsAllMatch(int row)
        {
            // The row index is used directly on RowItems, so it must be within the current row
            // list.
            return ImportEditGrid.RowItems[row].IsAllMatch;
        }

        /// <summary>
        /// 項目が一致しているか
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool IsMatch(int row, int col)
        {
            // Only rows that have an imported room are tested. Every project-only row and every
            // other column reports a match.
            var item = ImportEditGrid.GetRowItem(row);
            if (!item.IsSeacdOnly)
            {
                switch (col)
                {
                    case (int)ImportGrid.ImportCols.SeACD_階:
                        // On an import-only row, the three project-side identity columns always
                        // report no match, since there is no project room.
                        return ((!item.IsImportOnly) && (item.IsMatchFoor));
                    case (int)ImportGrid.ImportCols.SeACD_室番号:
                        return ((!item.IsImportOnly) && (item.IsMatchRoomNo));
                    case (int)ImportGrid.ImportCols.SeACD_室名:
                        return ((!item.IsImportOnly) && (item.IsMatchRoomName));
                }
            }
            // Reaching this line means the column is not one of the three project identity
            // columns, or the row is project-only.
            return true;
        }

        #region 内部メソッド
        /// <summary>
        /// 更新データが存在するか
        /// </summary>
        /// <returns></returns>
        private bool IsCheckUpdateData()
        {
            // Only row checks are counted here. OkExecute tests the building-info and
            // outdoor-condition choices separately.
            return ImportEditGrid.RowItems.Any(item => item.IsUpdate == true);
        }

        /// <summary>
        /// 部屋数が超過していないか
        /// </summary>
        /// <returns></returns>
        private bool IsCheckRowCount()
        {
            // 追加される部屋数
            var newRoomCount = ImportEditGrid.RowItems.Count(item => (item.IsUpdate == true) && (item.IsImportOnly == true));

            // 入っている部屋数(部屋を含む階の最大値＋1)
            var currentRoomCount = project.RoomContainer.Items.Any() ? project.RoomContainer.Items.Max(item => item.Row) + 1 : 0;
            // The current count is the highest Row in use plus one. For example, a highest Row of
            // 49 gives 50, and 3 checked new rooms make 53, which fails against a limit of 50.
            return (newRoomCount + currentRoomCount) <= maxRoomCount;
        }

        /// <summary>
        /// 地名が許容数を超過していないか
        /// </summary>
        /// <returns></returns>
        private bool IsCheckOutdoorConditionMaster()
        {
            // With no outdoor-condition update, no place name can be added, so the limit cannot be
            // exceeded.
            if (!isUpdateOutdoorCondition)
            {
                return true;
            }

            // An existing matching master is reused, so the import adds no new place name.
            var currentOutdoorConditionMaster = GetCurrentOutdoorConditionMaster();
            if (currentOutdoorConditionMaster != null)
            {
                return true;
            }
            else
            {
                // 選択数は入力済みの地名の中でStabro固有地名の個数を100から減じた数になる
                var outdoorMasterCount = project.BuildingInfo.OutdoorConditionMasterContainer.Items.Where(item => item.IsReadOnly == false).Count();
                // A new place name is allowed only while fewer than 100 user-defined masters
                // exist. For example, 99 passes and the import then makes 100, while 100 fails.
                if (outdoorMasterCount < 100)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// SeaCDの室負荷へ値を反映、追加
        /// </summary>
        private void UpdateRoomR06()
        {
            // 手動外気負荷で計算する
            project.Properties.IsOutdoorAirLoadManualInput = true;

            // 建物基本情報
            if (isUpdateBuildingInfo)
            {
                // Building info runs before any room. It sets StabroNumber, which
                // UpdateIndoorConditionUserInput later uses to choose the preset file path.
                UpdateBuildingInfo();
            }

            // 外気条件
            if (isUpdateOutdoorCondition)
            {
                // The outdoor condition is set before the rooms, and it is independent of the room
                // rows.
                UpdateOutdoorCondition();
            }

            // Rows are handled in grid order, so new rooms receive consecutive Row numbers in that
            // order.
            foreach (var item in ImportEditGrid.RowItems)
            {
                if (item.IsUpdate)
                {
                    if (item.IsImportOnly)
                    {
                        // The container count is checked first, and the highest Row is checked
                        // below as well, since the rows in use can have gaps.
                        var roomCount = project.RoomContainer.Items.Count;
                        if (roomCount < maxRoomCount)
                        {
                            // The new room goes on the row after the highest row in use, or on row
                            // 0 when the project has no rooms. Row numbers can have gaps, so the
                            // highest row, not the room count, decides the row. If the next row
                            // would reach maxRoomCount, the room is skipped without any message.
                            int rowIdx = (roomCount != 0) ? project.RoomContainer.Items.Max(item0 => item0.Row) : -1;
                            if (rowIdx < (maxRoomCount - 1))
                            {
                                rowIdx++;
                                // The imported Room object itself is placed into the project with
                                // its new row, so the grid row and the project share it.
                                item.ImportRoom.Row = rowIdx;
                                // GetFloorUid may add a new floor to the project when no floor
                                // with the imported name exists.
                                item.ImportRoom.FloorUid = GetFloorUid(item);
                                // A new room receives all of its imported values at once, and the
                                // per-category Update* methods are used only for existing rooms.
                                project.RoomContainer.Items.Add(item.ImportRoom);
                            }
                        }
                    }
                    else
                    {
                        // GroupUid is cleared on every updated room before its categories are
                        // copied, even when nothing in it differed.
                        item.SeacdRoom.GroupUid = null;
                        // Each Update* method copies its category only when that row's comparison
                        // flag says it differs.
                        UpdateRoomInfo(item);
                        UpdateVentilation(item);
                        UpdateAirCondition(item);
                        UpdateIndoorCondition(item);
                        UpdateLightingLoad(item);
                        UpdateHumanLoad(item);
                        UpdateOtherLoad(item);
                        UpdateIndoorSH(item);
                        UpdateIndoorLH(item);
                        // Heating load is copied together with the indoor cooling loads, based on
                        // their two flags.
                        UpdateIndoorAirHeating(item);
                        UpdateOutdoorTH(item);
                    }
                    // Every row reaching this line has an imported room, since project-only rows
                    // are never checked and their check cell is locked, so ImportRoom can be read
                    // here.
                    UpdateIndoorConditionUserInput(item);
                }
            }
        }

        /// <summary>
        /// 基本情報へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateBuildingInfo()
        {
            // The project's STABRO number is set to the 令和06年版 value, which matches this R06
            // importer.
            project.BuildingInfo.StabroNumber = StabroNumbers.令和06年版;
            project.BuildingInfo.Subject = almDocument.BuildingInfo.Subject;
            project.BuildingInfo.Name = almDocument.BuildingInfo.Name;
            project.BuildingInfo.Address = almDocument.BuildingInfo.Location;
            project.BuildingInfo.BuildingUses = almDocument.BuildingInfo.Model;

            // The document's structure type is passed to ToEnum as its numeric value, so both
            // enums must use the same numbers for the same structures.
            var buildingStructureType = (int)almDocument.BuildingInfo.BuildingStructureType;
            project.BuildingInfo.BuildingStructureTypes = ConvertUtilities.ToEnum<BuildingStructureTypes>(buildingStructureType);

            // The free-text structure description and the floor counts are copied as they are.
            project.BuildingInfo.BuildingStructureOther = almDocument.BuildingInfo.BuildingStructureOther;
            project.BuildingInfo.GroundFloorCount = almDocument.BuildingInfo.GroundFloorCount;
            project.BuildingInfo.UndergroundFloorCount = almDocument.BuildingInfo.UndergroundFloorCount;
            project.BuildingInfo.PenthouseFloorCount = almDocument.BuildingInfo.PenthouseFloorCount;
            project.BuildingInfo.TotalFloorSpace = almDocument.BuildingInfo.Area;
            project.BuildingInfo.ReportWriter = almDocument.BuildingInfo.Writer;
            project.BuildingInfo.Remark = almDocument.BuildingInfo.Note;

            // 新空調用の設計換気量
            if (almDocument.BuildingInfo.DesignOutdoorAir != 0)
            {
                // A zero design outdoor air value in the document leaves the project's existing
                // setting unchanged.
                project.BuildingInfo.VentilationAutomaticSetting = almDocument.BuildingInfo.DesignOutdoorAir;
            }
        }

        /// <summary>
        /// 建物構造のビットを設定する
        /// </summary>
        /// <param name="bit"></param>
        /// <param name="value"></param>
        private void SetBuildingStructureBit(BuildingStructureTypes bit, bool value)
        {
            if (value)
            {
                // OR with the bit adds that structure flag and leaves the other flags set.
                project.BuildingInfo.BuildingStructureTypes |= bit;
            }
            else
            {
                // AND with the complement clears only that flag. For example, clearing the second
                // flag from a value with the first and second flags set leaves only the first.
                project.BuildingInfo.BuildingStructureTypes &= ~bit;
            }
        }

        /// <summary>
        /// 外気条件へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateOutdoorCondition()
        {
            var almOutdoorCondition = almDocument.OutdoorCondition;
            // An existing master that matches the document is reused as it is, and only a missing
            // one is built.
            var masterInfo = GetCurrentOutdoorConditionMaster();
            if (masterInfo == null)
            {
                // Number is the count plus 1, which assumes the existing numbers run from 1 with
                // no gaps.
                masterInfo = new OutdoorConditionMaster()
                {
                    Number = project.BuildingInfo.OutdoorConditionMasterContainer.Items.Count + 1,
                    Name = almOutdoorCondition.Name,
                    IsReadOnly = false
                };
                // The new master is added to the container before its cooling and heating values
                // are filled in, and those values are set on the same object afterwards.
                project.BuildingInfo.OutdoorConditionMasterContainer.Items.Add(masterInfo);

                // Only the daily maximum dry-bulb temperature is taken for the cooling daily
                // maximum.
                masterInfo.CoolingDailyMax = new AirTemperature()
                {
                    DB = almOutdoorCondition.SummerDBMaxOfDay
                };

                // Each summer time slot is read from the document and its wet-bulb value is
                // recalculated. A TimeTypes value other than the four handled here is read but not
                // stored.
                foreach (TimeTypes timeType in Enum.GetValues(typeof(TimeTypes)))
                {
                    // Each time slot is read from the document with summer season and the numeric
                    // value of its TimeTypes member.
                    var almTime = almDocument.ReadOutdoorConditionByTime(SeasonType.Summer, (int)timeType, false);
                    var seacdTime = new AirTemperature()
                    {
                        DB = almTime.DB,
                        RH = almTime.RH,
                        H = almTime.H,
                        X = almTime.X,
                    };
                    // Wet bulb is not read from the document. CalcWB derives it from the values
                    // copied above.
                    seacdTime.CalcWB();
                    switch (timeType)
                    {
                        case TimeTypes.Time9:
                            masterInfo.Cooling9 = seacdTime;
                            break;
                        case TimeTypes.Time12:
                            masterInfo.Cooling12 = seacdTime;
                            break;
                        case TimeTypes.Time14:
                            masterInfo.Cooling14 = seacdTime;
                            break;
                        case TimeTypes.Time16:
                            masterInfo.Cooling16 = seacdTime;
                            break;
                    }
                }
                {
                    // Winter values come from single document fields rather than from a time-slot
                    // read, and the heating point uses the daily maximum dry-bulb temperature.
                    var seacdTime = new AirTemperature()
                    {
                        DB = almOutdoorCondition.WinterDBMaxOfDay,
                        RH = almOutdoorCondition.WinterRH,
                        H = almOutdoorCondition.WinterH,
                        X = almOutdoorCondition.WinterX,
                    };
                    seacdTime.CalcWB();
                    masterInfo.Heating = seacdTime;
                }
            }
            // The project's outdoor condition is set to the master either way, whether it was
            // found or newly added.
            project.BuildingInfo.OutdoorCondition = masterInfo;
        }

        /// <summary>
        /// 地名が存在するかチェックする
        /// </summary>
        private OutdoorConditionMaster GetCurrentOutdoorConditionMaster()
        {
            var almOutdoorCondition = almDocument.OutdoorCondition;
            // For a place name from the standard master, the match is by name among the read-only
            // masters. For a user-defined name, the name and every summer hourly value and winter
            // value must be equal, so an edited copy with the same name does not match and a new
            // master is added.
            var isOutdoorDefault = almMaster.OutdoorConditions.Any(item => item.ID == almOutdoorCondition.ID);
            // A null result means no matching master exists. UpdateOutdoorCondition then adds one,
            // and IsCheckOutdoorConditionMaster applies the place-name limit.
            var resultMaster = default(OutdoorConditionMaster);
            if (isOutdoorDefault)
            {
                // For a standard place name, only read-only masters are searched, and the first
                // one with that name is taken.
                resultMaster = project.BuildingInfo.OutdoorConditionMasterContainer.Items
                                    .FirstOrDefault(item => (item.Name == almOutdoorCondition.Name) && item.IsReadOnly);
            }
            else
            {
                // For a user-defined place name, the four summer slots are compared with document
                // indexes 0 to 3 for the 9, 12, 14 and 16 o'clock slots, and winter uses index 0.
                // All comparisons are exact.
                resultMaster = project.BuildingInfo.OutdoorConditionMasterContainer.Items
                                    .FirstOrDefault(item => (item.Name == almOutdoorCondition.Name) && !item.IsReadOnly
                                        && (item.Cooling9.DB == almOutdoorCondition.DB(SeasonType.Summer, 0))
                                        && (item.Cooling9.RH == almOutdoorCondition.RH(SeasonType.Summer, 0))
                                        && (item.Cooling9.H == almOutdoorCondition.H(SeasonType.Summer, 0))
                                        && (item.Cooling9.X == almOutdoorCondition.X(SeasonType.Summer, 0))
                                        && (item.Cooling12.DB == almOutdoorCondition.DB(SeasonType.Summer, 1))
                                        && (item.Cooling12.RH == almOutdoorCondition.RH(SeasonType.Summer, 1))
                                        && (item.Cooling12.H == almOutdoorCondition.H(SeasonType.Summer, 1))
                                        && (item.Cooling12.X == almOutdoorCondition.X(SeasonType.Summer, 1))
                                        && (item.Cooling14.DB == almOutdoorCondition.DB(SeasonType.Summer, 2))
                                        && (item.Cooling14.RH == almOutdoorCondition.RH(SeasonType.Summer, 2))
                                        && (item.Cooling14.H == almOutdoorCondition.H(SeasonType.Summer, 2))
                                        && (item.Cooling14.X == almOutdoorCondition.X(SeasonType.Summer, 2))
                                        && (item.Cooling16.DB == almOutdoorCondition.DB(SeasonType.Summer, 3))
                                        && (item.Cooling16.RH == almOutdoorCondition.RH(SeasonType.Summer, 3))
                                        && (item.Cooling16.H == almOutdoorCondition.H(SeasonType.Summer, 3))
                                        && (item.Cooling16.X == almOutdoorCondition.X(SeasonType.Summer, 3))
                                        && (item.Heating.DB == almOutdoorCondition.DB(SeasonType.Winter, 0))
                                        && (item.Heating.RH == almOutdoorCondition.RH(SeasonType.Winter, 0))
                                        && (item.Heating.H == almOutdoorCondition.H(SeasonType.Winter, 0))
                                        && (item.Heating.X == almOutdoorCondition.X(SeasonType.Winter, 0)));
            }
            // Both IsCheckOutdoorConditionMaster and UpdateOutdoorCondition call this, so they see
            // the same result during one OK press.
            return resultMaster;
        }

        /// <summary>
        /// 室の階IDを取得する
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private Guid GetFloorUid(ImportCondition condition)
        {
            // The lookup uses the display floor name, so an imported room with a blank floor name
            // is looked up as "未設定".
            var result = project.FloorContainer.Items.FirstOrDefault(item => item.Name == condition.ImportFloorName);
            if (result == null)
            {
                if (string.IsNullOrWhiteSpace(condition.ImportFloorName))
                {
                    result = project.FloorContainer.Items.FirstOrDefault(item => item.Name == "未設定");
                    if (result == null)
                    {
                        // A floor created here is an above-ground floor (地上階), whatever floor the
                        // imported name stands for.
                        result = Floor.CreateFloor("未設定", FloorTypes.地上階);
                        project.FloorContainer.Items.Add(result);
                    }
                }
                else
                {
                    result = project.FloorContainer.Items.FirstOrDefault(item => item.Name == condition.ImportFloorName);
                    if (result == null)
                    {
                        result = Floor.CreateFloor(condition.ImportFloorName, FloorTypes.地上階);
                        project.FloorContainer.Items.Add(result);
                    }
                }
            }
            // The Uid of the found or created floor is returned. The floor added to the container
            // keeps that Uid.
            return result.Uid;
        }

        /// <summary>
        /// 室情報へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateRoomInfo(ImportCondition condition)
        {
            if (!condition.IsRoomEqual)
            {
                // The floor is looked up or created before any identity value is copied. All
                // identity and size values are copied together when the room category differs.
                condition.SeacdRoom.FloorUid = GetFloorUid(condition);
                // This renames the floor object the room refers to, so other rooms that share that
                // floor are renamed with it.
                condition.SeacdRoom.Floor.Name = condition.ImportFloorName;
                // Number and name are copied even when only a size value differed, since the whole
                // category is copied as one.
                condition.SeacdRoom.Number = condition.ImportRoom.Number;
                condition.SeacdRoom.Name = condition.ImportRoom.Name;
                condition.SeacdRoom.Area = condition.ImportRoom.Area;
                condition.SeacdRoom.FloorHeight = condition.ImportRoom.FloorHeight;
                condition.SeacdRoom.CeilingHeight = condition.ImportRoom.CeilingHeight;
                condition.SeacdRoom.Volume = condition.ImportRoom.Volume;
            }
        }

        /// <summary>
        /// 換気情報へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateVentilation(ImportCondition condition)
        {
            if (!condition.IsVentilationEqual)
            {
                // The per-person values are copied first. The design volume is then spread over
                // the room's ventilation systems when it has any.
                condition.SeacdRoom.Ventilation.PeopleDensity = condition.ImportRoom.Ventilation.PeopleDensity;
                condition.SeacdRoom.Ventilation.PeopleCount = condition.ImportRoom.Ventilation.PeopleCount;
                condition.SeacdRoom.Ventilation.PeopleAirVolume = condition.ImportRoom.Ventilation.PeopleAirVolume;
                condition.SeacdRoom.Ventilation.VentilationCount = condition.ImportRoom.Ventilation.VentilationCount;
                condition.SeacdRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = condition.ImportRoom.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency;
                condition.SeacdRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = condition.ImportRoom.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency;
                // The room's design-room links are found in the same way as in IsVentilationEqual.
                var designRooms = Project.Current.VContainer.DesignRooms.Where(item => item.RoomUid == condition.SeacdRoom.Uid);
                if (designRooms.Any())
                {
                    // Join yields a system once for each link, so a system linked twice is
                    // processed twice in the loops below.
                    var systems = designRooms.Join(
                        Project.Current.VContainer.Systems,
                        designRoom => designRoom.VSystemUid,
                        system => system.Uid,
                        (designRoom, system) => { return system; });
                    // Without a resolvable system, the volume is stored on the room itself in the
                    // else branch below.
                    if (systems.Any())
                    {
                        // The same match condition as the grid is used to find the imported
                        // partners of other rooms on the same system.
                        var condition2 = MatchCondition.Value;

                        // 給排気方式が同じ系統系について、給排気風量を均等化
                        var supplyAirVolume = 0M;
                        var exhaustAirVolume = 0M;

                        // 給気
                        var supplySystems = systems.Where(item => item.IsSupply);
                        if (supplySystems.Any())
                        {
                            // The imported design volume is split evenly over the room's supply
                            // systems and rounded up to a whole number. For example, 250 over 2
                            // systems gives 125 per system, and 250 over 3 systems gives 83.33,
                            // which rounds up to 84.
                            var designingVentilationVolume
                                = MathUtilities.RoundUp(
                                    condition.ImportRoom.Ventilation.DesigningVentilationVolume.GetValueOrDefault() / supplySystems.Count(), 0);
                            // Each supply system of the room is given its own volume in turn.
                            foreach (var supplySystem in supplySystems)
                            {
                                // The running total is reset for each system, so each system's
                                // volume includes only its own rooms.
                                supplyAirVolume = 0;
                                if (supplySystem.IsSameApp)
                                {
                                    // Other rooms on this IsSameApp system, excluding the room
                                    // being updated.
                                    var filterRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == supplySystem.Uid && item.RoomUid != condition.SeacdRoom.Uid);
                                    foreach (var item in filterRooms)
                                    {
                                        // Unlike the comparison, the other room's supply systems
                                        // here include the current one. For example, an other room
                                        // imported at 120 with 2 supply systems adds RoundUp(60) =
                                        // 60.
                                        var supplyRoomSystems = Project.Current.VContainer.DesignRooms.Where(d => d.RoomUid == item.RoomUid)
                                            .Join(
                                            Project.Current.VContainer.Systems.Where(f => f.IsSupply),
                                            designRoom => designRoom.VSystemUid,
                                            system => system.Uid,
                                            (designRoom, system) => { return system; });
                                        // A missing project entry gives null, and GetMatchRoom
                                        // then returns null, so that room adds nothing.
                                        var otherMatchRoom
                                            = ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(d => d.Room.Uid == item.RoomUid);
                                        var otherRoom
                                            = ImportEditGrid.GetMatchRoom(condition2, ImportEditGrid.ImportRoomInfoList, otherMatchRoom);
                                        // Only other rooms that have an imported partner add a
                                        // share. An unmatched room adds 0.
                                        if (otherRoom != null)
                                        {
                                            supplyAirVolume
                                                += MathUtilities.RoundUp(
                                                    otherRoom.Room.Ventilation.DesigningVentilationVolume.GetValueOrDefault() / supplyRoomSystems.Count(), 0);
                                        }
                                    }
                                }
                                // For a system marked IsSameApp, this room's share is added to the
                                // shares of the other matched rooms on the system, each divided by
                                // its own supply system count and rounded up. The total is then
                                // divided by the system's Count and rounded up again. For example,
                                // a share of 84 plus 60 from the other rooms is 144, and with
                                // Count 2 that gives 72. Each rounding step only rounds up, so the
                                // stored volume can be above the exact value.
                                supplyAirVolume
                                    = MathUtilities.RoundUp((designingVentilationVolume + supplyAirVolume) / supplySystem.Count, 0);
                                // The input flag is set before the volume so that the system keeps
                                // the imported value and does not recalculate it.
                                supplySystem.IsSupplyAirVolumeInput = true;
                                // The computed volume replaces the system's previous supply
                                // volume.
                                supplySystem.SupplyAirVolume = supplyAirVolume;
                            }
                        }

                        // 排気
                        var exhaustSystems = systems.Where(item => item.IsExhaust);
                        if (exhaustSystems.Any())
                        {
                            // Exhaust works the same way as supply, using the room's exhaust
                            // systems and ExhaustAirVolume.
                            var designingVentilationVolume
                                = MathUtilities.RoundUp(
                                    condition.ImportRoom.Ventilation.DesigningVentilationVolume.GetValueOrDefault() / exhaustSystems.Count(), 0);
                            // Each exhaust system of the room is given its own volume, in the same
                            // way as supply.
                            foreach (var exhaustSystem in exhaustSystems)
                            {
                                // Reset for each system so that one system's other-room shares are
                                // not carried into the next.
                                exhaustAirVolume = 0;
                                if (exhaustSystem.IsSameApp)
                                {
                                    var filterRooms = Project.Current.VContainer.DesignRooms.Where(item => item.VSystemUid == exhaustSystem.Uid && item.RoomUid != condition.SeacdRoom.Uid);
                                    foreach (var item in filterRooms)
                                    {
                                        // The other room's exhaust systems include the current
                                        // one, so its imported volume is divided by all of them.
                                        var exhaustRoomSystems = Project.Current.VContainer.DesignRooms.Where(d => d.RoomUid == item.RoomUid)
                                            .Join(
                                            Project.Current.VContainer.Systems.Where(f => f.IsExhaust),
                                            designRoom => designRoom.VSystemUid,
                                            system => system.Uid,
                                            (designRoom, system) => { return system; });
                                        var otherMatchRoom
                                            = ImportEditGrid.SeacdRoomInfoList.FirstOrDefault(d => d.Room.Uid == item.RoomUid);
                                        var otherRoom
                                            = ImportEditGrid.GetMatchRoom(condition2, ImportEditGrid.ImportRoomInfoList, otherMatchRoom);
                                        if (otherRoom != null)
                                        {
                                            exhaustAirVolume
                                                += MathUtilities.RoundUp(
                                                    otherRoom.Room.Ventilation.DesigningVentilationVolume.GetValueOrDefault() / exhaustRoomSystems.Count(), 0);
                                        }
                                    }
                                }
                                // For example, a share of 100 plus 50 from other rooms, on a
                                // system with Count 3, gives RoundUp(50) = 50.
                                exhaustAirVolume
                                    = MathUtilities.RoundUp((designingVentilationVolume + exhaustAirVolume) / exhaustSystem.Count, 0);
                                exhaustSystem.IsExhaustAirVolumeInput = true;
                                // The input flag is set before the volume, as for supply, so that
                                // the stored value is kept as the system's input.
                                exhaustSystem.ExhaustAirVolume = exhaustAirVolume;
                            }
                        }
                    }
                    else
                    {
                        // A room that is linked to no ventilation system gets its own design
                        // volume overwritten, and it is marked as direct input. A room with no
                        // design rooms at all is handled the same way below.
                        if (condition.SeacdRoom.Ventilation.DesigningVentilationVolume != condition.ImportRoom.Ventilation.DesigningVentilationVolume)
                        {
                            condition.SeacdRoom.Ventilation.IsDesigningVolumeDirectInput = true;
                            condition.SeacdRoom.Ventilation.DesigningVentilationVolume = condition.ImportRoom.Ventilation.DesigningVentilationVolume;
                        }
                    }
                }
                else if (condition.SeacdRoom.Ventilation.DesigningVentilationVolume != condition.ImportRoom.Ventilation.DesigningVentilationVolume)
                {
                    // With no design-room links at all, the room's own design volume is
                    // overwritten only when it differs, and it is marked as direct input.
                    condition.SeacdRoom.Ventilation.IsDesigningVolumeDirectInput = true;
                    condition.SeacdRoom.Ventilation.DesigningVentilationVolume = condition.ImportRoom.Ventilation.DesigningVentilationVolume;
                }
            }
        }

        /// <summary>
        /// 空調情報へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateAirCondition(ImportCondition condition)
        {
            if (!condition.IsAirConditionEqual)
            {
                // When the category differs, the project room is marked as air-conditioned,
                // whatever the imported room holds, and the calculation type is copied.
                condition.SeacdRoom.IsAirCondition = true;
                condition.SeacdRoom.AirConditionCalcType = condition.ImportRoom.AirConditionCalcType;
            }
        }

        /// <summary>
        /// 設計用屋内条件へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateIndoorCondition(ImportCondition condition)
        {
            if (!condition.IsIndoorConditionEqual)
            {
                // The whole indoor condition is copied, including WB and IsDirectInput, which the
                // comparison does not check.
                condition.SeacdRoom.IndoorCondition.Name = condition.ImportRoom.IndoorCondition.Name;
                // IndoorCondition.Uidは、UpdateIndoorConditionUserInputで処理する
                condition.SeacdRoom.IndoorCondition.IsDirectInput = condition.ImportRoom.IndoorCondition.IsDirectInput;
                condition.SeacdRoom.IndoorCondition.Summer.DB = condition.ImportRoom.IndoorCondition.Summer.DB;
                condition.SeacdRoom.IndoorCondition.Summer.RH = condition.ImportRoom.IndoorCondition.Summer.RH;
                condition.SeacdRoom.IndoorCondition.Summer.H = condition.ImportRoom.IndoorCondition.Summer.H;
                condition.SeacdRoom.IndoorCondition.Summer.X = condition.ImportRoom.IndoorCondition.Summer.X;
                // Wet bulb is copied from the document, not recalculated, for both seasons.
                condition.SeacdRoom.IndoorCondition.Summer.WB = condition.ImportRoom.IndoorCondition.Summer.WB;
                condition.SeacdRoom.IndoorCondition.Winter.DB = condition.ImportRoom.IndoorCondition.Winter.DB;
                condition.SeacdRoom.IndoorCondition.Winter.RH = condition.ImportRoom.IndoorCondition.Winter.RH;
                condition.SeacdRoom.IndoorCondition.Winter.H = condition.ImportRoom.IndoorCondition.Winter.H;
                condition.SeacdRoom.IndoorCondition.Winter.X = condition.ImportRoom.IndoorCondition.Winter.X;
                condition.SeacdRoom.IndoorCondition.Winter.WB = condition.ImportRoom.IndoorCondition.Winter.WB;
            }
        }

        /// <summary>
        /// 照明負荷へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateLightingLoad(ImportCondition condition)
        {
            if (!condition.IsLightingLoadEqual)
            {
                // The direct-input and by-power flags are copied with the values, so the project
                // room keeps the document's way of deciding the lighting load.
                condition.SeacdRoom.Lighting.Name = condition.ImportRoom.Lighting.Name;
                condition.SeacdRoom.Lighting.IsDirectInput = condition.ImportRoom.Lighting.IsDirectInput;
                condition.SeacdRoom.Lighting.IsClacByPower = condition.ImportRoom.Lighting.IsClacByPower;
                condition.SeacdRoom.Lighting.OnePower = condition.ImportRoom.Lighting.OnePower;
                condition.SeacdRoom.Lighting.Count = condition.ImportRoom.Lighting.Count;
                condition.SeacdRoom.Lighting.LightingFormType = condition.ImportRoom.Lighting.LightingFormType;
                condition.SeacdRoom.Lighting.StandardIllumination = condition.ImportRoom.Lighting.StandardIllumination;
                condition.SeacdRoom.Lighting.StandardPower = condition.ImportRoom.Lighting.StandardPower;
                condition.SeacdRoom.Lighting.Illumination = condition.ImportRoom.Lighting.Illumination;
                condition.SeacdRoom.Lighting.AppRevise = condition.ImportRoom.Lighting.AppRevise;
                condition.SeacdRoom.Lighting.Power = condition.ImportRoom.Lighting.Power;
                condition.SeacdRoom.Lighting.PowerTotal = condition.ImportRoom.Lighting.PowerTotal;
            }
        }

        /// <summary>
        /// 人体負荷へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateHumanLoad(ImportCondition condition)
        {
            if (!condition.IsHumanLoadEqual)
            {
                // The direct-input flag is copied together with the sensible and latent values.
                condition.SeacdRoom.Human.Name = condition.ImportRoom.Human.Name;
                condition.SeacdRoom.Human.IsDirectInput = condition.ImportRoom.Human.IsDirectInput;
                condition.SeacdRoom.Human.ValueSH = condition.ImportRoom.Human.ValueSH;
                condition.SeacdRoom.Human.ValueLH = condition.ImportRoom.Human.ValueLH;
            }
        }

        /// <summary>
        /// その他の内部発熱負荷へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateOtherLoad(ImportCondition condition)
        {
            if (!condition.IsOtherLoadEqual)
            {
                // The name, the direct-input flag, both appliance power and load-rate pairs, and
                // the results are copied together.
                condition.SeacdRoom.OtherInnerHeat.Name = condition.ImportRoom.OtherInnerHeat.Name;
                condition.SeacdRoom.OtherInnerHeat.IsDirectInput = condition.ImportRoom.OtherInnerHeat.IsDirectInput;
                condition.SeacdRoom.OtherInnerHeat.AppPower = condition.ImportRoom.OtherInnerHeat.AppPower;
                condition.SeacdRoom.OtherInnerHeat.AppLoadRate = condition.ImportRoom.OtherInnerHeat.AppLoadRate;
                condition.SeacdRoom.OtherInnerHeat.LargeAppPower = condition.ImportRoom.OtherInnerHeat.LargeAppPower;
                condition.SeacdRoom.OtherInnerHeat.LargeAppLoadRate = condition.ImportRoom.OtherInnerHeat.LargeAppLoadRate;
                condition.SeacdRoom.OtherInnerHeat.ValueSH = condition.ImportRoom.OtherInnerHeat.ValueSH;
                condition.SeacdRoom.OtherInnerHeat.ValueLH = condition.ImportRoom.OtherInnerHeat.ValueLH;
            }
        }

        /// <summary>
        /// 室内負荷（顕熱）へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateIndoorSH(ImportCondition condition)
        {
            if (!condition.IsIndoorSHEqual)
            {
                // Sensible cooling load is copied for the four time slots 9, 12, 14 and 16.
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value9 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value9;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value12 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value12;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value14 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value14;
                condition.SeacdRoom.LoadValue.IndoorCoolingSHTime.Value16 = condition.ImportRoom.LoadValue.IndoorCoolingSHTime.Value16;
            }
        }

        /// <summary>
        /// 室内負荷（潜熱）へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateIndoorLH(ImportCondition condition)
        {
            if (!condition.IsIndoorLHEqual)
            {
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value9 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value9;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value12 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value12;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value14 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value14;
                condition.SeacdRoom.LoadValue.IndoorCoolingLHTime.Value16 = condition.ImportRoom.LoadValue.IndoorCoolingLHTime.Value16;
            }
        }

        /// <summary>
        /// 空調機の暖房顕熱負荷
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorAirHeating(ImportCondition condition)
        {
            // Heating load is copied when either indoor cooling load differs.
            if (!condition.IsIndoorSHEqual || !condition.IsIndoorLHEqual)
            {
                // Heating load is a single value and is copied as a whole.
                condition.SeacdRoom.LoadValue.IndoorHeating = condition.ImportRoom.LoadValue.IndoorHeating;
            }
        }

        /// <summary>
        /// 室外負荷（顕熱）へ値を反映
        /// </summary>
        /// <returns></returns>
        private void UpdateOutdoorTH(ImportCondition condition)
        {
            if (!condition.IsOutdoorTHEqual)
            {
                // Outdoor air cooling is copied for the same four time slots as the indoor loads.
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value9 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value9;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value12 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value12;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value14 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value14;
                condition.SeacdRoom.LoadValue.OutdoorAirCoolingTime.Value16 = condition.ImportRoom.LoadValue.OutdoorAirCoolingTime.Value16;
                // Outdoor air heating shares the outdoor flag with the cooling slots, so the two
                // are always copied together.
                condition.SeacdRoom.LoadValue.OutdoorAirHeating = condition.ImportRoom.LoadValue.OutdoorAirHeating;
            }
        }

        /// <summary>
        /// 設計用屋内条件ユーザー入力ファイルへ保存
        /// </summary>
        /// <param name="condition"></param>
        private void UpdateIndoorConditionUserInput(ImportCondition condition)
        {
            // The indoor-condition presets are saved for every updated row, including new rooms. A
            // preset with the same Uid is overwritten, otherwise one is added. The user preset
            // file is then written and the project is refreshed once for each row.
            if (condition.ImportRoom.IndoorCondition.Uid == null)
            {
                // A condition without a Uid is not saved as a preset, and no file is written and
                // no project update happens for that row.
                return;
            }

            // 一致するものを検索
            var indoorConditionMasters = project.BuildingInfo.IndoorConditionMasterContainer.Items.Where(
                item => ((item.Uid != null) && (item.Uid == condition.ImportRoom.IndoorCondition.Uid)));
            // Every master that has this Uid is overwritten, so duplicates in the container stay
            // identical to each other.
            if (indoorConditionMasters.Any())
            {
                foreach (var master in indoorConditionMasters)
                {
                    master.Name = condition.ImportRoom.IndoorCondition.Name;
                    master.Summer.DB = condition.ImportRoom.IndoorCondition.Summer.DB;
                    master.Summer.RH = condition.ImportRoom.IndoorCondition.Summer.RH;
                    master.Summer.WB = condition.ImportRoom.IndoorCondition.Summer.WB;
                    master.Summer.H = condition.ImportRoom.IndoorCondition.Summer.H;
                    master.Summer.X = condition.ImportRoom.IndoorCondition.Summer.X;
                    // Dew point is copied into the preset, although the room's own indoor
                    // condition copy does not include DP.
                    master.Summer.DP = condition.ImportRoom.IndoorCondition.Summer.DP;
                    master.Winter.DB = condition.ImportRoom.IndoorCondition.Winter.DB;
                    master.Winter.RH = condition.ImportRoom.IndoorCondition.Winter.RH;
                    master.Winter.WB = condition.ImportRoom.IndoorCondition.Winter.WB;
                    master.Winter.H = condition.ImportRoom.IndoorCondition.Winter.H;
                    master.Winter.X = condition.ImportRoom.IndoorCondition.Winter.X;
                    master.Winter.DP = condition.ImportRoom.IndoorCondition.Winter.DP;
                }
            }
            else
            {
                // The new master keeps the imported Uid, so a later row with the same Uid updates
                // this master instead of adding another.
                var date = new IndoorConditionMaster();
                date.Uid = condition.ImportRoom.IndoorCondition.Uid;
                date.Name = condition.ImportRoom.IndoorCondition.Name;
                date.Summer.DB = condition.ImportRoom.IndoorCondition.Summer.DB;
                date.Summer.RH = condition.ImportRoom.IndoorCondition.Summer.RH;
                date.Summer.WB = condition.ImportRoom.IndoorCondition.Summer.WB;
                date.Summer.H = condition.ImportRoom.IndoorCondition.Summer.H;
                date.Summer.X = condition.ImportRoom.IndoorCondition.Summer.X;
                date.Summer.DP = condition.ImportRoom.IndoorCondition.Summer.DP;
                date.Winter.DB = condition.ImportRoom.IndoorCondition.Winter.DB;
                date.Winter.RH = condition.ImportRoom.IndoorCondition.Winter.RH;
                date.Winter.WB = condition.ImportRoom.IndoorCondition.Winter.WB;
                date.Winter.H = condition.ImportRoom.IndoorCondition.Winter.H;
                date.Winter.X = condition.ImportRoom.IndoorCondition.Winter.X;
                date.Winter.DP = condition.ImportRoom.IndoorCondition.Winter.DP;
                // The new preset is added to the project's container before the file is written
                // below.
                project.BuildingInfo.IndoorConditionMasterContainer.Items.Add(date);
            }

            // The file path depends on the project's STABRO number, which UpdateBuildingInfo sets
            // only when building info is imported.
            var filePath = IndoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, project.BuildingInfo.StabroNumber);
            // The preset file is written once for each updated row that has an indoor-condition
            // Uid, not once at the end of the import.
            project.BuildingInfo.IndoorConditionMasterContainer.SaveUserJson(filePath);
            // The project is refreshed after each saved preset, so an import of many rows
            // refreshes it many times.
            project.Update();
        }

        /// <summary>
        /// OKボタン押下時の処理
        /// </summary>
        private void OkExecute()
        {
            SetOkButtonFocus();
            // 取込み項目がある場合のみインポート
            if (IsCheckUpdateData() || isUpdateBuildingInfo || isUpdateOutdoorCondition)
            {
                // 地名数超過の事前チェック
                if (!IsCheckOutdoorConditionMaster())
                {
                    // The place-name check runs before the room check. A failure shows a message
                    // and returns with the dialog still open and nothing changed.
                    ShowOKMessage("STABRO負荷計算でユーザー入力した「設計用屋外条件」の「地名」が、SeACDでの最大登録数を超えるためインポートできません。", "STABRO負荷計算ファイルのインポート");
                    return;
                }

                // 室数超過の事前チェック
                if (!IsCheckRowCount())
                {
                    // The message includes the edition's room limit, so the user sees which limit
                    // was exceeded.
                    ShowOKMessage($"室数の上限を超えているためインポートできません。 (上限: {maxRoomCount})", "STABRO負荷計算ファイルのインポート");
                    return;
                }

                // 更新確認メッセージ
                if (ShowMessage("データを更新します。よろしいですか?", "STABRO負荷計算ファイルのインポート",
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    // Changes are made only after the user confirms with OK. Cancel in this
                    // message leaves the project unchanged and the dialog open.
                    UpdateRoomR06();
                    // The chosen condition is saved to the project only after a confirmed import,
                    // so the next dialog starts from it.
                    this.project.Properties.MatchCondition = this.matchCondition.Value;
                    // The dialog closes only on the confirmed path. Every failed check and every
                    // refusal keeps it open.
                    EnterCloseView();
                }
            }
            else
            {
                // This runs when no row is checked and neither building info nor the outdoor
                // condition is chosen.
                ShowOKMessage("更新するデータが1件も選択されていません。", "STABRO負荷計算ファイルのインポート");
            }
        }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="button"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The message goes through the Messenger, and the button the user pressed comes back
            // as the result.
            return Messenger.Send(new MessengerMessage(message, caption, button, icon));
        }

        /// <summary>
        /// OKボタンのみのメッセージを表示する
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        private MessageBoxResult ShowOKMessage(string message, string caption)
        {
            // Messages with only an OK button use the exclamation icon, like the confirmation
            // message.
            return ShowMessage(message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
        #endregion
        #endregion
    }
}
