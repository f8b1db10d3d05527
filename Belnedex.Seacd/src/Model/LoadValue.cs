/*
 * Holds the input loads of one system or room, with cooling as per-time LoadTimeValue sets and
 * heating as single values, and derives the total loads from them. CalcTotalLoad reads every input
 * through virtual Get methods, so a subclass can supply other sources, and it writes per-time
 * cooling totals and one heating total through setters of the base class. Calculation runs the
 * base class step and then CalcTotalLoad. The heating setters record changes through
 * DoRecordServer unless IsDoRecord is off. Of the members declared here, the indoor cooling time
 * sets, OutdoorAirCoolingTime and the two heating values are DataMembers; the outdoor sensible and
 * latent time sets and the simple totals are not serialized.
 */
using System;
using System.Runtime.Serialization;

using Belnedex.DoRecord;
using Belnedex.CommonEntity;
using BelnedexFw.Common;
using DataContractAttribute = Belnedex.CommonEntity.SeacdDataContractAttribute;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 負荷値クラス(システムと室が継承しある)
    /// </summary>
    [DataContract]
    public class LoadValue : LoadValueBase
    {
        #region 変数

        /// <summary>
        /// 利用する最終値が無い場合に、データを初期化しないか
        /// </summary>
        private bool isNoCalculation;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadValue()
        {
            Initialize(default(StreamingContext));
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // 利用する最終値が無い場合に、データを初期化しないことを設定する。
            isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");

            Initialize(context);
        }

        /// <summary>
        /// コンテキスト
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            isNoCalculation = false;
        }

        #endregion

        #region プロパティ

        #region 室内冷房顕熱時刻値

        /// <summary>
        /// 室内冷房顕熱時刻値を取得または設定する
        /// </summary>
        [DataMember]
        public override LoadTimeValue IndoorCoolingSHTime
        {
            // Serialized with the object; only this class or a subclass can replace the instance.
            get;
            protected set;
        }

        #endregion

        #region 室内冷房潜熱時刻値

        /// <summary>
        /// 室内冷房潜熱時刻値を取得または設定する
        /// </summary>
        [DataMember]
        public override LoadTimeValue IndoorCoolingLHTime
        {
            get;
            protected set;
        }

        #endregion

        #region 室内暖房

        /// <summary>
        /// 室内暖房
        /// </summary>
        private decimal? indoorHeating;

        /// <summary>
        /// 室内暖房を取得または設定する
        /// </summary>
        [DataMember]
        public override decimal? IndoorHeating
        {
            get
            {
                return indoorHeating;
            }
            set
            {
                // Uses the same recording pattern as the time values: with IsDoRecord on, the
                // field is written only when DoRecordServer invokes the lambda; with it off, the
                // field is assigned directly.
                if (IsDoRecord)
                {
                    Action<decimal?> func = obj =>
                    {
                        indoorHeating = obj;
                    };

                    DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, indoorHeating, func, func));
                }
                else
                {
                    indoorHeating = value;
                }
            }
        }

        #endregion

        #region 外気冷房顕熱時刻値

        /// <summary>
        /// 外気冷房顕熱時刻値を取得または設定する
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingSHTime
        {
            // Not a DataMember, so this time set is not restored by deserialization; only the
            // combined OutdoorAirCoolingTime is.
            get;
            protected set;
        }

        #endregion

        #region 外気冷房潜熱時刻値

        /// <summary>
        /// 外気冷房潜熱時刻値を取得または設定する
        /// </summary>
        public override LoadTimeValue OutdoorAirCoolingLHTime
        {
            get;
            protected set;
        }

        #endregion

        #region 外気冷房時刻値

        /// <summary>
        /// 外気冷房時刻値を取得または設定する
        /// </summary>
        [DataMember]
        public override LoadTimeValue OutdoorAirCoolingTime
        {
            get;
            protected set;
        }

        #endregion

        #region 外気暖房

        /// <summary>
        /// 外気暖房
        /// </summary>
        private decimal? outdoorAirHeating;

        /// <summary>
        /// 外気暖房を取得または設定する
        /// </summary>
        [DataMember]
        public override decimal? OutdoorAirHeating
        {
            get
            {
                return outdoorAirHeating;
            }
            set
            {
                if (IsDoRecord)
                {
                    Action<decimal?> func = obj =>
                    {
                        outdoorAirHeating = obj;
                    };

                    // Works like IndoorHeating, recording the old and new outdoor-air heating
                    // values.
                    DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, outdoorAirHeating, func, func));
                }
                else
                {
                    outdoorAirHeating = value;
                }
            }
        }

        #endregion

        #region 簡易設計冷房容量

        /// <summary>
        /// 簡易設計冷房容量を取得または設定する
        /// </summary>
        public override decimal? SimpleTotalCooling
        {
            // A plain auto-property with no change record and no serialization, so its value lasts
            // only as long as the object is in memory.
            get;
            set;
        }

        #endregion

        #region 簡易設計暖房容量

        /// <summary>
        /// 簡易設計暖房容量を取得または設定する
        /// </summary>
        public override decimal? SimpleTotalHeating
        {
            get;
            set;
        }

        #endregion

        #endregion

        #region メソッド

        #region 時刻値取得

        /// <summary>
        /// 室内冷房顕熱時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual LoadTimeValue GetIndoorCoolingSHTime()
        {
            // Each Get method below is virtual, and CalcTotalLoad reads its inputs only through
            // them, so an override changes which values the totals are built from.
            return IndoorCoolingSHTime;
        }

        /// <summary>
        /// 室内冷房潜熱時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual LoadTimeValue GetIndoorCoolingLHTime()
        {
            return IndoorCoolingLHTime;
        }

        /// <summary>
        /// 室内暖房時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual decimal? GetIndoorHeating()
        {
            return IndoorHeating;
        }

        /// <summary>
        /// 外気冷房顕熱時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual LoadTimeValue GetOutdoorAirCoolingSHTime()
        {
            return OutdoorAirCoolingSHTime;
        }

        /// <summary>
        /// 外気冷房潜熱時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual LoadTimeValue GetOutdoorAirCoolingLHTime()
        {
            return OutdoorAirCoolingLHTime;
        }

        /// <summary>
        /// 外気冷房時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual LoadTimeValue GetOutdoorAirCoolingTime()
        {
            return OutdoorAirCoolingTime;
        }

        /// <summary>
        /// 外気暖房時刻値を取得
        /// </summary>
        /// <returns></returns>
        public virtual decimal? GetOutdoorAirHeating()
        {
            return OutdoorAirHeating;
        }

        #endregion

        #region 計算値取得

        /// <summary>
        /// 室内冷房潜熱値を取得する
        /// </summary>
        /// <param name="stabroNumber">スタブロ番号</param>
        /// <param name="time">時間</param>
        /// <returns></returns>
        protected decimal? GetIndoorCoolingLH(ModelConstants.StabroNumbers stabroNumber, ModelConstants.TimeTypes time)
        {
            // Reads the latent time set at the requested time; if that time set is null, the call
            // throws NullReferenceException.
            decimal? retValue = GetIndoorCoolingLHTime().GetValue(time);

            return retValue;
        }

        /// <summary>
        /// 外気冷房値を取得する
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns></returns>
        protected decimal? GetOutdoorAirCooling(ModelConstants.TimeTypes time)
        {
            // Reads the combined outdoor-air cooling set, not the split sensible and latent sets.
            decimal? retValue = GetOutdoorAirCoolingTime().GetValue(time);

            return retValue;
        }

        #endregion

        /// <summary>
        /// 合計負荷計算
        /// </summary>
        public virtual void CalcTotalLoad()
        {
            // 冷房－６
            foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                // Enum.GetValues yields the TimeTypes members in value order, and each time gets
                // three separate totals, each started from null so nothing carries over from the
                // previous total.
                decimal? val = null;

                // 冷房顕熱＋冷房潜熱＋外気冷房         
                val = MathUtilities.AddValue(val, GetIndoorCoolingSHTime().GetValue(time));
                // Reads BuildingInfo.StabroNumber from Project.Current, so this calculation needs
                // a current project.
                val = MathUtilities.AddValue(val, GetIndoorCoolingLH(Project.Current.BuildingInfo.StabroNumber, time));
                // The total cooling adds the combined outdoor-air cooling value, while the
                // sensible and latent totals below use the split outdoor values, so the total is
                // computed on its own rather than as the sum of those two.
                val = MathUtilities.AddValue(val, GetOutdoorAirCooling(time));
                SetTotalCooling(time, val);

                // 顕熱計算(レポートで使用)
                //冷房顕熱＋外気冷房顕熱
                val = null;
                // The reset just before this line keeps the sensible total from starting at the
                // full cooling total.
                val = MathUtilities.AddValue(val, GetIndoorCoolingSHTime().GetValue(time));
                val = MathUtilities.AddValue(val, GetOutdoorAirCoolingSHTime().GetValue(time));
                SetTotalCoolingSH(time, val);

                // 潜熱計算(レポートで使用)
                // 冷房潜熱＋外気冷房潜熱
                val = null;
                // Applies the same reset-and-sum pattern to the latent totals.
                val = MathUtilities.AddValue(val, GetIndoorCoolingLHTime().GetValue(time));
                val = MathUtilities.AddValue(val, GetOutdoorAirCoolingLHTime().GetValue(time));
                SetTotalCoolingLH(time, val);
            }

            { // 暖房計算(室内暖房＋外気暖房）
                // Heating has no time dimension: it is one value, indoor heating plus outdoor-air
                // heating.
                decimal? val = null;

                val = MathUtilities.AddValue(val, GetIndoorHeating());
                val = MathUtilities.AddValue(val, GetOutdoorAirHeating());
                SetTotalHeating(val);
            }
        }

        /// <summary>
        /// 計算
        /// </summary>
        /// <param name="project"></param>
        public override void Calculation(Project project)
        {
            // The base step runs first, so the totals are built after it has finished.
            base.Calculation(project);

            // 集計計算
            CalcTotalLoad();
        }

        /// <summary>
        /// キャッシュクリア 負荷計算で計算した値をクリア
        /// </summary>
        public override void ClearCache()
        {
            // Delegates to the base class; LoadValue itself holds no extra cached values to clear.
            base.ClearCache();
        }

        #endregion
    }
}
