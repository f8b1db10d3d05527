/*
 * Provides the commands that switch the main window's work area between work views, each a
 * DelegateCommand whose execute method passes one ModelConstants.WorkViewKeys value to
 * WorkViewLogic.ExchangeWorkViewExecute with true as the last argument. Their enabled state grows
 * with the project's data: 建物概要 needs only a current project, 諸元入力 needs a floor count or floor
 * items, and every other view needs at least one room. The three static Is helpers at the end hold
 * those tests, and IsRoomItemExist also decides whether AppCommands.Report is enabled.
 */
using System.Windows;
using System.Windows.Input;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;

namespace Belnedex.Seacd.Command
{
  /// <summary>
  /// コマンドWorkViewCommand
  /// </summary>
  public static class WorkViewCommands
  {
    #region BuildingInfoViewプロパティ
    /// <summary>
    /// BuildingInfoViewプロパティ
    /// </summary>
    public static ICommand BuildingInfoView { get; set; } = new DelegateCommand(CanBuildingInfoView, BuildingInfoViewExecute);

    /// <summary>
    /// BuildingInfoView, unlike the other view commands, has a public setter, so another command
    /// can be assigned to it; the rest are getter-only.
    /// </summary>
    private static bool CanBuildingInfoView()
    {
      return Project.IsCurrent;
    }

    private static void BuildingInfoViewExecute()
    {
      // Passes true as the last argument, whereas AppCommands.ShowProjectStartVew passes false for
      // the same exchange.
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.建物概要, true);
    }
    #endregion
    #region RoomElementViewプロパティ
    /// <summary>
    /// RoomElementViewプロパティ
    /// </summary>
    public static ICommand RoomElementView { get; } = new DelegateCommand(CanRoomElementView, RoomElementViewExecute);

    /// <summary>
    /// Enabled when building info declares floors or floor items exist; for example 0 ground and 2
    /// underground floors with an empty floor container enables it, while 0 and 0 with no items
    /// does not.
    /// </summary>
    private static bool CanRoomElementView()
    {
      return IsBuildingInfoFloorCount() || IsFloorItemExist();
    }

    private static void RoomElementViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.諸元入力, true);
    }
    #endregion

    #region VDesignViewプロパティ
    /// <summary>
    /// VDesignViewプロパティ
    /// </summary>
    public static ICommand VDesignView { get; } = new DelegateCommand(CanVDesignView, VDesignViewExecute);

    /// <summary>
    /// Enabled once any room exists; the remaining view commands use the same test.
    /// </summary>
    private static bool CanVDesignView()
    {
      return IsRoomItemExist();
    }

    private static void VDesignViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.換気機器設計, true);
    }
    #endregion

    #region VAirflowViewプロパティ
    /// <summary>
    /// VAirflowViewプロパティ
    /// </summary>
    public static ICommand VAirflowView { get; } = new DelegateCommand(CanVAirflowView, VAirflowViewExecute);

    private static bool CanVAirflowView()
    {
      return IsRoomItemExist();
    }

    private static void VAirflowViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.エアフロー, true);      
    }
    #endregion

    #region VDuctResistanceViewプロパティ
    /// <summary>
    /// VDuctResistanceViewプロパティ
    /// </summary>
    public static ICommand VDuctResistanceView { get; } = new DelegateCommand(CanVDuctResistanceView, VDuctResistanceViewExecute);

    private static bool CanVDuctResistanceView()
    {
      return IsRoomItemExist();
    }

    private static void VDuctResistanceViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.換気簡易ダクト抵抗, true);
    }
    #endregion

    #region VSelectionViewプロパティ
    /// <summary>
    /// VSelectionViewプロパティ
    /// </summary>
    public static ICommand VSelectionView { get; } = new DelegateCommand(CanVSelectionView, VSelectionViewExecute);

    private static bool CanVSelectionView()
    {
      return IsRoomItemExist();
    }

    private static void VSelectionViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.換気機器選定, true);
    }
    #endregion

    #region LoadResultViewプロパティ
    /// <summary>
    /// LoadResultViewプロパティ
    /// </summary>
    public static ICommand LoadResultView { get; } = new DelegateCommand(CanLoadResultView, LoadResultViewExecute);

    private static bool CanLoadResultView()
    {
      return IsRoomItemExist();
    }

    private static void LoadResultViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.負荷確認, true);
    }
    #endregion

    #region AcSelectionViewプロパティ
    /// <summary>
    /// AcSelectionViewプロパティ
    /// </summary>
    public static ICommand AcSelectionView { get; } = new DelegateCommand(CanAcSelectionView, AcSelectionViewExecute);

    private static bool CanAcSelectionView()
    {
      return IsRoomItemExist();
    }

    private static void AcSelectionViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.空調選定, true);
    }
    #endregion

    #region CadOutputPreViewプロパティ
    /// <summary>
    /// CadOutputPreViewプロパティ
    /// </summary>
    public static ICommand CadOutputPreView { get; } = new DelegateCommand(CanCadOutputPreView, CadOutputPreViewExecute);

    private static bool CanCadOutputPreView()
    {
      return IsRoomItemExist();
    }

    private static void CadOutputPreViewExecute()
    {
      WorkViewLogic.ExchangeWorkViewExecute(MainView.Current.WorkArea, ModelConstants.WorkViewKeys.CAD出力プレビュー, true);
    }
    #endregion

    /// <summary>
    /// A count above zero in either floor field makes this true; without a current project it
    /// returns false before BuildingInfo is read.
    /// </summary>
    public static bool IsBuildingInfoFloorCount()
    {
      if (Project.IsCurrent)
      {
        return (Project.Current.BuildingInfo.GroundFloorCount > 0 || Project.Current.BuildingInfo.UndergroundFloorCount > 0);
      }
      return false;
    }

    public static bool IsFloorItemExist()
    {
      // The short-circuit keeps FloorContainer from being read when no project is current; an
      // empty container gives false.
      return (Project.IsCurrent && Project.Current.FloorContainer.Items.Count > 0);
    }

    public static bool IsRoomItemExist()
    {
      // Same pattern for rooms: false without a project or with an empty RoomContainer, true from
      // the first room on.
      return (Project.IsCurrent && Project.Current.RoomContainer.Items.Count > 0);
    }
  }
}
