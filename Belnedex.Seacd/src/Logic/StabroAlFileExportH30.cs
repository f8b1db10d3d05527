/*
 * Builds a STABRO load-calculation H30 document from the current project, and either saves it as a
 * new file or passes it to an update dialog for an existing file. Export asks which path to take.
 * NewExport loads a template document and a JSON master from fixed paths, fills them through
 * SetProjectData and saves the result. UpdateExport loads a file the user picks, checks its format
 * and hands it, with the master, to StabroFileExportView. SetProjectData runs four fillers in
 * order (building info, district and outdoor data, indoor conditions, then rooms), and the static
 * isNew flag carries which export path ran into CreateRoomData. GetAlmDocument and the two list
 * methods build or read a document and wrap its rooms in AlmRoomAdapterH30.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Belnedex.CommonEntity;
using Belnedex.Stabro.AcLoad.Model;
using Belnedex.Stabro.AcLoad.Model.Entity;
using Belnedex.Seacd.Command;
using System.Windows;
using Room = Belnedex.Stabro.AcLoad.Model.Entity.Room;


namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Stabro負荷計算H30用AlDocumentエクスポート関連の処理
    /// </summary>
    public static class StabroAlFileExportH30
    {
        #region メンバ
        /// <summary>
        /// NewExport sets this to true and UpdateExport sets it to false; in this class only
        /// CreateRoomData reads it, to decide whether the sash calculation category is written.
        /// GetAlmDocument leaves it as the last export set it, which is false before any export has
        /// run.
        /// </summary>
        private static bool isNew;
        #endregion

        /// <summary>
        /// STAL出力
        /// </summary>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        public static void Export(Project project, MasterData masterData)
        {
            // Yes creates a new file and No updates an existing one; Cancel or closing the box
            // matches neither check, so nothing happens.
            var messageBoxResult = MessageBox.Show("SeACDからSTABRO負荷計算を新規作成します。\n\n「はい」...新規作成\n「いいえ」...既存ファイルを更新", 
                "STABRO負荷計算H30ファイルのエクスポート", 
                MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                NewExport(project, masterData);
                return;
            }
            if (messageBoxResult == MessageBoxResult.No) UpdateExport(project, masterData);
        }

        /// <summary>
        /// STAL出力（新規作成）
        /// </summary>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        private static void NewExport(Project project, MasterData masterData)
        {
            // Must be set before SetProjectData runs, because CreateRoomData reads it while
            // building each room.
            isNew = true;
            WorkViewLogic.Validation();

            // The suggested name is the project path with the H30 extension appended; the dialog
            // gets only its file-name part, and its folder when no export directory has been
            // remembered yet.
            var projectPath = project.CombineFilePath("", true);
            var stalPath = projectPath + ModelConstants.AlmExtensionNameH30;

            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "STABRO負荷計算H30ファイルのエクスポート";
            saveFileDialog.InitialDirectory = project.ViewCache.ExportDirectory ?? Path.GetDirectoryName(stalPath);
            saveFileDialog.FileName = Path.GetFileName(stalPath);
            saveFileDialog.Filter = ModelConstants.AlmFilterH30;
            Exception exception = null;
            // Compared with true so that a null result, as from a dialog that failed to open,
            // counts as not confirmed; that failure is then reported in the else branch.
            if (FileTools.ShowDialog(saveFileDialog, out exception) == true)
            {
                // The chosen folder is remembered on the project, so the next export, new or
                // update, opens there.
                project.ViewCache.ExportDirectory = Path.GetDirectoryName(saveFileDialog.FileName);
                var path = saveFileDialog.FileName;
                // An existing target is copied to a backup path before it is overwritten; Copy is
                // told not to overwrite an existing backup, and any failure here is swallowed so
                // the export still goes ahead.
                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        string backupPath =  FileTools.GetBackupFilePath(path);
                        System.IO.File.Copy(path, backupPath, false);
                    }
                    catch { }
                }
                try
                {
                    var assemply = Assembly.GetExecutingAssembly();
                    var executingExePath = assemply.Location;
                    var currentDirectoryPath = Path.Combine(Path.GetDirectoryName(executingExePath));

                    // The template document and the master are loaded from fixed H30 paths on
                    // every export, so each new file starts from the same template and not from an
                    // earlier export.
                    var almDocument = (AlmDocument)EntityBase.LoadFile<AlmDocument>(ModelConstants.AlmDocumentPathH30);
                    var almMaster = (AlmMaster)EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathH30);

                    // Fills the template from Project.Current, then saves it to the chosen path
                    // before STABRO is launched on it.
                    SetProjectData(almDocument, almMaster, Project.Current, masterData);
                    almDocument.SaveFile(path);
                    var isUpdateOutdoorCondition = "";
                    // When the design outdoor condition is user data, SetDesignDistrictData takes
                    // the district tables from a template district, so the launch message lists
                    // those items for the user to check in STABRO.
                    if (!IsOutdoorConditionStabroAlMaster(Project.Current, almMaster))
                    {
                        isUpdateOutdoorCondition = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。\nSTABRO負荷計算にて、確認および設定してください。\n" +
                            "\n「設計用屋外条件」－「最多風向」" +
                            "\n「ガラス面標準日射取得IG」" +
                            "\n「太陽高度、太陽方位」" +
                            "\n「見掛けの太陽高度と方位角」" +
                            "\n「実効温度差ETD」" +
                            "\n「暖房設計用地中温度」";
                    }
                    // The extra text stays empty when the outdoor condition came from the master;
                    // in that case only the base message is shown.
                    ExportCommands.TryRunStabroApplication(path, "STABRO負荷計算H30ファイルのエクスポート", isUpdateOutdoorCondition);
                }
                catch (Exception e)
                {
                    // Any failure while loading, filling or saving is shown to the user and ends
                    // the export, so STABRO is not launched.
                    ExceptionLogic.Show(e);
                }
            }
            else
            {
                if (exception != null)
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
            }
        }

        /// <summary>
        /// STAL出力（更新）
        /// </summary>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        private static void UpdateExport(Project project, MasterData masterData)
        {
            // Cleared so that any room built after this point leaves the sash calculation category
            // at the Room's initial value.
            isNew = false;
            WorkViewLogic.Validation();
            var projectPath = project.CombineFilePath("", true);

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "更新するSTABRO負荷計算H30ファイルを開く";
            // Without a remembered export directory, the dialog opens in the project's folder.
            openFileDialog.InitialDirectory = project.ViewCache.ExportDirectory ?? Path.GetDirectoryName(projectPath);
            openFileDialog.Filter = ModelConstants.AlmFilterH30;
            openFileDialog.FilterIndex = 0;
            Exception exception = null;

            if (FileTools.ShowDialog(openFileDialog, out exception) == true)
            {
                project.ViewCache.ExportDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                var almDocument = (AlmDocument)null;
                var almMaster = (AlmMaster)null;
                // Read or parse errors are swallowed here and show up below as the same format
                // warning as a wrong DataID or version.
                try
                {
                    almDocument = (AlmDocument)EntityBase.LoadFile<AlmDocument>(openFileDialog.FileName);
                    // A file is accepted only when its DataID names the STABRO load document and
                    // its format major version is 1. The master is loaded only then, so almMaster
                    // also serves as the success flag.
                    if (almDocument.Information.DataID == "Belnedex.Stabro.AcLoad" && almDocument.Information.FormatVersion.Major == 1)
                    {
                        almMaster = (AlmMaster)EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathH30);

                    }
                }
                catch { }

                // A null master means the file failed to load or did not pass the check; the user
                // gets a warning naming the file, and the update stops.
                if (almMaster == null)
                {
                    var message = ProjectFileLogic.GetOpenErrorMessageText(openFileDialog.FileName, "STABRO負荷計算のファイル形式と異なります。");
                    var exceptionb = new Exception(message);
                    ExceptionLogic.Show(exceptionb, MessageBoxImage.Warning);
                    return;
                }
                // The dialog is owned by the main window and receives the loaded document, the
                // master and the chosen path. On OK, STABRO is launched on the view model's
                // OutputPath.
                var stabroFileExportView = new StabroFileExportView();
                var stabroFileExportViewModel = new StabroFileExportViewModel(project, masterData, almDocument, almMaster, openFileDialog.FileName);
                stabroFileExportView.DataContext = stabroFileExportViewModel;
                stabroFileExportView.Owner = MainView.Current;
                if (stabroFileExportView.ShowDialog() == true)
                {
                    var isUpdateOutdoorCondition = "";
                    // The notice is added only when the user chose in the dialog to update the
                    // outdoor condition and that condition is user data, so its district tables
                    // cannot come from the master.
                    if (stabroFileExportViewModel.IsUpdateOutdoorCondition && !IsOutdoorConditionStabroAlMaster(project, almMaster))
                    {
                        isUpdateOutdoorCondition = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは更新していません。\nSTABRO負荷計算にて、確認および設定してください。\n" +
                                "\n「設計用屋外条件」－「最多風向」" +
                                "\n「ガラス面標準日射取得IG」" +
                                "\n「太陽高度、太陽方位」" +
                                "\n「見掛けの太陽高度と方位角」" +
                                "\n「実効温度差ETD」" +
                                "\n「暖房設計用地中温度」";
                    }
                    ExportCommands.TryRunStabroApplication(stabroFileExportViewModel.OutputPath, "STABRO負荷計算H30ファイルのエクスポート", isUpdateOutdoorCondition);
                }
            }
            else
            {
                // A dialog that could not be opened is reported; a plain cancel returns silently.
                if (exception != null)
                    ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
            }
        }

        /// <summary>
        /// Builds the same filled document as NewExport, but from the project argument, without
        /// saving it or asking the user anything. On failure the error is shown and null is
        /// returned, which GetAlmRoomsFromProject turns into an empty list.
        /// </summary>
        public static AlmDocument GetAlmDocument(Project project, MasterData masterData)
        {
            try
            {
                var assemply = Assembly.GetExecutingAssembly();
                var executingExePath = assemply.Location;
                var currentDirectoryPath = Path.Combine(Path.GetDirectoryName(executingExePath));

                var almDocument = (AlmDocument)EntityBase.LoadFile<AlmDocument>(ModelConstants.AlmDocumentPathH30);
                var almMaster = (AlmMaster)EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathH30);

                SetProjectData(almDocument, almMaster, project, masterData);
                return almDocument;
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
                return null;
            }
        }

        /// <summary>
        /// 設計用建築データ
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static void SetDesignConditionData(AlmDocument almDocument, Project project)
        {
            // Copies the project's building information field by field, with Address going to
            // Location, BuildingUses to Model, BuildingStructure to Construction, ReportWriter to
            // Writer and Remark to Note.
            almDocument.BuildingInfo.Subject = project.BuildingInfo.Subject;
            almDocument.BuildingInfo.Name = project.BuildingInfo.Name;
            almDocument.BuildingInfo.Location = project.BuildingInfo.Address;
            almDocument.BuildingInfo.Model = project.BuildingInfo.BuildingUses;
            almDocument.BuildingInfo.Construction = project.BuildingInfo.BuildingStructure;
            almDocument.BuildingInfo.GroundFloorCount = project.BuildingInfo.GroundFloorCount;
            almDocument.BuildingInfo.UndergroundFloorCount = project.BuildingInfo.UndergroundFloorCount;
            almDocument.BuildingInfo.PenthouseFloorCount = project.BuildingInfo.PenthouseFloorCount;
            // The total floor space is rounded to zero decimals before the int cast, so for
            // example 1234.4 becomes 1234 by rounding, not by truncation.
            almDocument.BuildingInfo.Area = (int?)MathUtilities.Round(project.BuildingInfo.TotalFloorSpace, 0);
            almDocument.BuildingInfo.Writer = project.BuildingInfo.ReportWriter;
            almDocument.BuildingInfo.Note = project.BuildingInfo.Remark;
        }

        private static bool IsOutdoorConditionStabroAlMaster(Project project, AlmMaster almMaster)
        {
            // True only when the condition is a read-only one and the master also has an outdoor
            // condition whose ID equals its Number. A user-edited condition, or a number the
            // master lacks, counts as user data.
            return project.BuildingInfo.OutdoorCondition.IsReadOnly && almMaster.OutdoorConditions.Any(item => item.ID == project.BuildingInfo.OutdoorCondition.Number);
        }

        /// <summary>
        /// 設計用地区データ
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static void SetDesignDistrictData(AlmDocument almDocument, AlmMaster almMaster, Project project)
        {
            // Master branch: the document takes the master's district and outdoor condition for
            // the project's number, and then each season and time-type slot is filled from the
            // master's per-season, per-time values.
            if (IsOutdoorConditionStabroAlMaster(project, almMaster))
            {
                almDocument.DesignDistrict = (DesignDistrict)almMaster.DesignDistricts.FirstOrDefault(item =>
                    item.OutdoorConditionID == project.BuildingInfo.OutdoorCondition.Number);
                var outdoorCondition = (OutdoorCondition)almMaster.OutdoorConditions.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.OutdoorConditionID);
                almDocument.OutdoorCondition = outdoorCondition;

                foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                {
                    foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                    {
                        // The enum's numeric value is the time key, both for the document slot and
                        // for the master lookups.
                        int time = (int)timeType;
                        var detail = almDocument.ReadOutdoorConditionByTime(season, time);
                        detail.ID = outdoorCondition.ID;
                        detail.DB = outdoorCondition.DB(season, time);
                        detail.RH = outdoorCondition.RH(season, time);
                        detail.H = outdoorCondition.H(season, time);
                        detail.X = outdoorCondition.X(season, time);
                    }
                }
            }
            else
            {
                // User branch: the master entries with ID 25 are used as a template. Their IDs are
                // replaced with -1 and their name with the project's condition name before they
                // are placed in the document.
                var outdoorCondition = project.BuildingInfo.OutdoorCondition;
                int newId = 25;
                int noID = -1;
                almDocument.DesignDistrict = (DesignDistrict)almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == newId);
                almDocument.DesignDistrict.ID = noID; //ユーザーTag
                almDocument.DesignDistrict.OutdoorConditionID = noID;
                almDocument.DesignDistrict.CombinationDistrictName = outdoorCondition.Name;

                var newOutdoorCondition = (OutdoorCondition)almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == newId);
                newOutdoorCondition.ID = noID; //ユーザーTag
                newOutdoorCondition.Name = outdoorCondition.Name;
                // Only the daily maximum dry-bulb temperatures are copied onto the template
                // condition: the summer one from the cooling daily-max value and the winter one
                // from the heating value.
                newOutdoorCondition.SummerDBMaxOfDay = outdoorCondition.CoolingDailyMax.DB;
                newOutdoorCondition.WinterDBMaxOfDay = outdoorCondition.Heating.DB;
                almDocument.OutdoorCondition = newOutdoorCondition;

                // Each summer slot takes the project's value for its time type, while every winter
                // slot gets the same heating values; for example, all time types share Heating.DB.
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    var summer = almDocument.ReadOutdoorConditionByTime(SeasonType.Summer, (int)timeType);
                    summer.ID = noID;
                    summer.DB = outdoorCondition.GetValue(timeType).DB;
                    summer.RH = outdoorCondition.GetValue(timeType).RH;
                    summer.H = outdoorCondition.GetValue(timeType).H;
                    summer.X = outdoorCondition.GetValue(timeType).X;

                    var winter = almDocument.ReadOutdoorConditionByTime(SeasonType.Winter, (int)timeType);
                    winter.ID = noID;
                    winter.DB = outdoorCondition.Heating.DB;
                    winter.RH = outdoorCondition.Heating.RH;
                    winter.H = outdoorCondition.Heating.H;
                    winter.X = outdoorCondition.Heating.X;
                }
            }

            // The remaining district tables are chosen through the IDs on the document's
            // DesignDistrict, which in the user branch are those of the template district. Each
            // list is cleared before the matching master rows are added, so no rows from the
            // template document remain.
            almDocument.GlassSurfaceSolarHeatDistrict = (GlassSurfaceSolarHeatDistrict)almMaster.GlassSurfaceSolarHeatDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID);
            almDocument.GlassSurfaceSolarHeats.Clear();
            almDocument.GlassSurfaceSolarHeats.AddRange(almMaster.GlassSurfaceSolarHeats.Where(item => item.DistrictID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID));

            almDocument.SunAngleDistrict = (SunAngleDistrict)almMaster.SunAngleDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.SunAngleDistrictID);
            almDocument.SunAngles.Clear();
            almDocument.SunAngles.AddRange(almMaster.SunAngles.Where(item => item.DistrictID == almDocument.DesignDistrict.SunAngleDistrictID));

            almDocument.ApparentSunAngleDistrict = (ApparentSunAngleDistrict)almMaster.ApparentSunAngleDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.ApparentSunAngleDistrictID);
            almDocument.ApparentSunAngles.Clear();
            almDocument.ApparentSunAngles.AddRange(almMaster.ApparentSunAngles.Where(item => item.DistrictID == almDocument.DesignDistrict.ApparentSunAngleDistrictID));

            almDocument.EtdDistrict = (EtdDistrict)almMaster.EtdDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.EtdDistrictID);
            almDocument.Etds.Clear();
            almDocument.Etds.AddRange(almMaster.Etds.Where(item => item.DistrictID == almDocument.DesignDistrict.EtdDistrictID));

            // Underground temperature is a single record, not a list, so it is only looked up and
            // assigned, with no clearing or refilling.
            almDocument.UndergroundTemp = (UndergroundTemperature)almMaster.UndergroundTemps.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.UndergroundTempID);

        }

        /// <summary>
        /// Runs the four fillers in a fixed order on the same document. SetRoomData comes last, and
        /// its indoor-condition IDs match those that SetIndoorConditions assigns, because
        /// GetIndoorConditionRoomID recomputes that numbering from the project.
        /// </summary>
        private static void SetProjectData(AlmDocument almDocument, AlmMaster almMaster, Project project, MasterData masterData)
        {
            SetDesignConditionData(almDocument, project);
            SetDesignDistrictData(almDocument, almMaster, project);
            SetIndoorConditions(almDocument, project);
            SetRoomData(almDocument, project, masterData);
        }

        /// <summary>
        /// 室内条件マスタ
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private static void SetIndoorConditions(AlmDocument almDocument, Project project)
        {
            // IDs for added conditions start after the read-only and direct-input conditions,
            // which are counted here but never added.
            var count = project.BuildingInfo.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly || item.IsDirectInput);
            foreach (var indoorCondition in project.BuildingInfo.IndoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly && !item.IsDirectInput))
            {
                // A user condition is exported only when at least one air-conditioned room uses
                // it, and the counter advances only for exported ones. For example, with two
                // read-only conditions and user conditions C (used), D (unused) and E (used), C
                // gets ID 2, D is skipped and E gets 3.
                if (project.RoomContainer.Items.Any(room =>
                    (room.IsAirCondition && room.IndoorCondition.Uid == indoorCondition.Uid)))
                {
                    // Tag keeps the project condition's Uid, which links the exported row back to
                    // its source.
                    var iC = new IndoorCondition()
                    {
                        Tag = indoorCondition.Uid,
                        ID = count,
                        IsReadOnly = false,
                        Name = indoorCondition.Name,
                        SummerDB = indoorCondition.Summer.DB,
                        SummerWB = indoorCondition.Summer.WB,
                        SummerDP = indoorCondition.Summer.DP,
                        SummerRH = indoorCondition.Summer.RH,
                        SummerH = indoorCondition.Summer.H,
                        SummerX = indoorCondition.Summer.X,
                        WinterDB = indoorCondition.Winter.DB,
                        WinterWB = indoorCondition.Winter.WB,
                        WinterDP = indoorCondition.Winter.DP,
                        WinterRH = indoorCondition.Winter.RH,
                        WinterH = indoorCondition.Winter.H,
                        WinterX = indoorCondition.Winter.X,
                        Note = indoorCondition.Note,
                    };
                    almDocument.IndoorConditions.Add(iC);
                    count++;
                }
            }
        }

        /// <summary>
        /// 室データ
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private static void SetRoomData(AlmDocument almDocument, Project project, MasterData masterData)
        {
            // Room IDs start at 1 and follow the order of the air-conditioned rooms in the
            // project.
            int id = 1;
            int zoneId = 0;
            // Every room goes into the first zone, in document order, that no other zone names as
            // its parent; if there is no such zone, zoneId stays 0.
            foreach (var zone in almDocument.Zones)
            {
                if (!almDocument.Zones.Any(item => item.ParentID == zone.ID))
                {
                    zoneId = zone.ID;
                    break;
                }
            }

            // Rooms without air conditioning are left out of the document.
            foreach (var room in project.RoomContainer.Items.Where(item => item.IsAirCondition))
            {
                Room newRoom = CreateRoomData(project, masterData, room);
                newRoom.ID = id;
                id++;
                newRoom.ZoneID = zoneId;
                almDocument.Rooms.Add(newRoom);
            }
        }

        /// <summary>
        /// The room's indoor-condition ID as SetIndoorConditions numbers the exported conditions:
        /// a read-only or direct-input condition keeps its position, a user condition follows
        /// them in the order of the user conditions that air-conditioned rooms use, and 0 when
        /// the room's condition is not in the project.
        /// </summary>
        internal static int GetIndoorConditionRoomID(Project project, Model.Room room)
        {
            // Example: A and B are read-only, C is used by an air-conditioned room, D is unused
            // and E is used. A room on E finds index 4; count is 2, and among A to D only C is a
            // used user condition, so the result is 3, the same ID SetIndoorConditions gives E.
            var items = project.BuildingInfo.IndoorConditionMasterContainer.Items;
            var found = items.FirstOrDefault(item => item.Uid == room.IndoorCondition.Uid);
            var index = items.IndexOf(found);
            // A room whose condition is not in the list gets 0.
            if (index < 0) return 0;
            // A read-only or direct-input condition returns its index in the whole list; for
            // example, B at index 1 gives 1.
            if (found.IsReadOnly || found.IsDirectInput) return index;
            var count = items.Count(item => item.IsReadOnly || item.IsDirectInput);
            return count + items.Take(index).Count(ic => !ic.IsReadOnly && !ic.IsDirectInput &&
                project.RoomContainer.Items.Any(r => r.IsAirCondition && r.IndoorCondition.Uid == ic.Uid));
        }

        private static Room CreateRoomData(Project project, MasterData masterData, Model.Room room)
        {
            // The room's indoor-condition temperatures and humidities are copied along with the
            // condition ID. RoomCount is fixed at 1, and AreaExpression is the area written as
            // text.
            var newRoom = new Room()
            {
                C_IsAirCondition = room.C_IsAirCondition,
                C_IsEnabled = room.C_IsEnabled,
                FloorUid = room.FloorUid = room.FloorUid,
                FloorName = room.Floor.Name,
                Name = room.Name,
                Number = room.Number,

                AreaExpression = room.Area.ToString(),
                Area = room.Area,
                FloorHeight = room.FloorHeight,
                CeilingHeight = room.CeilingHeight,
                Volume = room.Volume,
                RoomCount = 1,

                IndoorConditionRoomID = GetIndoorConditionRoomID(project, room),
                IndoorConditionSummerDB = room.IndoorCondition.Summer.DB,
                IndoorConditionSummerRH = room.IndoorCondition.Summer.RH,
                IndoorConditionSummerH = room.IndoorCondition.Summer.H,
                IndoorConditionSummerX = room.IndoorCondition.Summer.X,
                IndoorConditionWinterDB = room.IndoorCondition.Winter.DB,
                IndoorConditionWinterRH = room.IndoorCondition.Winter.RH,
                IndoorConditionWinterH = room.IndoorCondition.Winter.H,
                IndoorConditionWinterX = room.IndoorCondition.Winter.X,
            };

            // Lighting takes one of three forms. Direct input writes only the power per square
            // meter and per room, with room ID 0. Power-based lighting writes per-unit power and
            // unit count, with room ID 10001. Otherwise the standard lighting master is used.
            if (room.Lighting.IsDirectInput)
            {
                newRoom.LightingLoadRoomID = 0;
                newRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;   //消費電力
                newRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;     //消費電力　全灯
            }
            else if (room.Lighting.IsClacByPower)
            {
                newRoom.LightingLoadRoomID = 10001;
                newRoom.LightingLoadPowerConsumptionPerUnit = room.Lighting.OnePower;
                // A missing unit count stays null and does not become 0.
                newRoom.LightingLoadUnitCount = room.Lighting.Count != null ? (int)room.Lighting.Count : (int?)null;
            }
            else
            {
                // The room ID is the index of the first master entry with the room lighting's
                // name, minus one, so index 3 gives 2. The form type is shifted down by one as
                // well, so form type 1 maps to LightingLoadType value 0.
                var lightingMasterContainer = Model.MasterData.GetRoomLightingMasterContainer(masterData, ModelConstants.StabroNumbers.平成30年版);
                newRoom.LightingLoadRoomID = lightingMasterContainer.Items.IndexOf(
                    lightingMasterContainer.Items.FirstOrDefault(item => item.Name == room.Lighting.Name)) - 1;
                newRoom.LightingLoadType = ConvertUtilities.ToEnum<LightingLoadType>((int)room.Lighting.LightingFormType - 1);
                newRoom.LightingLoadStandardIllumination = room.Lighting.StandardIllumination;
                newRoom.LightingLoadPowerConsumption = room.Lighting.StandardPower;
                newRoom.LightingLoadCorrectedIllumination = room.Lighting.Illumination;
                newRoom.LightingLoadcorrectionCoef = room.Lighting.AppRevise;
                newRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;   //消費電力
                newRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;     //消費電力　全灯
            }

            // Human load is written as a direct people count, with no density and room ID 0, using
            // the ventilation people count and the room's sensible and latent values.
            newRoom.HumanLoadRoomID = 0;
            newRoom.HumanLoadPeopleDensity = null;
            newRoom.HumanLoadPeopleCount = room.Ventilation.PeopleCount;
            newRoom.HumanLoadSH = room.Human.ValueSH;
            newRoom.HumanLoadLH = room.Human.ValueLH;

            // The other-heat room ID is the index of the first project master entry whose name
            // matches the room's, counted from 0 with no shift, unlike lighting.
            newRoom.OtherLoadRoomID = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.IndexOf(project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name));
            newRoom.OtherLoadOAPowerConsumption = room.OtherInnerHeat.AppPower;
            newRoom.OtherLoadOALoadRate = room.OtherInnerHeat.AppLoadRate;
            newRoom.OtherLoadLargePowerConsumption = room.OtherInnerHeat.LargeAppPower;
            newRoom.OtherLoadLargeLoadRate = room.OtherInnerHeat.LargeAppLoadRate;
            newRoom.OtherLoadSH = room.OtherInnerHeat.ValueSH;
            newRoom.OtherLoadLH = room.OtherInnerHeat.ValueLH;

            // The sash calculation category is set to 0 only for a new export; in an update it
            // stays at the Room's initial value.
            if (isNew) newRoom.DraftLoadSashCalcCategory = 0;
            newRoom.DraftLoadDoorSummerVentilationCount = room.Draft.VentilationCountCooling;
            newRoom.DraftLoadDoorSummerAirVolume = room.Draft.WindVolumeCooling;
            newRoom.DraftLoadDoorWinterVentilationCount = room.Draft.VentilationCountHeating;
            newRoom.DraftLoadDoorWinterAirVolume = room.Draft.WindVolumeHeating;

            //外気条件
            newRoom.OutdoorAirPerPpeople = room.Ventilation.PeopleAirVolume;
            newRoom.OutdoorAirPerRoom = room.Ventilation.TotalPeopleVentilationVolume;
            newRoom.OutdoorAirIsCalc = room.Ventilation.HeatExchangerExists;
            // Heat exchange rates are written only when the room has a heat exchanger, rounded to
            // whole numbers (for example, 72.6 becomes 73); otherwise they stay at the Room's
            // initial values.
            if (room.Ventilation.HeatExchangerExists)
            {
                newRoom.OutdoorAirSummerRate = MathUtilities.Round(room.Ventilation.CoolingTotalHeatExchangeEfficiency, 0);
                newRoom.OutdoorAirWinterRate = MathUtilities.Round(room.Ventilation.HeatingTotalHeatExchangeEfficiency, 0);
            }

            // A calc type of 0 stays 0; any other value is shifted down by one before the enum
            // conversion, so 2 becomes 1.
            newRoom.AirconCalcType = room.AirConditionCalcType == 0 ? 0 : ConvertUtilities.ToEnum<AirconCalcType>((int)room.AirConditionCalcType - 1);
            // The remaining settings are fixed defaults written into every room regardless of
            // project data: ceiling correction by type, sensible-load factors, direction
            // coefficients, blinds closed, blind solar value 116, no winter inner calculation and
            // no minus handling.
            newRoom.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.CalcByType;
            newRoom.CeilingTempCorrectionCoefDirectInput = 1.00m;
            newRoom.SHLoadCorrectionCoefSummarMargin = 1.10m;
            newRoom.SHLoadCorrectionCoefSummarIntermittent = 1.10m;
            newRoom.SHLoadCorrectionCoefSummerFun = 1.05m;
            newRoom.SHLoadCorrectionCoefWinterMargin = 1.10m;
            newRoom.SHLoadCorrectionCoefWinterIntermittent = 1.10m;
            newRoom.DirectionCoefCsv = "1.2,1.2,1.1,1.1,1.1,1.1,1.1,1.1,1.05,1.05,1,1.05,1.05,1.1,1.1,1.1,1.1,1.1";
            newRoom.BlindAt9OpenCloseType = BlindOpenType.Close;
            newRoom.BlindOtherAt9OpenCloseType = BlindOpenType.Close;
            newRoom.BlindSolarHeatValue = 116;
            newRoom.WinterInnerIsCalc = false; //計算しない　初期設定
            newRoom.MinusTypeSummer = LoadValueMinusType.None;
            newRoom.MinusTypeWinter = LoadValueMinusType.None;

            return newRoom;
        }

        /// <summary>
        /// The rooms come from a freshly built document, so they reflect the project as it is now
        /// and not any saved file; if the build fails, the result is an empty list.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromProject(Project project, MasterData masterData)
        {
            var list = new List<IAlmRoom>();

            var almDocument = GetAlmDocument(project, masterData);
            if (almDocument == null) return list;
            foreach (var room in almDocument.Rooms)
            {
                list.Add(new AlmRoomAdapterH30(room));
            }
            return list;
        }

        /// <summary>
        /// Wraps the rooms of an already loaded document without changing it, one adapter per room,
        /// in document order.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromAlmDocument(AlmDocument almDocument)
        {
            var list = new List<IAlmRoom>();
            foreach (var room in almDocument.Rooms)
            {
                list.Add(new AlmRoomAdapterH30(room));
            }
            return list;
        }

    }
}
