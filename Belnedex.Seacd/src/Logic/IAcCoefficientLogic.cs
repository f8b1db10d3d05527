using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Logic
{
  /// <summary>
  /// Inputs and results are nullable decimals, so callers must handle a null result. IsValid
  /// reports whether this instance's coefficient data matches stabroNumber.
  /// </summary>
  public interface IAcCoefficientLogic
  {
    /// <summary>
    /// 目的のパワーサーチバージョンの係数データであるか
    /// </summary>
    bool IsValid(ModelConstants.StabroNumbers stabroNumber);

    /// <summary>
    /// 冷房能力変化率を求めます
    /// </summary>
    decimal? CalcCoolingCapacityChangeRate(decimal? pipeLength, decimal? height);

    /// <summary>
    /// 暖房能力変化率を求めます
    /// </summary>
    decimal? CalcHeatingCapacityChangeRate(decimal? pipeLength, decimal? height);

    /// <summary>
    /// 冷房温度を求めます
    /// </summary>
    decimal? CalcOutdoorTempCooling(decimal? db, bool isGHPCalc);

    /// <summary>
    /// 暖房温度を求めます
    /// </summary>
    decimal? CalcOutdoorTempHeating(decimal? wb, decimal? rh, bool isGHPCalc);

    /// <summary>
    /// 冷房温度を求めます
    /// </summary>
    decimal? CalcIndoorTempCooling(decimal? wb, bool isGHPCalc);

    /// <summary>
    /// 暖房温度を求めます
    /// </summary>
    decimal? CalcIndoorTempHeating(decimal? db, bool isGHPCalc);
  }
}
