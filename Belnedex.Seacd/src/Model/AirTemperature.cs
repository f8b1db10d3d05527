/*
 * Stores one moist-air state as six nullable values (dry-bulb, relative humidity, wet-bulb,
 * specific enthalpy, absolute humidity and dew point) and derives three of them from the first
 * two. CalcAirTemperature is the combined entry point: when both DB and RH are set, it fills WB, H
 * and X through HeatCalc and leaves DP untouched. Each setter passes old and new values with
 * write-back delegates to DoRecordServer rather than assigning its field, and Equals compares all
 * six values.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;
using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// Only the six DataMember properties are serialized; the backing fields carry no attributes.
    /// </summary>
    [DataContract]
    public class AirTemperature : EntityBase
    {
        /// <summary>
        /// Units follow the property docs (℃, %, ℃, kJ/kg, g/kg(DA), ℃); all are nullable, so an
        /// unset value stays distinct from zero.
        /// </summary>
        Decimal? _DB;
        Decimal? _RH;
        Decimal? _WB;
        Decimal? _H;
        Decimal? _X;
        Decimal? _DP;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public AirTemperature()
        {
            // Initialize is empty, so construction and deserialization both leave all six values
            // null until data or setters fill them.
            this.Initialize(new StreamingContext());
        }

        /// <summary>
        /// テンポラリフィールドを初期化する。
        /// </summary>
        /// <param name="context"></param>
        void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// 逆シリアル化直前に実行される処理。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        /// <summary>
        /// 逆シリアル化直後に実行される処理。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
        }
        #endregion

        /// <summary>
        /// 乾球温度(℃)を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? DB
        {
            get { return this._DB; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // The setter writes nothing directly: DoRecordServer.SetNewValue receives the new
                // and current values plus delegates that store a value, and the field changes only
                // when one of them is invoked.
                Action<Decimal?> undo = doValue =>
                {
                    this._DB = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._DB = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _DB, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 相対湿度(%)を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? RH
        {
            get { return this._RH; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // RH is one of the two inputs that CalcAirTemperature requires before deriving
                // anything.
                Action<Decimal?> undo = doValue =>
                {
                    this._RH = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._RH = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _RH, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 湿球温度(℃)を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? WB
        {
            get { return this._WB; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Overwritten by CalcAirTemperature whenever DB and RH are both set.
                Action<Decimal?> undo = doValue =>
                {
                    this._WB = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._WB = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _WB, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 比エンタルピー(kJ/kg)を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? H
        {
            get { return this._H; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // Also overwritten by CalcAirTemperature when DB and RH are both set.
                Action<Decimal?> undo = doValue =>
                {
                    this._H = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._H = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _H, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 絶対湿度(g/kg(DA))を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? X
        {
            get { return this._X; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                Action<Decimal?> undo = doValue =>
                {
                    this._X = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._X = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _X, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 露点温度(℃)を取得・設定する。
        /// </summary>
        [DataMember]
        public Decimal? DP
        {
            get { return this._DP; }
            set
            {
                #region [DoRecord] 変更履歴情報を作成・設定する。(2019/08/31)
                // DP is never derived in this class; only this setter changes it.
                Action<Decimal?> undo = doValue =>
                {
                    this._DP = doValue;
                };
                Action<Decimal?> redo = doValue =>
                {
                    this._DP = doValue;
                };
                DoRecordServer.SetNewValue(new DoRecordValue<Decimal?>(value, _DP, undo, redo));
                #endregion
            }
        }

        /// <summary>
        /// 与えられたインスタンスがこのインスタンスと等しいか比較する。
        /// </summary>
        /// <param name="airTemperature">比較対象のインスタンス。</param>
        /// <returns>等しい場合はtrue、それ以外の場合はfalse。</returns>
        public bool Equals(AirTemperature airTemperature)
        {
            // Overload taking AirTemperature, not an override of Equals(object), so GetHashCode
            // and object-based equality are unaffected. A null argument is unequal.
            if (airTemperature == null)
            {
                return false;
            }

            // Lifted decimal? comparison: two nulls count as equal, null against a value does not,
            // and decimals compare by value, so 25.0 equals 25. All six members must match, the
            // derived ones included.
            if (DB == airTemperature.DB && DP == airTemperature.DP && H == airTemperature.H && RH == airTemperature.RH && WB == airTemperature.WB && X == airTemperature.X)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 空気温度属性情報から「湿球温度」を計算する。
        /// </summary>
        public void CalcWB()
        {
            // Passes DB and RH as they are, even when null; CalcAirTemperature is the path that
            // checks both first.
            WB = HeatCalc.CalcWB(DB, RH);
        }

        /// <summary>
        /// 空気温度属性情報から「比エンタルピー」を計算する。
        /// </summary>
        public void CalcH()
        {
            H = HeatCalc.CalcH(DB, RH);
        }

        /// <summary>
        /// 空気温度属性情報から「絶対湿度」を計算する。
        /// </summary>
        public void CalcX()
        {
            X = HeatCalc.CalcX(DB, RH);
        }

        /// <summary>
        /// 「空気温度」属性情報を計算する。
        /// </summary>
        public void CalcAirTemperature()
        {
            // Nothing is computed unless both DB and RH have values, so otherwise WB, H and X keep
            // their previous values. Each of the three calls reads only DB and RH, so their order
            // does not change the results.
            if (DB != null)
            {
                if (RH != null)
                {
                    //「湿球温度」属性を計算する。
                    CalcWB();
                    //「比エンタルピー」属性を計算する。
                    CalcH();
                    //「絶対湿度」属性を計算する。
                    CalcX();
                }
            }
        }

    }
}
