/*
 * Defines the serializable parts of the airflow model: an integer point value type, a named sheet,
 * a duct-resistance record and PQ-curve data with image helpers. Most properties on the sheet and
 * duct-resistance classes pass their writes through DoRecordServer.SetNewValue. VDuctResistance
 * takes its per-key element list from a VDuctResistanceDefine via UpdateElementCounts.
 * ReCalcDuctResistance then derives the straight, local, subtotal and corrected losses in sequence
 * and can write a design static pressure back to the VSystem. VPqCurve's static helpers convert
 * bitmaps to and from Base64 and map a design air volume and static pressure onto the curve image
 * as clamped ratios, then as drawing coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Drawing;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 風洞の座標情報
    /// </summary>
    [DataContract]
    public struct VAirflowPoint
    {
        /// <summary>
        /// Chaining to this() zero-fills the struct first, which the language requires before the
        /// auto-property setters can be called from the constructor.
        /// </summary>
        public VAirflowPoint(int x, int y)
            : this()
        {
            X = x;
            Y = y;
        }

        [DataMember]
        public int X { get; set; }
        [DataMember]
        public int Y { get; set; }

        /// <summary>
        /// True only for the origin. A point at (0, 5) is not zero.
        /// </summary>
        public bool IsZero()
        {
            return (X == 0 && Y == 0);
        }

        public override bool Equals(object obj)
        {
            // Equality is by X and Y only. A boxed VAirflowPoint is unboxed and compared with ==,
            // and any other object is unequal.
            return obj is VAirflowPoint && (this == (VAirflowPoint)obj);
        }

        public override int GetHashCode()
        {
            // The hash is built from an anonymous object of the two coordinates, so points that
            // are equal under == hash alike.
            return new { x = X, y = Y }.GetHashCode();
        }

        public static bool operator ==(VAirflowPoint left, VAirflowPoint right)
        {
            return left.X == right.X && left.Y == right.Y;
        }
        public static bool operator !=(VAirflowPoint left, VAirflowPoint right)
        {
            return left.X != right.X || left.Y != right.Y;
        }

        /// <summary>
        /// Converts to System.Drawing.Point with the same integer coordinates.
        /// </summary>
        public Point ToDrawingPoint()
        {
            return new Point(X, Y);
        }

        /// <summary>
        /// Returns a new point and leaves this one unchanged.
        /// </summary>
        public VAirflowPoint ToOffset(VAirflowPoint dp)
        {
            return ToOffset(dp.X, dp.Y);
        }
        /// <summary>
        /// For example, (3, 4).ToOffset(1, -2) gives (4, 2).
        /// </summary>
        public VAirflowPoint ToOffset(int dx, int dy)
        {
            return new VAirflowPoint(this.X + dx, this.Y + dy);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", X, Y);
        }
    }

    /// <summary>
    /// 風洞の帳票
    /// </summary>
    [DataContract]
    public class VAirflowSheet : IEntityUid
    {
        /// <summary>
        /// Each setter here hands the new value, the current value and a setter lambda to
        /// DoRecordServer.SetNewValue instead of writing the backing field directly.
        /// </summary>
        [DataMember]
        public Guid Uid { get => _uid; set => DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, _uid, v => _uid = v)); }
        private Guid _uid = Guid.NewGuid();

        [DataMember]
        public string Name { get => _name; set => DoRecordServer.SetNewValue(new DoRecordValue<string>(value, _name, v => _name = v)); }
        private string _name;

        [DataMember]
        public int PageCount { get => _pageCount; set => DoRecordServer.SetNewValue(new DoRecordValue<int>(value, _pageCount, v => _pageCount = v)); }
        /// <summary>
        /// Field initializers apply only to constructed instances. DataContract deserialization
        /// skips constructors and initializers, so a payload lacking PageCount leaves it at 0.
        /// </summary>
        private int _pageCount = 1;

        public VAirflowSheet()
        {
            Initialize();
        }
        /// <summary>
        /// Deserialization bypasses the constructor, so Initialize is also run from this hook.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        private void Initialize()
        {
        }

        public override string ToString()
        {
            return Name;
        }

        public void Update()
        {
        }
    }

    /// <summary>
    /// ダクト抵抗計算
    /// </summary>
    [DataContract]
    public class VDuctResistance : IEntityUid
    {
        /// <summary>
        /// Guid 取得
        /// </summary>
        [DataMember]
        public Guid Uid { get => _uid; set => DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, _uid, v => _uid = v)); }
        private Guid _uid = Guid.NewGuid();

        private Guid _vAirflowNodeUid = Guid.Empty;

        /// <summary>
        /// システムUID取得
        /// </summary>
        [DataMember]
        public Guid VSystemUid { get => _vSystemUid; set => DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, _vSystemUid, v => _vSystemUid = v)); }
        private Guid _vSystemUid = Guid.Empty;

        /// <summary>
        /// ダクト有無
        /// </summary>
        [DataMember]
        public bool IsDuct { get => _isDuct; set => DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, _isDuct, v => _isDuct = v)); }
        private bool _isDuct;

        /// <summary>
        /// 直線ダクト長
        /// </summary>
        [DataMember]
        public decimal? StraightLength { get => _straightLength; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _straightLength, v => _straightLength = v)); }
        private decimal? _straightLength;

        /// <summary>
        /// 直線ダクト圧力損失
        /// </summary>
        [DataMember]
        public decimal? StraightResistance { get => _straightResistance; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _straightResistance, v => _straightResistance = v)); }
        private decimal? _straightResistance;

        /// <summary>
        /// 局所損失率変更
        /// </summary>
        [DataMember]
        public decimal? LocalResistanceRate { get => _localResistanceRate; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _localResistanceRate, v => _localResistanceRate = v)); }
        private decimal? _localResistanceRate;

        /// <summary>
        /// 局所損失取得
        /// </summary>
        [DataMember]
        public decimal? LocalResistance { get => _localResistance; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _localResistance, v => _localResistance = v)); }
        private decimal? _localResistance;

        /// <summary>
        /// 開口抵抗
        /// </summary>
        [DataMember]
        public DoRecordKeyList<string, KeyValuePair<decimal?>> OpeningCounts { get; private set; }

        /// <summary>
        /// 部品抵抗
        /// </summary>
        [DataMember]
        public DoRecordKeyList<string, KeyValuePair<decimal?>> ElementCounts { get; private set; }

        /// <summary>
        /// その他抵抗
        /// </summary>
        [DataMember]
        public decimal? OtherResistance { get => _otherResistance; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _otherResistance, v => _otherResistance = v)); }
        private decimal? _otherResistance;

        /// <summary>
        /// 小計
        /// </summary>
        [DataMember]
        public decimal? SubTotal { get => _subTotal; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _subTotal, v => _subTotal = v)); }
        private decimal? _subTotal;

        /// <summary>
        /// 補正値
        /// </summary>
        [DataMember]
        public decimal? Correction { get => _correction; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _correction, v => _correction = v)); }
        private decimal? _correction;

        /// <summary>
        /// 切り上げ単位
        /// </summary>
        [DataMember]
        public decimal? Round { get => _round; set => DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, _round, v => _round = v)); }
        /// <summary>
        /// Round defaults to 10 on constructed instances. It is the unit GetRoundUpResistance
        /// rounds to, and a null or zero value disables that rounding.
        /// </summary>
        private decimal? _round = 10;

        public VDuctResistance()
        {
            Initialize();
        }
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        private void Initialize()
        {
            // Both lists are created here so they exist even when the payload has no data for
            // them. Deserialized members then replace them through the private setters.
            OpeningCounts = new DoRecordKeyList<string, KeyValuePair<decimal?>>();
            ElementCounts = new DoRecordKeyList<string, KeyValuePair<decimal?>>();
        }

        /// <summary>
        /// ダクト抵抗情報構造定義プロパティの更新を反映
        /// </summary>
        /// <param name="define"></param>
        public void UpdateElementCounts(VDuctResistanceDefine define)
        {
            // The pause covers only the read-and-build loop. The Clear and AddRange below run
            // after ResumeRecord.
            Project.PauseRecord();
            var elements = new List<KeyValuePair<decimal?>>();
            // Builds the list in the define's key order. A key keeps its current count when
            // ElementCounts already has it, new keys start at null, and keys missing from the
            // define are dropped. For example, [A=2, B=1] with define keys [B, C] becomes [B=1,
            // C=null].
            foreach (var elementResistance in define.ElementResistances)
            {
                var vDuctElemCount = ElementCounts.TryItem(elementResistance.Key);
                var vDuctElemCountInfo = new KeyValuePair<decimal?>(elementResistance.Key, vDuctElemCount?.Value);
                elements.Add(vDuctElemCountInfo);
            }
            Project.ResumeRecord();
            // The list is replaced only when the rebuilt sequence differs under the pairs'
            // equality, so an unchanged define leaves it untouched.
            if (!ElementCounts.SequenceEqual(elements))
            {
                ElementCounts.Clear();
                ElementCounts.AddRange(elements);
            }
        }

        /// <summary>
        /// ダクト抵抗情報の再計算
        /// </summary>
        public void ReCalcDuctResistance(
            VSystem system,
            VDuctResistanceDefine define)
        {
            // 直線ダクト圧力損失
            decimal? straightResistance = null;
            // Each stage below reads the property written by the stage before it, in the order
            // straight, local, subtotal, correction, design pressure. Reordering the blocks would
            // therefore feed stale values forward. A null StraightLength leaves StraightResistance
            // null.
            if (StraightLength != null)
            {
                // The straight loss is the length times the define's per-length loss, with null
                // read as 0. It is passed through RoundUp(1) and capped at 9999.9.
                straightResistance = (StraightLength.Value * (define.Straight ?? 0)).RoundUp(1);
                straightResistance = Math.Min(straightResistance.Value, 9999.9M);
            }
            // 直線ダクト圧力損失
            StraightResistance = straightResistance;

            // 局所損失
            decimal? localResistance = null;
            if (StraightResistance != null && LocalResistanceRate != null)
            {
                // The rate is a percentage of the straight loss: a straight loss of 50 at rate 20
                // gives 10 before RoundUp(1). If either input is null, LocalResistance is null.
                localResistance = (StraightResistance.Value / 100 * LocalResistanceRate.Value).RoundUp(1);
                localResistance = Math.Min(localResistance.Value, 9999.9M);
            }
            LocalResistance = localResistance;

            // 小計計算
            decimal subtotalResistance = 0;
            // Straight and local losses join the subtotal only when IsDuct is set. Opening,
            // element and other losses are added either way.
            if (IsDuct)
            {
                subtotalResistance += StraightResistance ?? 0;
                subtotalResistance += LocalResistance ?? 0;
            }
            // Counts are paired with the define's resistances by index, not by key, up to the
            // shorter list. A null count or resistance adds 0. For example, counts [2, 1] against
            // resistances [5, 3, 4] add 2 times 5 plus 1 times 3, which is 13.
            var openingLoopCount = Math.Min(OpeningCounts.Count, define.OpeningResistances.Count);
            for (int i = 0; i < openingLoopCount; i++)
            {
                subtotalResistance += (OpeningCounts[i].Value ?? 0) * (define.OpeningResistances[i].Value ?? 0);
            }
            // Element counts are paired the same way. UpdateElementCounts keeps them in the
            // define's key order, so the indexes line up.
            var elementLoopCount = Math.Min(ElementCounts.Count, define.ElementResistances.Count);
            for (int i = 0; i < elementLoopCount; i++)
            {
                subtotalResistance += (ElementCounts[i].Value ?? 0) * (define.ElementResistances[i].Value ?? 0);
            }
            // その他入力圧力損失
            if (OtherResistance != null)
            {
                subtotalResistance += OtherResistance.Value;
            }
            // The subtotal is capped and assigned as a number even when every input is null. A
            // correction is then computed from 0.
            subtotalResistance = Math.Min(subtotalResistance, 9999.9M);
            SubTotal = subtotalResistance;

            // 補正値計算
            decimal? correctionResistance = null;
            if (SubTotal != null)
            {
                // A null or zero CorrectCoefficient means a factor of 1. A subtotal of 80 with
                // coefficient 1.2 gives 96 before RoundUp(1), capped at 9999.9.
                decimal multiplier = define.CorrectCoefficient ?? 0;
                if (multiplier == 0)
                {
                    multiplier = 1;
                }
                correctionResistance = (SubTotal.Value * multiplier).RoundUp(1);
                correctionResistance = Math.Min(correctionResistance.Value, 9999.9M);
            }
            // 補正値計算
            Correction = correctionResistance;

            // 空調機設計外圧設定
            if (!system.IsDesigningStaticPressureInput)
            {
                // This block runs only when the system's design static pressure is not entered by
                // hand. The correction is rounded up to the Round unit and capped at 9999, and a
                // null Correction clears the system's value.
                decimal? designingStaticPressure = null;
                if (Correction != null)
                {
                    designingStaticPressure = GetRoundUpResistance(Correction.Value, Round ?? 0);
                    designingStaticPressure = Math.Min(designingStaticPressure.Value, 9999M);
                }

                system.DesigningStaticPressure = designingStaticPressure;
            }
        }

        /// <summary>
        /// The value goes through RoundUp(0), then up to the next multiple of the unit. If
        /// RoundUp(0) yields 123 with unit 10, (123 + 9) / 10 floors to 13, giving 130, while 120
        /// stays 120. A unit of 0 returns the input unchanged, without RoundUp(0).
        /// </summary>
        private decimal GetRoundUpResistance(decimal resistance, decimal roundUpUnitValue)
        {
            decimal result = resistance;
            if (roundUpUnitValue != 0)
            {
                result = result.RoundUp(0);
                result = Math.Floor((result + roundUpUnitValue - 1) / roundUpUnitValue) * roundUpUnitValue;
            }
            return result;
        }

        /// <summary>
        /// 開口の圧力損失取得
        /// </summary>
        public KeyValuePair<decimal?> GetOpeningCount(int index)
        {
            // An index at or past the end of the list returns null.
            if (this.OpeningCounts != null && this.OpeningCounts.Count > index)
            {
                return this.OpeningCounts[index];
            }
            return null;
        }
        /// <summary>
        /// 開口の圧力損失設定
        /// </summary>
        public void SetOpeningCount(int index, decimal? value)
        {
            // An index at or past the end is ignored. Otherwise the existing pair's Value is
            // changed in place rather than the entry being replaced.
            if (this.OpeningCounts != null && this.OpeningCounts.Count > index)
            {
                this.OpeningCounts[index].Value = value;
            }
        }
        /// <summary>
        /// 部品の圧力損失取得
        /// </summary>
        public KeyValuePair<decimal?> GetElementCount(int index)
        {
            // An index at or past the end of the list returns null.
            if (this.ElementCounts != null && this.ElementCounts.Count > index)
            {
                return this.ElementCounts[index];
            }
            return null;
        }
        /// <summary>
        /// 部品の圧力損失設定
        /// </summary>
        public void SetElementCount(int index, decimal? value)
        {
            // An index at or past the end is ignored. Otherwise the existing pair's Value is
            // changed in place.
            if (this.ElementCounts != null && this.ElementCounts.Count > index)
            {
                this.ElementCounts[index].Value = value;
            }
        }
    }

    /// <summary>
    /// 空調機PQ曲線情報
    /// </summary>
    [DataContract]
    public class VPqCurve : EntityUidBase
    {
        /// <summary>
        /// SystemのUidへのリンク
        /// </summary>
        [DataMember]
        public Guid SystemUid { get; set; }

        /// <summary>
        /// PQ画像（Base64）
        /// </summary>
        [DataMember]
        public string ImageBase64 { get; set; }

        /// <summary>
        /// PQ線開始座標X（X軸固定）
        /// </summary>
        [DataMember]
        public double? MarkerRatioX1 { get; set; }

        /// <summary>
        /// PQ線開始座標Y
        /// </summary>
        [DataMember]
        public double? MarkerRatioY1 { get; set; }

        /// <summary>
        /// PQ線終了座標X（X軸固定）
        /// </summary>
        [DataMember]
        public double? MarkerRatioX2 { get; set; }

        /// <summary>
        /// PQ線終了座標Y (Y軸固定）
        /// </summary>
        [DataMember]
        public double? MarkerRatioY2 { get; set; }

        /// <summary>
        /// X軸最小値
        /// </summary>
        [DataMember]
        public decimal? AirVolumeMin { get; set; }

        /// <summary>
        /// X軸最大値
        /// </summary>
        [DataMember]
        public decimal? AirVolumeMax { get; set; }

        /// <summary>
        /// Y軸最小値
        /// </summary>
        [DataMember]
        public decimal? StaticPressureMin { get; set; }

        /// <summary>
        /// Y軸最大値
        /// </summary>
        [DataMember]
        public decimal? StaticPressureMax { get; set; }

        /// <summary>
        /// BitmapSourceをBase64形式の文字列に変換します。
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static string BitmapSourceToBase64(BitmapSource bitmapSource)
        {
            if (bitmapSource == null) { return null; }

            // Encodes the bitmap as a single-frame PNG in memory and returns those bytes as
            // Base64. A null bitmap returns null.
            var encoder = CreaateBitmapEncoder<PngBitmapEncoder>(bitmapSource);
            string base64;
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                var data = ms.ToArray();
                base64 = Convert.ToBase64String(data);
            }
            return base64;
        }

        /// <summary>
        /// Base64形式の文字列をBitmapSourceに変換します。
        /// </summary>
        /// <param name="base64"></param>
        /// <returns></returns>
        public static BitmapSource Base64ToBitmapSource(string base64)
        {
            // A null or empty string returns null. Malformed Base64 makes Convert.FromBase64String
            // throw a FormatException.
            if (string.IsNullOrEmpty(base64)) { return null; }
            BitmapSource bitmapSource = null;

            var data = Convert.FromBase64String(base64);
            using (var ms = new MemoryStream(data))
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // ms解放後も使用できるようキャッシュする
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, so threads other than the one that created
                // it can use it.
                bitmapImage.Freeze();
                bitmapSource = bitmapImage;
            }

            return bitmapSource;
        }

        /// <summary>
        /// BitmapSourceから、作成したBitmapEncoderを取得します。
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static BitmapEncoder CreaateBitmapEncoder<T>(BitmapSource bitmapSource) where T : BitmapEncoder, new()
        {
            if (bitmapSource == null) { return null; }

            // T comes from the new() constraint, and exactly one frame is added: the given bitmap.
            T bitmapEncoder = new T();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            return bitmapEncoder;
        }

        /// <summary>
        /// BitmapEncoderをファイルパスに保存します。
        /// </summary>
        /// <param name="bitmapEncoder"></param>
        /// <param name="filePath"></param>
        public static void SaveImageFile(BitmapEncoder bitmapEncoder, string filePath)
        {
            // A null encoder does nothing. FileMode.Create overwrites an existing file, and I/O
            // exceptions reach the caller.
            if (bitmapEncoder == null) { return; }

            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    bitmapEncoder.Save(fs);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #region 線の描画位置
        /// <summary>
        /// 風量から線のX座標比率を取得します。
        /// </summary>
        /// <param name="designAirVolume">設計風量</param>
        /// <param name="airVolumeMin">X軸最小値</param>
        /// <param name="airVolumeMax">X最大値</param>
        /// <param name="markerRatioX1">線の開始位置X比率</param>
        /// <param name="markerRatioX2">線の終了位置X比率</param>
        /// <returns>線のX座標比率</returns>
        public static double GetDesignRatioX(decimal? designAirVolume,
                                                    decimal? airVolumeMin,
                                                    decimal? airVolumeMax,
                                                    double? markerRatioX1,
                                                    double? markerRatioX2)
        {
            // Maps the air volume linearly from the airVolumeMin to airVolumeMax range onto the
            // marker line from X1 to X2, with nulls read as 0, then clamps to 0 to 1. For example,
            // range 0 to 100 with X1 0.1 and X2 0.9 maps volume 50 to 0.1 + 0.8 times 0.5 = 0.5.
            // Volume 150 gives 1.3, which is clamped to 1.
            var lineWidthByAirVolume = (double)((airVolumeMax ?? 0) - (airVolumeMin ?? 0));
            if (lineWidthByAirVolume == 0)
            {
                // 0除算防止
                return markerRatioX1 ?? 0;
            }
            var ratioByAirVolume = (double)((decimal)(designAirVolume ?? 0) - (airVolumeMin ?? 0)) / lineWidthByAirVolume;
            var designRatioX = (markerRatioX1 ?? 0) + ((markerRatioX2 ?? 0) - (markerRatioX1 ?? 0)) * ratioByAirVolume;
            if (designRatioX < 0)
            {
                designRatioX = 0;
            }
            else if (designRatioX > 1)
            {
                designRatioX = 1;
            }
            return designRatioX;
        }

        /// <summary>
        /// 静圧から線のY座標比率を取得します。
        /// </summary>
        /// <param name="designStaticPressure">設定静圧</param>
        /// <param name="staticPressureMin">Y軸最小値</param>
        /// <param name="staticPressureMax">Y軸最大値</param>
        /// <param name="markerRatioY1">線の開始位置Y比率</param>
        /// <param name="markerRatioY2">線の終了位置Y比率</param>
        /// <returns>線のY座標比率</returns>
        public static double GetDesignRatioY(decimal? designStaticPressure,
                                                    decimal? staticPressureMin,
                                                    decimal? staticPressureMax,
                                                    double? markerRatioY1,
                                                    double? markerRatioY2)
        {
            // Applies the same interpolation, clamping and zero-width rule to static pressure
            // between markerRatioY1 and markerRatioY2.
            var lineWidthByAirVolume = (double)((staticPressureMax ?? 0) - (staticPressureMin ?? 0));
            if (lineWidthByAirVolume == 0)
            {
                // 0除算防止
                return markerRatioY1 ?? 0;
            }
            var ratioByAirVolume = (double)((decimal)(designStaticPressure ?? 0) - (staticPressureMin ?? 0)) / lineWidthByAirVolume;
            var designRatioY = (markerRatioY1 ?? 0) + ((markerRatioY2 ?? 0) - (markerRatioY1 ?? 0)) * ratioByAirVolume;
            if (designRatioY < 0)
            {
                designRatioY = 0;
            }
            else if (designRatioY > 1)
            {
                designRatioY = 1;
            }
            return designRatioY;
        }

        /// <summary>
        /// 設計点の描画x座標を取得します。
        /// </summary>
        /// <param name="ratio">座標比率</param>
        /// <param name="areaWidth">グラフのサイズ</param>
        /// <returns></returns>
        public static double GetDrawX(double ratio, double areaWidth)
        {
            // A ratio of 0.5 across a width of 400 gives 200.
            return ratio * areaWidth;
        }

        /// <summary>
        /// 設計点の描画y座標を取得します。
        /// </summary>
        /// <param name="ratio">座標比率</param>
        /// <param name="areaHeight">グラフのサイズ</param>
        /// <returns></returns>
        public static double GetDrawY(double ratio, double areaHeight)
        {
            // 原点(0,0)が左上なので、上下反転させる
            return (1 - ratio) * areaHeight;
        }
        #endregion
    }
}
