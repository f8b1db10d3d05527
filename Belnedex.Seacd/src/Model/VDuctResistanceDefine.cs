/*
 * Holds the loss definitions for a ventilation duct calculation: a straight-pipe value, a default
 * local-resistance rate, a correction coefficient, a rounding step, and two named lists of
 * resistances. Each scalar setter passes the new value, the old value and assignment lambdas to
 * DoRecordServer.SetNewValue instead of writing the field directly. The constructor fills the
 * element list from ModelConstants, while the opening list stays empty until UpdateOpenings builds
 * it. Index-based getters and setters read and change single entries of either list.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 制気口の損失定義情報
    /// </summary>
    [DataContract]
    public class VDuctResistanceDefine : EntityBase
    {

        #region メンバ変数

        private decimal? straight = ModelConstants.DefaultVDuctStraightResistance;
        private decimal? defaultLocalRate = ModelConstants.DefaultVDuctLocalResistanceRate;
        /// <summary>
        /// The default correction coefficient is 1.1.
        /// </summary>
        private decimal? correctCoefficient = new decimal(1.1);
        /// <summary>
        /// The default rounding step is 10. The property comment lists 0, 10, 100 and 1000, but the
        /// setter accepts any value.
        /// </summary>
        private decimal? defaultRound = new decimal(10);

        #endregion //メンバ変数

        #region コンストラクタ

        public VDuctResistanceDefine()
        {
            this.Initialize();
        }

        #endregion //コンストラクタ

        #region 初期化処理

        /// <summary>
        ///  初期化処理を行います。
        /// </summary>
        private void Initialize()
        {
            // Both lists start empty; only the element list receives defaults below.
            this.OpeningResistances = new DoRecordKeyList<string, KeyValuePair<decimal?>>();
            this.ElementResistances = new DoRecordKeyList<string, KeyValuePair<decimal?>>();

            // The loop runs over the names, so the name list sets the entry count. For example, 5
            // names with 3 resistances give 5 entries, and the last two have a null value. Extra
            // resistances beyond the name count are ignored.
            for (int index = 0; index < ModelConstants.DefaultVDuctElementNames.Count(); index++)
            {
                var name = ModelConstants.DefaultVDuctElementNames[index];
                decimal? value = null;
                if (index < ModelConstants.DefaultVDuctElementResistances.Count())
                {
                    value = ModelConstants.DefaultVDuctElementResistances[index];
                }

                this.ElementResistances.Add(new KeyValuePair<decimal?>(name, value));
            }
        }

        #region デシリアライズ時の処理

        /// <summary>
        /// デシリアライズ時の処理を行います。
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// デシリアライズ後の処理を行います。
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion //デシリアライズ時の処理

        #endregion //初期化処理

        #region プロパティ

        /// <summary>
        /// 直管の定義値を取得または設定します（Pa/m）
        /// </summary>
        [DataMember]
        public decimal? Straight
        {
            get { return this.straight; }
            set
            {
                // Both lambdas assign the same field, and the old value is passed in alongside the
                // new one.
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(
                    value, this.straight, 
                    x => this.straight = x, x => this.straight = x));
            }
        }

        /// <summary>
        /// 局所抵抗率の既定値を取得または設定します（-）
        /// </summary>
        [DataMember]
        public decimal? DefaultLocalRate
        {
            get { return this.defaultLocalRate; }
            set
            {
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(
                    value, this.defaultLocalRate,
                    x => this.defaultLocalRate = x, x => this.defaultLocalRate = x));
            }
        }

        /// <summary>
        /// ガラリの定義情報を取得します
        /// </summary>
        [DataMember]
        public DoRecordKeyList<string, KeyValuePair<decimal?>> OpeningResistances { get; private set; }

        /// <summary>
        /// 器具の定義情報を取得します
        /// </summary>
        [DataMember]
        public DoRecordKeyList<string, KeyValuePair<decimal?>> ElementResistances { get; private set; }

        /// <summary>
        /// 補正係数を取得または設定します
        /// </summary>
        [DataMember]
        public decimal? CorrectCoefficient
        {
            get { return this.correctCoefficient; }
            set
            {
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(
                    value, this.correctCoefficient,
                    x => this.correctCoefficient = x, x => this.correctCoefficient = x));
            }
        }

        /// <summary>
        /// 端数処理を取得または設定します（0,10,100,1000）
        /// </summary>
        [DataMember]
        public decimal? DefaultRound
        {
            get { return this.defaultRound; }
            set
            {
                DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(
                    value, this.defaultRound,
                    x => this.defaultRound = x, x => this.defaultRound = x));
            }
        }

        #endregion //プロパティ

        #region メソッド

        public void UpdateOpenings()
        {
            // The lookup and the new list are built while recording is paused. The Clear and
            // AddRange below run after recording resumes.
            Project.PauseRecord();

            List<KeyValuePair<decimal?>> newOpenings = new List<KeyValuePair<decimal?>>();
            string name = "ガラリ";
            // The entry found here wins even when its Value is null. The master data and then the
            // constant are used only when no entry named "ガラリ" exists at all.
            var value = OpeningResistances?.TryItem(name);
            if (value == null)
            {
                value = MasterData.Current.VDuctResistanceMaster?.Define?.OpeningResistances?.TryItem(name);
            }
            // The rebuilt list always holds exactly one entry, the one named "ガラリ".
            newOpenings.Add(new KeyValuePair<decimal?>(name,
                value == null ? ModelConstants.DefaultVDuctOpeningResistance : value.Value));

            Project.ResumeRecord();

            // This check covers a null list, which the constructor alone would not leave behind.
            if (OpeningResistances == null)
            {
                OpeningResistances = new DoRecordKeyList<string, KeyValuePair<decimal?>>();
            }

            // The list is cleared and refilled only when SequenceEqual finds a difference, so an
            // unchanged list is left as it is.
            if (!OpeningResistances.SequenceEqual(newOpenings))
            {
                OpeningResistances.Clear();
                OpeningResistances.AddRange(newOpenings);
            }
        }

        /// <summary>
        /// Returns null when the list is null or when the index is at or past Count.
        /// </summary>
        public KeyValuePair<decimal?> GetOpeningResistance(int index)
        {
            if (OpeningResistances != null && OpeningResistances.Count > index)
            {
                return OpeningResistances[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// When the list is null or the index is at or past Count, nothing happens. Otherwise the
        /// Value of the existing entry object is changed, and the entry is not replaced.
        /// </summary>
        public void SetOpeningResistance(int index, decimal? value)
        {
            if (OpeningResistances != null && OpeningResistances.Count > index)
            {
                OpeningResistances[index].Value = value;
            }
        }
        /// <summary>
        /// Works like GetOpeningResistance, but on the element list filled by the constructor.
        /// </summary>
        public KeyValuePair<decimal?> GetElementResistance(int index)
        {
            if (ElementResistances != null && ElementResistances.Count > index)
            {
                return ElementResistances[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works like SetOpeningResistance. An out-of-range index is ignored silently, and an
        /// existing entry has its Value changed in place.
        /// </summary>
        public void SetElementResistance(int index, decimal? value)
        {
            if (ElementResistances != null && ElementResistances.Count > index)
            {
                ElementResistances[index].Value = value;
            }
        }

        #endregion //メソッド


    }


}
