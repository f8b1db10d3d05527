/*
 * Edits the list of room groups that belongs either to a project or to the master data chosen by
 * stabroNumber, and shows them as a grid of deep-cloned row items. RoomGroupGrid holds those row
 * items, found by their Row position through a lazily built dictionary. The cell view, insert and
 * delete helpers all reach the same grid and lists through the shared view model. Edits change
 * only the clones until OkExecute writes them back to RoomGroupContainer. For a project, OkExecute
 * first pushes each group's values into the rooms whose GroupUid matches, inside an undo record.
 * Two further commands append the master groups to the grid, or copy every grid row into the
 * master container and save it under a file lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.ViewModel
{
  /// <summary>
  /// One instance serves a whole dialog; the nested grid, row, cell-view and row-edit classes keep
  /// a reference back to it and read its flags, master containers and choice lists.
  /// </summary>
  public class RoomGroupViewModel : ViewModelBase
  {
    public MasterData MasterData { get; private set; }
    public Project Project { get; private set; }
    /// <summary>
    /// When true, OK writes rows straight into RoomGroupContainer without touching rooms or undo
    /// records, bloop mode does not force read-only, and MasterRoomGroupContainer is never loaded.
    /// </summary>
    public bool IsMasterData { get; private set; }
    public IndoorConditionMasterContainer IndoorConditionMasterContainer { get; private set; }
    public RoomLightingMasterContainer RoomLightingMasterContainer { get; private set; }
    public RoomOtherInnerHeatMasterContainer RoomOtherInnerHeatMasterContainer { get; private set; }
    public RoomGroupContainer RoomGroupContainer { get; private set; }
    /// <summary>
    /// Set only when editing project data; it stays null for master editing, which keeps
    /// ReadMasterRoomGroupCanExecute false.
    /// </summary>
    public RoomGroupContainer MasterRoomGroupContainer { get; private set; }

    private bool isReadOnly;
    public bool IsReadOnly
    {
      // Read-only comes from the explicit flag or, for project data only, from bloop mode.
      // Example: IsMasterData false and IsBloopMode true gives true even when the field is false,
      // while master editing ignores bloop mode entirely.
      get { return isReadOnly || (!IsMasterData && Root.Current.StartParam.IsBloopMode); }
      set { isReadOnly = value; }
    }

    public string RoomGroupTitle
    {
      get
      {
        // Only the master-data title carries the display name of the selected stabroNumber.
        return IsMasterData
          ? "諸元グループ - マスターデータ " + stabroNumber.DisplayName()
          : "諸元グループ";
      }
    }

    public RoomGroupGrid RoomGroupsGrid { get; private set; }
    /// <summary>
    /// Holds one display-name and value pair per VentilationTypes member; the VentilationType
    /// setter and CanSetItemValue map a cell's text back to its enum value by matching Name here.
    /// </summary>
    public List<NameValuePair<VentilationTypes>> VentilationTypeList { get; private set; }
    /// <summary>
    /// The leading empty string gives the combo box a blank choice ahead of the master names.
    /// </summary>
    public List<string> IndoorConditionNameList { get; private set; }
    /// <summary>
    /// The first entry is a default-constructed RoomLightingMaster that stands for the blank
    /// choice; the master items follow in container order.
    /// </summary>
    public List<RoomLightingMaster> LightingList { get; private set; }
    /// <summary>
    /// Built by hand rather than from Enum.GetValues, so only these five form types can be chosen;
    /// the LightingFormType setter ignores any non-blank text not found here.
    /// </summary>
    public List<NameValuePair<LightingFormTypes>> LightingFormTypeList { get; private set; }
    public List<RoomHumanMaster> HumanMasterList { get; private set; }
    public List<RoomOtherInnerHeatMaster> OtherInnerHeatMasterList { get; private set; }

    /// <summary>
    /// Caps the grid: checked when registering to the master, when inserting rows, and as
    /// MaxRoomGroupGridCount whenever the dialog is editable.
    /// </summary>
    public const int MaxRowCount = 100;
    /// <summary>
    /// Selects which master containers the constructor loads and which file
    /// RegisterMasterRoomGroupExecute locks and saves.
    /// </summary>
    private ModelConstants.StabroNumbers stabroNumber;

    /// <summary>
    /// Containers are assigned before RoomGroupsGrid is built, because the grid's helpers and its
    /// lazily built RowItems read them through this view model.
    /// </summary>
    public RoomGroupViewModel(MasterData masterData, Project project, RoomGroupContainer roomGroupContainer,
      bool isMasterData, ModelConstants.StabroNumbers stabroNumber)
    {
      MasterData = masterData;
      Project = project;
      IsMasterData = isMasterData;

      this.stabroNumber = stabroNumber;
      // The indoor, lighting and other-heat masters depend on stabroNumber; the human master list
      // further down is taken directly from MasterData.RoomHumanMasterContainer for every number.
      IndoorConditionMasterContainer = MasterData.GetIndoorConditionMasterContainer(MasterData, this.stabroNumber);
      RoomLightingMasterContainer = MasterData.GetRoomLightingMasterContainer(MasterData, this.stabroNumber);
      RoomOtherInnerHeatMasterContainer = MasterData.GetRoomOtherInnerHeatMasterContainer(MasterData, this.stabroNumber);
      RoomGroupContainer = roomGroupContainer;

      RoomGroupsGrid = new RoomGroupGrid(this);

      // Only project editing has master room groups to read from.
      if (!IsMasterData)
      {
        MasterRoomGroupContainer = MasterData.GetRoomGroupContainer(MasterData, this.stabroNumber);
      }

      VentilationTypeList = new List<NameValuePair<VentilationTypes>>();
      foreach (VentilationTypes item in Enum.GetValues(typeof(VentilationTypes)))
      {
        VentilationTypeList.Add(new NameValuePair<VentilationTypes>(item.DisplayName(), item));
      }

      IndoorConditionNameList = new List<string> { "" };
      IndoorConditionNameList.AddRange(IndoorConditionMasterContainer.Items.Select(item => item.Name));

      LightingList = new List<RoomLightingMaster> { new RoomLightingMaster() };
      LightingList.AddRange(RoomLightingMasterContainer.Items);

      LightingFormTypeList = new List<NameValuePair<LightingFormTypes>>
      {
        new NameValuePair<LightingFormTypes>(LightingFormTypes.LED_下面開放形.DisplayName(), LightingFormTypes.LED_下面開放形),
        new NameValuePair<LightingFormTypes>(LightingFormTypes.LED_ルーバー有.DisplayName(), LightingFormTypes.LED_ルーバー有),
        new NameValuePair<LightingFormTypes>(LightingFormTypes.蛍光灯_下面開放形.DisplayName(), LightingFormTypes.蛍光灯_下面開放形),
        new NameValuePair<LightingFormTypes>(LightingFormTypes.蛍光灯_ルーバー有.DisplayName(), LightingFormTypes.蛍光灯_ルーバー有),
        new NameValuePair<LightingFormTypes>(LightingFormTypes.蛍光灯_アクリルカバー有.DisplayName(), LightingFormTypes.蛍光灯_アクリルカバー有),
      };

      HumanMasterList = new List<RoomHumanMaster> { new RoomHumanMaster() };
      HumanMasterList.AddRange(MasterData.RoomHumanMasterContainer.Items);

      // Like the lighting and human lists, this one starts with a default-constructed master as
      // its blank choice.
      OtherInnerHeatMasterList = new List<RoomOtherInnerHeatMaster> { new RoomOtherInnerHeatMaster() };
      OtherInnerHeatMasterList.AddRange(RoomOtherInnerHeatMasterContainer.Items);

      ReadMasterRoomGroupCommand = new DelegateCommand(ReadMasterRoomGroupCanExecute, ReadMasterRoomGroupExecute);
      RegisterMasterRoomGroupCommand = new DelegateCommand(RegisterMasterRoomGroupCanExecute, RegisterMasterRoomGroupExecute);
      OkCommand = new DelegateCommand(OkCanExecute, OkExecute);
      // Cancel is always allowed and closes without writing back, since every edit lives in the
      // row items' clones.
      CancelCommand = new DelegateCommand(() => true, () => CloseView());
    }

    public ICommand ReadMasterRoomGroupCommand { get; private set; }

    private bool ReadMasterRoomGroupCanExecute()
    {
      // Reading is offered only when a master container was loaded and it has at least one group.
      return MasterRoomGroupContainer != null && MasterRoomGroupContainer.Items.Any();
    }

    private void ReadMasterRoomGroupExecute()
    {
      // Nothing is read unless the user answers Yes to the confirmation.
      if (ShowMessage("マスター諸元グループのすべてを追加読込します。", "マスター諸元グループの読込",
            MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
      {
        // The previous override cursor is saved so the finally block restores it on the early
        // overflow return as well.
        var cursor = Mouse.OverrideCursor;
        Mouse.OverrideCursor = Cursors.Wait;
        try
        {
          // The new rows go after the highest Row rather than after the item count, because rows
          // may have gaps; this relies on RowItems being ordered by Row, which
          // CreateRoomGroupRowItem keeps.
          RoomGroupRowItem lastItem = RoomGroupsGrid.RowItems.LastOrDefault();
          // Example: existing rows 0, 1 and 4 give startRow 5, and three master groups become rows
          // 5, 6 and 7.
          int startRow = lastItem == null ? 0 : lastItem.Row + 1;

          // The whole read is refused, adding nothing, when the new rows would pass the limit.
          // Example: startRow 98 with 5 master groups gives 103 > 100 when editable; in read-only
          // mode the limit equals the current count, so any read is refused.
          if (startRow + MasterRoomGroupContainer.Items.Count > RoomGroupsGrid.MaxRoomGroupGridCount)
          {
            ShowMessage("諸元グループの最大行数を超えたため、読込を中断しました。", "マスター諸元グループの読込",
              MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
          }

          foreach (RoomGroup roomGroup in MasterRoomGroupContainer.Items)
          {
            // The fresh Uid is written onto the master container's own item and then carried into
            // the row's deep clone, so the read rows match no existing room by GroupUid.
            roomGroup.Uid = Guid.NewGuid();

            var roomGroupItem = new RoomGroupRowItem(this, roomGroup, startRow);
            RoomGroupsGrid.RowItems.Add(roomGroupItem);
            startRow++;
          }
          // Redraw also calls OnBindReset on this view model so the view rebinds to the enlarged
          // list.
          RoomGroupsGrid.Redraw();
        }
        finally
        {
          Mouse.OverrideCursor = cursor;
        }
      }
    }

    public ICommand RegisterMasterRoomGroupCommand { get; private set; }

    private bool RegisterMasterRoomGroupCanExecute()
    {
      // Registering needs at least one row in the grid.
      return RoomGroupsGrid.RowItems.Any();
    }

    private void RegisterMasterRoomGroupExecute()
    {
      string filePath = RoomGroupContainer.GetFilePath(Root.Current.GeneralMasterDirPath, stabroNumber);
      // A null lock means the file could not be locked; the outer finally unlocks only a lock that
      // was obtained, covering the No answer and the overflow return too.
      FileLockSet fa = FileLockSet.Lock(filePath);
      try
      {
        if (fa == null)
        {
          ShowMessage("別のSeACDでマスター諸元グループを使用しているため、追加できません。", "マスター諸元グループに登録",
            MessageBoxButton.OK, MessageBoxImage.Exclamation);
          return;
        }

        // The lock is taken before the confirmation, so the file stays locked while the dialog
        // waits for the answer.
        if (ShowMessage("マスター諸元グループにすべての行を追加登録します。", "マスター諸元グループに登録",
              MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
        {

          var cursor = Mouse.OverrideCursor;
          Mouse.OverrideCursor = Cursors.Wait;
          try
          {
            // The check counts the grid rows plus the groups already in the master. Example: 30
            // rows and 75 master groups give 105 > 100, so nothing is added or saved.
            if (RoomGroupsGrid.RowCount + MasterRoomGroupContainer.Items.Count > MaxRowCount)
            {
              ShowMessage("マスター諸元グループの最大行数を超えたため、登録を中断しました。", "マスター諸元グループに登録",
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
              return;
            }

            // PauseRecord and ResumeRecord on the project surround only the master update; an
            // exception between them skips ResumeRecord because only the cursor is restored in
            // finally.
            Project.PauseRecord();

            foreach (RoomGroup roomGroup in RoomGroupsGrid.RowItems.Select(item => item.RoomGroup))
            {
              // The master gets its own deep copy with a new Uid, so the row's RoomGroup, which OK
              // may later place in the project, is neither shared with nor linked by Uid to the
              // master entry.
              RoomGroup mRoomGroup = roomGroup.DeepClone();
              mRoomGroup.Uid = Guid.NewGuid();
              MasterRoomGroupContainer.Items.Add(mRoomGroup);
            }
            // The master is marked unsaved, and then the whole master container is written to the
            // locked file path.
            MasterData.IsSaved = false;
            MasterRoomGroupContainer.SaveData(filePath);
            Project.ResumeRecord();
          }
          finally
          {
            Mouse.OverrideCursor = cursor;
          }
        }
      }
      finally
      {
        if (fa != null) fa.Unlock();
      }
    }

    public ICommand OkCommand { get; private set; }

    private bool OkCanExecute()
    {
      // OK is disabled while read-only, so read-only dialogs can only be cancelled.
      return !IsReadOnly;
    }

    private void OkExecute()
    {
      // The original cursor is restored in finally, including when the user rejects the room
      // overwrite and the method returns early.
      var originalCursor = Mouse.OverrideCursor;
      Mouse.OverrideCursor = Cursors.Wait;
      try
      {
        bool isChanged = false;
        int count = RoomGroupsGrid.RowCount;
        // A different count is enough to treat the list as changed; otherwise each position is
        // compared with the != operator, and the first mismatch ends the loop.
        if (count != RoomGroupContainer.Items.Count)
        {
          isChanged = true;
        }
        else
        {
          for (int i = 0; i < count; i++)
          {
            // Row items hold deep clones made in their constructor, so whether an untouched row
            // counts as changed depends on how RoomGroup defines !=.
            if (RoomGroupsGrid.RowItems[i].RoomGroup != RoomGroupContainer.Items[i])
            {
              isChanged = true;
              break;
            }
          }
        }

        if (isChanged)
        {
          // The query is lazy and is enumerated twice, for the room updates and for AddRange; both
          // passes yield the same row-owned RoomGroup objects, which then become the container's
          // items.
          IEnumerable<RoomGroup> newItems = RoomGroupsGrid.RowItems.Select(item => item.RoomGroup);

          if (IsMasterData)
          {
            // Master editing only marks the master data unsaved and replaces the items; rooms are
            // not updated and no undo record is made.
            MasterData.IsSaved = false;

            RoomGroupContainer.Items.Clear();
            RoomGroupContainer.Items.AddRange(newItems);
          }
          else
          {
            // The record is opened before any room is changed, so the room updates and the
            // container replacement fall inside one recorded step.
            DoRecorder doRecord = Project.DoRecordServer.BeginRecord("諸元グループ: 設定");

            // Counts rooms, not fields: a room adds one when UpdateRoomFromRoomGroup changed at
            // least one of its values.
            int hitRoomCount = 0;
            foreach (RoomGroup roomGroup in newItems)
            {
              // Rooms are linked to a group only by GroupUid, so groups added from the master or
              // created in this dialog match no room yet.
              IEnumerable<Room> hitRoomItems = Project.RoomContainer.Items.Where(item => item.GroupUid == roomGroup.Uid);
              foreach (Room room in hitRoomItems)
              {
                if (UpdateRoomFromRoomGroup(room, roomGroup))
                {
                  hitRoomCount++;
                }
              }
            }

            // With zero affected rooms the new groups are applied without asking.
            if (hitRoomCount != 0)
            {
              string message = "諸元グループを設定している室に、個別な値が入力されています。\n" +
                               "諸元グループの値で上書きしますが、よろしいですか?\n\n" +
                               "上書き対象の室数: " + hitRoomCount;
              if (ShowMessage(message, "諸元グループ", MessageBoxButton.YesNo, MessageBoxImage.Exclamation)
                  == MessageBoxResult.No)
              {
                // On No the record is cancelled and the method returns before EnterCloseView, so
                // the dialog stays open; the room edits above were made inside that record.
                Project.DoRecordServer.CancelRecord(doRecord, false);
                return;
              }
            }

            RoomGroupContainer.Items.Clear();
            RoomGroupContainer.Items.AddRange(newItems);
            // Project.Update runs after the container holds the new groups and before the record
            // is closed.
            Project.Update();

            Project.DoRecordServer.EndRecord(doRecord);
          }
        }

        // Reached whether or not anything changed, so OK on an unchanged list just closes the
        // dialog.
        EnterCloseView();
      }
      finally
      {
        Mouse.OverrideCursor = originalCursor;
      }
    }

    /// <summary>
    /// Copies a group's values into one room and reports whether any value differed. Null group
    /// decimals leave the room's value alone (see IsDecimalValueMatched). Name-based sections apply
    /// only when the group's name is not blank. Direct-input sections compare each value, while
    /// master-linked sections copy all values only when the names differ. Fields that a mode does
    /// not use are reset without counting as a change.
    /// </summary>
    private bool UpdateRoomFromRoomGroup(Room room, RoomGroup roomGroup)
    {
      bool isChanged = false;

      // None in the group means no ventilation type is set, so the room keeps its own.
      if (roomGroup.Ventilation.VentilationType != VentilationTypes.None)
      {
        if (room.Ventilation.VentilationType != roomGroup.Ventilation.VentilationType)
        {
          room.Ventilation.VentilationType = roomGroup.Ventilation.VentilationType;
          isChanged = true;
        }
      }

      if (!IsDecimalValueMatched(room.Ventilation.PeopleDensity, roomGroup.Ventilation.PeopleDensity))
      {
        room.Ventilation.PeopleDensity = roomGroup.Ventilation.PeopleDensity;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.Ventilation.PeopleCount, roomGroup.Ventilation.PeopleCount))
      {
        room.Ventilation.PeopleCount = roomGroup.Ventilation.PeopleCount;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.Ventilation.PeopleAirVolume, roomGroup.Ventilation.PeopleAirVolume))
      {
        room.Ventilation.PeopleAirVolume = roomGroup.Ventilation.PeopleAirVolume;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.Ventilation.VentilationCount, roomGroup.Ventilation.VentilationCount))
      {
        room.Ventilation.VentilationCount = roomGroup.Ventilation.VentilationCount;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.Ventilation.OccupancyAreaPerPerson, roomGroup.Ventilation.OccupancyAreaPerPerson))
      {
        room.Ventilation.OccupancyAreaPerPerson = roomGroup.Ventilation.OccupancyAreaPerPerson;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.Ventilation.SickHouseVentilationCount, roomGroup.Ventilation.SickHouseVentilationCount))
      {
        room.Ventilation.SickHouseVentilationCount = roomGroup.Ventilation.SickHouseVentilationCount;
        isChanged = true;
      }

      if (!string.IsNullOrWhiteSpace(roomGroup.IndoorCondition.Name))
      {
        // A direct-input condition is compared value by value, so a room with the same name but a
        // different temperature is still overwritten and counted.
        if (roomGroup.IndoorCondition.IsDirectInput)
        {
          if (room.IndoorCondition.Name != roomGroup.IndoorCondition.Name)
          {
            room.IndoorCondition.Name = roomGroup.IndoorCondition.Name;
            room.IndoorCondition.IsDirectInput = roomGroup.IndoorCondition.IsDirectInput;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Summer.DB, roomGroup.IndoorCondition.Summer.DB))
          {
            room.IndoorCondition.Summer.DB = roomGroup.IndoorCondition.Summer.DB;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Summer.RH, roomGroup.IndoorCondition.Summer.RH))
          {
            room.IndoorCondition.Summer.RH = roomGroup.IndoorCondition.Summer.RH;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Summer.WB, roomGroup.IndoorCondition.Summer.WB))
          {
            room.IndoorCondition.Summer.WB = roomGroup.IndoorCondition.Summer.WB;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Summer.H, roomGroup.IndoorCondition.Summer.H))
          {
            room.IndoorCondition.Summer.H = roomGroup.IndoorCondition.Summer.H;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Summer.X, roomGroup.IndoorCondition.Summer.X))
          {
            room.IndoorCondition.Summer.X = roomGroup.IndoorCondition.Summer.X;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Winter.DB, roomGroup.IndoorCondition.Winter.DB))
          {
            room.IndoorCondition.Winter.DB = roomGroup.IndoorCondition.Winter.DB;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Winter.RH, roomGroup.IndoorCondition.Winter.RH))
          {
            room.IndoorCondition.Winter.RH = roomGroup.IndoorCondition.Winter.RH;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Winter.WB, roomGroup.IndoorCondition.Winter.WB))
          {
            room.IndoorCondition.Winter.WB = roomGroup.IndoorCondition.Winter.WB;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Winter.H, roomGroup.IndoorCondition.Winter.H))
          {
            room.IndoorCondition.Winter.H = roomGroup.IndoorCondition.Winter.H;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.IndoorCondition.Winter.X, roomGroup.IndoorCondition.Winter.X))
          {
            room.IndoorCondition.Winter.X = roomGroup.IndoorCondition.Winter.X;
            isChanged = true;
          }
        }
        else
        {
          // A master-linked condition is copied as a whole only when the names differ; a room with
          // the same name keeps its values and is not counted.
          if (room.IndoorCondition.Name != roomGroup.IndoorCondition.Name)
          {
            room.IndoorCondition.Name = roomGroup.IndoorCondition.Name;
            room.IndoorCondition.IsDirectInput = roomGroup.IndoorCondition.IsDirectInput;
            room.IndoorCondition.Summer.DB = roomGroup.IndoorCondition.Summer.DB;
            room.IndoorCondition.Summer.RH = roomGroup.IndoorCondition.Summer.RH;
            room.IndoorCondition.Summer.WB = roomGroup.IndoorCondition.Summer.WB;
            room.IndoorCondition.Summer.H = roomGroup.IndoorCondition.Summer.H;
            room.IndoorCondition.Summer.X = roomGroup.IndoorCondition.Summer.X;
            room.IndoorCondition.Winter.DB = roomGroup.IndoorCondition.Winter.DB;
            room.IndoorCondition.Winter.RH = roomGroup.IndoorCondition.Winter.RH;
            room.IndoorCondition.Winter.WB = roomGroup.IndoorCondition.Winter.WB;
            room.IndoorCondition.Winter.H = roomGroup.IndoorCondition.Winter.H;
            room.IndoorCondition.Winter.X = roomGroup.IndoorCondition.Winter.X;
            isChanged = true;
          }
        }
      }

      // The three branches follow the lighting modes the grid uses (direct input, calculated from
      // power, calculated from design illumination), and each one clears the room fields of the
      // other modes.
      if (!string.IsNullOrWhiteSpace(roomGroup.Lighting.Name))
      {
        if (roomGroup.Lighting.IsDirectInput)
        {
          if (room.Lighting.Name != roomGroup.Lighting.Name)
          {
            room.Lighting.Name = roomGroup.Lighting.Name;
            room.Lighting.IsDirectInput = roomGroup.Lighting.IsDirectInput;
            room.Lighting.IsClacByPower = roomGroup.Lighting.IsClacByPower;
            isChanged = true;
          }

          // These resets run even when names and power match and never set isChanged. Example: a
          // room with OnePower 40 under a direct-input group loses that value but counts only if
          // its name or Power differed.
          room.Lighting.OnePower = null;
          room.Lighting.Count = null;
          room.Lighting.LightingFormType = LightingFormTypes.None;
          room.Lighting.StandardIllumination = null;
          room.Lighting.StandardPower = null;
          room.Lighting.Illumination = null;
          room.Lighting.AppRevise = null;

          if (!IsDecimalValueMatched(room.Lighting.Power, roomGroup.Lighting.Power))
          {
            room.Lighting.Power = roomGroup.Lighting.Power;
            isChanged = true;
          }
        }
        else if (roomGroup.Lighting.IsClacByPower)
        {
          if (room.Lighting.Name != roomGroup.Lighting.Name)
          {
            room.Lighting.Name = roomGroup.Lighting.Name;
            room.Lighting.IsDirectInput = roomGroup.Lighting.IsDirectInput;
            room.Lighting.IsClacByPower = roomGroup.Lighting.IsClacByPower;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.Lighting.OnePower, roomGroup.Lighting.OnePower))
          {
            room.Lighting.OnePower = roomGroup.Lighting.OnePower;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.Lighting.Count, roomGroup.Lighting.Count))
          {
            room.Lighting.Count = roomGroup.Lighting.Count;
            isChanged = true;
          }

          // Resetting the design-illumination fields and Power here is not counted as a change.
          room.Lighting.LightingFormType = LightingFormTypes.None;
          room.Lighting.StandardIllumination = null;
          room.Lighting.StandardPower = null;
          room.Lighting.Illumination = null;
          room.Lighting.AppRevise = null;
          room.Lighting.Power = null;
        }
        else
        {
          if (room.Lighting.Name != roomGroup.Lighting.Name)
          {
            room.Lighting.Name = roomGroup.Lighting.Name;
            room.Lighting.IsDirectInput = roomGroup.Lighting.IsDirectInput;
            room.Lighting.IsClacByPower = roomGroup.Lighting.IsClacByPower;
            isChanged = true;
          }

          room.Lighting.OnePower = null;
          room.Lighting.Count = null;

          // A group form type of None leaves the room's form type as it is.
          if (roomGroup.Lighting.LightingFormType != LightingFormTypes.None)
          {
            if (room.Lighting.LightingFormType != roomGroup.Lighting.LightingFormType)
            {
              room.Lighting.LightingFormType = roomGroup.Lighting.LightingFormType;
              isChanged = true;
            }
          }
          // The standard values are copied without comparison, including nulls, and never count as
          // a change.
          room.Lighting.StandardIllumination = roomGroup.Lighting.StandardIllumination;
          room.Lighting.StandardPower = roomGroup.Lighting.StandardPower;

          if (!IsDecimalValueMatched(room.Lighting.Illumination, roomGroup.Lighting.Illumination))
          {
            room.Lighting.Illumination = roomGroup.Lighting.Illumination;
            isChanged = true;
          }
          if (!IsDecimalValueMatched(room.Lighting.AppRevise, roomGroup.Lighting.AppRevise))
          {
            room.Lighting.AppRevise = roomGroup.Lighting.AppRevise;
            isChanged = true;
          }

          // Power is taken only when the group has one and is not counted; a null leaves the
          // room's power alone.
          if (roomGroup.Lighting.Power != null)
          {
            room.Lighting.Power = roomGroup.Lighting.Power;
          }
        }
      }

      // Human load follows the indoor-condition pattern: value-by-value for direct input, a whole
      // copy on a name difference for a master entry.
      if (!string.IsNullOrWhiteSpace(roomGroup.Human.Name))
      {
        if (roomGroup.Human.IsDirectInput)
        {
          if (room.Human.Name != roomGroup.Human.Name)
          {
            room.Human.Name = roomGroup.Human.Name;
            room.Human.IsDirectInput = roomGroup.Human.IsDirectInput;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.Human.ValueSH, roomGroup.Human.ValueSH))
          {
            room.Human.ValueSH = roomGroup.Human.ValueSH;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.Human.ValueLH, roomGroup.Human.ValueLH))
          {
            room.Human.ValueLH = roomGroup.Human.ValueLH;
            isChanged = true;
          }
        }
        else
        {
          if (room.Human.Name != roomGroup.Human.Name)
          {
            room.Human.Name = roomGroup.Human.Name;
            room.Human.IsDirectInput = roomGroup.Human.IsDirectInput;
            room.Human.ValueSH = roomGroup.Human.ValueSH;
            room.Human.ValueLH = roomGroup.Human.ValueLH;
            isChanged = true;
          }
        }
      }

      // Only AppPower depends on the named entry; the five values below are compared even when the
      // group has no other-heat name.
      if (!string.IsNullOrWhiteSpace(roomGroup.OtherInnerHeat.Name))
      {
        if (roomGroup.OtherInnerHeat.IsDirectInput)
        {
          if (room.OtherInnerHeat.Name != roomGroup.OtherInnerHeat.Name)
          {
            room.OtherInnerHeat.Name = roomGroup.OtherInnerHeat.Name;
            room.OtherInnerHeat.IsDirectInput = roomGroup.OtherInnerHeat.IsDirectInput;
            isChanged = true;
          }

          if (!IsDecimalValueMatched(room.OtherInnerHeat.AppPower, roomGroup.OtherInnerHeat.AppPower))
          {
            room.OtherInnerHeat.AppPower = roomGroup.OtherInnerHeat.AppPower;
            isChanged = true;
          }
        }
        else
        {
          if (room.OtherInnerHeat.Name != roomGroup.OtherInnerHeat.Name)
          {
            room.OtherInnerHeat.Name = roomGroup.OtherInnerHeat.Name;
            room.OtherInnerHeat.IsDirectInput = roomGroup.OtherInnerHeat.IsDirectInput;
            room.OtherInnerHeat.AppPower = roomGroup.OtherInnerHeat.AppPower;
            isChanged = true;
          }
        }
      }

      if (!IsDecimalValueMatched(room.OtherInnerHeat.AppLoadRate, roomGroup.OtherInnerHeat.AppLoadRate))
      {
        room.OtherInnerHeat.AppLoadRate = roomGroup.OtherInnerHeat.AppLoadRate;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.OtherInnerHeat.LargeAppPower, roomGroup.OtherInnerHeat.LargeAppPower))
      {
        room.OtherInnerHeat.LargeAppPower = roomGroup.OtherInnerHeat.LargeAppPower;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.OtherInnerHeat.LargeAppLoadRate, roomGroup.OtherInnerHeat.LargeAppLoadRate))
      {
        room.OtherInnerHeat.LargeAppLoadRate = roomGroup.OtherInnerHeat.LargeAppLoadRate;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.OtherInnerHeat.ValueSH, roomGroup.OtherInnerHeat.ValueSH))
      {
        room.OtherInnerHeat.ValueSH = roomGroup.OtherInnerHeat.ValueSH;
        isChanged = true;
      }

      if (!IsDecimalValueMatched(room.OtherInnerHeat.ValueLH, roomGroup.OtherInnerHeat.ValueLH))
      {
        room.OtherInnerHeat.ValueLH = roomGroup.OtherInnerHeat.ValueLH;
        isChanged = true;
      }

      return isChanged;
    }

    /// <summary>
    /// Returns true, meaning leave the room alone, whenever the group value is null; a null room
    /// value against a set group value is a mismatch. Examples: (5, null) gives true, (null, 3)
    /// gives false, and (2.0, 2.00) gives true because decimal equality ignores scale.
    /// </summary>
    private bool IsDecimalValueMatched(decimal? roomValue, decimal? roomGroupValue)
    {
      if (roomGroupValue != null)
      {
        if (roomValue == null)
        {
          return false;
        }
        else
        {
          if (roomGroupValue != roomValue)
          {
            return false;
          }
        }
      }
      return true;
    }

    public ICommand CancelCommand { get; private set; }

    private MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
      // Every prompt in this view model and its nested helpers goes through here, so the Messenger
      // receiver decides what the user sees and which result comes back.
      return Messenger.Send(new MessengerMessage(message, caption, button, icon));
    }

    /// <summary>
    /// 諸元グループのグリッド
    /// </summary>
    public class RoomGroupGrid : AbstractGrid<RoomGroupRowItem>
    {
      private readonly RoomGroupViewModel vm;

      /// <summary>
      /// The cell view, insert and delete helpers are created here and share this grid and the view
      /// model.
      /// </summary>
      public RoomGroupGrid(RoomGroupViewModel vm)
      {
        this.vm = vm;
        CellView = new RoomGroupGridCellView(vm);
        Insert = new RoomGroupGridInsertRows(vm, this);
        Delete = new RoomGroupGridDeleteRows(vm, this);
      }

      /// <summary>
      /// Maps Row to row item. It is built on first lookup and dropped by Update, so it must be
      /// rebuilt after rows are added; ToDictionary throws if two items share a Row.
      /// </summary>
      private IDictionary<int, RoomGroupRowItem> roomGroupRowDic;

      /// <summary>
      /// Member order is the column index order; IsLocked tests ranges between members, so
      /// reordering them changes which cells lock.
      /// </summary>
      public enum Cols
      {
        諸元グループ名,
        換気情報_換気方式,
        換気情報_人員密度,
        換気情報_人員密度_人数,
        換気情報_人員密度_一人当たりの外気量,
        換気情報_換気回数,
        換気情報_無窓居室占有面積_一人当たりの占有面積,
        換気情報_シックハウス_換気回数,
        設計用屋内条件_参照室名,
        設計用屋内条件_夏期_乾球温度,
        設計用屋内条件_夏期_相対湿度,
        設計用屋内条件_夏期_湿球温度,
        設計用屋内条件_夏期_比エンタルピー,
        設計用屋内条件_夏期_絶対湿度,
        設計用屋内条件_冬期_乾球温度,
        設計用屋内条件_冬期_相対湿度,
        設計用屋内条件_冬期_湿球温度,
        設計用屋内条件_冬期_比エンタルピー,
        設計用屋内条件_冬期_絶対湿度,
        照明負荷_参照室名,
        照明負荷_消費電力より算出_1台当たりの消費電力,
        照明負荷_消費電力より算出_台数,
        照明負荷_設計照度より算出_形式,
        照明負荷_設計照度より算出_設計照度,
        照明負荷_設計照度より算出_消費電力,
        照明負荷_設計照度より算出_補正照度,
        照明負荷_設計照度より算出_補正,
        照明負荷,
        人体負荷_参照室名,
        人体負荷_人員密度,
        人体負荷_人員,
        人体負荷_顕熱,
        人体負荷_潜熱,
        内部発熱負荷_参照室名,
        内部発熱負荷_小形_消費電力,
        内部発熱負荷_小形_負荷率,
        内部発熱負荷_大形_消費電力,
        内部発熱負荷_大形_負荷率,
        内部発熱負荷_その他_顕熱,
        内部発熱負荷_その他_潜熱,
      }

      public override IList<RoomGroupRowItem> RowItems
      {
        // Built once from the container with consecutive rows 0..n-1, each row item deep-cloning
        // its group; later changes to the container do not rebuild it.
        get
        {
          if (rowItemList == null)
          {
            var items = new List<RoomGroupRowItem>();
            int row = 0;
            foreach (var roomGroup in vm.RoomGroupContainer.Items)
            {
              items.Add(new RoomGroupRowItem(vm, roomGroup, row));
              row++;
            }
            rowItemList = items;
          }
          return rowItemList;
        }
      }

      protected override void InitDic()
      {
        // Each column is paired with the name of a RoomGroupRowItem property and, for numeric
        // columns, a format string.
        var columnInfo = GridColInfo.Dictionary;
        var roomGroupRowType = typeof(RoomGroupRowItem);
        columnInfo.Add((int)Cols.諸元グループ名, new GridValueColInfo("Name", roomGroupRowType));
        columnInfo.Add((int)Cols.換気情報_換気方式, new GridValueColInfo("VentilationType", roomGroupRowType));
        columnInfo.Add((int)Cols.換気情報_人員密度, new GridValueColInfo("VentilationPeopleDensity", roomGroupRowType, "0.00"));
        columnInfo.Add((int)Cols.換気情報_人員密度_人数, new GridValueColInfo("VentilationPeopleCount", roomGroupRowType, "##,##0"));
        columnInfo.Add((int)Cols.換気情報_人員密度_一人当たりの外気量, new GridValueColInfo("VentilationPeopleAirVolume", roomGroupRowType, "#,##0"));
        columnInfo.Add((int)Cols.換気情報_換気回数, new GridValueColInfo("VentilationCount", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.換気情報_無窓居室占有面積_一人当たりの占有面積, new GridValueColInfo("VentilationOccupancyAreaPerPerson", roomGroupRowType, "#0.00"));
        columnInfo.Add((int)Cols.換気情報_シックハウス_換気回数, new GridValueColInfo("VentilationSickHouseVentilationCount", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_参照室名, new GridValueColInfo("IndoorConditionName", roomGroupRowType));
        columnInfo.Add((int)Cols.設計用屋内条件_夏期_乾球温度, new GridValueColInfo("IndoorConditionSummerDB", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_夏期_相対湿度, new GridValueColInfo("IndoorConditionSummerRH", roomGroupRowType, "##0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_夏期_湿球温度, new GridValueColInfo("IndoorConditionSummerWB", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_夏期_比エンタルピー, new GridValueColInfo("IndoorConditionSummerH", roomGroupRowType, "##0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_夏期_絶対湿度, new GridValueColInfo("IndoorConditionSummerX", roomGroupRowType, "0.0000", null, 0.0300M));
        columnInfo.Add((int)Cols.設計用屋内条件_冬期_乾球温度, new GridValueColInfo("IndoorConditionWinterDB", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_冬期_相対湿度, new GridValueColInfo("IndoorConditionWinterRH", roomGroupRowType, "##0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_冬期_湿球温度, new GridValueColInfo("IndoorConditionWinterWB", roomGroupRowType, "#0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_冬期_比エンタルピー, new GridValueColInfo("IndoorConditionWinterH", roomGroupRowType, "##0.0"));
        columnInfo.Add((int)Cols.設計用屋内条件_冬期_絶対湿度, new GridValueColInfo("IndoorConditionWinterX", roomGroupRowType, "0.0000", null, 0.0300M));
        columnInfo.Add((int)Cols.照明負荷_参照室名, new GridValueColInfo("LightingName", roomGroupRowType));
        columnInfo.Add((int)Cols.照明負荷_消費電力より算出_1台当たりの消費電力, new GridValueColInfo("LightingOnePower", roomGroupRowType, "#,##0"));
        columnInfo.Add((int)Cols.照明負荷_消費電力より算出_台数, new GridValueColInfo("LightingCount", roomGroupRowType, "#,##0"));
        columnInfo.Add((int)Cols.照明負荷_設計照度より算出_形式, new GridValueColInfo("LightingFormType", roomGroupRowType));
        columnInfo.Add((int)Cols.照明負荷_設計照度より算出_設計照度, new GridValueColInfo("LightingStandardIllumination", roomGroupRowType, "#,##0"));
        columnInfo.Add((int)Cols.照明負荷_設計照度より算出_消費電力, new GridValueColInfo("LightingStandardPower", roomGroupRowType, "#,##0.0"));
        columnInfo.Add((int)Cols.照明負荷_設計照度より算出_補正照度, new GridValueColInfo("LightingIllumination", roomGroupRowType, "###,##0"));
        columnInfo.Add((int)Cols.照明負荷_設計照度より算出_補正, new GridValueColInfo("LightingAppRevise", roomGroupRowType, "#0.00"));
        columnInfo.Add((int)Cols.照明負荷, new GridValueColInfo("LightingPower", roomGroupRowType, "##0.0"));
        columnInfo.Add((int)Cols.人体負荷_参照室名, new GridValueColInfo("HumanName", roomGroupRowType));
        columnInfo.Add((int)Cols.人体負荷_人員密度, new GridValueColInfo("HumanDensity", roomGroupRowType, "0.00"));
        columnInfo.Add((int)Cols.人体負荷_人員, new GridValueColInfo("HumanCount", roomGroupRowType, "##,##0"));
        columnInfo.Add((int)Cols.人体負荷_顕熱, new GridValueColInfo("HumanValueSH", roomGroupRowType, "##0"));
        columnInfo.Add((int)Cols.人体負荷_潜熱, new GridValueColInfo("HumanValueLH", roomGroupRowType, "##0"));
        columnInfo.Add((int)Cols.内部発熱負荷_参照室名, new GridValueColInfo("OtherInnerHeatName", roomGroupRowType));
        columnInfo.Add((int)Cols.内部発熱負荷_小形_消費電力, new GridValueColInfo("OtherInnerHeatAppPower", roomGroupRowType, "##0"));
        columnInfo.Add((int)Cols.内部発熱負荷_小形_負荷率, new GridValueColInfo("OtherInnerHeatAppLoadRate", roomGroupRowType, "0.00"));
        columnInfo.Add((int)Cols.内部発熱負荷_大形_消費電力, new GridValueColInfo("OtherInnerHeatLargeAppPower", roomGroupRowType, "###,##0"));
        columnInfo.Add((int)Cols.内部発熱負荷_大形_負荷率, new GridValueColInfo("OtherInnerHeatLargeAppLoadRate", roomGroupRowType, "0.00"));
        columnInfo.Add((int)Cols.内部発熱負荷_その他_顕熱, new GridValueColInfo("OtherInnerHeatValueSH", roomGroupRowType, "###,##0"));
        columnInfo.Add((int)Cols.内部発熱負荷_その他_潜熱, new GridValueColInfo("OtherInnerHeatValueLH", roomGroupRowType, "###,##0"));
      }

      public override bool CanSetItemValue(int row, int col, object value)
      {
        // Master data accepts every value, and so does any cell of an empty row.
        if (vm.IsMasterData)
        {
          return true;
        }

        RoomGroupRowItem rowItem = GetRowItem(row);
        if (rowItem == null)
        {
          return true;
        }

        switch ((Cols)col)
        {
          case Cols.換気情報_換気方式:
            // Only the ventilation-type column is validated, by matching the cell text against
            // VentilationTypeList display names.
            NameValuePair<VentilationTypes> selectedItem =
              vm.VentilationTypeList.FirstOrDefault(item => item.Name == value.ToString());
            if (selectedItem != null && selectedItem.Value != VentilationTypes.None)
            {
              // Only the first room that uses this group's Uid is checked against the chosen type;
              // a refusal shows a message and the value is not set.
              Room room =
                vm.Project.RoomContainer.Items.FirstOrDefault(item => item.GroupUid == rowItem.RoomGroup.Uid);
              if (room != null && !VContainer.IsRoomVentilationChangeable(vm.Project, room.Uid, selectedItem.Value))
              {
                vm.ShowMessage("変更した換気方式に沿わない換気設計機種が設定されています。換気設計機種を見直してください。",
                  "諸元グループ", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
              }
            }
            break;
        }

        return true;
      }

      public override bool SetItemValue(int row, int col, object value)
      {
        bool isValueChanged = false;

        var roomGroupItem = GetRowItem(row);
        // Typing a non-empty value into an empty row creates its row item first and drops the row
        // cache so the new row can be found; an empty value in an empty row sets nothing and
        // returns false.
        if (roomGroupItem == null && !value.IsNullOrEmpty())
        {
          roomGroupItem = CreateRoomGroupRowItem(row);
          Update();
        }

        if (roomGroupItem != null && base.SetItemValue(row, col, value))
        {
          isValueChanged = true;

          // 諸元グループ名を削除したら行が削除されるので
          switch ((Cols)col)
          {
            case Cols.諸元グループ名:
              // Clearing the group name removes the whole row item after the base class has
              // applied the value.
              if (value.IsNullOrEmpty())
              {
                RowItems.Remove(roomGroupItem);
              }
              break;
          }
        }

        return isValueChanged;
      }

      /// <summary>
      /// Inserts a new row item so RowItems stays ordered by Row. Example: rows 0, 1 and 5 with a
      /// new row 3; the first Row above 3 is 5 at index 2, so the list becomes 0, 1, 3, 5.
      /// </summary>
      private RoomGroupRowItem CreateRoomGroupRowItem(int row)
      {
        var roomGroup = new RoomGroup();
        var roomGroupItem = new RoomGroupRowItem(vm, roomGroup, row);
        // Sets the blank ventilation type, form type, sick-house count and revise value through
        // the row item's setters.
        roomGroupItem.InitRoomGroup();

        int index = RowItems.Count;

        var nextRoomGroupItem = RowItems.FirstOrDefault(item => item.Row > row);
        if (nextRoomGroupItem != null)
        {
          index = RowItems.IndexOf(nextRoomGroupItem);
        }
        RowItems.Insert(index, roomGroupItem);

        return roomGroupItem;
      }

      public override MessageBoxResult WhetherClearItemValue(int row, int col, object value)
      {
        // Confirmation is asked only when the name cell is being cleared, since that deletes the
        // row; every other clear returns None.
        MessageBoxResult result = MessageBoxResult.None;

        switch ((Cols)col)
        {
          case Cols.諸元グループ名:
            if (value.IsNullOrEmpty())
            {
              result = vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            }
            break;
        }

        return result;
      }

      public override bool RowItemExists(int row)
      {
        if (roomGroupRowDic == null)
        {
          // The cache is built on demand from the current RowItems.
          roomGroupRowDic = RowItems.ToDictionary(item => item.Row);
        }
        return roomGroupRowDic.ContainsKey(row);
      }

      public override RoomGroupRowItem GetRowItem(int row)
      {
        if (!RowItemExists(row))
        {
          return null;
        }
        return roomGroupRowDic[row];
      }

      public override void Update()
      {
        roomGroupRowDic = null;
      }

      public override void Redraw()
      {
        base.Redraw();
        vm.OnBindReset();
      }

      public override void RedrawRow()
      {
        base.RedrawRow();
        vm.OnPropertyChanged(UpdateGridRow);
      }

      public int MaxRoomGroupGridCount
      {
        get
        {
          // While read-only the limit equals the current count, so no master read can add rows;
          // otherwise the limit is MaxRowCount.
          return vm.IsReadOnly ? RowItems.Count : MaxRowCount;
        }
      }
    }

    /// <summary>
    /// 諸元グループのグリッドの行
    /// </summary>
    public class RoomGroupRowItem
    {
      private readonly RoomGroupViewModel vm;

      /// <summary>
      /// The group is deep-cloned so edits stay out of the container's item until OK. Row is the
      /// grid position, which can differ from the item's index in RowItems when rows have gaps.
      /// </summary>
      public RoomGroupRowItem(RoomGroupViewModel vm, RoomGroup roomGroup, int row)
      {
        this.vm = vm;
        RoomGroup = roomGroup.DeepClone();
        Row = row;
      }

      public RoomGroup RoomGroup { get; }

      public string Name
      {
        get { return RoomGroup.Name; }
        set { RoomGroup.Name = value; }
      }

      [GridComboBoxCloseConfirm]
      public string VentilationType
      {
        get { return RoomGroup.Ventilation.VentilationType.DisplayName(); }
        set
        {
          // Text that matches no display name, including a blank one, stores None.
          NameValuePair<VentilationTypes> selectedItem =
            vm.VentilationTypeList.FirstOrDefault(item => item.Name == value);
          if (selectedItem == null)
          {
            RoomGroup.Ventilation.VentilationType = VentilationTypes.None;
          }
          else
          {
            RoomGroup.Ventilation.VentilationType = selectedItem.Value;
          }
        }
      }

      public decimal? VentilationPeopleDensity
      {
        get { return RoomGroup.Ventilation.PeopleDensity; }
        set
        {
          // Density and count are kept exclusive: a new density clears the count, and the count
          // setter below clears the density. Example: density 0.2, then count 10 gives null
          // density and count 10. Writing the same value again clears nothing.
          if (RoomGroup.Ventilation.PeopleDensity != value)
          {
            RoomGroup.Ventilation.PeopleDensity = value;
            RoomGroup.Ventilation.PeopleCount = null;
          }
        }
      }

      public decimal? VentilationPeopleCount
      {
        get { return RoomGroup.Ventilation.PeopleCount; }
        set
        {
          if (RoomGroup.Ventilation.PeopleCount != value)
          {
            RoomGroup.Ventilation.PeopleDensity = null;
            RoomGroup.Ventilation.PeopleCount = value;
          }
        }
      }

      public decimal? VentilationPeopleAirVolume
      {
        get { return RoomGroup.Ventilation.PeopleAirVolume; }
        set { RoomGroup.Ventilation.PeopleAirVolume = value; }
      }

      public decimal? VentilationCount
      {
        get { return RoomGroup.Ventilation.VentilationCount; }
        set { RoomGroup.Ventilation.VentilationCount = value; }
      }

      public decimal? VentilationOccupancyAreaPerPerson
      {
        get { return RoomGroup.Ventilation.OccupancyAreaPerPerson; }
        set { RoomGroup.Ventilation.OccupancyAreaPerPerson = value; }
      }

      [GridComboBoxCloseConfirm]
      public decimal? VentilationSickHouseVentilationCount
      {
        get { return RoomGroup.Ventilation.SickHouseVentilationCount; }
        set
        {
          // The value is cut down to one decimal, clamped to 0.0..99.9 by the original value, and
          // then formatted with "#0.0" and parsed back. Examples: 12.37 becomes 12.3, 150 becomes
          // 99.9, and -2 becomes 0.0.
          decimal? newValue = MathUtilities.RoundDown(value, 1) + 0.0m;
          if (value > 99.9m)
          {
            newValue = 99.9m;
          }
          else if (value < 0)
          {
            newValue = 0.0m;
          }
          if (newValue != null)
          {
            string decimalString = ((decimal)newValue).ToString("#0.0");
            newValue = decimalString.ToNullableDecimal();
          }
          RoomGroup.Ventilation.SickHouseVentilationCount = newValue;
        }
      }

      [GridComboBoxCloseConfirm]
      public string IndoorConditionName
      {
        get { return RoomGroup.IndoorCondition.Name; }
        set
        {
          // The name must match a master exactly. A miss, including the blank choice, clears the
          // Uid, name and direct flag and resets both seasons to new AirTemperature objects.
          IndoorConditionMaster hitItem =
            vm.IndoorConditionMasterContainer.Items.FirstOrDefault(item => item.Name == value);
          if (hitItem == null)
          {
            RoomGroup.IndoorCondition.Uid = null;
            RoomGroup.IndoorCondition.Name = null;
            RoomGroup.IndoorCondition.IsDirectInput = false;
            RoomGroup.IndoorCondition.Summer = new AirTemperature();
            RoomGroup.IndoorCondition.Winter = new AirTemperature();
          }
          else
          {
            RoomGroup.IndoorCondition.Uid = hitItem.Uid;
            RoomGroup.IndoorCondition.Name = value;
            RoomGroup.IndoorCondition.IsDirectInput = hitItem.IsDirectInput;
            // A master with fixed values supplies deep-cloned seasons, so later cell edits never
            // reach the master. A direct-input master keeps the row's current values for the user
            // to type over.
            if (!hitItem.IsDirectInput)
            {
              var summer = hitItem.Summer.DeepClone();
              var winter = hitItem.Winter.DeepClone();
              RoomGroup.IndoorCondition.Summer = summer;
              RoomGroup.IndoorCondition.Winter = winter;
            }
          }
        }
      }

      public decimal? IndoorConditionSummerDB
      {
        get { return RoomGroup.IndoorCondition.Summer.DB; }
        set
        {
          RoomGroup.IndoorCondition.Summer.DB = value;
          // Setting dry bulb or humidity makes SetIndoorCondition fill in the wet bulb, enthalpy
          // and absolute humidity; the other three setters store their value only.
          SetIndoorCondition(isSummer: true);
        }
      }

      public decimal? IndoorConditionSummerRH
      {
        get { return RoomGroup.IndoorCondition.Summer.RH; }
        set
        {
          RoomGroup.IndoorCondition.Summer.RH = value;
          SetIndoorCondition(isSummer: true);
        }
      }

      public decimal? IndoorConditionSummerWB
      {
        get { return RoomGroup.IndoorCondition.Summer.WB; }
        set { RoomGroup.IndoorCondition.Summer.WB = value; }
      }

      public decimal? IndoorConditionSummerH
      {
        get { return RoomGroup.IndoorCondition.Summer.H; }
        set { RoomGroup.IndoorCondition.Summer.H = value; }
      }

      public decimal? IndoorConditionSummerX
      {
        get { return RoomGroup.IndoorCondition.Summer.X; }
        set { RoomGroup.IndoorCondition.Summer.X = value; }
      }

      public decimal? IndoorConditionWinterDB
      {
        get { return RoomGroup.IndoorCondition.Winter.DB; }
        set
        {
          RoomGroup.IndoorCondition.Winter.DB = value;
          SetIndoorCondition(isSummer: false);
        }
      }

      public decimal? IndoorConditionWinterRH
      {
        get { return RoomGroup.IndoorCondition.Winter.RH; }
        set
        {
          RoomGroup.IndoorCondition.Winter.RH = value;
          SetIndoorCondition(isSummer: false);
        }
      }

      public decimal? IndoorConditionWinterWB
      {
        get { return RoomGroup.IndoorCondition.Winter.WB; }
        set { RoomGroup.IndoorCondition.Winter.WB = value; }
      }

      public decimal? IndoorConditionWinterH
      {
        get { return RoomGroup.IndoorCondition.Winter.H; }
        set { RoomGroup.IndoorCondition.Winter.H = value; }
      }

      public decimal? IndoorConditionWinterX
      {
        get { return RoomGroup.IndoorCondition.Winter.X; }
        set { RoomGroup.IndoorCondition.Winter.X = value; }
      }

      [GridComboBoxCloseConfirm]
      public string LightingName
      {
        get { return RoomGroup.Lighting.Name; }
        set
        {
          // The name must match a lighting master exactly. A miss, including the blank choice,
          // clears the name, both mode flags and every lighting value.
          RoomLightingMaster rlmaster = vm.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.Name == value);
          if (rlmaster == null)
          {
            RoomGroup.Lighting.Name = null;
            RoomGroup.Lighting.IsDirectInput = false;
            RoomGroup.Lighting.IsClacByPower = false;
            RoomGroup.Lighting.OnePower = null;
            RoomGroup.Lighting.Count = null;
            RoomGroup.Lighting.LightingFormType = LightingFormTypes.None;
            RoomGroup.Lighting.StandardIllumination = null;
            RoomGroup.Lighting.StandardPower = null;
            RoomGroup.Lighting.Illumination = null;
            RoomGroup.Lighting.AppRevise = null;
            RoomGroup.Lighting.Power = null;
          }
          else
          {
            RoomGroup.Lighting.Name = value;
            // Evaluated before the flags are overwritten, so it compares the row's previous mode
            // with the master's.
            bool changedCalcKind = string.IsNullOrWhiteSpace(RoomGroup.Lighting.Name)
                                   || RoomGroup.Lighting.IsDirectInput != rlmaster.IsDirectInput
                                   || RoomGroup.Lighting.IsClacByPower != rlmaster.IsClacByPower;
            RoomGroup.Lighting.IsDirectInput = rlmaster.IsDirectInput;
            RoomGroup.Lighting.IsClacByPower = rlmaster.IsClacByPower;
            if (rlmaster.IsDirectInput)
            {
              // Values are set through the row's own properties, so setting LightingFormType also
              // runs that setter's standard-power lookup.
              LightingOnePower = null;
              LightingCount = null;
              LightingFormType = LightingFormTypes.None.DisplayName();
              LightingStandardIllumination = null;
              LightingStandardPower = null;
              LightingIllumination = null;
              LightingAppRevise = null;
            }
            else if (rlmaster.IsClacByPower)
            {
              LightingFormType = LightingFormTypes.None.DisplayName();
              LightingStandardIllumination = null;
              LightingStandardPower = null;
              LightingIllumination = null;
              LightingAppRevise = null;
              LightingPower = null;
            }
            else
            {
              LightingOnePower = null;
              LightingCount = null;
              // The form type is reset to 蛍光灯_下面開放形 only when the mode changed or no form was
              // chosen; otherwise the user's form is kept.
              if (changedCalcKind || RoomGroup.Lighting.LightingFormType == LightingFormTypes.None)
              {
                LightingFormType = LightingFormTypes.蛍光灯_下面開放形.DisplayName();
              }
              LightingStandardIllumination = rlmaster.StandardIllumination;
              // Uses the form type settled just above. Example: with the master's standard
              // illumination in both illumination cells and revise 1.0, only the form,
              // illumination and revise cells stay editable.
              LightingStandardPower = rlmaster.GetStandardPower(RoomGroup.Lighting.LightingFormType);
              LightingIllumination = rlmaster.StandardIllumination;
              LightingAppRevise = 1.0M;
            }
          }
        }
      }

      public decimal? LightingOnePower
      {
        get { return RoomGroup.Lighting.OnePower; }
        set { RoomGroup.Lighting.OnePower = value; }
      }

      public decimal? LightingCount
      {
        get { return RoomGroup.Lighting.Count; }
        set { RoomGroup.Lighting.Count = value; }
      }

      [GridComboBoxCloseConfirm]
      [GridUndeleteValue]
      public string LightingFormType
      {
        get { return RoomGroup.Lighting.LightingFormType.DisplayName(); }
        set
        {
          // Blank text stores None, while non-blank text that is not in LightingFormTypeList
          // changes nothing.
          if (string.IsNullOrWhiteSpace(value))
          {
            RoomGroup.Lighting.LightingFormType = LightingFormTypes.None;
          }
          else
          {
            NameValuePair<LightingFormTypes> selectedItem =
              vm.LightingFormTypeList.FirstOrDefault(item => item.Name == value);
            if (selectedItem != null)
            {
              RoomGroup.Lighting.LightingFormType = selectedItem.Value;

              RoomLightingMaster rlmaster = null;
              // The master for the power lookup depends on the mode: the first by-power master, or
              // the same-named master for design illumination. Either way the first direct-input
              // master is the fallback, and StandardPower stays as it was when no master is found.
              if (RoomGroup.Lighting.IsClacByPower)
              {
                rlmaster = vm.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.IsClacByPower);
              }
              else if (!RoomGroup.Lighting.IsDirectInput)
              {
                rlmaster = vm.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.Name == RoomGroup.Lighting.Name);
              }
              if (rlmaster == null)
              {
                rlmaster = vm.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput);
              }

              if (rlmaster != null)
              {
                LightingStandardPower = rlmaster.GetStandardPower(selectedItem.Value);
              }
            }
          }
        }
      }

      public decimal? LightingStandardIllumination
      {
        get { return RoomGroup.Lighting.StandardIllumination; }
        set { RoomGroup.Lighting.StandardIllumination = value; }
      }

      public decimal? LightingStandardPower
      {
        get { return RoomGroup.Lighting.StandardPower; }
        set { RoomGroup.Lighting.StandardPower = value; }
      }

      public decimal? LightingIllumination
      {
        get { return RoomGroup.Lighting.Illumination; }
        set { RoomGroup.Lighting.Illumination = value; }
      }

      public decimal? LightingAppRevise
      {
        get { return RoomGroup.Lighting.AppRevise; }
        set { RoomGroup.Lighting.AppRevise = value; }
      }

      public decimal? LightingPower
      {
        get { return RoomGroup.Lighting.Power; }
        set { RoomGroup.Lighting.Power = value; }
      }

      [GridComboBoxCloseConfirm]
      public string HumanName
      {
        get { return RoomGroup.Human.Name; }
        set
        {
          // The name must match a human master exactly; a miss clears the name, the flag and both
          // heat values.
          RoomHumanMaster hitItem = vm.MasterData.RoomHumanMasterContainer.Items.FirstOrDefault(item => item.Name == value);
          if (hitItem == null)
          {
            RoomGroup.Human.Name = null;
            RoomGroup.Human.IsDirectInput = false;
            RoomGroup.Human.ValueSH = null;
            RoomGroup.Human.ValueLH = null;
          }
          else
          {
            RoomGroup.Human.Name = value;
            RoomGroup.Human.IsDirectInput = hitItem.IsDirectInput;
            // A fixed master supplies the sensible and latent values, while a direct-input master
            // leaves the current ones for the user to enter.
            if (!hitItem.IsDirectInput)
            {
              HumanValueSH = hitItem.ValueSH;
              HumanValueLH = hitItem.ValueLH;
            }
          }
        }
      }

      public decimal? HumanDensity
      {
        // Density and count are shared with the ventilation section and have no setter; IsLocked
        // locks these two columns in every case.
        get { return VentilationPeopleDensity; }
      }

      public decimal? HumanCount
      {
        get { return VentilationPeopleCount; }
      }

      public decimal? HumanValueSH
      {
        get { return RoomGroup.Human.ValueSH; }
        set { RoomGroup.Human.ValueSH = value; }
      }

      public decimal? HumanValueLH
      {
        get { return RoomGroup.Human.ValueLH; }
        set { RoomGroup.Human.ValueLH = value; }
      }

      [GridComboBoxCloseConfirm]
      public string OtherInnerHeatName
      {
        get { return RoomGroup.OtherInnerHeat.Name; }
        set
        {
          // A miss clears the name, the flag and AppPower; the five other heat values are left
          // untouched.
          RoomOtherInnerHeatMaster rohmaster = vm.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == value);
          if (rohmaster == null)
          {
            RoomGroup.OtherInnerHeat.Name = null;
            RoomGroup.OtherInnerHeat.IsDirectInput = false;
            RoomGroup.OtherInnerHeat.AppPower = null;
          }
          else
          {
            RoomGroup.OtherInnerHeat.Name = value;
            RoomGroup.OtherInnerHeat.IsDirectInput = rohmaster.IsDirectInput;
            // Only a fixed master supplies the small-appliance power, taken from its
            // StandardPower.
            if (!rohmaster.IsDirectInput)
            {
              OtherInnerHeatAppPower = rohmaster.StandardPower;
            }
          }
        }
      }

      public decimal? OtherInnerHeatAppPower
      {
        get { return RoomGroup.OtherInnerHeat.AppPower; }
        set { RoomGroup.OtherInnerHeat.AppPower = value; }
      }

      public decimal? OtherInnerHeatAppLoadRate
      {
        get { return RoomGroup.OtherInnerHeat.AppLoadRate; }
        set { RoomGroup.OtherInnerHeat.AppLoadRate = value; }
      }

      public decimal? OtherInnerHeatLargeAppPower
      {
        get { return RoomGroup.OtherInnerHeat.LargeAppPower; }
        set { RoomGroup.OtherInnerHeat.LargeAppPower = value; }
      }

      public decimal? OtherInnerHeatLargeAppLoadRate
      {
        get { return RoomGroup.OtherInnerHeat.LargeAppLoadRate; }
        set { RoomGroup.OtherInnerHeat.LargeAppLoadRate = value; }
      }

      public decimal? OtherInnerHeatValueSH
      {
        get { return RoomGroup.OtherInnerHeat.ValueSH; }
        set { RoomGroup.OtherInnerHeat.ValueSH = value; }
      }

      public decimal? OtherInnerHeatValueLH
      {
        get { return RoomGroup.OtherInnerHeat.ValueLH; }
        set { RoomGroup.OtherInnerHeat.ValueLH = value; }
      }

      /// <summary>
      /// The grid position; insert and delete shift it, and it must stay unique because the row
      /// cache is keyed by it.
      /// </summary>
      public int Row { get; set; }

      public void InitRoomGroup()
      {
        // Run through the setters, so "" becomes None unless a ventilation type's display name is
        // empty, and LightingFormType "" takes the blank branch to None.
        VentilationType = "";
        VentilationSickHouseVentilationCount = null;
        LightingFormType = "";
        LightingAppRevise = null;
      }

      /// <summary>
      /// For a direct-input condition, the first fixed master whose season dry bulb and humidity
      /// both equal the row's supplies wet bulb, enthalpy and absolute humidity; otherwise
      /// CalcAirTemperature derives them. Rows linked to a fixed master always calculate. Equality
      /// on decimal? means a null dry bulb and humidity match a master whose values are also null.
      /// </summary>
      private void SetIndoorCondition(bool isSummer)
      {
        if (isSummer)
        {
          if (RoomGroup.IndoorCondition.IsDirectInput)
          {
            IndoorConditionMaster hitItem = vm.IndoorConditionMasterContainer.Items.FirstOrDefault(
              item => !item.IsDirectInput
                      && item.Summer.DB == IndoorConditionSummerDB
                      && item.Summer.RH == IndoorConditionSummerRH);
            if (hitItem != null)
            {
              IndoorConditionSummerWB = hitItem.Summer.WB;
              IndoorConditionSummerH = hitItem.Summer.H;
              IndoorConditionSummerX = hitItem.Summer.X;
              return;
            }
          }
          RoomGroup.IndoorCondition.Summer.CalcAirTemperature();
        }
        else
        {
          if (RoomGroup.IndoorCondition.IsDirectInput)
          {
            IndoorConditionMaster hitItem = vm.IndoorConditionMasterContainer.Items.FirstOrDefault(
              item => !item.IsDirectInput
                      && item.Winter.DB == IndoorConditionWinterDB
                      && item.Winter.RH == IndoorConditionWinterRH);
            if (hitItem != null)
            {
              IndoorConditionWinterWB = hitItem.Winter.WB;
              IndoorConditionWinterH = hitItem.Winter.H;
              IndoorConditionWinterX = hitItem.Winter.X;
              return;
            }
          }
          RoomGroup.IndoorCondition.Winter.CalcAirTemperature();
        }
      }
    }

    /// <summary>
    /// 諸元グループのグリッドのセル表示
    /// </summary>
    public class RoomGroupGridCellView : ICellView
    {
      private readonly RoomGroupViewModel vm;

      public RoomGroupGridCellView(RoomGroupViewModel vm)
      {
        this.vm = vm;
      }

      /// <summary>
      /// セルの入力不可かどうか
      /// </summary>
      /// <param name="row">行</param>
      /// <param name="col">列</param>
      public bool? IsLocked(int row, int col)
      {
        // Returns true for locked and false for editable. Read-only locks every cell.
        if (vm.IsReadOnly)
        {
          return true;
        }

        var rowItem = vm.RoomGroupsGrid.GetRowItem(row);
        if (rowItem == null)
        {
          // An empty row returns null for its name cell and locks every other cell, so a new row
          // starts from its name.
          if (col == (int)RoomGroupGrid.Cols.諸元グループ名)
          {
            return null;
          }
          return true;
        }

        // The indoor values open only for a named direct-input condition.
        if (string.IsNullOrWhiteSpace(rowItem.IndoorConditionName) || !rowItem.RoomGroup.IndoorCondition.IsDirectInput)
        {
          if (col >= (int)RoomGroupGrid.Cols.設計用屋内条件_夏期_乾球温度
              && col <= (int)RoomGroupGrid.Cols.設計用屋内条件_冬期_絶対湿度)
          {
            return true;
          }
        }

        // Without a lighting name every lighting value column is locked.
        if (string.IsNullOrWhiteSpace(rowItem.LightingName))
        {
          if (col >= (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_1台当たりの消費電力
              && col <= (int)RoomGroupGrid.Cols.照明負荷)
          {
            return true;
          }
        }
        // Per mode, the cells left open are: only total power for direct input, OnePower and count
        // when calculated from power, and form type, corrected illumination and revise for design
        // illumination.
        if (rowItem.RoomGroup.Lighting.IsDirectInput)
        {
          if (col >= (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_1台当たりの消費電力
              && col <= (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_補正)
          {
            return true;
          }
        }
        else if (rowItem.RoomGroup.Lighting.IsClacByPower)
        {
          if (col >= (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_形式
              && col <= (int)RoomGroupGrid.Cols.照明負荷)
          {
            return true;
          }
        }
        else
        {
          if (col == (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_1台当たりの消費電力
              || col == (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_台数
              || col == (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_設計照度
              || col == (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_消費電力
              || col == (int)RoomGroupGrid.Cols.照明負荷)
          {
            return true;
          }
        }

        // Taken together, the two human checks always lock density and count, and leave sensible
        // and latent heat open only for a named direct-input entry.
        if (string.IsNullOrWhiteSpace(rowItem.HumanName) || !rowItem.RoomGroup.Human.IsDirectInput)
        {
          if (col >= (int)RoomGroupGrid.Cols.人体負荷_人員密度
              && col <= (int)RoomGroupGrid.Cols.人体負荷_潜熱)
          {
            return true;
          }
        }

        if (rowItem.RoomGroup.Human.IsDirectInput)
        {
          if (col >= (int)RoomGroupGrid.Cols.人体負荷_人員密度
              && col <= (int)RoomGroupGrid.Cols.人体負荷_人員)
          {
            return true;
          }
        }

        // Small-appliance power is locked unless the entry is direct input, which includes rows
        // with no other-heat name; the remaining heat columns are always editable.
        if (!rowItem.RoomGroup.OtherInnerHeat.IsDirectInput)
        {
          if (col == (int)RoomGroupGrid.Cols.内部発熱負荷_小形_消費電力)
          {
            return true;
          }
        }

        return false;
      }

      public bool IsValueVisible(int row, int col)
      {
        // Empty rows show no values at all.
        var rowItem = vm.RoomGroupsGrid.GetRowItem(row);
        if (rowItem == null)
        {
          return false;
        }

        if (col == (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_1台当たりの消費電力
            || col == (int)RoomGroupGrid.Cols.照明負荷_消費電力より算出_台数)
        {
          // OnePower and count appear only in the power mode. Form type and revise appear only in
          // the design-illumination mode, while the remaining lighting cells are shown in every
          // mode.
          return rowItem.RoomGroup.Lighting.IsClacByPower;
        }
        if (col == (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_形式
            || col == (int)RoomGroupGrid.Cols.照明負荷_設計照度より算出_補正)
        {
          return !(rowItem.RoomGroup.Lighting.IsDirectInput || rowItem.RoomGroup.Lighting.IsClacByPower);
        }

        return true;
      }
    }

    /// <summary>
    /// 諸元グループのグリッドの行挿入
    /// </summary>
    public class RoomGroupGridInsertRows : IEditRows
    {
      private readonly RoomGroupViewModel vm;
      private readonly RoomGroupGrid viewModelGrid;

      public RoomGroupGridInsertRows(RoomGroupViewModel vm, RoomGroupGrid roomGroupGrid)
      {
        this.vm = vm;
        viewModelGrid = roomGroupGrid;
      }

      public bool CanEditRows()
      {
        bool result = true;

        if (viewModelGrid.RowItems.Any())
        {
          RoomGroupRowItem lastItem = viewModelGrid.RowItems.LastOrDefault();
          // Refuses when the last row would move past Row 99. Example: last Row 97 with 3 selected
          // rows gives 100 > 99 and is refused; with 2 selected rows it gives 99, which is
          // allowed.
          if (lastItem != null
              && lastItem.Row + viewModelGrid.SelectedRows.Count() > RoomGroupViewModel.MaxRowCount - 1)
          {
            vm.ShowMessage("入力した行がシート外にはみ出してしまうため、行挿入できません。",
              "行挿入", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            result = false;
          }
        }

        return result;
      }

      public MessageBoxResult WhetherEditRow(int row)
      {
        // Insertion needs no confirmation.
        return MessageBoxResult.None;
      }

      public bool EditRows(int startRow, int rowCount)
      {
        return ShiftRows(startRow, rowCount);
      }

      /// <summary>
      /// Moves every item at or after startRow down by shiftRowCount, walking from the last row
      /// upward. Lookups use the cache keyed by the old Row values, which this loop does not
      /// rebuild. Example: rows 0, 2, 3 with two rows inserted at 1 become 0, 4, 5. It returns true
      /// whenever any row exists.
      /// </summary>
      public bool ShiftRows(int startRow, int shiftRowCount)
      {
        bool isChanged = false;

        var lastItem = viewModelGrid.RowItems.LastOrDefault();

        if (lastItem != null)
        {
          int lastOldRow = lastItem.Row;
          for (int oldRow = lastOldRow; oldRow >= startRow; oldRow--)
          {
            var oldRoomGroupItem = viewModelGrid.GetRowItem(oldRow);
            if (oldRoomGroupItem != null)
            {
              oldRoomGroupItem.Row = oldRoomGroupItem.Row + shiftRowCount;
            }
          }
          isChanged = true;
        }

        return isChanged;
      }
    }

    /// <summary>
    /// 諸元グループのグリッドの行削除
    /// </summary>
    public class RoomGroupGridDeleteRows : IEditRows
    {
      private readonly RoomGroupViewModel vm;
      private readonly RoomGroupGrid viewModelGrid;

      public RoomGroupGridDeleteRows(RoomGroupViewModel vm, RoomGroupGrid roomGroupGrid)
      {
        this.vm = vm;
        viewModelGrid = roomGroupGrid;
      }

      public bool CanEditRows()
      {
        return true;
      }

      public MessageBoxResult WhetherEditRow(int row)
      {
        // Each row deletion is confirmed through the shared prompt.
        return vm.ShowMessage("削除しますか?", "削除", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
      }

      public bool EditRows(int startRow, int rowCount)
      {
        // Empty rows inside the range return a null item, which the list does not contain, so only
        // existing items are removed.
        for (int oldRow = startRow; oldRow < startRow + rowCount; oldRow++)
        {
          var rowItem = viewModelGrid.GetRowItem(oldRow);
          viewModelGrid.RowItems.Remove(rowItem);
        }

        // Rows after the deleted range move up by its size. Example: rows 0..5 with 2 rows deleted
        // at 1 remove rows 1 and 2, and rows 3, 4, 5 become 1, 2, 3.
        return ShiftRows(startRow + rowCount, -1 * rowCount);
      }

      public bool ShiftRows(int startRow, int shiftRowCount)
      {
        bool isChanged = false;

        var lastItem = viewModelGrid.RowItems.LastOrDefault();

        if (lastItem != null)
        {
          int lastOldRow = lastItem.Row;
          // Walks upward from startRow; each lookup uses the old Row from the cache built before
          // this loop, so items already moved up are still found by their old number.
          for (int oldRow = startRow; oldRow <= lastOldRow; oldRow++)
          {
            var oldRoomGroupItem = viewModelGrid.GetRowItem(oldRow);
            if (oldRoomGroupItem != null)
            {
              oldRoomGroupItem.Row = oldRoomGroupItem.Row + shiftRowCount;
            }
          }
          isChanged = true;
        }

        return isChanged;
      }
    }
  }
}
