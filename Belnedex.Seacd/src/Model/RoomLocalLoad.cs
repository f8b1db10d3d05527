/*
 * Computes and stores one room's loads. It builds component loads from the room's inputs, sums
 * them into a sensible and a latent indoor cooling load for each time type and a single indoor
 * heating load, then adds the outdoor-air loads taken from the room's LoadValue to form the
 * totals. Calculation is the entry point: for air-conditioned rooms it runs CalcIndoorLoad and
 * then the room's outdoor-load calculation, and for every room it then runs CalcTotalLoad. Most
 * component setters pass changes through DoRecordServer instead of writing fields directly. The
 * Room link must be set before any getter or calculation is used.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Per-room load record. The data-contract members carry the component loads. The time-typed
    /// indoor and total containers are not data members, so the constructor and the deserializing
    /// callback create them fresh, and CalcIndoorLoad and CalcTotalLoad refill them.
    /// </summary>
    [DataContract]
    public class RoomLocalLoad : EntityBase, ILoadValue
    {
        private decimal? structureLoadSummer;
        private decimal? structureLoadWinter;
        private decimal? glassSurfaceSolarLoadSummer;
        private decimal? glassSurfaceSolarLoadWinter;
        private decimal? lightingLoad;
        private decimal? humanLoadSH;
        private decimal? humanLoadLH;
        private decimal? otherInnerHeatLoadSH;
        private decimal? otherInnerHeatLoadLH;
        /// <summary>
        /// The summer draft and indoor cooling values are LoadTimeValue containers holding one
        /// value per ModelConstants.TimeTypes member. The winter and heating values are single
        /// nullable decimals.
        /// </summary>
        private LoadTimeValue draftLoadSummerSH;
        private LoadTimeValue draftLoadSummerLH;
        private decimal? draftLoadWinterSH;
        private decimal? draftLoadWinterLH;
        private LoadTimeValue indoorCoolingSHTime;
        private LoadTimeValue indoorCoolingLHTime;
        private decimal? indoorHeating;
        /// <summary>
        /// Totals are written only by CalcTotalLoad and SetTotalHeating and are exposed read-only.
        /// Their containers are created with IsDoRecord turned off.
        /// </summary>
        private LoadTimeValue totalCoolingSHTime;
        private LoadTimeValue totalCoolingLHTime;
        private LoadTimeValue totalCoolingTime;
        private decimal? totalHeating;

        /// <summary>
        /// Runs the same Initialize used by the deserializing callback, so a new instance and a
        /// deserialized one start with the same empty containers.
        /// </summary>
        public RoomLocalLoad()
        {
            Initialize( default( StreamingContext ) );
        }

        /// <summary>
        /// Not serialized, so it has to be reattached after loading. Every getter passes it to
        /// RoomLoad, and the draft, indoor-condition and outdoor-air members dereference it without
        /// a null check.
        /// </summary>
        internal Room Room { private get; set; }

        /// <summary>
        /// Reads the process-wide Project.Current rather than the project passed to the Calc
        /// methods, so the draft calculations take outdoor conditions from whichever project is
        /// current.
        /// </summary>
        private OutdoorConditionMaster OutdoorCondition => Project.Current.BuildingInfo.OutdoorCondition;
        /// <summary>
        /// Supplies the summer and winter indoor DB and X values subtracted in the draft
        /// calculations.
        /// </summary>
        private RoomIndoorCondition IndoorCondition => Room.IndoorCondition;

        [DataMember]
        public decimal? StructureLoadSummer
        {
            // The stored field is never returned directly; RoomLoad.GetCoolingValue decides what
            // the caller sees, given the room. The Get* methods further down return raw fields
            // instead.
            get { return RoomLoad.GetCoolingValue(Room, structureLoadSummer); }
            set
            {
                // The same assigning delegate is passed twice, with the new value and the current
                // one, to DoRecordServer.SetNewValue. The field therefore changes only when that
                // server invokes the delegate.
                Action<decimal?> set = obj => { structureLoadSummer = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, structureLoadSummer, set, set));
            }
        }
        
        [DataMember]
        public decimal? StructureLoadWinter
        {
            get { return RoomLoad.GetHeatingValue(Room, structureLoadWinter); }
            set
            {
                Action<decimal?> set = obj => { structureLoadWinter = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, structureLoadWinter, set, set));
            }
        }
        
        [DataMember]
        public decimal? GlassSurfaceSolarLoadSummer
        {
            get { return RoomLoad.GetCoolingValue(Room, glassSurfaceSolarLoadSummer); }
            set
            {
                Action<decimal?> set = obj => { glassSurfaceSolarLoadSummer = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, glassSurfaceSolarLoadSummer, set, set));
            }
        }
        
        [DataMember]
        public decimal? GlassSurfaceSolarLoadWinter
        {
            get { return RoomLoad.GetHeatingValue(Room, glassSurfaceSolarLoadWinter); }
            set
            {
                Action<decimal?> set = obj => { glassSurfaceSolarLoadWinter = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, glassSurfaceSolarLoadWinter, set, set));
            }
        }

        [DataMember]
        public decimal? LightingLoad
        {
            get { return RoomLoad.GetCoolingValue(Room, lightingLoad); }
            set
            {
                Action<decimal?> set = obj => { lightingLoad = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, lightingLoad, set, set));
            }
        }

        [DataMember]
        public decimal? HumanLoadSH
        {
            get { return RoomLoad.GetCoolingValue(Room, humanLoadSH); }
            set
            {
                Action<decimal?> set = obj => { humanLoadSH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, humanLoadSH, set, set));
            }
        }

        [DataMember]
        public decimal? HumanLoadLH
        {
            get { return RoomLoad.GetCoolingValue(Room, humanLoadLH); }
            set
            {
                Action<decimal?> set = obj => { humanLoadLH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, humanLoadLH, set, set));
            }
        }

        [DataMember]
        public decimal? OtherInnerHeatLoadSH
        {
            get { return RoomLoad.GetCoolingValue(Room, otherInnerHeatLoadSH); }
            set
            {
                Action<decimal?> set = obj => { otherInnerHeatLoadSH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, otherInnerHeatLoadSH, set, set));
            }
        }

        [DataMember]
        public decimal? OtherInnerHeatLoadLH
        {
            get { return RoomLoad.GetCoolingValue(Room, otherInnerHeatLoadLH); }
            set
            {
                Action<decimal?> set = obj => { otherInnerHeatLoadLH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, otherInnerHeatLoadLH, set, set));
            }
        }

        /// <summary>
        /// Calculated only, in CalcDraftLoadSummer. The private setter exists for the serializer
        /// and for Convert.
        /// </summary>
        [DataMember]
        public LoadTimeValue DraftLoadSummerSH
        {
            get { return RoomLoad.GetCoolingValue(Room, draftLoadSummerSH); }
            // Replaces the whole container; per-time values are written with SetValue in
            // CalcDraftLoadSummer.
            private set { draftLoadSummerSH = value; }
        }

        [DataMember]
        public LoadTimeValue DraftLoadSummerLH
        {
            get { return RoomLoad.GetCoolingValue(Room, draftLoadSummerLH); }
            private set { draftLoadSummerLH = value; }
        }

        [DataMember]
        public decimal? DraftLoadWinterSH
        {
            get { return RoomLoad.GetHeatingValue(Room, draftLoadWinterSH); }
            set
            {
                Action<decimal?> set = obj => { draftLoadWinterSH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, draftLoadWinterSH, set, set));
            }
        }

        [DataMember]
        public decimal? DraftLoadWinterLH
        {
            get { return RoomLoad.GetHeatingValue(Room, draftLoadWinterLH); }
            set
            {
                Action<decimal?> set = obj => { draftLoadWinterLH = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(value, draftLoadWinterLH, set, set));
            }
        }

        /// <summary>
        /// Computed result, not serialized; filled per time type by CalcIndoorCoolingTime, which
        /// writes the field directly.
        /// </summary>
        public LoadTimeValue IndoorCoolingSHTime
        {
            get { return RoomLoad.GetCoolingValue(Room, indoorCoolingSHTime); }
            private set { indoorCoolingSHTime = value; }
        }

        public LoadTimeValue IndoorCoolingLHTime
        {
            get { return RoomLoad.GetCoolingValue(Room, indoorCoolingLHTime); }
            private set { indoorCoolingLHTime = value; }
        }

        /// <summary>
        /// Unlike the winter component setters, this setter assigns the field straight away without
        /// DoRecordServer; CalcIndoorHeating also writes the field directly.
        /// </summary>
        public decimal? IndoorHeating
        {
            get { return RoomLoad.GetHeatingValue(Room, indoorHeating); }
            set { indoorHeating = value; }
        }

        /// <summary>
        /// The outdoor-air values are not held here; each one forwards to Room.LoadValue, which
        /// CalcOutdoorLoad fills.
        /// </summary>
        public LoadTimeValue OutdoorAirCoolingSHTime => Room.LoadValue.OutdoorAirCoolingSHTime;
        public LoadTimeValue OutdoorAirCoolingLHTime => Room.LoadValue.OutdoorAirCoolingLHTime;
        public LoadTimeValue OutdoorAirCoolingTime => Room.LoadValue.OutdoorAirCoolingTime;
        /// <summary>
        /// Reads and writes pass through to Room.LoadValue, so setting it here changes the room's
        /// load value.
        /// </summary>
        public decimal? OutdoorAirHeating { get => Room.LoadValue.OutdoorAirHeating; set => Room.LoadValue.OutdoorAirHeating = value; }
        public LoadTimeValue TotalCoolingSHTime => totalCoolingSHTime;

        public LoadTimeValue TotalCoolingLHTime => totalCoolingLHTime;

        public LoadTimeValue TotalCoolingTime => totalCoolingTime;

        public decimal? TotalHeating => totalHeating;

        /// <summary>
        /// The peak values come from the total containers, so they reflect the most recent
        /// CalcTotalLoad. MaxLoadHeating is just the single heating total.
        /// </summary>
        public decimal? MaxLoadCoolingSH => TotalCoolingSHTime.MaxValue;
        public decimal? MaxLoadCooling => TotalCoolingTime.MaxValue;
        public decimal? MaxLoadHeating => TotalHeating;

        /// <summary>
        /// Upper clamp applied to the human, other internal and indoor cooling loads. A computed
        /// 12,000,000 is stored as 9,999,999. A null load never compares greater, so it is kept as
        /// null.
        /// </summary>
        private static readonly decimal? MaxLoadValue = 9999999;
        
        #region デシリアライズ対応

        /// <summary>
        /// The context parameter is not read; only the seven LoadTimeValue fields are recreated,
        /// and the nullable decimals keep their defaults.
        /// </summary>
        private void Initialize( StreamingContext context )
        {
            draftLoadSummerSH = new LoadTimeValue();
            draftLoadSummerLH = new LoadTimeValue();
            indoorCoolingSHTime = new LoadTimeValue();
            indoorCoolingLHTime = new LoadTimeValue();
            // Totals are created with IsDoRecord false, while the draft and indoor containers keep
            // the LoadTimeValue default.
            totalCoolingSHTime = new LoadTimeValue { IsDoRecord = false };
            totalCoolingLHTime = new LoadTimeValue { IsDoRecord = false };
            totalCoolingTime = new LoadTimeValue { IsDoRecord = false };
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this callback creates the
        /// containers before member values are read. Without it, containers that are not data
        /// members would stay null.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing( StreamingContext context )
        {
            Initialize( context );
        }

        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {

        }

        #endregion


        #region デフォルトのロードの値を返すメソッド
        /// <summary>
        /// These virtual accessors feed CalcTotalLoad. The indoor ones return the raw fields,
        /// bypassing the RoomLoad filtering in the matching properties, and a subclass can override
        /// any of them to change the totals.
        /// </summary>
        public virtual LoadTimeValue GetIndoorCoolingSHTime()
        {
            return indoorCoolingSHTime;
        }

        public virtual LoadTimeValue GetIndoorCoolingLHTime()
        {
            return indoorCoolingLHTime;
        }

        public virtual decimal? GetIndoorHeating()
        {
            return indoorHeating;
        }

        public virtual LoadTimeValue GetOutdoorAirCoolingSHTime()
        {
            return OutdoorAirCoolingSHTime;
        }
        public virtual LoadTimeValue GetOutdoorAirCoolingLHTime()
        {
            return OutdoorAirCoolingLHTime;
        }
        public virtual LoadTimeValue GetOutdoorAirCoolingTime()
        {
            return OutdoorAirCoolingTime;
        }

        public virtual decimal? GetOutdoorAirHeating()
        {
            return OutdoorAirHeating;
        }
        #endregion

        #region 計算処理
        /// <summary>
        /// 人体負荷を計算する。
        /// </summary>
        private void CalcHumanLoad()
        {
            decimal? humanLoadSH;
            decimal? humanLoadLH;
            // 顕熱
            humanLoadSH = Room?.Human?.ValueSH * Room?.Human?.Count;
            // Occupant sensible load is ValueSH times Count, for example 60 × 10 = 600. Any null
            // link in Room or Human makes it null, which skips the clamp and stores null.
            if (humanLoadSH > MaxLoadValue)
            {
                humanLoadSH = MaxLoadValue;
            }
            HumanLoadSH = humanLoadSH;

            // 潜熱
            humanLoadLH = Room?.Human?.ValueLH * Room?.Human?.Count;
            if (humanLoadLH > MaxLoadValue)
            {
                humanLoadLH = MaxLoadValue;
            }
            HumanLoadLH = humanLoadLH;
        }

        /// <summary>
        /// その他室負荷を計算する。
        /// </summary>
        private void CalcOtherInnerHeatLoad()
        {
            decimal? appLoadSH;
            decimal? largeAppLoadSH;
            decimal? otherInnerHeatLoadSH;

            // 一般電化製品の負荷
            appLoadSH = Room?.OtherInnerHeat?.AppPower * Room?.Area * Room?.OtherInnerHeat?.AppLoadRate;

            // 大型電化製品の負荷
            largeAppLoadSH = Room?.OtherInnerHeat?.LargeAppPower * Room?.OtherInnerHeat?.LargeAppLoadRate;

            // その他室負荷
            otherInnerHeatLoadSH = null;
            // The sum starts from null and adds the general-appliance term, AppPower × Area ×
            // AppLoadRate (for example 10 × 20 × 0.5 = 100), then the large-appliance term,
            // LargeAppPower × LargeAppLoadRate. The result is rounded to whole units before the
            // fixed ValueSH is added, so ValueSH itself is never rounded.
            otherInnerHeatLoadSH = MathUtilities.AddValue(otherInnerHeatLoadSH, appLoadSH);
            otherInnerHeatLoadSH = MathUtilities.AddValue(otherInnerHeatLoadSH, largeAppLoadSH);
            otherInnerHeatLoadSH = MathUtilities.Round(otherInnerHeatLoadSH, 0);
            otherInnerHeatLoadSH = MathUtilities.AddValue(otherInnerHeatLoadSH, Room?.OtherInnerHeat?.ValueSH);
            if (otherInnerHeatLoadSH > MaxLoadValue)
            {
                otherInnerHeatLoadSH = MaxLoadValue;
            }
            OtherInnerHeatLoadSH = otherInnerHeatLoadSH;

            // The latent part is copied from the input as it is, with no rounding or clamp.
            OtherInnerHeatLoadLH = Room?.OtherInnerHeat?.ValueLH;
        }

        /// <summary>
        /// 夏季すきま負荷を計算する。
        /// </summary>
        private void CalcDraftLoadSummer()
        {
            // 乾き空気負荷 qsc = ρ_c x V_c x (θ_o - θ_r)
            // 乾き空気負荷 qsh = ρ_c x V_c x (x_o - x_r)
            int sign = -1;
            // Produces one sensible and one latent value for every ModelConstants.TimeTypes
            // member, because outdoor conditions differ by time while the indoor summer condition
            // is fixed.
            foreach ( ModelConstants.TimeTypes type in Enum.GetValues( typeof( ModelConstants.TimeTypes ) ))
            {
                // DB
                var dryAirSummerCalcTemp = MathUtilities.AddValue(OutdoorCondition.GetValue(type).DB, sign * IndoorCondition.Summer.DB);
                // Sensible draft load is 0.33 × cooling airflow × (outdoor DB − indoor DB); sign
                // turns the addition into a subtraction. For example, 0.33 × 100 × (33 − 26) =
                // 231.
                var dryAirLoadSummerSH = 0.33m * Room.Draft.WindVolumeCooling * dryAirSummerCalcTemp;
                dryAirLoadSummerSH = MathUtilities.Round(dryAirLoadSummerSH, 0);
                DraftLoadSummerSH.SetValue(type, dryAirLoadSummerSH);

                // X
                var dryAirSummerCalcX = MathUtilities.AddValue(OutdoorCondition.GetValue(type).X, sign * IndoorCondition.Summer.X);
                // Latent draft load is 833 × airflow × (outdoor X − indoor X). For example, 833 ×
                // 100 × (0.0190 − 0.0105) = 708.05, which rounds to 708.
                var dryAirLoadSummerLH = 833 * Room.Draft.WindVolumeCooling * dryAirSummerCalcX;
                dryAirLoadSummerLH = MathUtilities.Round(dryAirLoadSummerLH, 0);
                DraftLoadSummerLH.SetValue(type, dryAirLoadSummerLH);

            }

        }

        /// <summary>
        /// 冬季すきま負荷を計算する。
        /// </summary>
        private void CalcDraftLoadWinter()
        {
            // 乾き空気負荷 qsc = ρ_c x V_c x (θ_o - θ_r)
            // 乾き空気負荷 qsh = ρ_c x V_c x (x_o - x_r)            
            int sign = -1;
            // For winter the operands are reversed (indoor minus heating outdoor), so a warmer
            // room gives a positive load. For example, 0.33 × 100 × (22 − 0) = 726.
            var dryAirHeatingCalcTemp = MathUtilities.AddValue(IndoorCondition.Winter.DB, sign * OutdoorCondition.Heating.DB);
            var dryAirLoadHeatingSH = 0.33m * Room.Draft.WindVolumeHeating * dryAirHeatingCalcTemp;
            dryAirLoadHeatingSH = MathUtilities.Round(dryAirLoadHeatingSH, 0);
            // Assignment goes through the DoRecord-backed setter, unlike indoorHeating, which is
            // written directly later.
            DraftLoadWinterSH = dryAirLoadHeatingSH;

            var dryAirHeatingCalcX = MathUtilities.AddValue(IndoorCondition.Winter.X, sign * OutdoorCondition.Heating.X);
            var dryAirLoadHeatingLH = 833 * Room.Draft.WindVolumeHeating * dryAirHeatingCalcX;
            dryAirLoadHeatingLH = MathUtilities.Round(dryAirLoadHeatingLH, 0);
            DraftLoadWinterLH = dryAirLoadHeatingLH;
        }

        /// <summary>
        /// 冷房時の室内負荷を計算する。
        /// </summary>
        private void CalcIndoorCoolingTime( Project project )
        {

            // 全ての時刻に対して計算を行う
            foreach ( ModelConstants.TimeTypes type in Enum.GetValues( typeof( ModelConstants.TimeTypes ) ))
            {
                // Only the draft term varies with the time type; the other summer components are
                // the same single values in every iteration. These properties must already be
                // refreshed by CalcIndoorLoad.
                decimal? indoorCoolingLoadSH;
                decimal? indoorCoolingLoadLH;

                // 室内負荷（顕熱）
                indoorCoolingLoadSH = null;
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, StructureLoadSummer);             // 構造体負荷
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, GlassSurfaceSolarLoadSummer);    // ガラス面の日射負荷
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, LightingLoad);                   // 照明器具負荷
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, HumanLoadSH);                    // 人体負荷（顕熱）
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, OtherInnerHeatLoadSH);           // その他室内発熱負荷
                indoorCoolingLoadSH = MathUtilities.AddValue(indoorCoolingLoadSH, DraftLoadSummerSH.GetValue(type));       // すきま風負荷
                // The margin multiplies the whole sensible sum before rounding. For example, a sum
                // of 5000 with CoolingMargin 1.1 gives 5500. A null margin makes the result null.
                indoorCoolingLoadSH = indoorCoolingLoadSH * project.Properties.RoomSHLoadCorrectionCoef.CoolingMargin;
                indoorCoolingLoadSH = MathUtilities.Round(indoorCoolingLoadSH, 0);

                if (indoorCoolingLoadSH > MaxLoadValue)
                {
                    indoorCoolingLoadSH = MaxLoadValue;
                }
                
                // Writes the field rather than the property, so the RoomLoad filter used by the
                // getter is not involved here.
                indoorCoolingSHTime.SetValue(type, indoorCoolingLoadSH);

                // 室内負荷（潜熱）
                indoorCoolingLoadLH = null;
                indoorCoolingLoadLH = MathUtilities.AddValue(indoorCoolingLoadLH, HumanLoadLH);             // 人体負荷（潜熱）
                indoorCoolingLoadLH = MathUtilities.AddValue(indoorCoolingLoadLH, OtherInnerHeatLoadLH);    // その他室内発熱負荷
                indoorCoolingLoadLH = MathUtilities.AddValue(indoorCoolingLoadLH, DraftLoadSummerLH.GetValue(type));   // すきま負荷
                // The latent sum gets no margin and no rounding, only the clamp.
                if (indoorCoolingLoadLH > MaxLoadValue)
                {
                    indoorCoolingLoadLH = MaxLoadValue;
                }

                indoorCoolingLHTime.SetValue(type, indoorCoolingLoadLH);
            }
        }

        /// <summary>
        /// 暖房時の室内負荷を計算する。
        /// </summary>
        private void CalcIndoorHeating( Project project )
        {
            decimal? indoorHeatingLoadSH;
            decimal? indoorHeatingLoadLH;

            // 室内負荷 (顕熱)
            indoorHeatingLoadSH = null;
            // Heating uses only the structure, glass and draft sensible terms. For example, (2000
            // + 0 + 726) × 1.1 = 2998.6, which rounds to 2999.
            indoorHeatingLoadSH = MathUtilities.AddValue(indoorHeatingLoadSH, StructureLoadWinter);             // 構造体負荷
            indoorHeatingLoadSH = MathUtilities.AddValue(indoorHeatingLoadSH, GlassSurfaceSolarLoadWinter);    // ガラス面の日射負荷
            indoorHeatingLoadSH = MathUtilities.AddValue(indoorHeatingLoadSH, DraftLoadWinterSH);              // すきま風負荷 
            indoorHeatingLoadSH = indoorHeatingLoadSH * project.Properties.RoomSHLoadCorrectionCoef.HeatingMargin;
            indoorHeatingLoadSH = MathUtilities.Round(indoorHeatingLoadSH, 0);

            // 室内負荷 (潜熱)
            indoorHeatingLoadLH = null;
            indoorHeatingLoadLH = MathUtilities.AddValue(indoorHeatingLoadLH, DraftLoadWinterLH);

            // The latent draft load is added after the margin and rounding, and the total is
            // neither clamped nor passed through DoRecordServer.
            indoorHeating = MathUtilities.AddValue(indoorHeatingLoadSH, indoorHeatingLoadLH);
        }

        /// <summary>
        /// 室内負荷を計算する。
        /// </summary>
        public void CalcIndoorLoad( Project project )
        {
            // 照明器具発熱
            if (!project.Properties.IsRoomLightingLoadManualInput)
            {
                // When the manual-input flag is set, the stored LightingLoad is kept and used as
                // it is in the sums below.
                LightingLoad = Room?.Lighting?.PowerTotal;
            }

            // 人体負荷
            if (!project.Properties.IsRoomHumanLoadManualInput)
            {
                // Each component step is skipped under its manual-input flag. The two sum steps
                // always run afterwards and read whatever component values are stored.
                CalcHumanLoad();
            }

            // その他室内発熱
            if (!project.Properties.IsRoomOtherInnerHeatLoadManualInput)
            {
                CalcOtherInnerHeatLoad();
            }

            // すきま風
            if (!project.Properties.IsRoomDraftLoadManualInput)
            {
                // Both seasons share one flag, so manual draft input keeps the summer containers
                // and the winter values together.
                CalcDraftLoadSummer();
                CalcDraftLoadWinter();
            }

            // 室内冷房負荷
            CalcIndoorCoolingTime(project);

            // 室内暖房負荷
            CalcIndoorHeating(project);
        }

        /// <summary>
        /// 負荷合計算出。
        /// </summary>
        public void CalcTotalLoad()
        {          
            // For each time type, the total is indoor sensible plus indoor latent plus the outdoor
            // combined value. The sensible and latent totals each pair the indoor part with the
            // matching outdoor part.
            foreach (ModelConstants.TimeTypes type in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
            {
                // 冷房総負荷
                decimal? clTotalLoad;
                clTotalLoad = null;
                clTotalLoad = MathUtilities.AddValue(clTotalLoad, GetIndoorCoolingSHTime().GetValue(type));
                clTotalLoad = MathUtilities.AddValue(clTotalLoad, GetIndoorCoolingLHTime().GetValue(type));
                clTotalLoad = MathUtilities.AddValue(clTotalLoad, GetOutdoorAirCoolingTime().GetValue(type));
                // Values are written into containers created with IsDoRecord false.
                totalCoolingTime.SetValue(type, clTotalLoad);

                // 冷房顕熱総負荷
                decimal? sh;
                sh = null;
                sh = MathUtilities.AddValue(sh, GetIndoorCoolingSHTime().GetValue(type));
                sh = MathUtilities.AddValue(sh, GetOutdoorAirCoolingSHTime().GetValue(type));
                totalCoolingSHTime.SetValue(type, sh);

                // 冷房潜熱総負荷
                decimal? lh;
                lh = null;
                lh = MathUtilities.AddValue(lh, GetIndoorCoolingLHTime().GetValue(type));
                lh = MathUtilities.AddValue(lh, GetOutdoorAirCoolingLHTime().GetValue(type));
                totalCoolingLHTime.SetValue(type, lh);
            }

            // 暖房総負荷
            decimal? heat;
            // The heating total is a single value, not per time, and is stored through
            // SetTotalHeating so that the room's recording setting applies.
            heat = null;
            heat = MathUtilities.AddValue(heat, GetIndoorHeating());         // 室内負荷
            heat = MathUtilities.AddValue(heat, GetOutdoorAirHeating());     // 外気負荷
            SetTotalHeating(heat);
        }

        /// <summary>
        /// 暖房総負荷を設定する。
        /// </summary>
        public void SetTotalHeating(decimal? load)
        {
            // The flag on Room.LoadValue decides the path: recorded changes go through
            // DoRecordServer with the new and old values, and otherwise the field is overwritten
            // immediately.
            if (Room.LoadValue.IsDoRecord)
            {
                Action<decimal?> set = obj => { totalHeating = obj; };
                Belnedex.DoRecord.DoRecordServer.SetNewValue(new Belnedex.DoRecord.DoRecordValue<decimal?>(load, totalHeating, set, set));
            }
            else
            {
                totalHeating = load;
            }
        }

        public void Calculation(Project project )
        {
            // Indoor and outdoor loads are recalculated only for air-conditioned rooms.
            // CalcIndoorLoad has to run first, because the outdoor step comes after it and the
            // totals read both.
            if (Room.IsAirCondition)
            {
                CalcIndoorLoad(project);

                Room.LoadValue.CalcOutdoorLoad(project);
            }
            // Runs for every room, so a room that is not air-conditioned gets totals built from
            // whatever indoor and outdoor values are already stored.
            CalcTotalLoad();
        }

        /// <summary>
        /// Has no body; ILoadValue callers can invoke it without effect.
        /// </summary>
        public void ClearCache()
        {
        }
        #endregion
        // 旧バージョンのjsonを読み込んだ場合、新規にできる荷重値のnullチェック
        public void Convert()
        {
            // Uses the private setters, replacing a null container with an empty one so that later
            // SetValue and GetValue calls have an object to work on.
            DraftLoadSummerSH = DraftLoadSummerSH ?? new LoadTimeValue();
            DraftLoadSummerLH = DraftLoadSummerLH ?? new LoadTimeValue();
        }
    }
    /// <summary>
    /// Data-contract subclass of RoomOtherInnerHeatBase that adds only the serializer callbacks, a
    /// Room link and an empty ClearCache. It follows the same constructor-and-callback pattern as
    /// RoomLocalLoad, but its Initialize has nothing to set up.
    /// </summary>
    [DataContract]
    public class RoomOtherInnerHeat : RoomOtherInnerHeatBase
    {
        public RoomOtherInnerHeat()
        {
            Initialize( default( StreamingContext ) );
        }

        #region デシリアライズ対応
        /// <summary>
        /// Left empty; the constructor and OnDeserializing both call it, so setup for newly added
        /// fields goes here.
        /// </summary>
        private void Initialize( StreamingContext context )
        {

        }

        [OnDeserializing]
        void OnDeserializing( StreamingContext context )
        {
            Initialize( context );
        }
      
        [OnDeserialized]
        void OnDeserialized( StreamingContext context )
        {

        }

        #endregion
        /// <summary>
        /// Not a data member, so it is null after deserialization until it is set again. It is
        /// readable only from inside this class.
        /// </summary>
        internal Room Room { private get; set; }
        public void ClearCache()
        {
        }

    }

}
