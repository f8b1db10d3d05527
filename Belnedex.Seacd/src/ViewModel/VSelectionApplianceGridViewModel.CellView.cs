/*
 * Decides, cell by cell, whether a cell of the ventilation appliance selection grid is locked
 * against editing and whether its value is shown. Both queries turn the row index into a
 * VSelectionAppliance through the owning grid's GetRowItem. They then test the column number
 * against VSelectionAppCols values, often as ranges, so the order of that enum is part of the
 * logic. IsLocked first offers the question to the plugin manager and answers true for a lock or
 * null for no decision. IsValueVisible answers a plain bool from the row's first-row flag,
 * special-ventilation flag and DataType.
 */
namespace Belnedex.Seacd.ViewModel
{
    public partial class VSelectionApplianceGridViewModel
    {
        /// <summary>
        /// 換気機器選定Gridのセルの表示状態を取得するクラスです。
        /// </summary>
        public class VSelectionApplianceGridCellView : ICellView
        {
            // 選定グリッド
            private readonly VSelectionApplianceGridViewModel.VSelectionApplianceGrid viewModelGrid;

            /// <summary>
            /// コンストラクタです。
            /// </summary>
            public VSelectionApplianceGridCellView(VSelectionApplianceGridViewModel.VSelectionApplianceGrid viewModelGrid)
            {
                // The owning grid is kept so that both queries can resolve a row index to its row
                // item. The grid creates this object in its own constructor and passes itself in.
                this.viewModelGrid = viewModelGrid;
            }

            /// <summary>
            /// セルの行、列とロックしているかを返す。
            /// </summary>
            /// <param name="row">行インデックス。</param>
            /// <param name="col">列インデックス。</param>
            /// <returns>ロックする場合はtrue、判定しない場合はnull。</returns>
            public bool? IsLocked(int row, int col)
            {
                var result = false;
                // The array carries this object, the cell coordinates and a result slot at index
                // 3, which starts as false.
                var param = new object[] { this, row, col, result };

                // プラグインで判定された場合はその結果を返す
                if (!BelnedexFw.Common.PluginManager.Current.CallCanExecute(System.Reflection.MethodBase.GetCurrentMethod(), param))
                {
                    // When the plugin call returns false, whatever bool sits in slot 3 becomes the
                    // answer, and none of the rules below run.
                    return (bool)param[3];
                }

                var rowItem = this.viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    // A row index with no row item gets no decision rather than a lock.
                    return null;
                }

                // シックハウス:「非居室」
                if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.シックハウス_非居室)
                {
                    // The non-living checkbox is locked on every row after a room's first row and
                    // on special-ventilation rows. On all other rows the answer is left undecided.
                    if (!rowItem.IsRoomDisplayed || rowItem.IsSpecialVentilation)
                    {
                        return true;
                    }
                    return null;
                }

                // シックハウス:「換気回数」
                if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.シックハウス_換気回数)
                {
                    // The lock cases are the same as for the non-living column, plus a lock when
                    // the room is marked non-living, because SickHouseVentilationCount reads as
                    // null in that case.
                    if (!rowItem.IsRoomDisplayed || rowItem.IsSpecialVentilation || rowItem.IsNonLiving.GetValueOrDefault())
                    {
                        return true;
                    }
                    return null;
                }

                switch (rowItem.DataType)
                {
                    // Room-only rows, built for rooms with no duct or appliance, lock every column
                    // other than the two sick-house columns handled above.
                    case VSelectionAppliance.DataTypes.室:
                        return true;
                    case VSelectionAppliance.DataTypes.換気機器:
                        // Example: a maker-data row that is not direct input asks about column 28.
                        // That column lies in the 型式 to 電源_電圧 range (21 to 36), so it is locked
                        // before the IsOAA check is reached. With direct input on, the same column
                        // goes on to the per-column checks below.
                        if (rowItem.RoomApplianceInfo.SelectionInfo.IsMakerData)
                        {
                            // メーカーデータで直接入力でなければ型式から電源電圧まではロック
                            if (!rowItem.RoomApplianceInfo.ApplianceInfo.IsDirectInput
                                && col >= (int)VSelectionApplianceGrid.VSelectionAppCols.型式
                                && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.電源_電圧)
                            {
                                return true;
                            }
                        }
                        else if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.直接入力)
                        {
                            // Rows whose selection info is not maker data always read
                            // IsDirectInput as true, and their direct-input checkbox is locked.
                            return true;
                        }

