/*
 * Computes correction factors by linear interpolation in six tables read from an embedded Excel
 * workbook: outdoor and indoor temperature corrections for cooling and heating, and capacity
 * change rates over pipe distance and height. InitData must run before any Calc method, because it
 * fills the static arrays that every instance shares and the lookups index them directly. Each
 * public Calc method picks the EHP or GHP column, a CalcConstData overload picks the two table
 * rows that bracket the input (or the first or last two rows outside the table), and CalcCapacity
 * interpolates between them and divides by 100. Capacity change rates are also held to the range 0
 * to 1.
 */
using C1.WPF.Excel;
using Belnedex.Seacd.Model;
using System;
using System.IO;

namespace Belnedex.Seacd.Logic
{
    public class AcCoefficientLogicH27 : IAcCoefficientLogic
    {
        /// <summary>
        /// Resource name that InitData hands to ResourceTools.GetEmbeddedResourceStream to open the
        /// workbook holding all six tables.
        /// </summary>
        const string embeddedResourceName = ".Resource.Excel.AcCoefficientH27.xlsx";
        #region 変数宣言
        /// <summary>
        /// 外気温度補正[冷房]
        /// </summary>
        static TemperatureCorrection[] outdoorTempCoolingItems;
        /// <summary>
        /// 外気温度補正[暖房]
        /// </summary>
        static HeatingTemperatureCorrection[] outdoorTempHeatingItems;
        /// <summary>
        /// 室内温度補正[冷房]
        /// </summary>
        static TemperatureCorrection[] indoorTempCoolingItems;
        /// <summary>
        /// 室内温度補正[暖房]
        /// </summary>
        static TemperatureCorrection[] indoorTempHeatingItems;
        /// <summary>
        /// 冷房能力変化率
        /// </summary>
        static CapacityChangeRate[] capacityCoolingItems;
        /// <summary>
        /// 暖房能力変化率
        /// </summary>
        static CapacityChangeRate[] capacityHeatingItems;
        #endregion

