/*
 * Holds one room's lighting inputs and derives its power from them. Power is StandardPower ×
 * AppRevise × the illumination ratio, and CalcPower recomputes it when SetNewValue reports true
 * for StandardPower, Illumination or AppRevise. No recalculation happens if IsDirectInput or
 * IsClacByPower is set, or during a deserialization where the plugin flag is on. The
 * deserialization hooks set that flag from PluginManager before defaults are applied and clear it
 * afterwards, so loaded values can be restored without the stored Power being recomputed.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using BelnedexFw.Common;
using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室の照明灯のプロパティ値のクラスです。
    /// </summary>
    [DataContract]
    public class RoomLightingBase : EntityBase
    {
        /// <summary>
        /// True only between OnDeserializing and OnDeserialized, and only when the plugin call
        /// allows it. While true, the three recalculating setters store their value without calling
        /// CalcPower. The field carries no DataMember, so it is never saved.
        /// </summary>
        bool isNoCalculation;

        private string? name;
        private decimal? onePower;
        private decimal? count;
        private ModelConstants.LightingFormTypes lightingFormType;
        private decimal? standardIllumination;
        private decimal? standardPower;
        private decimal? illumination;
        private decimal? appRevise;
        private decimal? power;
        private bool isDirectInput;
        private bool isClacByPower;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomLightingBase()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
            // Defaults go through the setters, so the AppRevise assignment below is subject to the
            // same CalcPower guard as any other change.
            this.LightingFormType = ModelConstants.LightingFormTypes.蛍光灯_下面開放形;

            // 1.0 is the neutral correction: it leaves StandardPower × ratio unchanged.
            this.AppRevise = 1.0m;
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // The flag must be set before Initialize, because Initialize assigns AppRevise and
            // could otherwise recalculate Power while the object is only partly loaded.
            this.isNoCalculation = PluginManager.Current.CallCanExecute("IsNoCalculationDeserializing");

            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Reset so that edits made after the load recalculate normally; the plugin answer
            // applies to one deserialization only.
            this.isNoCalculation = false;
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 名称を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual string? Name
        {
            get => this.name;
            set
            {
                void action(string? obj) => this.name = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<string?>(value, this.name, action, action));
            }
        }

        /// <summary>
        /// 1台の消費電力 [W/台] を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? OnePower
        {
            get => this.onePower;
            set
            {
                void action(decimal? obj) => this.onePower = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.onePower, action, action));
            }
        }

        /// <summary>
        /// 台数 [台] を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? Count
        {
            get => this.count;
            set
            {
                void action(decimal? obj) => this.count = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.count, action, action));
            }
        }

        /// <summary>
        /// 照明器具種別を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual ModelConstants.LightingFormTypes LightingFormType
        {
            get => this.lightingFormType;
            set
            {
                void action(ModelConstants.LightingFormTypes obj) => this.lightingFormType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.LightingFormTypes>(value, this.lightingFormType, action, action));
            }
        }

        /// <summary>
        /// 基準照度 (lx) を取得します。
        /// </summary>
        [DataMember]
        public virtual decimal? StandardIllumination
        {
            get => this.standardIllumination;
            set
            {
                void action(decimal? obj) => this.standardIllumination = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.standardIllumination, action, action));
            }
        }

        /// <summary>
        /// 基準床面積あたりの消費電力を取得または設定を設定する [W/㎡] を取得または設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? StandardPower
        {
            get => this.standardPower;
            set
            {
                void action(decimal? obj) => this.standardPower = obj;
                // All guards must pass: SetNewValue returns true, suppression during
                // deserialization is off, and both IsDirectInput and IsClacByPower are false.
                // Illumination and AppRevise use the same rule.
                if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.standardPower, action, action)) && !this.isNoCalculation && !this.IsDirectInput && !this.IsClacByPower)
                {
                    this.CalcPower();
                }
            }
        }

        /// <summary>
        /// 照度 (lx) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? Illumination
        {
            get => this.illumination;
            set
            {
                void action(decimal? obj) => this.illumination = obj;
                if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.illumination, action, action)) && !this.isNoCalculation && !this.IsDirectInput && !this.IsClacByPower)
                {
                    this.CalcPower();
                }
            }
        }

        /// <summary>
        /// 特殊光源補正値を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? AppRevise
        {
            get => this.appRevise;
            set
            {
                void action(decimal? obj) => this.appRevise = obj;
                if (DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.appRevise, action, action)) && !this.isNoCalculation && !this.IsDirectInput && !this.IsClacByPower)
                {
                    this.CalcPower();
                }
            }
        }

        /// <summary>
        /// 消費電力 [W] を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? Power
        {
            get => this.power;
            set
            {
                void action(decimal? obj) => this.power = obj;
                // Plain store with no recalculation, so CalcPower assigning Power cannot set off
                // another calculation.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.power, action, action));
            }
        }

        /// <summary>
        /// 消費電力を直接入力するかを設定します。
        /// </summary>
        [DataMember]
        public virtual bool IsDirectInput
        {
            get => this.isDirectInput;
            set
            {
                void action(bool obj) => this.isDirectInput = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isDirectInput, action, action));
            }
        }


        /// <summary>
        /// 消費電力から算定された場合はtrueです。
        /// </summary>
        [DataMember]
        public virtual bool IsClacByPower
        {
            get => this.isClacByPower;
            set
            {
                void action(bool obj) => this.isClacByPower = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isClacByPower, action, action));
            }
        }

        /// <summary>
        /// 消費電力算定を行います。
        /// </summary>
        public virtual void CalcPower()
        {
            // Example: Illumination 500 with StandardIllumination 750 gives 0.666…, rounded to
            // 0.67. A midpoint such as 0.665 also becomes 0.67 under AwayFromZero. A
            // StandardIllumination of zero makes the decimal division throw DivideByZeroException.
            var coef = MathUtilities.Round(this.Illumination / this.StandardIllumination, 2, System.MidpointRounding.AwayFromZero);
            // Continuing the example, StandardPower 20 and AppRevise 1.0 give 20 × 1.0 × 0.67 =
            // 13.4, kept to one decimal. Because the ratio is rounded first, the result uses 0.67
            // rather than 0.666….
            var power = MathUtilities.Round(this.StandardPower * this.AppRevise * coef, 1, System.MidpointRounding.AwayFromZero);
            // Results above 999.9 W are capped at 999.9. If power is null the comparison is false,
            // and the null is assigned as it is.
            if (power > 999.9m)
            {
                power = 999.9m;
            }
            this.Power = power;
        }

        /// <summary>
        /// オブジェクトの文字列表記を取得します。
        /// </summary>
        /// <returns>オブジェクトの文字列表記です。</returns>
        public override string ToString()
        {
            return this.Name!;
        }
    }
}
