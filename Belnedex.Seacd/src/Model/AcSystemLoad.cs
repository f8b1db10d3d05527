/*
 * Holds the load totals for one air-conditioning system and derives per-area figures and required
 * capacities from them. The object shares its Uid with the system: TotalArea sums the areas of
 * rooms in zones whose SystemUid equals this Uid, and the capacity properties look the system up
 * by the same Uid in the current project. The three required capacities are computed lazily and
 * cached in fields until Update clears them together with the load cache, so Update has to run
 * after inputs change. Calculation only rebuilds the load totals and leaves these caches alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using DataContractAttribute = Belnedex.CommonEntity.SeacdDataContractAttribute;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 空調システムの負荷クラス
    /// </summary>
    [DataContract]
    public class AcSystemLoad : EntityUidBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AcSystemLoad()
        {
            Initialize(default(StreamingContext));
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // With IsDoRecord set to false, the system's load setters that check it write their
            // fields directly instead of going through DoRecordServer.
            LoadValue = new LoadValue() { IsDoRecord = false };
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialization skips the constructor, so the load object is created here. LoadValue
            // has no DataMember, so it is not restored from the stream.
            Initialize(context);
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion

        #region プロパティ

        #region 負荷値

        /// <summary>
        /// 負荷値を取得または設定する
        /// </summary>
        public LoadValue LoadValue { get; private set; }

        #endregion

        #region システム床面積

        /// <summary>
        /// システム床面積 タブ－空調床面積登録の面積
        /// </summary>
        public decimal? TotalArea
        {
            get
            {
                decimal? total = null;

                // Null when there is no current project. Enumerable.Sum over nullable decimals
                // skips null areas and gives 0 when no room matches, so a system without rooms
                // reports 0, not null.
                if (Project.IsCurrent)
                {
                    // 合計に加算する面積を空調レベルの室を元に集計する
                    total = (from acZone in Project.Current.AcContainer.Zones
                             where acZone.SystemUid == this.Uid
                             join acRoom in Project.Current.AcContainer.Rooms
                                 on acZone.Uid equals acRoom.ZoneUid
                             select acRoom
                            ).Sum(item => item.Room.Area);
                }

                return total;
            }
        }

        #endregion

        #region 簡易設計単位負荷(冷房/暖房）

        /// <summary>
        /// 簡易設計単位冷房負荷
        /// </summary>
        public decimal? SimpleUnitCooling
        {
            get
            {
                decimal? unitCooling = null;

                // A zero or null area leaves the result null, which avoids dividing by zero. For
                // example, SimpleTotalCooling 15000 over an area of 120 gives 125, which is then
                // passed through RoundUp to one decimal place.
                if (TotalArea.GetValueOrDefault() != 0)
                {
                    unitCooling = MathUtilities.RoundUp(this.LoadValue.SimpleTotalCooling / TotalArea, 1);
                }

                return unitCooling;
            }
        }

        /// <summary>
        /// 簡易設計単位暖房負荷
        /// </summary>
        public decimal? SimpleUnitHeating
        {
            get
            {
                decimal? unitHeating = null;

                // Follows the same rule as SimpleUnitCooling, using the simple heating total
                // instead.
                if (TotalArea.GetValueOrDefault() != 0)
                {
                    unitHeating = MathUtilities.RoundUp(this.LoadValue.SimpleTotalHeating / TotalArea, 1);
                }

                return unitHeating;
            }
        }

        #endregion

        #region 必要冷房能力

        /// <summary>
        /// 冷房必要能力計算 CZ-七 7-4.必要冷房能力欄
        /// </summary>
        private decimal? necessaryCoolingSHCapacity;

        /// <summary>
        /// 冷房必要能力計算を取得する
        /// </summary>
        public decimal? NecessaryCoolingSHCapacity
        {
            get
            {
                // A null result is not held as cached, so when the system has no
                // OutdoorSelectionInfo or the calculation yields null, the lookup and calculation
                // run again on the next read.
                if (necessaryCoolingSHCapacity == null)
                {
                    // Uses Project.Current directly, so reading this property needs a current
                    // project that contains a system with this Uid.
                    AcSystem sys = Project.Current.AcContainer.Systems[Uid];

                    if (sys.OutdoorSelectionInfo != null)
                    {
                        // Passes the maximum sensible cooling load; NecessaryCoolingCapacity below
                        // takes the same path with MaxLoadCooling.
                        necessaryCoolingSHCapacity = CalcNecessaryCoolingCapacity(sys, LoadValue.MaxLoadCoolingSH);
                    }
                }

                return necessaryCoolingSHCapacity;
            }
        }

        /// <summary>
        /// 冷房必要能力
        /// </summary>
        private decimal? necessaryCoolingCapacity;

        /// <summary>
        /// 冷房必要能力を取得する
        /// </summary>
        public decimal? NecessaryCoolingCapacity
        {
            get
            {
                if (necessaryCoolingCapacity == null)
                {
                    AcSystem sys = Project.Current.AcContainer.Systems[Uid];

                    if (sys.OutdoorSelectionInfo != null)
                    {
                        necessaryCoolingCapacity = CalcNecessaryCoolingCapacity(sys, LoadValue.MaxLoadCooling);
                    }
                }

                return necessaryCoolingCapacity;
            }
        }

        #endregion

        #region 必要暖房能力

        /// <summary>
        /// 必要暖房能力
        /// </summary>
        private decimal? necessaryHeatingCapacity;

        /// <summary>
        /// 必要暖房能力を取得する
        /// </summary>
        public decimal? NecessaryHeatingCapacity
        {
            get
            {
                if (necessaryHeatingCapacity == null)
                {
                    AcSystem sys = Project.Current.AcContainer.Systems[Uid];

                    if (sys.OutdoorSelectionInfo != null)
                    {
                        // Hands over the whole load object; the heating path reads MaxLoadHeating
                        // from it.
                        necessaryHeatingCapacity = CalcNecessaryHeatingCapacity(sys, LoadValue);
                    }
                }

                return necessaryHeatingCapacity;
            }
        }

        #endregion

        #endregion

        #region メソッド        

        /// <summary>
        /// 冷房必要能力計算
        /// </summary>
        /// <param name="system">空調システム</param>
        /// <param name="totalCapacity">冷房最大負荷(冷房顕熱＋冷房潜熱) ※外気冷房負荷は含まない</param>
        /// <returns>冷房必要能力</returns>
        private decimal? CalcNecessaryCoolingCapacity(AcSystem system, decimal? totalCapacity)
        {
            // Starts at 0, so a system that is neither package type nor multi type keeps a divisor
            // of 0 and CalcNecessaryCapacity returns null.
            decimal? divisor = 0;       // 分母
            var sysCorr = system.Correction;

            if (system.IsOutdoorAppliancePackageType == true)
            {
                // The package type also includes the indoor temperature correction in the divisor,
                // while the multi type uses only the outdoor temperature and pipe corrections. A
                // null among these corrections makes the divisor null, which CalcNecessaryCapacity
                // treats like 0.
                var indoorTemp = sysCorr.OutdoorTempCooling * sysCorr.IndoorTempCooling;
                divisor = indoorTemp * sysCorr.OutdoorPipeCooling;
            }
            else if (system.IsOutdoorApplianceMultiType == true)
            {
                divisor = sysCorr.OutdoorTempCooling * sysCorr.OutdoorPipeCooling;
            }

            // 必要冷房能力計算
            decimal? necessaryCapacity = CalcNecessaryCapacity(totalCapacity, divisor, sysCorr);

            return necessaryCapacity;
        }

        /// <summary>
        /// 暖房必要能力計算
        /// </summary>
        /// <param name="system">空調システム</param>
        /// <param name="loadValue">負荷値</param>
        /// <returns>暖房必要能力</returns>
        private decimal? CalcNecessaryHeatingCapacity(AcSystem system, ILoadValue loadValue)
        {
            decimal? divisor = 0;       // 分母
            var sysCorr = system.Correction;

            if (system.IsOutdoorAppliancePackageType == true)
            {
                // Follows the same divisor rules as the cooling path, using the heating
                // corrections.
                var indoorTemp = sysCorr.OutdoorTempHeating * sysCorr.IndoorTempHeating;
                divisor = indoorTemp * sysCorr.OutdoorPipeHeating;
            }
            else if (system.IsOutdoorApplianceMultiType == true)
            {
                divisor = sysCorr.OutdoorTempHeating * sysCorr.OutdoorPipeHeating;
            }

            // 必要暖房能力計算
            decimal? necessaryCapacity = CalcNecessaryCapacity(loadValue.MaxLoadHeating, divisor, sysCorr);

            return necessaryCapacity;
        }

        /// <summary>
        /// 冷房/暖房の必要能力を計算する。
        /// </summary>
        /// <param name="totalCapacity">能力合計(冷房または暖房)</param>
        /// <param name="divisor">分母</param>
        /// <param name="correction">補正値</param>
        /// <returns></returns>
        public static decimal? CalcNecessaryCapacity(decimal? totalCapacity, decimal? divisor, AcSystemCorrection correction)
        {
            const int p = 1000;     // W変換用の分母
            decimal? necessaryCapacity = null;

            // A null or 0 divisor leaves the result null. Example: an age coefficient of 1.1 times
            // a compensation of 1.0 gives 1.1; a load of 12000 gives 13200, which becomes 13.2
            // after dividing by 1000 and is kept at two places as 13.20; a divisor of 0.95 × 1.0 ×
            // 0.97 = 0.9215 then gives about 14.324 before RoundUp to two places.
            if (divisor.GetValueOrDefault() != 0)
            {
                // 分子
                var oAgeCoefficient = correction.OutdoorAgeCoefficient * correction.OutdoorCapacityCompensationsCoefficient; ;
                decimal? numerator = oAgeCoefficient * totalCapacity;

                numerator = numerator / p;
                // divisorで割る前にRoundしておく
                necessaryCapacity = MathUtilities.Round(numerator, 2);

                necessaryCapacity = necessaryCapacity / divisor;
                necessaryCapacity = MathUtilities.RoundUp(necessaryCapacity, 2);
            }

            // 計算結果が9999.99を超える場合9999.99を表示する
            if (necessaryCapacity > 9999.99m)
            {
                necessaryCapacity = 9999.99m;
            }

            return necessaryCapacity;
        }

        /// <summary>
        /// 再計算
        /// </summary>
        public void Calculation()
        {
            // Rebuilds the load totals only; the required capacities keep their cached values
            // until Update is called.
            LoadValue.CalcTotalLoad();
        }

        /// <summary>
        /// キャッシュ更新
        /// </summary>
        public void Update()
        {
            // Clears the load cache and the three cached capacities, so the next read of each one
            // recomputes from current data.
            this.LoadValue.ClearCache();
            necessaryCoolingSHCapacity = null;
            necessaryCoolingCapacity = null;
            necessaryHeatingCapacity = null;
        }

        #endregion
    }
}
