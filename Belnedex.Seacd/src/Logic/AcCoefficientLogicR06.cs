/*
 * Computes air-conditioner correction coefficients and capacity ratios by linear interpolation
 * over six tables read from an embedded Excel workbook. InitData must run before any Calc method,
 * because it fills the static arrays those methods read. Each public Calc method picks a table and
 * a graph kind. A GetAdjacentCoordinate overload then finds the two table points around the input,
 * and CalcCorrectionValue evaluates the line through them and divides by 100. The result is
 * rounded last: temperature factors to two places, and capacity ratios to three places, clamped to
 * 0 through 1.
 */
using C1.WPF.Excel;
using Belnedex.Seacd.Model;
using System;

using System.IO;
using System.IO.Compression;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// エアコンの計算で使用する係数計算
    /// </summary>
    public class AcCoefficientLogicR06 : IAcCoefficientLogic
    {
        /// <summary> 埋め込みリソースの名称 </summary>
        const string embeddedResourceName = ".Resource.Excel.AcCoefficientR06.xlsx";

        /// <summary> 冷房外気温のグラフデータ </summary>
        static TemperatureCorrectionCoefficient[] outdoorTempCoolingItems;

        /// <summary> 暖房外気温のグラフデータ </summary>
        static TemperatureHeatingCorrectionCoefficient[] outdoorTempHeatingItems;

        /// <summary> 冷房内気温のグラフデータ </summary>
        static TemperatureCorrectionCoefficient[] indoorTempCoolingItems;

        /// <summary> 暖房内気温のグラフデータ </summary>
        static TemperatureCorrectionCoefficient[] indoorTempHeatingItems;

        /// <summary> 冷房能力比のグラフデータ </summary>
        static CapacityChangeRate[] capacityCoolingItems;

        /// <summary> 暖房能力比のグラフデータ </summary>
        static CapacityChangeRate[] capacityHeatingItems;

        /// <summary>
        /// True only for 令和06年版; every other edition value gives false.
        /// </summary>
        public bool IsValid(ModelConstants.StabroNumbers stabroNumber)
        {
            return stabroNumber == ModelConstants.StabroNumbers.令和06年版;
        }

        /// <summary> 冷房能力比を算出 </summary>
        /// <returns> 能力比 </returns>
        public decimal? CalcCoolingCapacityChangeRate(decimal? distance, decimal? height)
        {
            // Cooling and heating share CalcCapacityCahgeRate and differ only in the table they
            // pass. The result is null unless distance is non-negative and height lies from
            // -distance to distance.
            return CalcCapacityCahgeRate(distance, height, capacityCoolingItems);
        }

        /// <summary> 暖房能力比を算出 </summary>
        /// <returns> 能力比 </returns>
        public decimal? CalcHeatingCapacityChangeRate(decimal? distance, decimal? height)
        {
            return CalcCapacityCahgeRate(distance, height, capacityHeatingItems);
        }


        /// <summary> 冷房外気温補正係数を算出 </summary>
        /// <returns> 外気温補正係数 </returns>
        public decimal? CalcOutdoorTempCooling(decimal? db, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(db, isGHPCalc, outdoorTempCoolingItems);
        }

        /// <summary> 暖房外気温補正係数を算出 </summary>
        /// <returns> 外気温補正係数 </returns>
        public decimal? CalcOutdoorTempHeating(decimal? wb, decimal? rh, bool isGHPCalc)
        {
            var result = (decimal?)null;
            // isGHPCalc true reads the GHP column; false reads the EHP columns.
            var graphKind = (isGHPCalc) ? AcCoefficientLogic.GraphKind.GHP : AcCoefficientLogic.GraphKind.EHP;

            // This overload also takes rh, which decides how each bracketing row's EHP value comes
            // from its 50% and 80% columns; the GHP path ignores rh.
            var points = GetAdjacentCoordinate(wb, rh, outdoorTempHeatingItems, graphKind);
            result = CalcCorrectionValue(wb, points);

            // Rounded to two places after the divide by 100, so an interpolated table value of 92
            // comes out as 0.92.
            result = MathUtilities.Round(result, 2);
            return result;
        }

        /// <summary> 冷房内気温補正係数を算出 </summary>
        /// <returns> 内気温補正係数 </returns>
        public decimal? CalcIndoorTempCooling(decimal? wb, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(wb, isGHPCalc, indoorTempCoolingItems);
        }

        /// <summary> 暖房内気温補正係数を算出 </summary>
        /// <returns> 内気温補正係数 </returns>
        public decimal? CalcIndoorTempHeating(decimal? db, bool isGHPCalc)
        {
            return CalcTemperatureCorrectionFactor(db, isGHPCalc, indoorTempHeatingItems);
        }

        /// <summary> 内部データの読み込み </summary>
        public static void InitData()
        {
            // The null check on the first table guards all six, since they are filled in the same
            // block. Once loaded, later calls do nothing and the tables are never reloaded.
            if (outdoorTempCoolingItems == null)
            {
                // The sheets are read by fixed index, so the workbook must keep the six tables at
                // sheet indices 0 to 5 in the order below.
                Stream stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);

                C1XLBook excelbook = new C1XLBook();
                excelbook.Load(stream);

                // 冷房外気温
                outdoorTempCoolingItems = GetTemperatureCorrectinFactorArray(excelbook.Sheets[0]);

                // 暖房外気温
                outdoorTempHeatingItems = GetTemperatureHeatingCorrectinFactorArray(excelbook.Sheets[1]);

                // 冷房内気温
                indoorTempCoolingItems = GetTemperatureCorrectinFactorArray(excelbook.Sheets[2]);

                // 暖房内気温
                indoorTempHeatingItems = GetTemperatureCorrectinFactorArray(excelbook.Sheets[3]);

                // 冷房能力比
                capacityCoolingItems = GetCapacityChangeRate(excelbook.Sheets[4]);

                // 暖房能力比
                capacityHeatingItems = GetCapacityChangeRate(excelbook.Sheets[5]);
            }
        }

        #region private methods

        /// <summary> ExcelBookのデータを変換する </summary>
        static decimal?[][] GetApplianceCapacityData(XLSheet sheet)
        {
            // maxRowCount is the number of leading sheet rows skipped, so data starts at row index
            // 2. For example, a sheet with 12 rows gives 10 data rows, read from indices 2 to 11.
            int maxRowCount = 2;
            var dataArray = new decimal?[sheet.Rows.Count - maxRowCount][];
            for (int rowIndex = 0; rowIndex < dataArray.Length; rowIndex++)
            {
                dataArray[rowIndex] = ToDecimalValues(sheet, rowIndex + maxRowCount);
            }
            return dataArray;
        }

        /// <summary> XLSheetのCellの値を型変換して配列として返す </summary>
        static decimal?[] ToDecimalValues(XLSheet sheet, int row)
        {
            // Each row array is as wide as the sheet's column count. Empty cells stay null, and a
            // non-numeric cell makes Convert.ToDecimal throw.
            var dataArray = new decimal?[sheet.Columns.Count];
            for (int colIndex = 0; colIndex < sheet.Columns.Count; colIndex++)
            {
                var cellValue = sheet[row, colIndex].Value;
                if (cellValue != null)
                {
                    dataArray[colIndex] = Convert.ToDecimal(cellValue);
                }
            }
            return dataArray;
        }

        /// <summary>
        /// 温度補正値を計算する。
        /// </summary>
        /// <param name="temperature"> 温度 </param>
        /// <param name="isGHPCalc"> GHPを計算するか </param>
        /// <param name="array"> 計算策定に使う配列データ </param>
        static decimal? CalcTemperatureCorrectionFactor(decimal? temperature, bool isGHPCalc, TemperatureCorrectionCoefficient[] array)
        {
            var result = (decimal?)null;
            var graphKind = (isGHPCalc) ? AcCoefficientLogic.GraphKind.GHP : AcCoefficientLogic.GraphKind.EHP;

            // Finds the two table rows around the temperature, interpolates between their
            // capacities, divides by 100 and rounds to two places.
            var points = GetAdjacentCoordinate(temperature, array, graphKind);
            result = CalcCorrectionValue(temperature, points);
            result = MathUtilities.Round(result, 2);
            return result;
        }

        /// <summary>
        /// 指定された値から、直線補間する座標を返す。
        /// </summary>
        /// <param name="temp"> X値（温度） </param>
        /// <param name="array"> 配列データ </param>
        /// <param name="graphKind"> 計算するグラフの種類 </param>
        /// <returns> 対象データの隣接する元データ。</returns>
        static PlanePoint[] GetAdjacentCoordinate(decimal? temp, TemperatureCorrectionCoefficient[] array, AcCoefficientLogic.GraphKind graphKind)
        {
            var points = new PlanePoint[2];
            points[0] = new PlanePoint();
            points[1] = new PlanePoint();

            var itemArray = new TemperatureCorrectionCoefficient[2];
            // Rows must be sorted by ascending Temperature. Below the first row or above the last,
            // both points come from that end row instead of a bracketing pair.
            if (temp < array[0].Temperature)
            {
                itemArray[0] = array[0];
                itemArray[1] = array[0];
            }
            else if (temp > array[array.Length - 1].Temperature)
            {
                itemArray[0] = array[array.Length - 1];
                itemArray[1] = array[array.Length - 1];
            }
            else
            {
                // Takes the first row whose Temperature is at or above temp, together with the row
                // before it. With temperatures 20, 25 and 30, temp 27 gives rows 25 and 30, and
                // temp 20 gives rows 20 and 25. A null temp fails every comparison, so both
                // itemArray entries stay null.
                for (int index = 1; index < array.Length; index++)
                {
                    if (temp <= array[index].Temperature)
                    {
                        itemArray[0] = array[index - 1];
                        itemArray[1] = array[index];
                        break;
                    }
                }
            }
            // The null-conditional reads cover that null case, leaving X and Y null instead of
            // throwing.
            points[0].X = itemArray[0]?.Temperature;
            points[1].X = itemArray[1]?.Temperature;
            // A graphKind matching neither case leaves both Y values null.
            switch (graphKind)
            {
                case AcCoefficientLogic.GraphKind.EHP:
                    points[0].Y = itemArray[0]?.EhpCapacity;
                    points[1].Y = itemArray[1]?.EhpCapacity;
                    break;

                case AcCoefficientLogic.GraphKind.GHP:
                    points[0].Y = itemArray[0]?.GhpCapacity;
                    points[1].Y = itemArray[1]?.GhpCapacity;
                    break;
            }
            return points;
        }

        /// <summary> 外気温の配列を返す </summary>
        static TemperatureCorrectionCoefficient[] GetTemperatureCorrectinFactorArray(XLSheet sheet)
        {
            // Sheet columns map in order to Temperature, EhpCapacity, GhpCapacity, EhpInput and
            // GhpComsumption. A sheet with fewer than five columns throws on the index.
            var doubleArrays = GetApplianceCapacityData(sheet);
            var result = new TemperatureCorrectionCoefficient[doubleArrays.Length];
            for (int index = 0; index < doubleArrays.Length; index++)
            {
                var item = new TemperatureCorrectionCoefficient()
                {
                    Temperature = doubleArrays[index][0],
                    EhpCapacity = doubleArrays[index][1],
                    GhpCapacity = doubleArrays[index][2],
                    EhpInput = doubleArrays[index][3],
                    GhpComsumption = doubleArrays[index][4]

                };
                result[index] = item;
            }
            return result;
        }

        /// <summary>
        /// 指定された値から、直線補間する座標を返す。
        /// </summary>
        /// <param name="temp"> X値（温度） </param>
        /// <param name="humidity"> Y値（湿度） </param>
        /// <param name="array"> 配列データ </param>
        /// <param name="graphKind"> 計算するグラフの種類 </param>
        /// <returns> 対象データの隣接する元データ。</returns>

        static PlanePoint[] GetAdjacentCoordinate(decimal? temp, decimal? humidity, TemperatureHeatingCorrectionCoefficient[] array, AcCoefficientLogic.GraphKind graphKind)
        {
            // row50 and row80 are the humidity levels of the EhpCapacity50 and EhpCapacity80
            // columns.
            int row50 = 50;
            int row80 = 80;
            var points = new PlanePoint[2];
            points[0] = new PlanePoint();
            points[1] = new PlanePoint();

            var itemArray = new TemperatureHeatingCorrectionCoefficient[2];
            // Bracketing works as in the single-value overload: the end row is repeated outside
            // the table, and a null temp leaves both rows null.
            if (temp < array[0].Temperature)
            {
                itemArray[0] = array[0];
                itemArray[1] = array[0];
            }
            else if (temp > array[array.Length - 1].Temperature)
            {
                itemArray[0] = array[array.Length - 1];
                itemArray[1] = array[array.Length - 1];
            }
            else
            {
                for (int index = 1; index < array.Length; index++)
                {
                    if (temp <= array[index].Temperature)
                    {
                        itemArray[0] = array[index - 1];
                        itemArray[1] = array[index];
                        break;
                    }
                }
            }
            points[0].X = itemArray[0]?.Temperature;
            points[1].X = itemArray[1]?.Temperature;
            switch (graphKind)
            {
                case AcCoefficientLogic.GraphKind.EHP:
                    // Below 50 the 50% column is used, and above 80 the 80% column. From 50 to 80
                    // inclusive, each row's Y comes from CalcLinearEquation with the humidity and
                    // that row's two column values. A null humidity also takes this path, because
                    // both comparisons are false.
                    if (humidity < row50)
                    {
                        points[0].Y = itemArray[0]?.EhpCapacity50;
                        points[1].Y = itemArray[1]?.EhpCapacity50;
                    }
                    else if (humidity > row80)
                    {
                        points[0].Y = itemArray[0]?.EhpCapacity80;
                        points[1].Y = itemArray[1]?.EhpCapacity80;
                    }
                    else
                    {
                        points[0].Y = AcCoefficientLogic.CalcLinearEquation(humidity, row50, row80, itemArray[0]?.EhpCapacity50, itemArray[0]?.EhpCapacity80);
                        points[1].Y = AcCoefficientLogic.CalcLinearEquation(humidity, row50, row80, itemArray[1]?.EhpCapacity50, itemArray[1]?.EhpCapacity80);
                    }
                    break;

                case AcCoefficientLogic.GraphKind.GHP:
                    // GHP has a single capacity column, so humidity plays no part.
                    points[0].Y = itemArray[0]?.GhpCapacity;
                    points[1].Y = itemArray[1]?.GhpCapacity;
                    break;
            }
            return points;
        }

        /// <summary> 暖房外気温の配列を返す </summary>
        static TemperatureHeatingCorrectionCoefficient[] GetTemperatureHeatingCorrectinFactorArray(XLSheet sheet)
        {
            // Heating columns map in order to Temperature, EhpCapacity50, EhpCapacity80,
            // GhpCapacity, EhpInput and GhpComsumption, so the sheet needs at least six columns.
            var doubleArrays = GetApplianceCapacityData(sheet);
            var result = new TemperatureHeatingCorrectionCoefficient[doubleArrays.Length];
            for (int index = 0; index < doubleArrays.Length; index++)
            {
                var item = new TemperatureHeatingCorrectionCoefficient()
                {
                    Temperature = doubleArrays[index][0],
                    EhpCapacity50 = doubleArrays[index][1],
                    EhpCapacity80 = doubleArrays[index][2],
                    GhpCapacity = doubleArrays[index][3],
                    EhpInput = doubleArrays[index][4],
                    GhpComsumption = doubleArrays[index][5]
                };
                result[index] = item;
            }
            return result;
        }

        /// <summary> 能力比を算出 </summary>
        /// <returns> 能力比 </returns>
        static decimal? CalcCapacityCahgeRate(decimal? distance, decimal? height, CapacityChangeRate[] array)
        {
            // Both checks together require the absolute height to be at most the distance. For
            // example, distance 30 with height -10 or 30 is computed, while height 40 returns
            // null. A negative distance returns null, and so does a null distance or height, since
            // the lifted comparisons are false.
            int max = 1;
            var result = (decimal?)null;
            if (distance >= 0)
            {
                if (-distance <= height && distance >= height)
                {
                    var points = GetAdjacentCoordinate(distance, height, array);
                    result = CalcCorrectionValue(distance, points);
                    // Rounded to three places, then held within 0 to max (1), so 1.02 becomes 1
                    // and -0.05 becomes 0.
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
            }

            return result;
        }
        static PlanePoint[] GetAdjacentCoordinate(decimal? distance, decimal? height, CapacityChangeRate[] array)
        {
            // Each table row defines a line from (HeightMin, PipeLengthMin) to (HeightMax,
            // PipeLengthMax). Evaluating that line at height gives the row's distance threshold in
            // yArray, and ChangeRate is the Y paired with it. The bracketing below needs yArray
            // ascending and at least two rows.
            var yArray = new decimal?[array.Length];
            var points = new PlanePoint[2];
            points[0] = new PlanePoint();
            points[1] = new PlanePoint();
            for (int i = 0; i < yArray.Length; i++)
            {
                // points serves here only to pass each row's two line ends to CalcLinearEquation;
                // the selection below overwrites these values.
                points[0].X = array[i].HeightMin;
                points[0].Y = array[i].PipeLengthMin;
                points[1].X = array[i].HeightMax;
                points[1].Y = array[i].PipeLengthMax;

                yArray[i] = AcCoefficientLogic.CalcLinearEquation(height, points[0], points[1]);
            }

            // Outside the thresholds, the pair is the first two or last two rows rather than one
            // repeated row, so CalcCorrectionValue works on the end segment. The 0 to 1 clamp in
            // CalcCapacityCahgeRate then bounds the result.
            if (distance < yArray[0])
            {
                points[0].X = yArray[0];
                points[0].Y = array[0].ChangeRate;
                points[1].X = yArray[1];
                points[1].Y = array[1].ChangeRate;
            }
            else if (distance > yArray[yArray.Length - 1])
            {
                points[0].X = yArray[yArray.Length - 2];
                points[0].Y = array[yArray.Length - 2].ChangeRate;
                points[1].X = yArray[yArray.Length - 1];
                points[1].Y = array[yArray.Length - 1].ChangeRate;
            }
            else
            {
                // The loop starts at index 1, so index - 1 stays in range.
                for (int index = 1; index < yArray.Length; index++)
                {
                    // With thresholds 10, 20 and 30, distance 25 selects rows 1 and 2, and
                    // distance 10 selects rows 0 and 1.
                    if (distance <= yArray[index])
                    {
                        points[0].X = yArray[index - 1];
                        points[0].Y = array[index - 1].ChangeRate;
                        points[1].X = yArray[index];
                        points[1].Y = array[index].ChangeRate;
                        break;
                    }
                }
            }

            return points;
        }

        static CapacityChangeRate[] GetCapacityChangeRate(XLSheet sheet)
        {
            // Sheet columns map in order to ChangeRate, PipeLengthMax, PipeLengthMin, HeightMax
            // and HeightMin, with each maximum before its minimum.
            var doubleArrays = GetApplianceCapacityData(sheet);
            var result = new CapacityChangeRate[doubleArrays.Length];
            for (int index = 0; index < doubleArrays.Length; index++)
            {
                var item = new CapacityChangeRate()
                {
                    ChangeRate = doubleArrays[index][0],
                    PipeLengthMax = doubleArrays[index][1],
                    PipeLengthMin = doubleArrays[index][2],
                    HeightMax = doubleArrays[index][3],
                    HeightMin = doubleArrays[index][4]

                };
                result[index] = item;
            }
            return result;
        }

        static decimal? CalcCorrectionValue(decimal? value, PlanePoint[] point)
        {
            int percentage = 100;
            var result = (decimal?)null;
            // Evaluates the line through the two points at value and divides by 100. A null from
            // CalcLinearEquation stays null through the division.
            decimal? correctionValue = AcCoefficientLogic.CalcLinearEquation(value, point[0], point[1]);
            result = correctionValue / percentage;
            return result;
        }

        #endregion private methods

        #region inner class

        /// <summary> 外気温・内気温補正 </summary>
        class TemperatureCorrectionCoefficient
        {
            /// <summary> dB,WB </summary>
            public decimal? Temperature { get; set; }

            /// <summary> EHP能力 </summary>
            public decimal? EhpCapacity { get; set; }

            /// <summary> GHP能力 </summary>
            public decimal? GhpCapacity { get; set; }

            /// <summary> EHP入力 </summary>
            public decimal? EhpInput { get; set; }

            /// <summary> GHP燃料消費量 </summary>
            public decimal? GhpComsumption { get; set; }
        }

        /// <summary> 外気温暖房補正 </summary>
        class TemperatureHeatingCorrectionCoefficient : TemperatureCorrectionCoefficient
        {
            /// <summary> EHP能力 湿度50% </summary>
            public decimal? EhpCapacity50 { get; set; }

            /// <summary> EHP能力 湿度80% </summary>
            public decimal? EhpCapacity80 { get; set; }
        }

        /// <summary> 能力比 </summary>
        class CapacityChangeRate
        {
            /// <summary>
            /// ChangeRate is the ratio at this row's threshold. The pipe length and height bounds
            /// define the line that GetAdjacentCoordinate evaluates at the given height to get that
            /// threshold.
            /// </summary>
            public decimal? ChangeRate { get; set; }
            public decimal? PipeLengthMax { get; set; }
            public decimal? PipeLengthMin { get; set; }
            public decimal? HeightMax { get; set; }
            public decimal? HeightMin { get; set; }
        }
        #endregion inner class
    }
}
