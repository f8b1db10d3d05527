/*
 * Presents the load of the room that an air-conditioning room serves. Each property getter
 * forwards to the ILoadValue returned by AcRoom.Room.GetLoadValue(), so nothing is stored here and
 * AcRoom must be assigned before any value is read. The Get methods add selection rules on top of
 * those raw values. With AcRoom.IsOAAConnection set, outdoor-air cooling loads come back empty and
 * outdoor-air heating comes back null. When a current project's criterion is not メーカー補正係数基準 and
 * the room's AcSystem selects from sensible heat, latent cooling loads come back empty.
 * GetOutdoorAirCoolingTime sums the filtered parts per time type, so it obeys both rules.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調機が受け持つ室全体の負荷情報。
    /// </summary>
    public class AcRoomLoad : LoadValue
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcRoomLoad()
        {
        }

        /// <summary>
        /// プロパティ：所属する室空調機
        /// </summary>
        internal AcRoom AcRoom { private get; set; }

        /// <summary>
        /// プロパティ：室負荷情報
        /// </summary>
        private ILoadValue LoadValue
        {
            get
            {
                // Fetched anew on every read with no caching, so each property reflects the room's
                // current load object; if AcRoom or its Room is null this throws
                // NullReferenceException.
                return this.AcRoom.Room.GetLoadValue();
            }
        }

        /// <summary>
        /// プロパティ：室内負荷（顕熱）時刻
        /// </summary>
        public override LoadTimeValue IndoorCoolingSHTime
        {
            get
            {
                return this.LoadValue.IndoorCoolingSHTime;
            }
        }

            /// <summary>
        /// プロパティ：室内負荷（潜熱）時刻
        /// </summary>
        public override LoadTimeValue IndoorCoolingLHTime
        {
           get
            {
                return this.LoadValue.IndoorCoolingLHTime;
            }
        }

        /// <summary>
        /// プロパティ：室内負荷（暖房）
        /// </summary>
        public override decimal? IndoorHeating
        {
            get
            {
                return this.LoadValue.IndoorHeating;
            }
        }

        /// <summary>
        /// プロパティ：外気負荷（顕熱）時刻
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingSHTime
        {
            get
            {
                return this.LoadValue.OutdoorAirCoolingSHTime;
            }
        }

        /// <summary>
        /// プロパティ：外気負荷（潜熱）時刻
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingLHTime
        {
            get
            {
                return this.LoadValue.OutdoorAirCoolingLHTime;
            }
        }

        /// <summary>
        /// プロパティ：外気負荷（冷却）時刻
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingTime
        {
            get
            {
                return this.LoadValue.OutdoorAirCoolingTime;
            }
        }

        /// <summary>
        /// プロパティ：外気負荷（暖房）
        /// </summary>
        public override decimal? OutdoorAirHeating
        {
            get
            {
                return this.LoadValue.OutdoorAirHeating;
            }
        }

        /// <summary>
        /// プロパティ：室簡易総熱負荷（冷却）
        /// </summary>
        public override decimal? SimpleTotalCooling
        {
            get
            {
               // The simple totals exist only on RoomLoad; when the room supplies another
               // ILoadValue implementation the result is null rather than an exception.
               RoomLoad roomLoad = this.LoadValue as RoomLoad;
               if (roomLoad == null)
                {
                    return null;
                }
               return roomLoad.SimpleTotalCooling;
            }
        }

        /// <summary>
        /// プロパティ：室簡易総熱負荷（暖房）
        /// </summary>
        public override decimal? SimpleTotalHeating
        {
            get
            {
                RoomLoad roomLoad = this.LoadValue as RoomLoad;
                if (roomLoad == null)
                {
                    return null;
                }
                return roomLoad.SimpleTotalHeating;
            }
        }

        /// <summary>
        /// 室内負荷（冷却顕熱）時刻取得
        /// </summary>
        /// <returns></returns>
        public override LoadTimeValue GetIndoorCoolingSHTime()
        {
            return this.IndoorCoolingSHTime;
        }

        /// <summary>
        /// 室内負荷（冷却潜熱）時刻取得
        /// </summary>
        /// <returns></returns>
        public override LoadTimeValue GetIndoorCoolingLHTime()
        {
            // The IsCurrent check comes first because Project.Current is read next; with no
            // current project, or under the メーカー補正係数基準 criterion, the room's latent load is
            // returned unchanged.
            if (Project.IsCurrent && 
                Project.Current.BuildingInfo.AcUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {
                // If no AcSystem is found for this room, the latent load is also kept as is.
                AcSystem acSystem = AcRoom.GetAcSystem(Project.Current, this.AcRoom);
                if (acSystem != null &&
                    acSystem.IndoorCalcCondition.IsSelectionFromSensibleHeating)
                {
                    // Under sensible-heat selection an empty time value stands in for the latent
                    // load, so callers still get a value object rather than null.
                    return RoomLoad.GetEmptyLoadTimeValue();
                }
            }
            return this.IndoorCoolingLHTime;
        }

        
        /// <summary>
        /// 室内負荷（暖房）取得
        /// </summary>
        /// <returns></returns>
        public override decimal? GetIndoorHeating()
        {
            return this.IndoorHeating;
        }

        /// <summary>
        /// 外気負荷（冷却顕熱）取得
        /// </summary>
        /// <returns></returns>
        public override LoadTimeValue GetOutdoorAirCoolingSHTime()
        {
            // An outdoor-air connection removes this room's outdoor-air sensible load; an empty
            // time value, not null, is returned so callers can still read it per time type.
            if (this.AcRoom.IsOAAConnection)
            {
                return RoomLoad.GetEmptyLoadTimeValue();
            }
            return this.OutdoorAirCoolingSHTime;
        }

        /// <summary>
        /// 外気負荷（冷却潜熱）取得
        /// </summary>
        /// <returns></returns>
        public override LoadTimeValue GetOutdoorAirCoolingLHTime()
        {
            // The outdoor-air connection is checked first; only an unconnected room goes on to the
            // same sensible-selection rule used in GetIndoorCoolingLHTime.
            if (this.AcRoom.IsOAAConnection)
            {
                return RoomLoad.GetEmptyLoadTimeValue();
            }
            if (Project.IsCurrent &&
                Project.Current.BuildingInfo.AcUnitSelectionCriteria != ModelConstants.AcUnitSelectionCriterias.メーカー補正係数基準)
            {
                AcSystem acSystem = AcRoom.GetAcSystem(Project.Current, this.AcRoom);
                if (acSystem != null &&
                    acSystem.IndoorCalcCondition.IsSelectionFromSensibleHeating)
                {
                    return RoomLoad.GetEmptyLoadTimeValue();
                }
            }
            return this.OutdoorAirCoolingLHTime;
        }

        /// <summary>
        /// 外気負荷（冷却）時刻取得
        /// </summary>
        /// <returns></returns>
        public override LoadTimeValue GetOutdoorAirCoolingTime()
        {
            if (this.AcRoom.IsOAAConnection)
            {
                return RoomLoad.GetEmptyLoadTimeValue();
            }

            // A fresh result is built on each call with IsDoRecord off, like the computed totals
            // in LoadValueBase, so the per-time writes below are plain member changes.
            LoadTimeValue load = new LoadTimeValue { IsDoRecord = false };

            // 最大値計算の関係（過去にバグがあり、復活させたため内容不明）
            LoadTimeValue sh = GetOutdoorAirCoolingSHTime();
            // Both parts come from the Get methods rather than the raw properties, so the
            // outdoor-air and sensible-selection rules already apply; under sensible selection lh
            // is the empty value.
            LoadTimeValue lh = GetOutdoorAirCoolingLHTime();
            // Every member of TimeTypes is visited, so a new time type is covered without change
            // here; each slot holds MathUtilities.AddValue of the two parts at that time, and the
            // room's own OutdoorAirCoolingTime is not consulted.
            foreach (ModelConstants.TimeTypes t in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                load.SetValue(t, MathUtilities.AddValue(sh.GetValue(t), lh.GetValue(t)));
            }

            return load;
        }

        /// <summary>
        /// 外気負荷（暖房）取得
        /// </summary>
        /// <returns></returns>
        public override decimal? GetOutdoorAirHeating()
        {
            // Unlike the cooling methods, a connected room yields null here instead of an empty
            // value, so callers must handle null heating.
            if (!this.AcRoom.IsOAAConnection)
            {
                return this.OutdoorAirHeating;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 室単位の計算処理を実行する。
        /// </summary>
        /// <param name="project"></param>
        public override void Calculation(Project project)
        {
            // Calculation and ClearCache add nothing to the base behaviour; the load values
            // themselves come from the room on every read.
            base.Calculation(project);
        }
               
        /// <summary>
        /// 計算中情報を破棄する。
        /// </summary>
        public override void ClearCache()
        {
            base.ClearCache();
        }
    }
}
