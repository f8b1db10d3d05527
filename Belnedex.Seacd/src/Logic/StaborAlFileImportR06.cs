/*
 * Imports a STABRO load-calculation R6 file into a project. Import lets the user pick a file and
 * checks its header. It appends room-load records found under the file's RoomLoads folder and
 * reads a load-calculation master from a fixed path. It then passes the document and master to a
 * modal import view, and on confirmation saves outdoor-condition data and updates the project.
 * CreateImportRoomInfoList converts each room of such a document into a project Room, resolving
 * settings against the master, the document and the project's indoor-condition masters, with
 * GetLightingFormType mapping lighting types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Belnedex.Stabro.AcLoad7.Model;
using Belnedex.Stabro.AcLoad7.Model.Entity;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// All members are static and no fields are shared, so each call works only on its arguments
    /// and the file the user picks.
    /// </summary>
    public static class StaborAlFileImportR06
    {
        /// <summary>
        /// STABROファイル読み込み画面表示
        /// </summary>
        /// <param name="project"></param>
        /// <param name="isNew"></param>
        public static bool Import(Model.Project project, bool isNew = false)
        {
            // Returns true only when a file of the expected format loads, the user confirms the
            // import view, and the outdoor-condition data is written and the project updated. A
            // cancelled file dialog, a format or load failure, or closing the view without
            // confirming all return false.
            WorkViewLogic.Validation();

            var openDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = "STABRO負荷計算R6ファイルのインポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                DefaultExt = Model.ModelConstants.AlmExtensionNameR06,
                Filter = Model.ModelConstants.AlmFilterR06,
                FilterIndex = 0,
            };
            Exception exception;
            // ShowDialog yields a nullable result, and GetValueOrDefault treats null like false,
            // so only an explicit OK continues. When the dialog could not be shown, exception is
            // set and the else-if branch reports it; a plain cancel returns false with no message.
            if (FileTools.ShowDialog(openDialog, out exception).GetValueOrDefault())
            {
                //最終読込位置保存
                Root.FileAccessDirPath = Path.GetDirectoryName(openDialog.FileName);

                //アルミファイル読込
                AlmDocument doc = null;
                // master doubles as the success flag. It is assigned only after the header check
                // passes and all room loads are appended, and it is read from a fixed path rather
                // than from the chosen file.
                AlmMaster master = null;
                // Any exception in this block is swallowed, whether from loading, the header check
                // or JSON reading. master then stays null, and the single format warning below is
                // shown instead of the exception's own message.
                try
                {
                    // The document is loaded first so that its header can be checked before the
                    // archive contents and the master are read.
                    doc = AlmDocument.LoadFileForApp(openDialog.FileName);
                    // Only documents whose DataID is "Belnedex.Stabro.AcLoad7" with format major
                    // version 3 are read further. Any other file leaves master null and ends in
                    // the format warning below.
                    if (doc.AlmInformation.DataID == "Belnedex.Stabro.AcLoad7" && doc.AlmInformation.FormatVersion.Major == 3)
                    {
                        // データ部のjsonファイルを結合
                        string zipArchiveDirPath;
                        // This second load is used for its out parameter: the directory holding
                        // the file's unpacked archive contents, in which the RoomLoads folder is
                        // looked for.
                        var ds = Belnedex.CommonEntity.EntityBase.LoadFile<AlmDocument>(openDialog.FileName, null, out zipArchiveDirPath);
                        var roomLoadDirPath = System.IO.Path.Combine(zipArchiveDirPath, "RoomLoads");
                        // A missing RoomLoads folder is not an error; the document then keeps only
                        // the room loads it already had.
                        if (Directory.Exists(roomLoadDirPath))
                        {
                            var roomLoadFilePathList = Directory.GetFiles(roomLoadDirPath).ToList();
                            // Sorting fixes the order in which each file's records are appended,
                            // instead of relying on the order Directory.GetFiles returns. The
                            // comparison is by string, so a file named 10 is read before one named
                            // 9.
                            roomLoadFilePathList.Sort();
                            foreach (var path in roomLoadFilePathList)
                            {
                                // Each file holds a JSON list of RoomLoad. An empty list adds
                                // nothing, and a read failure jumps to the catch with master still
                                // null.
                                var roomLoads = Belnedex.CommonEntity.EntityBase.DeserializeJsonFile<List<RoomLoad>>(path);
                                doc.RoomLoads.AddRange(roomLoads);
                            }
                        }

                        // 負荷計算マスター
                        master = Belnedex.CommonEntity.EntityBase.DeserializeJsonFile<AlmMaster>(Model.ModelConstants.AlmConstantPathR06);
                    }
                }
                catch
                {
                    //変換エラーはマスタ取得失敗メッセージの方で表示する
                }

                // Reached both when DataID or the major version does not match and when loading
                // threw, so both cases show the same warning and return false.
                if (master == null)
                {
                    var msg = ProjectFileLogic.GetOpenErrorMessageText(openDialog.FileName, "STABRO負荷計算のファイル形式と異なります。");
                    Exception ex = new Exception(msg);
                    ExceptionLogic.Show(ex, System.Windows.MessageBoxImage.Warning);
                    return false;
                }

                //ファイル選択画面へ
                {
                    var view = new View.StabroFileImportViewR06();
                    // The view model receives the loaded document, the master and the chosen file
                    // name; isNew is passed through unchanged.
                    var viewModel = new ViewModel.StabroFileImportViewModelR06(project, doc, master, openDialog.FileName, isNew);
                    view.DataContext = viewModel;
                    view.Owner = View.MainView.Current;
                    view.ShowDialog();
                    // DialogResult is nullable; a null or false result skips the save and update
                    // and falls through to return false.
                    if (view.DialogResult.GetValueOrDefault())
                    {
                        //気象データをユーザーファイルに保存
                        var filePath = Model.OutdoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, project.BuildingInfo.StabroNumber);
                        // The outdoor-condition container is written to a file whose path is built
                        // from the general master directory and the building's StabroNumber,
                        // before project.Update runs.
                        project.BuildingInfo.OutdoorConditionMasterContainer.SaveUserJson(filePath);

                        //更新処理
                        project.Update();
                        return true;
                    }
                }
            }
            else if (exception != null)
            {
                // Only reached when the dialog itself failed to open; the exception from
                // ShowDialog is shown along with the message.
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
            }
            return false;
        }

        /// <summary>
        /// Builds one ImportRoomInfo per entry of almDocument.Rooms, in the same order, so an empty
        /// Rooms collection yields an empty list. Each item carries the floor name and a new Room
        /// filled from the file room. Master entries are looked up by ID in almMaster, and indoor
        /// conditions are matched by name against seacdProject's masters.
        /// </summary>
        public static List<ViewModel.ImportRoomInfo> CreateImportRoomInfoList(Stabro.AcLoad7.Model.AlmDocument almDocument, Stabro.AcLoad7.Model.AlmMaster almMaster, Seacd.Model.Project seacdProject)
        {
            var list = new List<ViewModel.ImportRoomInfo>();

            foreach (var almRoom in almDocument.Rooms)
            {
                var item = new ViewModel.ImportRoomInfo();

                //ファイルの室情報を取得
                item.FloorName = almRoom.FloorName;

                //　負荷計算Roomオブジェクト取得
                var room = new Seacd.Model.Room()
                {
                    //基本情報
                    C_IsAirCondition = almRoom.C_IsAirCondition,
                    C_IsEnabled = almRoom.C_IsEnabled,
                    Name = almRoom.Name,
                    Number = almRoom.Number,
                    Area = almRoom.Area,
                    FloorHeight = almRoom.FloorHeight,
                    CeilingHeight = almRoom.CeilingHeight,
                    Volume = almRoom.Volume,
                };

                //換気条件
                room.Ventilation.PeopleDensity = almRoom.HumanLoadPeopleDensity;
                room.Ventilation.PeopleCount = almRoom.HumanLoadPeopleCount;
                room.Ventilation.PeopleAirVolume = almRoom.OutdoorAirPerPpeople;
                room.Ventilation.VentilationCount = almRoom.OutdoorAirTimes;
                // Designing ventilation volume is always treated as direct input and taken from
                // OutdoorAirDesign, whatever the per-person and air-change values are.
                room.Ventilation.IsDesigningVolumeDirectInput = true;
                room.Ventilation.DesigningVentilationVolume = almRoom.OutdoorAirDesign;
                // Enthalpy exchange efficiencies are copied only when OutdoorAirIsCalc is true; in
                // every other case both are cleared to null.
                if (almRoom.OutdoorAirIsCalc == true)
                {
                    room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = almRoom.OutdoorAirSummerRate;
                    room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = almRoom.OutdoorAirWinterRate;
                }
                else
                {
                    room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = null;
                    room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = null;
                }

                //冷暖房区分
                switch (almRoom.AirconCalcType)
                {
                    // A value other than the three listed leaves AirConditionCalcType as the new
                    // Room had it.
                    case AirconCalcType.MainAircon://冷暖房負荷
                        room.AirConditionCalcType = Seacd.Model.ModelConstants.AirConditionCalcTypes.冷暖房負荷;
                        break;
                    case AirconCalcType.SummerAircon://冷房負荷のみ
                        room.AirConditionCalcType = Seacd.Model.ModelConstants.AirConditionCalcTypes.冷房負荷のみ;
                        break;
                    case AirconCalcType.WinterAircon://暖房負荷のみ
                        room.AirConditionCalcType = Seacd.Model.ModelConstants.AirConditionCalcTypes.暖房負荷のみ;
                        break;
                }

                //室内条件
                var almIndoorConditionMaster = almMaster.IndoorConditions.FirstOrDefault(item2 => item2.ID == almRoom.IndoorConditionRoomID);
                // When a master entry matches IndoorConditionRoomID, the first project
                // indoor-condition master with the same Name is used. If the project has no such
                // name, neither Name nor Uid is set here.
                if (almIndoorConditionMaster != null)
                {
                    //同名の室内条件マスターを割り当て
                    var roomIndoorConditionMaster = seacdProject.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(item2 => item2.Name == almIndoorConditionMaster.Name);
                    if (roomIndoorConditionMaster != null)
                    {
                        room.IndoorCondition.Name = roomIndoorConditionMaster.Name;
                        room.IndoorCondition.Uid = roomIndoorConditionMaster.Uid;
                    }
                }
                else
                {
                    //ユーザ定義
                    var userIndoorCondition = almDocument.IndoorConditions.FirstOrDefault(item2 => item2.ID == almRoom.IndoorConditionRoomID);
                    // User-defined conditions are searched in the document by the same ID, but
                    // only when the master lookup found nothing.
                    if (userIndoorCondition != null)
                    {
                        room.IndoorCondition.Name = userIndoorCondition.Name;
                        room.IndoorCondition.Uid = userIndoorCondition.Uid;
                    }
                }
                // Falls back to direct input when the ID is 0 or no lookup set a Uid. For example,
                // a master entry named A with no project master named A leaves Uid as the new Room
                // had it; if that is null, the room becomes direct input. With ID 0, Name is
                // replaced even if a lookup matched, while any Uid set above is kept.
                if (almRoom.IndoorConditionRoomID == 0 || room.IndoorCondition.Uid == null)
                {
                    //直接入力
                    room.IndoorCondition.Name = "(直接入力)";
                    room.IndoorCondition.IsDirectInput = true;
                }

                //室内条件（温熱）夏季
                var airTemperatureSummer = new Seacd.Model.AirTemperature()
                {
                    DB = almRoom.IndoorConditionSummerDB,
                    RH = almRoom.IndoorConditionSummerRH,
                    H = almRoom.IndoorConditionSummerH,
                    X = almRoom.IndoorConditionSummerX,
                };
                // WB is computed only after DB, RH, H and X are assigned, so it works from the
                // imported values; winter follows the same order below.
                airTemperatureSummer.CalcWB();
                room.IndoorCondition.Summer = airTemperatureSummer;

                //室内条件（温熱）冬季
                var airTemperatureWinter = new Seacd.Model.AirTemperature()
                {
                    DB = almRoom.IndoorConditionWinterDB,
                    RH = almRoom.IndoorConditionWinterRH,
                    H = almRoom.IndoorConditionWinterH,
                    X = almRoom.IndoorConditionWinterX,
                };
                airTemperatureWinter.CalcWB();
                room.IndoorCondition.Winter = airTemperatureWinter;

                //照明条件
                var lightingPowerConsumptions = almMaster.LightingPowerConsumptions.FirstOrDefault(item2 => item2.ID == almRoom.LightingLoadRoomID);
                // When a lighting master entry matches LightingLoadRoomID, only its name comes
                // from the master. Form type, illumination, power and correction factor all come
                // from the file room.
                if (lightingPowerConsumptions != null)
                {
                    //マスタ選択有の場合
                    room.Lighting.Name = lightingPowerConsumptions.Name;
                    room.Lighting.LightingFormType = GetLightingFormType(almRoom.LightingLoadType);
                    room.Lighting.StandardIllumination = almRoom.LightingLoadStandardIllumination;
                    room.Lighting.StandardPower = almRoom.LightingLoadPowerConsumption;
                    room.Lighting.Illumination = almRoom.LightingLoadCorrectedIllumination;
                    room.Lighting.AppRevise = almRoom.LightingLoadcorrectionCoef;
                }
                else
                {
                    //マスタ選択無
                    if (almRoom.LightingLoadRoomID == 10001)
                    {
                        //消費電力より算出入力
                        room.Lighting.Name = "(消費電力より算出入力)";
                        // An unmatched ID of 10001 selects per-unit power and unit count; any
                        // other unmatched ID, including one missing from the master, becomes
                        // direct input.
                        room.Lighting.IsClacByPower = true;
                        room.Lighting.OnePower = almRoom.LightingLoadPowerConsumptionPerUnit;
                        room.Lighting.Count = almRoom.LightingLoadUnitCount;
                    }
                    else
                    {
                        //直接入力
                        room.Lighting.Name = "(直接入力)";
                        room.Lighting.IsDirectInput = true;
                        room.Lighting.Power = almRoom.LightingLoadPowerConsumptionPerSquareMeter;
                        room.Lighting.PowerTotal = almRoom.LightingLoadPowerConsumptionPerRoom;
                    }
                }
                // Power and PowerTotal are taken from the file room after every branch. The
                // direct-input values above therefore end up the same, and the master and per-unit
                // branches carry them too.
                room.Lighting.Power = almRoom.LightingLoadPowerConsumptionPerSquareMeter;
                room.Lighting.PowerTotal = almRoom.LightingLoadPowerConsumptionPerRoom;

                // 人体発熱
                // 詳細設定はない
                room.Human.Name = "(直接入力)";
                // Human heat is always direct input, with the file's sensible and latent values.
                room.Human.IsDirectInput = true;
                room.Human.ValueSH = almRoom.HumanLoadSH;
                room.Human.ValueLH = almRoom.HumanLoadLH;

                // OA機器発熱
                var officeMachinePowerConsumptions = almMaster.OfficeMachinePowerConsumptions.FirstOrDefault(item2 => item2.ID == almRoom.OtherLoadRoomID);
                // Matched by OtherLoadRoomID: a master match supplies the name and power, and
                // otherwise power comes from the room. The load rate below is taken from the room
                // in both cases.
                if (officeMachinePowerConsumptions != null)
                {
                    //マスタ選択有の場合
                    room.OtherInnerHeat.Name = officeMachinePowerConsumptions.Name;
                    room.OtherInnerHeat.AppPower = officeMachinePowerConsumptions.PowerConsumption;
                }
                else
                {
                    //直接入力
                    room.OtherInnerHeat.Name = "(直接入力)";
                    room.OtherInnerHeat.IsDirectInput = true;
                    room.OtherInnerHeat.AppPower = almRoom.OtherLoadOAPowerConsumption;
                }
                room.OtherInnerHeat.AppLoadRate = almRoom.OtherLoadOALoadRate;

                // 大型機器発熱
                room.OtherInnerHeat.LargeAppPower = almRoom.OtherLoadLargePowerConsumption;
                room.OtherInnerHeat.LargeAppLoadRate = almRoom.OtherLoadLargeLoadRate;
                room.OtherInnerHeat.ValueSH = almRoom.OtherLoadSH;
                room.OtherInnerHeat.ValueLH = almRoom.OtherLoadLH;

                // 計算結果
                var roomLoad = almDocument.ReadRoomLoad(almRoom.ID);
                // With no stored result for the room ID, every cooling time slot and both heating
                // values are set to null rather than left as they were.
                if (roomLoad == null)
                {
                    // roomLoadがなかった場合
                    room.LoadValue.IndoorCoolingSHTime.Value9 = null;
                    room.LoadValue.IndoorCoolingSHTime.Value12 = null;
                    room.LoadValue.IndoorCoolingSHTime.Value14 = null;
                    room.LoadValue.IndoorCoolingSHTime.Value16 = null;
                    room.LoadValue.IndoorCoolingLHTime.Value9 = null;
                    room.LoadValue.IndoorCoolingLHTime.Value12 = null;
                    room.LoadValue.IndoorCoolingLHTime.Value14 = null;
                    room.LoadValue.IndoorCoolingLHTime.Value16 = null;
                    room.LoadValue.IndoorHeating = null;
                    room.LoadValue.OutdoorAirCoolingTime.Value9 = null;
                    room.LoadValue.OutdoorAirCoolingTime.Value12 = null;
                    room.LoadValue.OutdoorAirCoolingTime.Value14 = null;
                    room.LoadValue.OutdoorAirCoolingTime.Value16 = null;
                    room.LoadValue.OutdoorAirHeating = null;
                }
                else
                {
                    // Slots Value9, Value12, Value14 and Value16 take the At09, At12, At14 and
                    // At16 summer values, and heating takes the single winter value. Indoor
                    // cooling uses separate sensible and latent totals, while outdoor-air cooling
                    // uses the total.
                    room.LoadValue.IndoorCoolingSHTime.Value9 = roomLoad.LoadTotal.IndoorLoadTotal.SummerSH.At09;
                    room.LoadValue.IndoorCoolingSHTime.Value12 = roomLoad.LoadTotal.IndoorLoadTotal.SummerSH.At12;
                    room.LoadValue.IndoorCoolingSHTime.Value14 = roomLoad.LoadTotal.IndoorLoadTotal.SummerSH.At14;
                    room.LoadValue.IndoorCoolingSHTime.Value16 = roomLoad.LoadTotal.IndoorLoadTotal.SummerSH.At16;
                    room.LoadValue.IndoorCoolingLHTime.Value9 = roomLoad.LoadTotal.IndoorLoadTotal.SummerLH.At09;
                    room.LoadValue.IndoorCoolingLHTime.Value12 = roomLoad.LoadTotal.IndoorLoadTotal.SummerLH.At12;
                    room.LoadValue.IndoorCoolingLHTime.Value14 = roomLoad.LoadTotal.IndoorLoadTotal.SummerLH.At14;
                    room.LoadValue.IndoorCoolingLHTime.Value16 = roomLoad.LoadTotal.IndoorLoadTotal.SummerLH.At16;
                    room.LoadValue.IndoorHeating = roomLoad.LoadTotal.IndoorLoadTotal.WinterTH;
                    room.LoadValue.OutdoorAirCoolingTime.Value9 = roomLoad.LoadTotal.OutdoorAirLoad.SummerTH.At09;
                    room.LoadValue.OutdoorAirCoolingTime.Value12 = roomLoad.LoadTotal.OutdoorAirLoad.SummerTH.At12;
                    room.LoadValue.OutdoorAirCoolingTime.Value14 = roomLoad.LoadTotal.OutdoorAirLoad.SummerTH.At14;
                    room.LoadValue.OutdoorAirCoolingTime.Value16 = roomLoad.LoadTotal.OutdoorAirLoad.SummerTH.At16;
                    room.LoadValue.OutdoorAirHeating = roomLoad.LoadTotal.OutdoorAirLoad.WinterTH;
                }

                // Each item is added whether or not any lookup matched, so the list has exactly
                // one entry per document room.
                item.Room = room;
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Type1 through Type5 each map to their own LightingFormTypes member; null or any other
        /// value returns None.
        /// </summary>
        static Seacd.Model.ModelConstants.LightingFormTypes GetLightingFormType(LightingLoadType? lightingLoadType)
        {
            if (lightingLoadType != null)
            {
                switch (lightingLoadType.Value)
                {
                    case LightingLoadType.Type1:
                        return Seacd.Model.ModelConstants.LightingFormTypes.蛍光灯_下面開放形;
                    case LightingLoadType.Type2:
                        return Seacd.Model.ModelConstants.LightingFormTypes.蛍光灯_ルーバー有;
                    case LightingLoadType.Type3:
                        return Seacd.Model.ModelConstants.LightingFormTypes.蛍光灯_アクリルカバー有;
                    case LightingLoadType.Type4:
                        return Seacd.Model.ModelConstants.LightingFormTypes.LED_下面開放形;
                    case LightingLoadType.Type5:
                        return Seacd.Model.ModelConstants.LightingFormTypes.LED_ルーバー有;
                }
            }
            return Seacd.Model.ModelConstants.LightingFormTypes.None;
        }
    }
}
