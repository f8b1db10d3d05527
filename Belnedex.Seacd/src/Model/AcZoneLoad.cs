/*
 * Accumulates the loads of a zone's air-conditioned rooms into one zone load object, and derives
 * per-area and necessary-capacity figures from it. SummaryRoomLoad goes through the project's
 * rooms whose ZoneUid matches the zone. It adds each room's hourly and heating values into the
 * zone's LoadValue twice: once through the inherited properties and once into the private fields
 * that the Get... overrides return. The capacity properties read the owning AcZone and its System,
 * so AcZone must be assigned first; they compute lazily and keep their result until ClearCache
 * nulls it. Initialize runs from the constructor and again before deserialization, so the hourly
 * containers exist either way.
 */
using System;
using System.Linq;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調ゾーン負荷を表すクラスです。
    /// </summary>
    /// <remarks>
    /// 相当外気負荷（唯一実装）ではなく、他の方式の計算を行うように改修する際はここから実装を行う。
    /// </remarks>
    [Serializable]
    public class AcZoneLoad : LoadValue
    {
        /// <summary>
        /// Hourly containers returned by the Get... overrides. They are assigned only in Initialize
        /// or by deserialization, and SummaryRoomLoad fills them in place, so a caller holding a
        /// returned instance sees later additions.
        /// </summary>
        private LoadTimeValue indoorCoolingSHTime;
        private LoadTimeValue indoorCoolingLHTime;
        /// <summary>
        /// Heating values have no hourly breakdown; they start as null and change only in
        /// SummaryRoomLoad.
        /// </summary>
        private decimal? indoorHeating;
        private LoadTimeValue outdoorAirCoolingSHTime;
        private LoadTimeValue outdoorAirCoolingLHTime;
        private LoadTimeValue outdoorAirCoolingTime;
        private decimal? outdoorAirHeating;
        /// <summary>
        /// Lazy caches for the Necessary... properties. Null means not yet computed or computed as
        /// null, and ClearCache resets all three.
        /// </summary>
        private decimal? necessaryCoolingSHCapacity;
        private decimal? necessaryCoolingCapacity;
        private decimal? necessaryHeatingCapacity;

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public AcZoneLoad()
        {
            // Passes a default StreamingContext only so the constructor can share Initialize with
            // the deserialization callback; Initialize never reads it.
            this.Initialize(default(System.Runtime.Serialization.StreamingContext));
        }

        private void Initialize(System.Runtime.Serialization.StreamingContext context)
        {
            this.IsDoRecord = false;

            this.indoorCoolingSHTime = new LoadTimeValue() { IsDoRecord = false };
            this.indoorCoolingLHTime = new LoadTimeValue() { IsDoRecord = false };
            this.outdoorAirCoolingSHTime = new LoadTimeValue() { IsDoRecord = false };
            this.outdoorAirCoolingLHTime = new LoadTimeValue() { IsDoRecord = false };
            this.outdoorAirCoolingTime = new LoadTimeValue() { IsDoRecord = false };
        }

        /// <summary>
        /// Deserializing a [Serializable] type does not run the constructor, so this callback
        /// recreates the hourly containers before fields are restored. A container present in the
        /// stream then overwrites the fresh one, and a missing one still ends up non-null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            this.Initialize(context);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
        }

        /// <summary>
        /// Owning zone, set from inside the assembly and readable only here. TotalArea and the
        /// Necessary... properties dereference it and its System, so they throw
        /// NullReferenceException until it is set.
        /// </summary>
        internal AcZone AcZone { private get; set; }

        /// <summary>
        /// 部屋に入力されている平面積の合計を取得します。
        /// </summary>
        public decimal? TotalArea
        {
            get
            {
                decimal? retVal = null;
                // Looks rooms up in Project.Current rather than in a passed-in project. It counts
                // every room of the zone, including rooms that SummaryRoomLoad skips because they
                // are not air-conditioned.
                if (Project.Current.AcContainer.Rooms.Any(room => room.ZoneUid == this.AcZone.Uid))
                {
                    // Enumerable.Sum over decimal? skips null areas, so a zone whose rooms all
                    // lack an area gives 0, not null; only a zone with no rooms at all gives null.
                    retVal = Project.Current.AcContainer.Rooms.Where(acRoom => acRoom.ZoneUid == this.AcZone.Uid)
                        .Sum(acRoom => acRoom.Room.Area);
                }
                return retVal;
            }
        }

        /// <summary>
        /// 単位面積あたりの冷房能力を取得します。
        /// </summary>
        public decimal? SimpleUnitCooling
        {
            get
            {
                decimal? retVal = null;
                // A null or zero area leaves the result null instead of dividing by zero.
                if (this.TotalArea.GetValueOrDefault() != 0)
                {
                    // A null SimpleTotalCooling makes the lifted division null. Otherwise, for
                    // example, 1250 over an area of 100 gives 12.5 before RoundUp(1).
                    retVal = (this.SimpleTotalCooling / this.TotalArea.GetValueOrDefault()).RoundUp(1);
                }
                return retVal;
            }
        }

        /// <summary>
        /// 単位面積あたりの暖房能力を取得します。
        /// </summary>
        public decimal? SimpleUnitHeating
        {
            get
            {
                decimal? retVal = null;
                if (this.TotalArea.GetValueOrDefault() != 0)
                {
                    // Same zero-area guard and rounding as SimpleUnitCooling, applied to
                    // SimpleTotalHeating.
                    retVal = (this.SimpleTotalHeating / this.TotalArea.GetValueOrDefault()).RoundUp(1);
                }
                return retVal;
            }
        }

        /// <summary>
        /// 必要冷房顕熱容量を取得します。
        /// </summary>
        public decimal? NecessaryCoolingSHCapacity
        {
            get
            {
                // Computes only while the system has OutdoorSelectionInfo. A null result is not
                // remembered, so the calculation is retried on each read until a non-null value is
                // cached.
                if (this.necessaryCoolingSHCapacity == null && this.AcZone.System.OutdoorSelectionInfo != null)
                {
                    // Uses MaxLoadCoolingSH where NecessaryCoolingCapacity passes MaxLoadCooling;
                    // both go through the same cooling correction in CalcNecessaryCoolingCapacity.
                    this.necessaryCoolingSHCapacity = this.CalcNecessaryCoolingCapacity(this.AcZone.System, this.MaxLoadCoolingSH);
                }
                return this.necessaryCoolingSHCapacity;
            }
        }

        /// <summary>
        /// 必要冷房容量を取得します。（外調機負荷込）
        /// </summary>
        public decimal? NecessaryCoolingCapacity
        {
            get
            {
                if (this.necessaryCoolingCapacity == null && this.AcZone.System.OutdoorSelectionInfo != null)
                {
                    this.necessaryCoolingCapacity = this.CalcNecessaryCoolingCapacity(this.AcZone.System, this.MaxLoadCooling);
                }
                return this.necessaryCoolingCapacity;
            }
        }

        /// <summary>
        /// 必要暖房容量を取得します。（外調機負荷込）
        /// </summary>
        public decimal? NecessaryHeatingCapacity
        {
            get
            {
                if (this.necessaryHeatingCapacity == null && this.AcZone.System.OutdoorSelectionInfo != null)
                {
                    // Passes this object itself, so CalcNecessaryHeatingCapacity reads
                    // MaxLoadHeating through the ILoadValue interface.
                    this.necessaryHeatingCapacity = this.CalcNecessaryHeatingCapacity(this.AcZone.System, this);
                }
                return this.necessaryHeatingCapacity;
            }
        }

        #region オーバーライド

        /// <summary>
        /// 室内冷房負荷（顕熱）の時刻別負荷を取得します。
        /// </summary>
        public override LoadTimeValue GetIndoorCoolingSHTime()
        {
            return this.indoorCoolingSHTime;
        }

        /// <summary>
        /// 室内冷房負荷（潜熱）の時刻別負荷を取得します。
        /// </summary>
        public override LoadTimeValue GetIndoorCoolingLHTime()
        {
            return this.indoorCoolingLHTime;
        }

        /// <summary>
        /// 室内暖房負荷を取得します。
        /// </summary>
        public override decimal? GetIndoorHeating()
        {
            return this.indoorHeating;
        }

        /// <summary>
        /// 外気負荷（顕熱）の時刻別負荷を取得します。
        /// </summary>
        public override LoadTimeValue GetOutdoorAirCoolingSHTime()
        {
            return this.outdoorAirCoolingSHTime;
        }

        /// <summary>
        /// 外気負荷（潜熱）の時刻別負荷を取得します。
        /// </summary>
        public override LoadTimeValue GetOutdoorAirCoolingLHTime()
        {
            return this.outdoorAirCoolingLHTime;
        }

        /// <summary>
        /// 外気負荷（冷房）の時刻別負荷を取得します。
        /// </summary>
        public override LoadTimeValue GetOutdoorAirCoolingTime()
        {
            return this.outdoorAirCoolingTime;
        }

        /// <summary>
        /// 外気負荷（暖房）を取得します。
        /// </summary>
        public override decimal? GetOutdoorAirHeating()
        {
            return this.outdoorAirHeating;
        }

        #endregion

        /// <summary>
        /// 必要冷房容量を取得します。
        /// </summary>
        /// <param name="system">系統情報。</param>
        /// <param name="totalCapacity">系統能力、見込系能力ではない。</param>
        private decimal? CalcNecessaryCoolingCapacity(AcSystem system, decimal? totalCapacity)
        {
            // Cooling takes the system's IndoorTempCooling as the temperature type, and the shared
            // AcSystemLoad.CalcNecessaryCapacity applies it together with the whole Correction
            // object.
            var tempType = system.Correction.IndoorTempCooling;
            var retVal = AcSystemLoad.CalcNecessaryCapacity(totalCapacity, tempType, system.Correction);

            return retVal;
        }

        /// <summary>
        /// 必要暖房容量を取得します。
        /// </summary>
        /// <param name="system">系統情報。</param>
        /// <param name="loadValue">負荷値情報。</param>
        private decimal? CalcNecessaryHeatingCapacity(AcSystem system, ILoadValue loadValue)
        {
            // Mirrors the cooling path with IndoorTempHeating, but takes the load from the passed
            // ILoadValue instead of a direct value.
            var tempType = system.Correction.IndoorTempHeating;
            var retVal = AcSystemLoad.CalcNecessaryCapacity(loadValue.MaxLoadHeating, tempType, system.Correction);

            return retVal;
        }

        #region 室負荷拾い

        /// <summary>
        /// 伝達到着時刻計算の室負荷を同ゾーンの室負荷に集計します。
        /// </summary>
        public static void SummaryRoomLoad(Project project, AcZone acZone)
        {
            // Writes into the zone's existing LoadValue in place. Nothing here resets it, so
            // values already present are added to rather than replaced, and a fresh summary needs
            // a zone load that starts empty.
            AcZoneLoad setLoad = acZone.LoadValue;

            // 伝達室負荷計算
            foreach (var acRoom in project.AcContainer.Rooms.Where(item => item.ZoneUid == acZone.Uid))
            {
                // Rooms that are not air-conditioned are skipped, so their loads never reach the
                // zone totals.
                if (acRoom.Room.IsAirCondition)
                {
                    var addLoad = acRoom.LoadValue;

                    // These calls update the inherited properties. The block under the comment
                    // below updates the private fields behind this class's Get... overrides, and
                    // both sets are summed from the same room.
                    SetAddValue(setLoad.IndoorCoolingSHTime, addLoad.IndoorCoolingSHTime);
                    SetAddValue(setLoad.IndoorCoolingLHTime, addLoad.IndoorCoolingLHTime);
                    SetAddValue(setLoad.OutdoorAirCoolingSHTime, addLoad.OutdoorAirCoolingSHTime);
                    SetAddValue(setLoad.OutdoorAirCoolingLHTime, addLoad.OutdoorAirCoolingLHTime);
                    SetAddValue(setLoad.OutdoorAirCoolingTime, addLoad.OutdoorAirCoolingTime);
                    setLoad.IndoorHeating = MathUtilities.AddValue(setLoad.IndoorHeating, addLoad.IndoorHeating);
                    setLoad.OutdoorAirHeating = MathUtilities.AddValue(setLoad.OutdoorAirHeating, addLoad.OutdoorAirHeating);

                    // The simple totals are what SimpleUnitCooling and SimpleUnitHeating later
                    // divide by TotalArea.
                    setLoad.SimpleTotalCooling = MathUtilities.AddValue(setLoad.SimpleTotalCooling, addLoad.SimpleTotalCooling);
                    setLoad.SimpleTotalHeating = MathUtilities.AddValue(setLoad.SimpleTotalHeating, addLoad.SimpleTotalHeating);

                    // 伝達到着時刻計算。
                    SetAddValue(setLoad.indoorCoolingSHTime, addLoad.GetIndoorCoolingSHTime());
                    SetAddValue(setLoad.indoorCoolingLHTime, addLoad.GetIndoorCoolingLHTime());
                    SetAddValue(setLoad.outdoorAirCoolingSHTime, addLoad.GetOutdoorAirCoolingSHTime());
                    SetAddValue(setLoad.outdoorAirCoolingLHTime, addLoad.GetOutdoorAirCoolingLHTime());
                    SetAddValue(setLoad.outdoorAirCoolingTime, addLoad.GetOutdoorAirCoolingTime());
                    // Reads the room's values through its Get... overrides and writes straight to
                    // the fields that this class's overrides return.
                    setLoad.indoorHeating = MathUtilities.AddValue(setLoad.indoorHeating, addLoad.GetIndoorHeating());
                    setLoad.outdoorAirHeating = MathUtilities.AddValue(setLoad.outdoorAirHeating, addLoad.GetOutdoorAirHeating());
                }
            }
        }

        private static void SetAddValue(LoadTimeValue setLoadTime, LoadTimeValue addLoadTime)
        {
            // Goes through every TimeTypes value, so the two containers are combined slot by slot;
            // setLoadTime is changed in place and addLoadTime is only read.
            foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                var retValue = MathUtilities.AddValue(setLoadTime.GetValue(time), addLoadTime.GetValue(time));
                setLoadTime.SetValue(time, retValue);
            }
        }

        #endregion

        /// <summary>
        /// 負荷計算結果に依存するため、キャッシュをクリアします。
        /// </summary>
        public override void ClearCache()
        {
            // Base caches are cleared first, then the three capacity caches are nulled so the next
            // read recomputes them from the current loads and system settings.
            base.ClearCache();

            this.necessaryCoolingSHCapacity = null;
            this.necessaryCoolingCapacity = null;
            this.necessaryHeatingCapacity = null;
        }
    }
}
