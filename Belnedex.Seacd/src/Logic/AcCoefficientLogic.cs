/*
 * Routes each coefficient lookup to the table logic for a given edition number. Every public Get
 * method scans acCoefficientLogicList and takes the first implementation whose IsValid accepts the
 * number. It then forwards the call and passes back that implementation's result. If no
 * implementation matches, the null-conditional call returns null rather than throwing.
 * CalcLinearEquation is the shared interpolation helper, and the R03 implementation calls it for
 * every table lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    ///     空調機係数Logic
    /// </summary>
    public static class AcCoefficientLogic
    {
        #region IAcCoefficientLogic

        /// <summary>
        /// Registered implementations, checked in list order by FirstOrDefault. If two
        /// implementations ever accepted the same number, only the earlier one would be used. To
        /// support a new edition, add its implementation here.
        /// </summary>
        private static IList<IAcCoefficientLogic> acCoefficientLogicList = new List<IAcCoefficientLogic>
        {
            new AcCoefficientLogicR03(),
            new AcCoefficientLogicR06(),
        };

        #endregion IAcCoefficientLogic

        #region 列挙

        /// <summary>
        ///     グラフ種類(EHP or GHP)
        /// </summary>
        public enum GraphKind
        {
            /// <summary>
            ///     EHP
            /// </summary>
            EHP = 0,

            /// <summary>
            ///     GHP
            /// </summary>
            GHP = 1
        }

        /// <summary>
        ///     空調条件(冷房 or 暖房)
        /// </summary>
        public enum AirCondition
        {
            /// <summary>
            ///     冷房
            /// </summary>
            冷房 = 0,

            /// <summary>
            ///     暖房
            /// </summary>
            暖房 = 1
        }

        #endregion 列挙

        #region パブリック静的メソッド

        /// <summary>
        ///     【冷媒管による能力低下率】 冷房能力
        /// </summary>
        public static decimal? GetPipeCoefficientCooling(ModelConstants.StabroNumbers number, decimal? pipeLength,
            decimal? height)
        {
            // When no implementation accepts the number, logic is null and the method returns
            // null. This happens for an edition with no entry in the list.
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            return logic?.CalcCoolingCapacityChangeRate(pipeLength, height);
        }

        /// <summary>
        ///     【冷媒管による能力低下率】 暖房能力
        /// </summary>
        public static decimal? GetPipeCoefficientHeating(ModelConstants.StabroNumbers number, decimal? pipeLength,
            decimal? height)
        {
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            return logic?.CalcHeatingCapacityChangeRate(pipeLength, height);
        }

        /// <summary>
        ///     【外気温度による能力補正係数】 冷房
        /// </summary>
        public static decimal? GetOutdoorTempCoefficientCooling(ModelConstants.StabroNumbers number,
            AirTemperature temperature, bool isGHPCalc)
        {
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            // A null temperature gives a null DB through the null-conditional operator. That null
            // flows through the lookup, and the result is null.
            return logic?.CalcOutdoorTempCooling(temperature?.DB, isGHPCalc);
        }

        /// <summary>
        ///     【外気温度による能力補正係数】 暖房
        /// </summary>
        public static decimal? GetOutdoorTempCoefficientHeating(ModelConstants.StabroNumbers number,
            AirTemperature temperature, bool isGHPCalc)
        {
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            // Heating against outdoor air is the only lookup that uses two readings. It passes
            // both wet-bulb (WB) and relative humidity (RH), which the implementation needs to
            // choose or blend humidity columns.
            return logic?.CalcOutdoorTempHeating(temperature?.WB, temperature?.RH, isGHPCalc);
        }

        /// <summary>
        ///     【室内温度による能力補正係数】 冷房
        /// </summary>
        public static decimal? GetIndoorTempCoefficientCooling(ModelConstants.StabroNumbers number,
            AirTemperature temperature, bool isGHPCalc)
        {
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            // Indoor cooling is looked up by wet-bulb (WB), while indoor heating below is looked
            // up by dry-bulb (DB).
            return logic?.CalcIndoorTempCooling(temperature?.WB, isGHPCalc);
        }

        /// <summary>
        ///     【室内温度による能力補正係数】 暖房
        /// </summary>
        public static decimal? GetIndoorTempCoefficientHeating(ModelConstants.StabroNumbers number,
            AirTemperature temperature, bool isGHPCalc)
        {
            var logic = acCoefficientLogicList.FirstOrDefault(item => item.IsValid(number));
            return logic?.CalcIndoorTempHeating(temperature?.DB, isGHPCalc);
        }

        /// <summary>
        ///     線形補間
        /// </summary>
        public static decimal? CalcLinearEquation(decimal? x, PlanePoint p1, PlanePoint p2)
        {
            // p1 and p2 must be non-null because their X and Y are read directly. Only the
            // coordinate values themselves may be null.
            return CalcLinearEquation(x, p1.X, p2.X, p1.Y, p2.Y);
        }

        /// <summary>
        ///     線形補間
        /// </summary>
        public static decimal? CalcLinearEquation(decimal? x, decimal? x1, decimal? x2, decimal? y1, decimal? y2)
        {
            decimal? result = null;
            // When the two X values are equal, the method returns y1 instead of dividing by zero.
            // Callers rely on this: passing the same table row as both points makes the lookup
            // return that row's value unchanged.
            if (x2 != x1)
            {
                var a = x2 - x1;
                var b = y2 - y1;
                decimal? c = b / a;
                // A straight line through (x1,y1) and (x2,y2), evaluated at x. For example, x=25,
                // x1=20, x2=30, y1=90, y2=100 gives slope 1 and result 95. The line is not
                // clamped, so an x outside [x1,x2] extrapolates. Any null operand makes the result
                // null.
                result = c * (x - x1) + y1;
            }
            else
            {
                result = y1;
            }

            return result;
        }

        #endregion パブリック静的メソッド
    }
}
