/*
 * Computes capacity correction coefficients from tables stored in an embedded Excel workbook.
 * InitData loads six sheets into static arrays once, and every Calc method reads those arrays, so
 * InitData must run before any lookup. Temperature corrections find the two table rows that
 * bracket the temperature and interpolate between them with AcCoefficientLogic.CalcLinearEquation.
 * They then divide by 100 and round to two places. Refrigerant-pipe corrections first turn each
 * row's length range into a single length for the given height. They then interpolate the change
 * rate against pipe distance, round to three places and clamp the result to 0..1.
 */
using System;
using System.IO;
using Belnedex.Seacd.Model;
using C1.WPF.Excel;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// 空調機係数Logic令和03年版
    /// </summary>
    public class AcCoefficientLogicR03 : IAcCoefficientLogic
    {
        #region メンバ変数

        private const string embeddedResourceName = @".Resource.Excel.AcCoefficientR03.xlsx";
        /// <summary>
        /// These arrays are static, so every instance shares them. They stay null until InitData
        /// fills them.
        /// </summary>
        private static TemperatureCorrectionCoefficient[] outdoorTempCoolingItems;
        private static TemperatureHeatingCorrectionCoefficient[] outdoorTempHeatingItems;
        private static TemperatureCorrectionCoefficient[] indoorTempCoolingItems;
        private static TemperatureCorrectionCoefficient[] indoorTempHeatingItems;
        private static CapacityChangeRate[] capacityCoolingItems;
        private static CapacityChangeRate[] capacityHeatingItems;

        #endregion メンバー変数

        #region パブリックメソッド

        /// <summary>
        /// 令和3年版(R03)用なのかどうか
        /// </summary>
        /// <param name="stabroNumber"></param>
        /// <returns></returns>
        public bool IsValid(ModelConstants.StabroNumbers stabroNumber)
        {
            return stabroNumber == ModelConstants.StabroNumbers.令和03年版;
        }

        /// <summary>
        /// 冷房能力冷媒管長さ補正係数
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public decimal? CalcCoolingCapacityChangeRate(decimal? distance, decimal? height)
        {
            return CalcCapacityCahgeRate(distance, height, capacityCoolingItems);
        }

        /// <summary>
        /// 暖房能力冷媒管長さ補正係数
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public decimal? CalcHeatingCapacityChangeRate(decimal? distance, decimal? height)
        {
            return CalcCapacityCahgeRate(distance, height, capacityHeatingItems);
        }

        /// <summary>
        /// 外気温度による冷房能力補正
        /// </summary>
        /// <param name="db"></param>
        /// <param name="isGHPCalc"></param>
        /// <returns></returns>
        public decimal? CalcOutdoorTempCooling(decimal? db, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(db, isGHPCalc, outdoorTempCoolingItems);
        }

        /// <summary>
        /// 外気温度による暖房能力補正
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="rh"></param>
        /// <param name="isGHPCalc"></param>
        /// <returns></returns>
        public decimal? CalcOutdoorTempHeating(decimal? wb, decimal? rh, bool isGHPCalc)
        {
            decimal? result = null;
            // GHP uses a single capacity column. EHP blends two humidity columns by the relative
            // humidity rh.
            var graphKind = isGHPCalc ? AcCoefficientLogic.GraphKind.GHP : AcCoefficientLogic.GraphKind.EHP;
            var coordinates = GetAdjacentCoordinate(wb, rh, outdoorTempHeatingItems, graphKind);
            result = CalcCorrectionValue(wb, coordinates);
            // The rounding matches the other temperature corrections. For example, an interpolated
            // 97.456 becomes 0.97456 after division and 0.97 after rounding.
            result = MathUtilities.Round(result, 2);
            return result;
        }

        /// <summary>
        /// 室内温度による冷房能力補正
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="isGHPCalc"></param>
        /// <returns></returns>
        public decimal? CalcIndoorTempCooling(decimal? wb, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(wb, isGHPCalc, indoorTempCoolingItems);
        }

        /// <summary>
        /// 室内温度による暖房能力補正
        /// </summary>
        /// <param name="db"></param>
        /// <param name="isGHPCalc"></param>
        /// <returns></returns>
        public decimal? CalcIndoorTempHeating(decimal? db, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(db, isGHPCalc, indoorTempHeatingItems);
        }

        /// <summary>
        /// 本エンティティで使用するデータを初期化する。
        /// </summary>
        public static void InitData()
        {
            // Only the first array is checked, so the workbook is loaded once. Later calls do
            // nothing, even if another array were somehow unset.
            if (outdoorTempCoolingItems == null)
            {
                Stream stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
                C1XLBook book = new C1XLBook();
                book.Load(stream);

                // Sheets are read by position. The workbook order must be: outdoor cooling,
                // outdoor heating, indoor cooling, indoor heating, pipe cooling, pipe heating.
                outdoorTempCoolingItems = GetTemperatureCorrectinFactorArray(book.Sheets[0]);
                // The outdoor heating sheet has a different column layout from the other three
                // temperature sheets, so it has its own parser.
                outdoorTempHeatingItems = GetTemperatureHeatingCorrectinFactorArray(book.Sheets[1]);
                indoorTempCoolingItems = GetTemperatureCorrectinFactorArray(book.Sheets[2]);
                indoorTempHeatingItems = GetTemperatureCorrectinFactorArray(book.Sheets[3]);
                capacityCoolingItems = GetCapacityChangeRate(book.Sheets[4]);
                capacityHeatingItems = GetCapacityChangeRate(book.Sheets[5]);
            }
        }

        #endregion パブリックメソッド

        #region 温度補正関連

        private static decimal?[][] GetApplianceCapacityData(XLSheet sheet)
        {
            // ヘッダが２行あるので２からデータ取得
            var headerRow = 2;
            // One entry per sheet row below the two header rows. A sheet with only the headers
            // yields an empty array. Any later lookup on an empty array would fail, because it
            // indexes array[0].
            decimal?[][] result = new decimal?[sheet.Rows.Count - headerRow][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToDecimalValues(sheet, i + headerRow);
            }

            return result;
        }

        private static decimal?[] ToDecimalValues(XLSheet sheet, int row)
        {
            // One value per sheet column, indexed by column position. Empty cells stay null. A
            // non-empty cell that Convert.ToDecimal cannot convert throws, which stops InitData.
            decimal?[] data = new decimal?[sheet.Columns.Count];
            for (int i = 0; i < sheet.Columns.Count; i++)
            {
                var obj = sheet[row, i].Value;
                if (obj != null)
                {
                    data[i] = Convert.ToDecimal(obj);
                }
            }

            return data;
        }

        /// <summary>
        /// 温度補正
        /// </summary>
        /// <param name="temperature"></param>
        /// <param name="isGHPCalc"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        private static decimal? CalcTemperatureCorrectionFactor(decimal? temperature, bool isGHPCalc, TemperatureCorrectionCoefficient[] array)
        {
            decimal? result = null;
            var graphKind = isGHPCalc ? AcCoefficientLogic.GraphKind.GHP : AcCoefficientLogic.GraphKind.EHP;
            // Rows must be sorted by ascending Temperature for the bracket search to work. A null
            // temperature matches no branch and leaves both points empty, so the result is null.
            var coordinates = GetAdjacentCoordinate(temperature, array, graphKind);
            result = CalcCorrectionValue(temperature, coordinates);
            result = MathUtilities.Round(result, 2);
            return result;
        }

        private static PlanePoint[] GetAdjacentCoordinate(decimal? temp, TemperatureCorrectionCoefficient[] array, AcCoefficientLogic.GraphKind graphKind)
        {
            //表からデータの２次元平面を作成する
            PlanePoint[] result = new PlanePoint[2];
            result[0] = new PlanePoint();
            result[1] = new PlanePoint();
            TemperatureCorrectionCoefficient[] dataArray = new TemperatureCorrectionCoefficient[2];
            // Below the first row, or above the last, both points are the same end row.
            // CalcLinearEquation then returns that row's value, so out-of-range temperatures are
            // held at the table edge rather than extrapolated.
            if (temp < array[0].Temperature)
            {
                dataArray[0] = array[0];
                dataArray[1] = array[0];
            }
            else if (temp > array[array.Length - 1].Temperature)
            {
                dataArray[0] = array[array.Length - 1];
                dataArray[1] = array[array.Length - 1];
            }
            else
            {
                for (int i = 1; i < array.Length; i++)
                {
                    // This picks the first row whose Temperature is at or above temp, paired with
                    // the row before it. A temperature exactly equal to the first row's pairs rows
                    // 0 and 1 and returns row 0's value.
                    if (temp <= array[i].Temperature)
                    {
                        dataArray[0] = array[i - 1];
                        dataArray[1] = array[i];
                        break;
                    }
                }
            }

            result[0].X = dataArray[0]?.Temperature;
            result[1].X = dataArray[1]?.Temperature;

            // X is the temperature and Y is the capacity column for the chosen graph kind. For
            // example, rows (20, 100) and (25, 95) at temperature 22 interpolate to 98.
            // CalcCorrectionValue then turns that into 0.98.
            switch (graphKind)
            {
                case AcCoefficientLogic.GraphKind.EHP:
                    result[0].Y = dataArray[0]?.EhpCapacity;
                    result[1].Y = dataArray[1]?.EhpCapacity;
                    break;
                case AcCoefficientLogic.GraphKind.GHP:
                    result[0].Y = dataArray[0]?.GhpCapacity;
                    result[1].Y = dataArray[1]?.GhpCapacity;
                    break;
            }

            return result;
        }

        private static TemperatureCorrectionCoefficient[] GetTemperatureCorrectinFactorArray(XLSheet sheet)
        {
            decimal?[][] data = GetApplianceCapacityData(sheet);
            TemperatureCorrectionCoefficient[] result = new TemperatureCorrectionCoefficient[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                TemperatureCorrectionCoefficient obj = new TemperatureCorrectionCoefficient();
                // Column order for these sheets: temperature, EHP capacity, GHP capacity, EHP
                // input, GHP consumption. Each data row must have at least five columns.
                obj.Temperature = data[i][0];
                obj.EhpCapacity = data[i][1];
                obj.GhpCapacity = data[i][2];
                obj.EhpInput = data[i][3];
                obj.GhpComsumption = data[i][4];
                result[i] = obj;
            }

            return result;
        }

        private static PlanePoint[] GetAdjacentCoordinate(decimal? temp, decimal? humidity, TemperatureHeatingCorrectionCoefficient[] array, AcCoefficientLogic.GraphKind graphKind)
        {
            // These match the EhpCapacity50 and EhpCapacity80 columns. Humidity below 50 uses the
            // first column, above 80 uses the second, and values in between are blended.
            int range = 50;
            int range2 = 80;
            //表からデータの２次元平面を作成する
            PlanePoint[] result = new PlanePoint[2];
            result[0] = new PlanePoint();
            result[1] = new PlanePoint();
            TemperatureHeatingCorrectionCoefficient[] dataArray = new TemperatureHeatingCorrectionCoefficient[2];
            // The temperature bracketing is the same as in the single-column overload: clamp to
            // the end rows, otherwise the first row at or above temp together with its
            // predecessor.
            if (temp < array[0].Temperature)
            {
                dataArray[0] = array[0];
                dataArray[1] = array[0];
            }
            else if (temp > array[array.Length - 1].Temperature)
            {
                dataArray[0] = array[array.Length - 1];
                dataArray[1] = array[array.Length - 1];
            }
            else
            {
                for (int i = 1; i < array.Length; i++)
                {
                    if (temp <= array[i].Temperature)
                    {
                        dataArray[0] = array[i - 1];
                        dataArray[1] = array[i];
                        break;
                    }
                }
            }

            result[0].X = dataArray[0]?.Temperature;
            result[1].X = dataArray[1]?.Temperature;
            switch (graphKind)
            {
                case AcCoefficientLogic.GraphKind.EHP:
                    if (humidity < range)
                    {
                        result[0].Y = dataArray[0]?.EhpCapacity50;
                        result[1].Y = dataArray[1]?.EhpCapacity50;
                    }
                    else if (humidity > range2)
                    {
                        result[0].Y = dataArray[0]?.EhpCapacity80;
                        result[1].Y = dataArray[1]?.EhpCapacity80;
                    }
                    else
                    {
                        // Each bracketing row is first interpolated across humidity. For example,
                        // rh 65 with 90 in the 50 column and 96 in the 80 column gives 93. The
                        // caller then interpolates across temperature. A null humidity falls into
                        // this branch and makes both Y values null.
                        result[0].Y = AcCoefficientLogic.CalcLinearEquation(humidity, range, range2, dataArray[0]?.EhpCapacity50, dataArray[0]?.EhpCapacity80);
                        result[1].Y = AcCoefficientLogic.CalcLinearEquation(humidity, range, range2, dataArray[1]?.EhpCapacity50, dataArray[1]?.EhpCapacity80);
                    }
                    break;
                case AcCoefficientLogic.GraphKind.GHP:
                    // GHP ignores humidity and uses its single capacity column.
                    result[0].Y = dataArray[0]?.GhpCapacity;
                    result[1].Y = dataArray[1]?.GhpCapacity;
                    break;
            }

            return result;
        }

        private static TemperatureHeatingCorrectionCoefficient[] GetTemperatureHeatingCorrectinFactorArray(XLSheet sheet)
        {
            decimal?[][] data = GetApplianceCapacityData(sheet);
            TemperatureHeatingCorrectionCoefficient[] result = new TemperatureHeatingCorrectionCoefficient[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                TemperatureHeatingCorrectionCoefficient obj = new TemperatureHeatingCorrectionCoefficient();
                // Heating sheet column order: temperature, EHP capacity at 50, EHP capacity at 80,
                // GHP capacity, EHP input, GHP consumption.
                obj.Temperature = data[i][0];
                obj.EhpCapacity50 = data[i][1];
                obj.EhpCapacity80 = data[i][2];
                obj.GhpCapacity = data[i][3];
                obj.EhpInput = data[i][4];
                obj.GhpComsumption = data[i][5];
                result[i] = obj;
            }

            return result;
        }

        private class TemperatureCorrectionCoefficient
        {
            public decimal? Temperature { get; set; }
            public decimal? EhpCapacity { get; set; }
            public decimal? GhpCapacity { get; set; }
            public decimal? EhpInput { get; set; }
            public decimal? GhpComsumption { get; set; }
        }

        /// <summary>
        /// Inherits Temperature, GhpCapacity and the input columns. The base EhpCapacity is not
        /// filled for heating rows, which use the two humidity columns instead.
        /// </summary>
        private class TemperatureHeatingCorrectionCoefficient : TemperatureCorrectionCoefficient
        {
            public decimal? EhpCapacity50 { get; set; }
            public decimal? EhpCapacity80 { get; set; }
        }

        #endregion 温度補正関連

        #region 冷媒管補正関連

        private static decimal? CalcCapacityCahgeRate(decimal? distance, decimal? height, CapacityChangeRate[] array)
        {
            int max = 1;
            decimal? result = null;
            // This requires a non-negative distance and a height within plus or minus distance.
            // For example, distance 30 with height 10 or -10 is accepted, but height 40 is not.
            // Any rejected or null input returns null without touching the table.
            if (distance >= 0 && (-distance <= height && distance >= height))
            {
                result = CalcCorrectionValue(distance, GetAdjacentCoordinate(distance, height, array));
                // The bracket lookup can extrapolate beyond the first and last rows. Rounding to
                // three places and then clamping keeps the coefficient within 0..1.
                result = MathUtilities.Round(result, 3);
                if (result > max)
                {
                    result = max;
                }
                else if (result < 0)
                {
                    result = 0;
                }
            }

            return result;
        }

        private static PlanePoint[] GetAdjacentCoordinate(decimal? distance, decimal? height, CapacityChangeRate[] array)
        {
            // points[i] is the pipe length at which row i's ChangeRate applies for this height. It
            // is found by interpolating along the line from (HeightMin, PipeLengthMin) to
            // (HeightMax, PipeLengthMax).
            decimal?[] points = new decimal?[array.Length];
            PlanePoint[] result = new PlanePoint[2];
            result[0] = new PlanePoint();
            result[1] = new PlanePoint();
            for (int i = 0; i < points.Length; i++)
            {
                // result[0] and result[1] are reused here as scratch points for each row's line.
                // They are overwritten with the final bracket below.
                result[0].X = array[i].HeightMin;
                result[0].Y = array[i].PipeLengthMin;
                result[1].X = array[i].HeightMax;
                result[1].Y = array[i].PipeLengthMax;
                points[i] = AcCoefficientLogic.CalcLinearEquation(height, result[0], result[1]);
            }

            // Below the first length, or at or beyond the last, the two end rows are used. The
            // line through them is extended, so the table needs at least two rows. Distance is X
            // and ChangeRate is Y.
            if (distance < points[0])
            {
                result[0].X = points[0];
                result[0].Y = array[0].ChangeRate;
                result[1].X = points[1];
                result[1].Y = array[1].ChangeRate;
            }
            else if (distance >= points[points.Length - 1])
            {
                result[0].X = points[points.Length - 2];
                result[0].Y = array[points.Length - 2].ChangeRate;
                result[1].X = points[points.Length - 1];
                result[1].Y = array[points.Length - 1].ChangeRate;
            }
            else
            {
                // The loop starts at 0, but distance is already at least points[0] here, so i=0
                // never matches and i-1 stays valid. The points must ascend. For example, lengths
                // 0 and 50 with rates 100 and 90 give 95 at distance 25, which becomes 0.95.
                for (int i = 0; i < points.Length; i++)
                {
                    if (distance < points[i])
                    {
                        result[0].X = points[i - 1];
                        result[0].Y = array[i - 1].ChangeRate;
                        result[1].X = points[i];
                        result[1].Y = array[i].ChangeRate;
                        break;
                    }
                }
            }

            return result;
        }

        private static CapacityChangeRate[] GetCapacityChangeRate(XLSheet sheet)
        {
            decimal?[][] data = GetApplianceCapacityData(sheet);
            CapacityChangeRate[] result = new CapacityChangeRate[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                CapacityChangeRate obj = new CapacityChangeRate();
                // Pipe sheet column order: change rate, maximum length, minimum length, maximum
                // height, minimum height.
                obj.ChangeRate = data[i][0];
                obj.PipeLengthMax = data[i][1];
                obj.PipeLengthMin = data[i][2];
                obj.HeightMax = data[i][3];
                obj.HeightMin = data[i][4];
                result[i] = obj;
            }

            return result;
        }

        private class CapacityChangeRate
        {
            public decimal? ChangeRate { get; set; }
            public decimal? PipeLengthMax { get; set; }
            public decimal? PipeLengthMin { get; set; }
            public decimal? HeightMax { get; set; }
            public decimal? HeightMin { get; set; }
        }

        #endregion 冷媒管補正関連

        #region 共通

        private static decimal? CalcCorrectionValue(decimal? value, PlanePoint[] point)
        {
            int queryValue = 100;
            decimal? result = null;
            // A null value, or a null coordinate in either point, makes the result null. Otherwise
            // the interpolated table value is divided by 100, so 95 becomes 0.95.
            decimal? returnValue = AcCoefficientLogic.CalcLinearEquation(value, point[0], point[1]);
            result = returnValue / queryValue;
            return result;
        }

        #endregion 共通
    }
}
