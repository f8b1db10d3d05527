/*
 * Holds a room's cooling and heating air-change counts and airflows, and keeps each airflow
 * derived from the parent Room's Volume times its count. Every setter records its change through
 * DoRecordServer with undo and redo actions. Setting a count recomputes the matching airflow.
 * Setting an airflow directly clears the matching count, so the airflow then stands as an entered
 * value. The isNoCalculation flag turns off these cross-updates while a calculation assigns its
 * own result and while deserialization fills the properties.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using BelnedexFw.Common;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
	/// <summary>
	/// モデル： 室風量
	/// </summary>
	[DataContract()]
    public class RoomDraft : EntityBase
    {
		#region コンストラクタ

		/// <summary>室風量クラスを初期化します。</summary>
        public RoomDraft()
        {
            // DataContract deserialization does not run constructors, so OnDeserializing also
            // calls Initialize to give loaded objects the same starting state.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// 室風量クラスの初期化を行います。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }


        #endregion


        #region メンバ
        //計算モード(false：計算あり、true：計算なし)
        private bool isNoCalculation;

        /// <summary>
        /// The cooling pair and the heating pair are independent: a change to one pair never
        /// touches the other.
        /// </summary>
        private decimal? ventilationCountCooling;
        private decimal? ventilationCountHeating;
        private decimal? windVolumeCooling;
        private decimal? windVolumeHeating;
        #endregion

        #region 逆シリアル化処理
        /// <summary>
        /// 逆シリアル化中に呼び出されるメソッドを指定します。
        /// </summary>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // The flag takes whatever the plugin call returns. When that is true, the DataMember
            // setters only store values while loading. Without it, loading WindVolumeCooling after
            // VentilationCountCooling would clear the count that had just been read.
            isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");
            this.Initialize(context);
        }

        /// <summary>
        /// 逆シリアル化完了時に呼び出されるメソッドを指定します。
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // The flag is reset once loading is done, so later user edits recalculate and clear
            // again.
            isNoCalculation = false;
        }
        #endregion


        #region 親モデル

        /// <summary>室を取得、設定します。</summary>
        internal Room Room { private get; set; }

        #endregion


        #region プロパティ


        /// <summary>冷房換気回数を取得、設定します。</summary>
        [DataMember()]
        public decimal? VentilationCountCooling
        {
            get { return this.ventilationCountCooling; }
            set
            {
                // Both actions assign the field directly, not the property, so replaying a change
                // neither recalculates the airflow nor clears the count.
                Action<decimal?> undo = obj => this.ventilationCountCooling = obj;
                Action<decimal?> redo = obj => this.ventilationCountCooling = obj;
                //DoRecord:記録、更新
                var value2 = new DoRecordValue<decimal?>(value, this.ventilationCountCooling, undo, redo);
                // Follow-up work runs only when SetNewValue returns true; otherwise the setter
                // ends without recalculating.
                if (DoRecordServer.SetNewValue(value2))
                {
                    // CalcWindVolumeCooling returns early while Room or the count is null, so
                    // clearing the count to null leaves the airflow as it was.
                    if (isNoCalculation == false)
                    {
                        //計算：風量 = 容積 × 回数
                        this.CalcWindVolumeCooling();
                    }
                }
            }
        }

        /// <summary>冷房換気量を取得、設定します。</summary>
        [DataMember()]
        public decimal? WindVolumeCooling
        {
            get { return this.windVolumeCooling; }
            set
            {
                Action<decimal?> undo = obj => this.windVolumeCooling = obj;
                Action<decimal?> redo = obj => this.windVolumeCooling = obj;
                //DoRecord:記録、更新
                var value2 = new DoRecordValue<decimal?>(value, this.windVolumeCooling, undo, redo);
                if (DoRecordServer.SetNewValue(value2))
                {
                    // The flag is false here only for a direct entry. When CalcWindVolumeCooling
                    // assigns this property the flag is true, so the count it used is kept.
                    if (isNoCalculation == false)
                    {
                        //クリア：冷房換気回数
                        this.VentilationCountCooling = null;
                    }
                }
            }
        }

        /// <summary>暖房換気回数を取得、設定します。</summary>
        [DataMember()]
        public decimal? VentilationCountHeating
        {
            get { return this.ventilationCountHeating; }
            set
            {
                Action<decimal?> undo = obj => this.ventilationCountHeating = obj;
                Action<decimal?> redo = obj => this.ventilationCountHeating = obj;
                //DoRecord:記録、更新
                var value2 = new DoRecordValue<decimal?>(value, this.ventilationCountHeating, undo, redo);
                if (DoRecordServer.SetNewValue(value2))
                {
                    if (isNoCalculation == false)
                    {
                        //計算：風量 = 容積 × 回数
                        this.CalcWindVolumeHeating();
                    }
                }
            }
        }

        /// <summary>暖房換気量を取得、設定します。</summary>
        [DataMember()]
        public decimal? WindVolumeHeating
        {
            get { return this.windVolumeHeating; }
            set
            {
                Action<decimal?> undo = obj => this.windVolumeHeating = obj;
                Action<decimal?> redo = obj => this.windVolumeHeating = obj;
                //DoRecord:記録、更新
                var value2 = new DoRecordValue<decimal?>(value, this.windVolumeHeating, undo, redo);
                if (DoRecordServer.SetNewValue(value2))
                {
                    // This mirrors the cooling pair: a directly entered heating airflow clears the
                    // heating count.
                    if (isNoCalculation == false)
                    {
                        //クリア：暖房換気回数
                        this.VentilationCountHeating = null;
                    }
                }
            }
        }

        #endregion


        #region 計算処理
        /// <summary>冷房の計算処理を行います。</summary>
        public void CalcWindVolumeCooling()
        {
            // Without a parent Room there is no volume, so the airflow is left unchanged.
            if (this.Room != null)
            {
                //条件：冷房換気回数が設定されている場合のみ
                if (this.VentilationCountCooling != null)
                {

                    // The flag is set around the assignment so the WindVolumeCooling setter does
                    // not clear VentilationCountCooling, the input this result came from.
                    isNoCalculation = true;

                    //計算：風量 = 容積 × 回数
                    this.WindVolumeCooling = this.CalcWindVolume(this.Room.Volume * this.VentilationCountCooling);

                    isNoCalculation = false;
                }
            }
        }

        /// <summary>暖房の計算処理を行います。</summary>
        public void CalcWindVolumeHeating()
        {
            if (this.Room != null)
            {
                //条件：暖房換気回数が設定されている場合のみ
                if (this.VentilationCountHeating != null)
                {
                    // Same guard as the cooling calculation: it keeps VentilationCountHeating
                    // while its airflow is written.
                    isNoCalculation = true;

                    //計算：風量 = 容積 × 回数
                    this.WindVolumeHeating = this.CalcWindVolume(this.Room.Volume * this.VentilationCountHeating);

                    isNoCalculation = false;
                }
            }
        }
        /// <summary>風量の計算処理を行います。</summary>
        private decimal? CalcWindVolume(decimal? value)
        {
            //小数第一を四捨五入
            decimal result = MathUtilities.Round(value ?? 0, 0);

            //上限値：999999以下
            if (result > 999999)
            {
                // Only the upper end is capped; negative results pass through unchanged.
                result = 999999;
            }
            // Example: Volume 40.2 and count 3 give 120.6, which rounds to 121, and Volume 400000
            // with count 3 gives 1200000, capped at 999999. A null Volume makes the product null,
            // which the ?? turns into 0, so the airflow becomes 0 rather than null.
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