                        if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.風量_給気)
                        {
                            // Supply volume can be edited only when the row's duct is a supply
                            // duct.
                            if (!rowItem.Duct.IsSupply)
                            {
                                return true;
                            }
                        }
                        else if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.風量_排気)
                        {
                            // Exhaust volume is locked for ducts that are not exhaust ducts. It is
                            // also locked for groups flagged IsHEX, even on an exhaust duct.
                            if (!rowItem.Duct.IsExhaust || rowItem.RoomApplianceInfo.SelectionInfo.Group.IsHEX)
                            {
                                return true;
                            }
                        }
                        else if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_冷房
                            || col == (int)VSelectionApplianceGrid.VSelectionAppCols.外気負荷処理能力_暖房)
                        {
                            // Both outside-air capacity columns stay open only for groups flagged
                            // IsOAA.
                            if (!rowItem.RoomApplianceInfo.SelectionInfo.Group.IsOAA)
                            {
                                return true;
                            }
                        }
                        else if (col >= (int)VSelectionApplianceGrid.VSelectionAppCols.エンタルピ交換効率_冷房
                            && col <= (int)VSelectionApplianceGrid.VSelectionAppCols.温度交換効率
                            && !rowItem.RoomApplianceInfo.SelectionInfo.Group.IsHEX)
                        {
                            // Columns 30 to 32 (the two enthalpy efficiencies and the temperature
                            // efficiency) are locked unless the group is flagged IsHEX. Any other
                            // column on an appliance row falls through to null.
                            return true;
                        }
                        return null;
                    case VSelectionAppliance.DataTypes.手入力機器:
                        // Hand-entered appliance rows lock only the change-button column and the
                        // direct-input column. Every other column is left undecided.
                        if (col == (int)VSelectionApplianceGrid.VSelectionAppCols.機器変更
                            || col == (int)VSelectionApplianceGrid.VSelectionAppCols.直接入力)
                        {
                            return true;
                        }
                        return null;
                    // Natural duct rows and in-room exhaust rows take their air volume from the
                    // duct connection, and every column on them is locked.
                    case VSelectionAppliance.DataTypes.自然換気:
                    case VSelectionAppliance.DataTypes.室内排気:
                        return true;
                    default:
                        return null;
                }
            }

            /// <inheritdoc/>
            public bool IsValueVisible(int row, int col)
            {
                // Unlike IsLocked, this query has no plugin hook, and it answers false for a
                // missing row item.
                var rowItem = this.viewModelGrid.GetRowItem(row);
                if (rowItem == null)
                {
                    return false;
                }

                // 階からシックハウス判定列までは室の先頭行だけ表示する。
                if (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.室情報_階 <= (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col
                    && (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col <= VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.シックハウス_判定)
                {
                    // Columns 0 to 12 show only on a room's first row, so the later duct or
                    // appliance rows of the same room leave the room data blank.
                    if (!rowItem.IsRoomDisplayed)
                    {
                        return false;
                    }
                }
                // Special-ventilation rows hide columns 0 to 1, 3 to 5 and 9 to 12. The room name
                // (column 2, which reads (特殊換気) for these rows) and columns 6 to 8 stay visible.
                if (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.室情報_階 <= (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col
                    && (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col <= VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.室情報_室番号
                    || VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.室情報_室面積 <= (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col
                    && (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col <= VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.換気_必要換気量
                    || VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.シックハウス_非居室 <= (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col
                    && (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col <= VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.シックハウス_判定)
                {
                    if (rowItem.IsSpecialVentilation)
                    {
                        return false;
                    }
                }

                // 換気特殊換気設置場所とと換気特殊換気必要換気量は特殊換気の時だけ
                if (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.換気_特殊換気_設置場所 == (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col
                    || VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.換気_特殊換気_必要換気量 == (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col)
                {
                    // Columns 6 and 7 are the reverse case: they are blank on every row that is
                    // not special ventilation.
                    if (!rowItem.IsSpecialVentilation)
                    {
                        return false;
                    }
                }

                // 直接入力列は換気機器レコードの時だけ
                if (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols.直接入力 == (VSelectionApplianceGridViewModel.VSelectionApplianceGrid.VSelectionAppCols)col)
                {
                    // Example: a 手入力機器 row at column 20 is hidden here, and IsLocked also locks
                    // that cell.
                    if (rowItem.DataType != VSelectionApplianceGridViewModel.VSelectionAppliance.DataTypes.換気機器)
                    {
                        return false;
                    }
                }

                // Any column that none of the checks above caught is visible.
                return true;
            }

        }
    }
}