        #region インターフェース実装
        public bool IsValid(ModelConstants.StabroNumbers stabroNumber)
        {
            return stabroNumber == ModelConstants.StabroNumbers.平成27年版;
        }
        /// <summary>
        /// Returns the cooling capacity change rate as a fraction from 0 to 1 for a pipe distance
        /// and height, or null when either is null or the height's magnitude exceeds the distance.
        /// Example: if the capacity rows' limits at the given height come out as 7.5 and 17.5 with
        /// capacities 100 and 90, distance 12.5 interpolates to 95, so the result is 0.95.
        /// </summary>
        public decimal? CalcCoolingCapacityChangeRate(decimal? distance, decimal? height)
        {
            int MaxPercent = 100;
            decimal? returnValue = null;
            // The three tests together require distance >= |height|, so height may be negative
            // down to -distance; with a null argument every lifted comparison is false and null is
            // returned.
            if (distance >= 0 && -distance <= height && distance >= height)
            {
                var point = CalcConstData(distance, height, capacityCoolingItems);
                returnValue = CalcCapacity(distance, point);
                // MaxPercent / 100m is 1, so an extrapolated value above 1 is capped at 1 and a
                // negative one is raised to 0; a null result fails both tests and passes through
                // unchanged.
                if (returnValue > MaxPercent / 100m)
                {
                    returnValue = MaxPercent / 100m;
                }
                else if (returnValue < 0)
                {
                    returnValue = 0;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Heating counterpart of CalcCoolingCapacityChangeRate, with the same distance and height
        /// rule and the same 0 to 1 limit, but reading the heating capacity table.
        /// </summary>
        public decimal? CalcHeatingCapacityChangeRate(decimal? distance, decimal? height)
        {
            int MaxPercent = 100;
            decimal? returnValue = null;
            if (distance >= 0 && -distance <= height && distance >= height)
            {
                var point = CalcConstData(distance, height, capacityHeatingItems);
                returnValue = CalcCapacity(distance, point);
                if (returnValue > MaxPercent / 100m)
                {
                    returnValue = MaxPercent / 100m;
                }
                else if (returnValue < 0)
                {
                    returnValue = 0;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Dispatches on isGHPCalc to the GHP or EHP column of the outdoor cooling table, looked up
        /// by db.
        /// </summary>
        public decimal? CalcOutdoorTempCooling(decimal? db, bool isGHPCalc)
        {
            decimal? returnValue = null;
            if (isGHPCalc)
            {
                returnValue = CalcOutdoorTempCoolingGHP(db);
            }
            else
            {
                returnValue = CalcOutdoorTempCoolingEHP(db);
            }
            return returnValue;
        }

        /// <summary>
        /// For GHP only wb is used and rh is ignored; for EHP, rh also picks which of the four EHP
        /// heating columns is read.
        /// </summary>
        public decimal? CalcOutdoorTempHeating(decimal? wb, decimal? rh, bool isGHPCalc)
        {
            decimal? returnValue = null;
            if (isGHPCalc)
            {
                returnValue = CalcOutdoorTempHeatingGHP(wb);
            }
            else
            {
                returnValue = CalcOutdoorTempHeatingEHP(wb, rh);
            }
            return returnValue;
        }

        /// <summary>
        /// Indoor cooling correction looked up by wb, from the GHP or EHP column as isGHPCalc
        /// selects.
        /// </summary>
        public decimal? CalcIndoorTempCooling(decimal? wb, bool isGHPCalc)
        {
            decimal? returnValue = null;
            if (isGHPCalc)
            {
                returnValue = CalcIndoorTempCoolingGHP(wb);
            }
            else
            {
                returnValue = CalcIndoorTempCoolingEHP(wb);
            }
            return returnValue;
        }

        /// <summary>
        /// Indoor heating correction looked up by db, from the GHP or EHP column as isGHPCalc
        /// selects.
        /// </summary>
        public decimal? CalcIndoorTempHeating(decimal? db, bool isGHPCalc)
        {
            decimal? returnValue = null;
            if (isGHPCalc)
            {
                returnValue = CalcIndoorTempHeatingGHP(db);
            }
            else
            {
                returnValue = CalcIndoorTempHeatingEHP(db);
            }
            return returnValue;
        }

        #endregion

        #region パブリック メソッド
        /// <summary>
        /// Loads every table from the embedded workbook once; the null check on
        /// outdoorTempCoolingItems alone guards the load, so later calls do nothing. Sheets are
        /// read by name, and the outdoor cooling table goes through CorrectoutTempCoolingItems last
        /// so its blank cells are filled before any lookup reads it.
        /// </summary>
        public static void InitData()
        {
            if (outdoorTempCoolingItems == null)
            {
                Stream stream;
                stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
                C1XLBook book = new C1XLBook();
                book.Load(stream);

                // Outdoor heating rows carry extra EHP columns, hence the separate reader; the
                // other three temperature sheets share the five-column layout.
                outdoorTempCoolingItems = GetTemperatureCorrection(book.Sheets["図8-2"]);
                outdoorTempHeatingItems = GetHeatingTemperatureCorrection(book.Sheets["図8-3"]);
                indoorTempCoolingItems = GetTemperatureCorrection(book.Sheets["図8-4"]);
                indoorTempHeatingItems = GetTemperatureCorrection(book.Sheets["図8-5"]);
                capacityCoolingItems = GetCapacityChangeRate(book.Sheets["図8-6(a)"]);
                capacityHeatingItems = GetCapacityChangeRate(book.Sheets["図8-6(b)"]);

                outdoorTempCoolingItems = CorrectoutTempCoolingItems(outdoorTempCoolingItems);
            }
        }
        #endregion

        #region プライベート メソッド
        /// <summary>
        /// Reads every row after the two header rows as a decimal?[] spanning all sheet columns and
        /// returns them boxed in an object[]. A sheet with fewer than two rows gives a negative
        /// length, and the allocation throws.
        /// </summary>
        private static object[] GetApparatusCapacityData(XLSheet sheet)
        {
            int HeaderRowCount = 2;
            var items = new object[sheet.Rows.Count - HeaderRowCount];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = ToDecimalValues(sheet, i + HeaderRowCount);
            }
            return items;
        }
        private static decimal?[] ToDecimalValues(XLSheet sheet, int row)
        {
            decimal?[] decimalValues = new decimal?[sheet.Columns.Count];
            for (int i = 0; i < sheet.Columns.Count; i++)
            {
                decimalValues[i] = ToDecimalValue(sheet[row, i].Value);
            }
            return decimalValues;
        }
        /// <summary>
        /// Empty cells give null; any other value goes through Convert.ToDecimal, which throws if
        /// it cannot be converted.
        /// </summary>
        private static decimal? ToDecimalValue(object value)
        {
            decimal? decimalValue = null;
            if (value != null)
            {
                decimalValue = Convert.ToDecimal(value);
            }
            return decimalValue;
        }
        private static TemperatureCorrection[] GetTemperatureCorrection(XLSheet sheet)
        {
            var objArray = GetApparatusCapacityData(sheet);
            var array = new TemperatureCorrection[objArray.Length];
            for (int i = 0; i < objArray.Length; i++)
            {
                array[i] = CreateTemperatureCorrection(objArray[i]);
            }
            return array;
        }

        /// <summary>
        /// Maps columns 0 to 4 by position, so the sheet's column order must match this layout; a
        /// sheet with fewer than five columns makes the indexing throw.
        /// </summary>
        private static TemperatureCorrection CreateTemperatureCorrection(object array)
        {
            decimal?[] a = array as decimal?[];
            var temp = new TemperatureCorrection
            {
                Temperature = a[0],
                EhpCapacity = a[1],
                GhpCapacity = a[2],
                EhpInput = a[3],
                GhpComsumption = a[4]
            };
            return temp;
        }
        private static HeatingTemperatureCorrection[] GetHeatingTemperatureCorrection(XLSheet sheet)
        {
            var objArray = GetApparatusCapacityData(sheet);
            var array = new HeatingTemperatureCorrection[objArray.Length];
            for (int i = 0; i < objArray.Length; i++)
            {
                array[i] = CreateHeatingTemperatureCorrection(objArray[i]);
            }
            return array;
        }

        /// <summary>
        /// Same positional mapping over eight columns: Temperature, the four EHP capacity columns
        /// chosen later by humidity band, GhpCapacity, EhpInput and GhpComsumption. The inherited
        /// EhpCapacity is left null for these rows.
        /// </summary>
        private static HeatingTemperatureCorrection CreateHeatingTemperatureCorrection(object array)
        {
            decimal?[] a = array as decimal?[];
            var temp = new HeatingTemperatureCorrection
            {
                Temperature = a[0],
                EhpCapacity50 = a[1],
                EhpCapacity70 = a[2],
                EhpCapacity75 = a[3],
                EhpCapacity80 = a[4],
                GhpCapacity = a[5],
                EhpInput = a[6],
                GhpComsumption = a[7]
            };
            return temp;
        }

        private static CapacityChangeRate[] GetCapacityChangeRate(XLSheet sheet)
        {
            var objArray = GetApparatusCapacityData(sheet);
            var array = new CapacityChangeRate[objArray.Length];
            for (int i = 0; i < objArray.Length; i++)
            {
                array[i] = CreateCapacityChangeRate(objArray[i]);
            }
            return array;
        }

        /// <summary>
        /// Column 0 is Capacity; columns 1 to 4 are PipeLengthMax, PipeLengthMin, HeightMax and
        /// HeightMin in that order, so the sheet must list max before min.
        /// </summary>
        private static CapacityChangeRate CreateCapacityChangeRate(object array)
        {
            decimal?[] a = array as decimal?[];
            var temp = new CapacityChangeRate
            {
                Capacity = a[0],
                PipeLengthMax = a[1],
                PipeLengthMin = a[2],
                HeightMax = a[3],
                HeightMin = a[4]
            };
            return temp;
        }

        /// <summary>
        /// Walks the cooling rows from last to first and fills each null GhpCapacity, EhpInput or
        /// GhpComsumption by extending the straight line through the same column of the next two
        /// rows to this row's temperature. Going backwards lets a row filled here serve as a source
        /// for the rows before it. A blank can only be filled when two rows follow it, because
        /// array[j + 1] and array[j + 2] are read.
        /// </summary>
        private static TemperatureCorrection[] CorrectoutTempCoolingItems(TemperatureCorrection[] array)
        {
            decimal x;
            PlanePoint[] points = new PlanePoint[2] { new PlanePoint(), new PlanePoint() };
            for (int j = array.Length - 1; j >= 0; j--)
            {
                x = array[j].Temperature.GetValueOrDefault();
                if (array[j].GhpCapacity == null)
                {
                    points[0].X = array[j + 1].Temperature;
                    points[0].Y = array[j + 1].GhpCapacity;
                    points[1].X = array[j + 2].Temperature;
                    points[1].Y = array[j + 2].GhpCapacity;
                    // Example: rows j+1 and j+2 at temperatures 30 and 35 with values 90 and 80
                    // give slope -2.00, so at 25 the filled value is -2 × (25 - 30) + 90 = 100.0.
                    array[j].GhpCapacity = CalcLinearEquation(x, points[0], points[1]);
                }
                if (array[j].EhpInput == null)
                {
                    points[0].X = array[j + 1].Temperature;
                    points[0].Y = array[j + 1].EhpInput;
                    points[1].X = array[j + 2].Temperature;
                    points[1].Y = array[j + 2].EhpInput;
                    array[j].EhpInput = CalcLinearEquation(x, points[0], points[1]);
                }
                if (array[j].GhpComsumption == null)
                {
                    points[0].X = array[j + 1].Temperature;
                    points[0].Y = array[j + 1].GhpComsumption;
                    points[1].X = array[j + 2].Temperature;
                    points[1].Y = array[j + 2].GhpComsumption;
                    array[j].GhpComsumption = CalcLinearEquation(x, points[0], points[1]);
                }
            }
            return array;
        }

        /// <summary>
        /// Each private Calc helper follows the same two steps: pick the bracketing points for the
        /// chosen column from the table, then let CalcCapacity interpolate at the same input.
        /// </summary>
        private static decimal? CalcOutdoorTempCoolingEHP(decimal? db)
        {
            decimal? returnValue = null;
            var point = CalcConstData(db, AcCoefficientLogic.GraphKind.EHP, outdoorTempCoolingItems);
            returnValue = CalcCapacity(db, point);
            return returnValue;
        }
        private static decimal? CalcOutdoorTempCoolingGHP(decimal? db)
        {
            decimal? returnValue = null;
            var point = CalcConstData(db, AcCoefficientLogic.GraphKind.GHP, outdoorTempCoolingItems);
            returnValue = CalcCapacity(db, point);
            return returnValue;
        }

        /// <summary>
        /// Uses the humidity-aware overload, so h picks the EHP column band.
        /// </summary>
        private static decimal? CalcOutdoorTempHeatingEHP(decimal? wb, decimal? h)
        {
            decimal? returnValue = null;
            var point = CalcConstData(wb, h, AcCoefficientLogic.GraphKind.EHP, outdoorTempHeatingItems);
            returnValue = CalcCapacity(wb, point);
            return returnValue;
        }

        /// <summary>
        /// Passing the heating array where a TemperatureCorrection[] is expected (array covariance)
        /// binds the three-argument overload, so GHP heating reads GhpCapacity, loaded from column
        /// 5, and never looks at humidity.
        /// </summary>
        private static decimal? CalcOutdoorTempHeatingGHP(decimal? wb)
        {
            decimal? returnValue = null;
            var point = CalcConstData(wb, AcCoefficientLogic.GraphKind.GHP, outdoorTempHeatingItems);
            returnValue = CalcCapacity(wb, point);
            return returnValue;
        }

        private static decimal? CalcIndoorTempCoolingEHP(decimal? wb)
        {
            decimal? returnValue = null;
            var point = CalcConstData(wb, AcCoefficientLogic.GraphKind.EHP, indoorTempCoolingItems);
            returnValue = CalcCapacity(wb, point);
            return returnValue;
        }

        private static decimal? CalcIndoorTempCoolingGHP(decimal? wb)
        {
            decimal? returnValue = null;
            var point = CalcConstData(wb, AcCoefficientLogic.GraphKind.GHP, indoorTempCoolingItems);
            returnValue = CalcCapacity(wb, point);
            return returnValue;
        }

        private static decimal? CalcIndoorTempHeatingEHP(decimal? db)
        {
            decimal? returnValue = null;
            var point = CalcConstData(db, AcCoefficientLogic.GraphKind.EHP, indoorTempHeatingItems);
            returnValue = CalcCapacity(db, point);
            return returnValue;
        }

        private static decimal? CalcIndoorTempHeatingGHP(decimal? db)
        {
            decimal? returnValue = null;
            var point = CalcConstData(db, AcCoefficientLogic.GraphKind.GHP, indoorTempHeatingItems);
            returnValue = CalcCapacity(db, point);
            return returnValue;
        }

        /// <summary>
        /// Interpolates at value along the line through the two points, then divides by 100 and
        /// passes the result to MathUtilities.Round with 2, so a table value of 95.0 becomes 0.95.
        /// </summary>
        private static decimal? CalcCapacity(decimal? value, PlanePoint[] point)
        {
            int Max100percent = 100;
            decimal? returnValue = null;
            var result = CalcLinearEquation(value, point[0], point[1]);
            returnValue = MathUtilities.Round(result / Max100percent, 2);
            return returnValue;
        }

        /// <summary>
        /// Picks the two rows used for interpolation; the table must be sorted by ascending
        /// Temperature and hold at least two rows. Inputs at or below the first temperature, or at
        /// or above the last, reuse the end pair, so CalcLinearEquation extrapolates along the end
        /// segment. Example with temperatures 20, 25 and 30: 22 and 18 both get rows 20 and 25, 25
        /// gets rows 25 and 30, and 33 gets rows 25 and 30.
        /// </summary>
        private static PlanePoint[] CalcConstData(decimal? temp, AcCoefficientLogic.GraphKind graphKind, TemperatureCorrection[] array)
        {
            PlanePoint[] result = new PlanePoint[2] { new PlanePoint(), new PlanePoint() };
            decimal?[] tempx = new decimal?[2];
            decimal?[] tempEhpY = new decimal?[2];
            decimal?[] tempGhpY = new decimal?[2];

            // 最小値以下なら先頭から取る
            if (temp <= array[0].Temperature)
            {
                tempx[0] = array[0].Temperature;
                tempEhpY[0] = array[0].EhpCapacity;
                tempGhpY[0] = array[0].GhpCapacity;

                tempx[1] = array[1].Temperature;
                tempEhpY[1] = array[1].EhpCapacity;
                tempGhpY[1] = array[1].GhpCapacity;
            }
            // 最大値以上なら最後から取る
            else if (temp >= array[array.Length - 1].Temperature)
            {
                tempx[0] = array[array.Length - 2].Temperature;
                tempEhpY[0] = array[array.Length - 2].EhpCapacity;
                tempGhpY[0] = array[array.Length - 2].GhpCapacity;

                tempx[1] = array[array.Length - 1].Temperature;
                tempEhpY[1] = array[array.Length - 1].EhpCapacity;
                tempGhpY[1] = array[array.Length - 1].GhpCapacity;
            }
            // 範囲内なら該当区間から取る
            else
            {
                // Reaching this branch means temp is above array[0].Temperature, so the first
                // match has i >= 1 and i - 1 is valid. A null temp fails every comparison, so no
                // match occurs and the points keep null coordinates.
                for (int i = 0; i < array.Length; i++)
                {
                    if (temp < array[i].Temperature)
                    {
                        tempx[0] = array[i - 1].Temperature;
                        tempEhpY[0] = array[i - 1].EhpCapacity;
                        tempGhpY[0] = array[i - 1].GhpCapacity;

                        tempx[1] = array[i].Temperature;
                        tempEhpY[1] = array[i].EhpCapacity;
                        tempGhpY[1] = array[i].GhpCapacity;
                        break;
                    }
                }
            }
            result[0].X = tempx[0];
            result[1].X = tempx[1];

            // Both columns are collected above and only the one for graphKind is kept; any other
            // GraphKind value leaves Y null.
            if (graphKind == AcCoefficientLogic.GraphKind.EHP)
            {
                result[0].Y = tempEhpY[0];
                result[1].Y = tempEhpY[1];
            }
            else if (graphKind == AcCoefficientLogic.GraphKind.GHP)
            {
                result[0].Y = tempGhpY[0];
                result[1].Y = tempGhpY[1];
            }

            return result;
        }

        /// <summary>
        /// Row selection works as in the three-argument overload, except that all four EHP capacity
        /// columns are carried along so humidity can choose among them afterward.
        /// </summary>
        private static PlanePoint[] CalcConstData(decimal? temp, decimal? humidity, AcCoefficientLogic.GraphKind graphKind, HeatingTemperatureCorrection[] array)
        {
            int CEC70 = 70;
            int CEC75 = 75;
            int CEC80 = 80;
            int CEC100 = 100;

            PlanePoint[] result = new PlanePoint[2] { new PlanePoint(), new PlanePoint() };
            decimal?[] tempx = new decimal?[2];
            decimal?[,] tempEhpY = new decimal?[2, 4];
            decimal?[] tempGhpY = new decimal?[2];

            // 最小値以下なら先頭から取る
            if (temp <= array[0].Temperature)
            {
                tempx[0] = array[0].Temperature;
                tempEhpY[0, 0] = array[0].EhpCapacity50;
                tempEhpY[0, 1] = array[0].EhpCapacity70;
                tempEhpY[0, 2] = array[0].EhpCapacity75;
                tempEhpY[0, 3] = array[0].EhpCapacity80;
                tempGhpY[0] = array[0].GhpCapacity;

                tempx[1] = array[1].Temperature;
                tempEhpY[1, 0] = array[1].EhpCapacity50;
                tempEhpY[1, 1] = array[1].EhpCapacity70;
                tempEhpY[1, 2] = array[1].EhpCapacity75;
                tempEhpY[1, 3] = array[1].EhpCapacity80;
                tempGhpY[1] = array[1].GhpCapacity;
            }
            // 最大値以上なら最後から取る
            else if (temp >= array[array.Length - 1].Temperature)
            {
                tempx[0] = array[array.Length - 2].Temperature;
                tempEhpY[0, 0] = array[array.Length - 2].EhpCapacity50;
                tempEhpY[0, 1] = array[array.Length - 2].EhpCapacity70;
                tempEhpY[0, 2] = array[array.Length - 2].EhpCapacity75;
                tempEhpY[0, 3] = array[array.Length - 2].EhpCapacity80;
                tempGhpY[0] = array[array.Length - 2].GhpCapacity;

                tempx[1] = array[array.Length - 1].Temperature;
                tempEhpY[1, 0] = array[array.Length - 1].EhpCapacity50;
                tempEhpY[1, 1] = array[array.Length - 1].EhpCapacity70;
                tempEhpY[1, 2] = array[array.Length - 1].EhpCapacity75;
                tempEhpY[1, 3] = array[array.Length - 1].EhpCapacity80;
                tempGhpY[1] = array[array.Length - 1].GhpCapacity;
            }
            // 範囲内なら該当区間から取る
            else
            {
                for (int i = 0; i < array.Length; i++)
                {
                    if (temp < array[i].Temperature)
                    {
                        tempx[0] = array[i - 1].Temperature;
                        tempEhpY[0, 0] = array[i - 1].EhpCapacity50;
                        tempEhpY[0, 1] = array[i - 1].EhpCapacity70;
                        tempEhpY[0, 2] = array[i - 1].EhpCapacity75;
                        tempEhpY[0, 3] = array[i - 1].EhpCapacity80;
                        tempGhpY[0] = array[i - 1].GhpCapacity;

                        tempx[1] = array[i].Temperature;
                        tempEhpY[1, 0] = array[i].EhpCapacity50;
                        tempEhpY[1, 1] = array[i].EhpCapacity70;
                        tempEhpY[1, 2] = array[i].EhpCapacity75;
                        tempEhpY[1, 3] = array[i].EhpCapacity80;
                        tempGhpY[1] = array[i].GhpCapacity;
                        break;
                    }
                }
            }
            result[0].X = tempx[0];
            result[1].X = tempx[1];

            // humidity picks the column by band: below 70 reads EhpCapacity50, 70 up to 75 reads
            // EhpCapacity70, 75 up to 80 reads EhpCapacity75, and 80 to 100 inclusive reads
            // EhpCapacity80. Example: 72 reads EhpCapacity70. A humidity above 100, or null,
            // leaves both Y values null.
            if (graphKind == AcCoefficientLogic.GraphKind.EHP)
            {
                // 70未満
                if (humidity < CEC70)
                {
                    result[0].Y = tempEhpY[0, 0];
                    result[1].Y = tempEhpY[1, 0];
                }
                // 70以上
                else if (humidity < CEC75)
                {
                    result[0].Y = tempEhpY[0, 1];
                    result[1].Y = tempEhpY[1, 1];
                }
                // 75以上
                else if (humidity < CEC80)
                {
                    result[0].Y = tempEhpY[0, 2];
                    result[1].Y = tempEhpY[1, 2];                   
                }
                // 80以上
                else if (humidity >= CEC80 && humidity <= CEC100)
                {
                    result[0].Y = tempEhpY[0, 3];
                    result[1].Y = tempEhpY[1, 3];
                }
               
            }
            else if (graphKind == AcCoefficientLogic.GraphKind.GHP)
            {
                result[0].X = tempGhpY[0];
                result[1].X = tempGhpY[1];
            }

            return result;
        }

        /// <summary>
        /// Each capacity row defines a distance limit that varies linearly with height, from
        /// PipeLengthMin at HeightMin to PipeLengthMax at HeightMax, and the first loop evaluates
        /// that limit at the given height for every row. The rows then act as points (limit,
        /// Capacity), and the pair bracketing distance is returned, with the end pairs used outside
        /// the range. Limits must rise with row order for this search to find the right pair, and
        /// at least two rows are needed.
        /// </summary>
        private static PlanePoint[] CalcConstData(decimal? distance, decimal? height, CapacityChangeRate[] array)
        {
            decimal?[] heights = new decimal?[array.Length];
            PlanePoint[] points = new PlanePoint[2] { new PlanePoint(), new PlanePoint() };
            for (int i = 0; i < heights.Length; i++)
            {
                points[0].X = array[i].HeightMin;
                points[0].Y = array[i].PipeLengthMin;
                points[1].X = array[i].HeightMax;
                points[1].Y = array[i].PipeLengthMax;
                // Example: HeightMin 0, PipeLengthMin 5, HeightMax 10 and PipeLengthMax 10 give
                // slope 0.50, so height 5 yields a limit of 7.5. Here points is only scratch space
                // and is overwritten below.
                heights[i] = CalcLinearEquation(height, points[0], points[1]);
            }

            // 最小値以下なら先頭から取る
            if (distance < heights[0])
            {
                points[0].X = heights[0];
                points[0].Y = array[0].Capacity;
                points[1].X = heights[1];
                points[1].Y = array[1].Capacity;
            }
            // 最大値以上なら最後から取る
            else if (distance >= heights[heights.Length - 1])
            {
                points[0].X = heights[heights.Length - 2];
                points[0].Y = array[heights.Length - 2].Capacity;
                points[1].X = heights[heights.Length - 1];
                points[1].Y = array[heights.Length - 1].Capacity;
            }
            // 範囲内なら該当区間から取る
            else
            {
                // Every distance here is below the last limit, so the loop always finds a limit
                // greater than it and breaks with the bracketing pair.
                for (int i = 0; i < heights.Length; i++)
                {
                    if (distance < heights[i])
                    {
                        points[0].X = heights[i - 1];
                        points[0].Y = array[i - 1].Capacity;
                        points[1].X = heights[i];
                        points[1].Y = array[i].Capacity;
                        break;
                    }
                }
            }

            return points;
        }

        private static decimal? CalcLinearEquation(decimal? x, PlanePoint p1, PlanePoint p2)
        {
            return CalcLinearEquation(x, p1.X, p2.X, p1.Y, p2.Y);
        }

        /// <summary>
        /// Evaluates the straight line through (x1, y1) and (x2, y2) at x. The slope is passed
        /// through MathUtilities.Round with 2 before it is used, and the result with 1. Example:
        /// (0, 100) and (3, 90) give slope -10/3, rounded to -3.33, and x = 2 gives 93.34, rounded
        /// to 93.3. Equal x1 and x2 return y1 instead of dividing by zero; a null x, or exactly one
        /// null among x1 and x2, makes the arithmetic yield null before the final rounding.
        /// </summary>
        private static decimal? CalcLinearEquation(decimal? x, decimal? x1, decimal? x2, decimal? y1, decimal? y2)
        {
            decimal? returnValue = null;
            if (x1 != x2)
            {
                decimal? absoluteValue = (x2 - x1);
                var percentRatio = MathUtilities.Round((y2 - y1) / absoluteValue, 2);
                returnValue = percentRatio * (x - x1) + y1;
            }
            else
            {
                returnValue = y1;
            }
            returnValue = MathUtilities.Round(returnValue, 1);
            return returnValue;
        }
        #endregion

        #region クラス定義
        /// <summary>
        /// One row of a temperature correction sheet, filled by position from columns 0 to 4.
        /// Lookups read Temperature with EhpCapacity or GhpCapacity, and CorrectoutTempCoolingItems
        /// also fills EhpInput and GhpComsumption.
        /// </summary>
        private class TemperatureCorrection
        {
            public decimal? Temperature { get; set; }
            public decimal? EhpCapacity { get; set; }
            public decimal? GhpCapacity { get; set; }
            public decimal? EhpInput { get; set; }
            public decimal? GhpComsumption { get; set; }
        }

        /// <summary>
        /// Adds the four EHP heating columns that the humidity-aware CalcConstData overload chooses
        /// between by humidity band.
        /// </summary>
        private class HeatingTemperatureCorrection : TemperatureCorrection
        {
            public decimal? EhpCapacity50 { get; set; }
            public decimal? EhpCapacity70 { get; set; }
            public decimal? EhpCapacity75 { get; set; }
            public decimal? EhpCapacity80 { get; set; }
        }

        /// <summary>
        /// One row of a capacity change rate sheet: Capacity applies at a distance limit that runs
        /// linearly from PipeLengthMin at HeightMin to PipeLengthMax at HeightMax.
        /// </summary>
        private class CapacityChangeRate
        {
            public decimal? Capacity { get; set; }
            public decimal? PipeLengthMax { get; set; }
            public decimal? PipeLengthMin { get; set; }
            public decimal? HeightMax { get; set; }
            public decimal? HeightMin { get; set; }
        }
        #endregion
    }
}
