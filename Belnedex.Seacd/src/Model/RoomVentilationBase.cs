/*
 * Stores a room's ventilation inputs: type, people density and count, air volume per person, air
 * change count, occupancy area per person, and the sick-house ventilation count. Only two members
 * do more than store a value. OccupancyAreaPerPerson clamps input above 10 down to 10.
 * TotalPeopleVentilationVolume, computed on each read and never serialized, multiplies PeopleCount
 * by PeopleAirVolume, rounds up to a whole number and passes the result to
 * VContainer.GetEffectiveRangeAirVolume.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室の換気設備クラスです。
    /// </summary>
    [DataContract]
    public class RoomVentilationBase : EntityBase
    {
        private decimal? peopleDensity;
        private decimal? peopleCount;
        private decimal? peopleAirVolume;
        private decimal? ventilationCount;
        private decimal? occupancyAreaPerPerson;
        /// <summary>
        /// Left at the enum's default value on construction, since Initialize sets nothing.
        /// RoomGroup replaces None with 自然換気 after a Bloop-mode project load.
        /// </summary>
        private ModelConstants.VentilationTypes ventilationType;
        private decimal? sickHouseVentilationCount;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public RoomVentilationBase()
        {
            this.Initialize(default);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        private void Initialize(StreamingContext context)
        {
        }

#pragma warning disable IDE0051
        /// <summary>
        /// デシリアライズ前に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// デシリアライズ後に実行するメソッドです。
        /// </summary>
        /// <param name="context">コンテキストです。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
#pragma warning restore IDE0051

        /// <summary>
        /// 換気の種類を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual ModelConstants.VentilationTypes VentilationType
        {
            get => this.ventilationType;
            set
            {
                void action(ModelConstants.VentilationTypes obj) => this.ventilationType = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.VentilationTypes>(value, this.ventilationType, action, action));
            }
        }

        /// <summary>
        /// 人員密度 (人/㎡) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? PeopleDensity
        {
            get => this.peopleDensity;
            set
            {
                void action(decimal? obj) => this.peopleDensity = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.peopleDensity, action, action));
            }
        }

        /// <summary>
        /// 人数 (人) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? PeopleCount
        {
            // Stored independently of PeopleDensity; nothing here derives one from the other.
            get => this.peopleCount;
            set
            {
                void action(decimal? obj) => this.peopleCount = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.peopleCount, action, action));
            }
        }

        /// <summary>
        /// 1人必要換気量 (㎥/(h・人)) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? PeopleAirVolume
        {
            // Feeds TotalPeopleVentilationVolume. With PeopleCount 7 and PeopleAirVolume 30.3, the
            // product 212.1 is rounded up to 213 before it reaches VContainer. A null in either
            // factor makes the product null.
            get => this.peopleAirVolume;
            set
            {
                void action(decimal? obj) => this.peopleAirVolume = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.peopleAirVolume, action, action));
            }
        }

        /// <summary>
        /// 人全体を対象とした室の単位時間あたり必要換気量 (㎥/h) を取得します。
        /// </summary>
        public virtual decimal? TotalPeopleVentilationVolume => VContainer.GetEffectiveRangeAirVolume(MathUtilities.RoundUp(this.PeopleCount * this.PeopleAirVolume, 0));

        /// <summary>
        /// 給排気回数 (回/h) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? VentilationCount
        {
            get => this.ventilationCount;
            set
            {
                void action(decimal? obj) => this.ventilationCount = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.ventilationCount, action, action));
            }
        }

        /// <summary>
        /// 在室者一人当たり占有面積 (㎡/人) (10を超える場合は10)を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? OccupancyAreaPerPerson
        {
            get => this.occupancyAreaPerPerson;
            set
            {
                // The clamp runs before the current value is captured, so 12.5 is stored as 10.
                // Null and any value up to 10, including negatives, pass unchanged, because a
                // lifted comparison with null is false.
                value = value > 10 ? 10 : value;
                void action(decimal? obj) => this.occupancyAreaPerPerson = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.occupancyAreaPerPerson, action, action));
            }
        }

        /// <summary>
        /// 衛生便所換気回数 (回/h) を取得または設定を設定します。
        /// </summary>
        [DataMember]
        public virtual decimal? SickHouseVentilationCount
        {
            get => this.sickHouseVentilationCount;
            set
            {
                // RoomGroup sets this to null after a Bloop-mode project load, whatever value was
                // stored.
                void action(decimal? obj) => this.sickHouseVentilationCount = obj;
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.sickHouseVentilationCount, action, action));
            }
        }
    }
}
