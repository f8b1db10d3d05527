/*
 * Holds one lighting entry of a room and keeps its total capacity, PowerTotal, derived from one of
 * two inputs. It uses OnePower times Count when IsClacByPower is true, or Power times the parent
 * Room's Area. The Name, OnePower, Count and Power overrides write the base property only when the
 * value changes, then recompute. PowerTotal alone is recorded through DoRecordServer, and entering
 * it directly clears Power. The isNoCalculation flag turns off these cross-updates while a
 * calculation assigns its result and while deserialization fills the properties.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.DoRecord;
using BelnedexFw.Common;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// モデル： 室照明設備基準入力
	/// </summary>
	[DataContract()]
    public class RoomLighting : RoomLightingBase
    {
		#region コンストラクタ

		/// <summary>室照明設備基準入力クラスを初期化します。</summary>
        public RoomLighting()
        {
            // DataContract deserialization skips this constructor, so OnDeserializing also calls
            // Initialize.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 室照明設備基準入力クラスの初期化を行います。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
            // These defaults apply on construction and again before loading, so members missing
            // from the stored data keep these values.
            this.LightingFormType = ModelConstants.LightingFormTypes.蛍光灯_下面開放形;

            this.AppRevise = 1.0M;
        }


        #endregion


        #region メンバ
        //計算モード(false：計算あり、true：計算なし)
        private bool isNoCalculation;

        private decimal? powerTotal;
        #endregion

        #region 逆シリアル化処理
        /// <summary>
        /// 逆シリアル化中に呼び出されるメソッドを指定します。
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // When the plugin call returns true, the setters only store values while loading.
            // Otherwise loading Power would recompute PowerTotal from a Room that is not yet set,
            // and loading PowerTotal would clear Power.
            isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");
            this.Initialize(context);
        }

        /// <summary>
        /// 逆シリアル化完了時に呼び出されるメソッドを指定します。
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // The flag is reset after loading, so later edits recalculate again.
            isNoCalculation = false;
        }
        #endregion

        #region 親モデル

        /// <summary>室を取得、設定します。</summary>
        internal Room Room { private get; set; }

        #endregion

        #region プロパティ

        ///<summary>照明器具の名称を取得、設定します。</summary>
        [DataMember()]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                // An equal value returns at once, so re-entering the same number triggers no
                // recalculation.
                if (base.Name != value)
                {
                    base.Name = value;

                    //特定条件：灯数と出力から設備容量算出(定格消費電力から算出する)
                    if (isNoCalculation == false && this.IsClacByPower)
                    {
                        //計算：灯数×出力(定格消費電力)
                        this.CalcLightLoadByPowerConsumption();
                    }
                }
            }
        }

        /// <summary>1灯(単位)定格消費電力を取得、設定します。</summary>
        [DataMember()]
        public override decimal? OnePower
        {
            get { return base.OnePower; }
            set
            {
                if (base.OnePower != value)
                {
                    base.OnePower = value;

                    //特定条件：灯数と出力から設備容量算出(定格消費電力から算出する)
                    if (isNoCalculation == false && this.IsClacByPower)
                    {
                        //計算：灯数×出力(定格消費電力)
                        this.CalcLightLoadByPowerConsumption();
                    }
                }
            }
        }

        /// <summary>灯数を取得、設定します。</summary>
        [DataMember()]
        public override decimal? Count
        {
            get { return base.Count; }
            set
            {
                if (base.Count != value)
                {
                    base.Count = value;

                    //特定条件：灯数から設備容量算出(定格消費電力から算出する)
                    if (isNoCalculation == false && this.IsClacByPower)
                    {
                        //計算：灯数×出力(定格消費電力)
                        this.CalcLightLoadByPowerConsumption();
                    }
                }
            }
        }

        /// <summary>出力を取得、設定します。</summary>
        [DataMember()]
        public override decimal? Power
        {
            get { return base.Power; }
            set
            {
                if (base.Power != value)
                {
                    base.Power = value;

                    // Unlike the Name, OnePower and Count overrides, this path ignores
                    // IsClacByPower and recomputes from area whenever the flag is false.
                    if (isNoCalculation == false)
                    {
                        //計算：出力 × 面積
                        this.CalcLightLoadByIllumination();
                    }
                }
            }
        }

        /// <summary>設備容量を取得、設定します。</summary>
        [DataMember()]
        public decimal? PowerTotal
        {
            get { return this.powerTotal; }
            set
            {
                // The actions write the field directly, so undo and redo do not clear Power.
                Action<decimal?> undo = obj => this.powerTotal = obj;
                Action<decimal?> redo = obj => this.powerTotal = obj;
                //DoRecord:記録、更新
                var value2 = new DoRecordValue<decimal?>(value, this.powerTotal, undo, redo);
                if (DoRecordServer.SetNewValue(value2))
                {
                    // Clearing Power runs its setter, which calls CalcLightLoadByIllumination.
                    // That call does nothing because Power is now null, so the entered total
                    // stays.
                    if (isNoCalculation == false)
                    {
                        //クリア：出力
                        this.Power = null;
                    }
                }
            }
        }

        #endregion

        #region 計算処理

        /// <summary>設備容量計算処理を行います。(灯数と出力(定格消費電力)から算出する場合)</summary>
        public void CalcLightLoadByPowerConsumption()
        {
            // The flag stops the PowerTotal setter from clearing Power. There is no null check:
            // the product is null when OnePower or Count is null, and that null is passed to
            // CalcLightLoad. Example: OnePower 36.5 and Count 12 give 438.
            isNoCalculation = true;

            //計算：設備容量 ＝ 灯数×出力(定格消費電力)
            this.PowerTotal = this.CalcLightLoad(this.OnePower * this.Count);

            isNoCalculation = false;
        }

        /// <summary>設備容量計算処理を行います。(出力〔ｗ／ｍ２〕と室の面積から算出する場合)</summary>
        public void CalcLightLoadByIllumination()
        {
            // The flag stops the PowerTotal setter from clearing Power, the input just used. The
            // ?. makes the product null when Room is unset. Example: Power 12.5 and Area 20.3 give
            // 253.75, which rounds to 254.
            isNoCalculation = true;

            //特定条件：出力が設定されている場合
            if (this.Power != null)
            {
                //計算：設備容量 = 電力 × 面積
                this.PowerTotal = this.CalcLightLoad(this.Power * this.Room?.Area);
            }

            isNoCalculation = false;
        }

        /// <summary>設備容量の上限/丸め処理を行います。</summary>
        private decimal? CalcLightLoad(decimal? value)
        {
            // Rounds to a whole number with midpoints going away from zero, so 4.5 becomes 5. The
            // input is not replaced with 0 when it is null.
            decimal? result = MathUtilities.Round(value, 0, MidpointRounding.AwayFromZero);

            //上限値:999999以下
            if (result > 999999)
            {
                // Only the upper end is capped; smaller and negative values pass through
                // unchanged.
                result = 999999;
            }
            return result;
        }
        #endregion
        #region 入力キャッシュデータの管理

        /// <summary>
        /// 入力キャッシュデータをクリアする。
        /// </summary>
        public void ClearCache()
        {
        }
		#endregion
	}
}
