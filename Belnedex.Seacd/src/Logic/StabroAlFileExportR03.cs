/*
 * Builds a STABRO load-calculation R3 document (AlmDocument) from the project and either saves it
 * as a new file or passes a chosen existing file to an update dialog. Export asks Yes/No/Cancel.
 * NewExport loads a template document and master constants, fills them through SetProjectData and
 * saves the result. UpdateExport loads a chosen file, checks its identity and hands it to
 * StabroFileExportView and its view model. The static isNew flag set by each path is later read by
 * SetDesignConditionData. GetAlmDocument and the two GetAlmRooms methods build or wrap the same
 * data in memory without writing a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Belnedex.CommonEntity;
using Belnedex.Stabro.AcLoad6.Model;
using Belnedex.Stabro.AcLoad6.Model.Entity;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Belnedex.Seacd.Command;

namespace Belnedex.Seacd.Logic
{
    public static class StabroAlFileExportR03
    {
        /// <summary>
        /// Set to true by NewExport and to false by UpdateExport, and read only by
        /// SetDesignConditionData, so that method depends on the last export path taken (false
        /// before any export). SetDesignDistrictData has a parameter with the same name that hides
        /// this field, so the field has no effect inside that method.
        /// </summary>
        private static bool isNew;

        public static void Export(Project project, MasterData masterData)
        {
            // Yes creates a new file and No updates an existing one. Cancel, or closing the box,
            // matches neither branch, so nothing happens.
            var result = MessageBox.Show("SeACDからSTABRO負荷計算を新規作成します。\n\n「はい」...新規作成\n「いいえ」...既存ファイルを更新",
                    "STABRO負荷計算R3ファイルのエクスポート",
                      MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

            if (result == MessageBoxResult.Yes)
            {
                NewExport(project, masterData);
            }
            else if (result == MessageBoxResult.No)
            {
                UpdateExport(project, masterData);
            }
        }

        private static void NewExport(Project project, MasterData masterData)
        {
            isNew = true;

            WorkViewLogic.Validation();

            #region
            // Only the file-name part of this path is used to seed the dialog. The folder comes
            // from Root.GetFileAccessDirPath, which is updated after each successful pick.
            string initialFileName = project.CombineFilePath("", true) + ModelConstants.AlmExtensionNameR03;
            var dlg = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "STABRO負荷計算R3ファイルのエクスポート",
                InitialDirectory = Root.GetFileAccessDirPath(),
                FileName = Path.GetFileName(initialFileName),
                Filter = ModelConstants.AlmFilterR03,
            };

            Exception exOpendialog = null;
            // When the result is not true, exOpendialog tells a failure to open the dialog
            // (reported below) apart from a plain cancel, which is silently ignored.
            bool? opendialogResult = FileTools.ShowDialog(dlg, out exOpendialog);

            if (opendialogResult == true)
            {
                // Remembers the chosen folder so the next file dialog opens there.
                Root.FileAccessDirPath = Path.GetDirectoryName(dlg.FileName);

                string filepath = dlg.FileName;
                //ファイル上書き前にバックアップをとる
                if (File.Exists(filepath))
                {
                    // With overwrite set to false, File.Copy throws if the backup path already
                    // exists. Every copy failure is swallowed so that the export itself still goes
                    // ahead.
                    try
                    {
                        string backupFilepath = FileTools.GetBackupFilePath(filepath);
                        File.Copy(filepath, backupFilepath, false);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    #region データ設定
                    // The target file is never read: the document always starts from the fixed
                    // template and master constants, and SaveFileForApp then overwrites whatever
                    // was at filepath.
                    AlmDocument almDocument = AlmDocument.LoadFileForApp(ModelConstants.AlmDocumentPathR03);
                    AlmMaster almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR03);
                    
                    SetProjectData(almDocument, almMaster, project, masterData);
                    almDocument.SaveFileForApp(filepath);
                    #endregion

                    //アウトドア条件が地域選択以外の場合は、アウトドア条件のみ「設定していません」を表示する。

                    string strMessage = "";

                    // The note is added only when the outdoor condition is not backed by the
                    // master. In that case SetDesignDistrictData copies the listed district tables
                    // from the master district with outdoor condition ID 25, so the user must
                    // check them in STABRO.
                    if (!IsOutdoorConditionStabroAlMaster(project, almMaster))
                    {
                        strMessage = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。"
                            + "\nSTABRO負荷計算にて、確認および設定してください。"
                            + "\n\n「設計用屋外条件」－「最多風向」"
                            + "\n「ガラス面標準日射取得IG」"
                            + "\n「太陽高度、太陽方位」"
                            + "\n「見掛けの太陽高度と方位角」"
                            + "\n「実効温度差ETD」"
                            + "\n「暖房設計用地中温度」";
                    }

                    // Runs only after the save succeeded, because any exception above jumps to the
                    // catch and skips it.
                    ExportCommands.TryRunStabroApplication(filepath, "STABRO負荷計算R3ファイルのエクスポート", strMessage);

                }
                catch (Exception err)
                {
                    // Shows any failure while loading the template, deserialising the master,
                    // filling or saving. No partial-file cleanup is done here.
                    ExceptionLogic.Show(err);
                }
            }
            else if (exOpendialog != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exOpendialog);
            }
            #endregion
        }

        //登録済み室データを更新する
        private static void UpdateExport(Project project, MasterData masterData)
        {
            isNew = false;

            WorkViewLogic.Validation();

            #region
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "更新するSTABRO負荷計算R3ファイルを開く";
            dlg.InitialDirectory = Root.GetFileAccessDirPath();
            dlg.Filter = ModelConstants.AlmFilterR03;
            dlg.FilterIndex = 0;

            Exception exOpendialog = null;
            bool? opendialogResult = FileTools.ShowDialog(dlg, out exOpendialog);

            if (opendialogResult == true)
            {
                Root.FileAccessDirPath = Path.GetDirectoryName(dlg.FileName);

                AlmDocument almDocument = null;
                AlmMaster almMaster = null;

                try
                {
                    // The file is accepted only when DataID is exactly this string and the
                    // format's major version is 2. Any other file, or an exception while loading,
                    // leaves almMaster null.
                    almDocument = AlmDocument.LoadFileForApp(dlg.FileName);
                    if (almDocument.Information.DataID == "Belnedex.Stabro.AcLoad" && almDocument.Information.FormatVersion.Major == 2)
                    {
                        almMaster =  EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR03);
                    }
                }
                catch
                {
                }

                // almMaster stays null for an unreadable file, a different DataID or a different
                // major version. All of these end in the same warning, and nothing is changed.
                if (almMaster == null)
                {
                    string strError = ProjectFileLogic.GetOpenErrorMessageText(dlg.FileName, "STABRO負荷計算のファイル形式と異なります。");
                    Exception errr = new Exception(strError);
                    ExceptionLogic.Show(errr, MessageBoxImage.Warning);
                    return;
                }

                // The view model receives the loaded document, the master and the source path. The
                // path actually written is read back afterwards from viewModel.OutputPath.
                var view = new StabroFileExportView();
                var viewModel = new StabroFileExportViewModel(
                    project, masterData, almDocument, almMaster, dlg.FileName);
                view.DataContext = viewModel;
                view.Owner = MainView.Current;

                // Only a true result, meaning the user confirmed the dialog, leads to the
                // outdoor-condition note and the launch of STABRO.
                var ret = view.ShowDialog();
                if (ret == true)
                {
                    //アウトドア条件が地域選択以外の場合は、アウトドア条件のみ更新しなかった旨を表示する。

                    string strMessage = "";

                    // The note is shown only when the user chose to update the outdoor condition
                    // and that condition is not backed by the master.
                    if (viewModel.IsUpdateOutdoorCondition && !IsOutdoorConditionStabroAlMaster(project, almMaster))
                    {
                        strMessage = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは更新していません。"
                            + "\nSTABRO負荷計算にて、確認および設定してください。"
                            + "\n\n「設計用屋外条件」－「最多風向」"
                            + "\n「ガラス面標準日射取得IG」"
                            + "\n「太陽高度、太陽方位」"
                            + "\n「見掛けの太陽高度と方位角」"
                            + "\n「実効温度差ETD」"
                            + "\n「暖房設計用地中温度」";
                    }

                    ExportCommands.TryRunStabroApplication(
                        viewModel.OutputPath, "STABRO負荷計算R3ファイルのエクスポート", strMessage);

                }
            }
            else if (exOpendialog != null)
            {
                ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exOpendialog);
            }
            #endregion
        }

        /// <summary>
        /// ALMファイルをnew
        /// </summary>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        /// <returns></returns>
        public static AlmDocument GetAlmDocument(Project project, MasterData masterData)
        {
            // Fills the document the same way NewExport does but never saves it. This method does
            // not set isNew, so HumanRound follows whatever the last export left in the field.
            try
            {
                AlmDocument almDocument = AlmDocument.LoadFileForApp(ModelConstants.AlmDocumentPathR03);

                AlmMaster almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR03);
                
                SetProjectData(almDocument, almMaster, project, masterData);
                return almDocument;
            }
            catch (Exception ex)
            {
                // On any failure the error is shown and null is returned, so callers must check
                // for null.
                ExceptionLogic.Show(ex);
            }
            return null;
        }
        /// <summary>
        /// ALMファイルの設計条件
        /// </summary>
        /// <param name="almDocument"></param>
        /// <param name="project"></param>
        public static void SetDesignConditionData(AlmDocument almDocument, Project project)
        {
            // The fields are copied one to one, with some under other names: Address goes to
            // Location, BuildingUses to Model and BuildingStructure to Construction.
            almDocument.BuildingInfo.Subject = project.BuildingInfo.Subject;
            almDocument.BuildingInfo.Name = project.BuildingInfo.Name;
            almDocument.BuildingInfo.Location = project.BuildingInfo.Address;
            almDocument.BuildingInfo.Model = project.BuildingInfo.BuildingUses;
            almDocument.BuildingInfo.Construction = project.BuildingInfo.BuildingStructure;
            almDocument.BuildingInfo.GroundFloorCount = project.BuildingInfo.GroundFloorCount;
            almDocument.BuildingInfo.UndergroundFloorCount = project.BuildingInfo.UndergroundFloorCount;
            almDocument.BuildingInfo.PenthouseFloorCount = project.BuildingInfo.PenthouseFloorCount;
            // The total floor space is rounded to zero decimals before the cast to int?. For
            // example, 1234.4 becomes 1234.
            almDocument.BuildingInfo.Area = (int?)MathUtilities.Round(project.BuildingInfo.TotalFloorSpace, 0);
            almDocument.BuildingInfo.Writer = project.BuildingInfo.ReportWriter;
            almDocument.BuildingInfo.Note = project.BuildingInfo.Remark;
            almDocument.BuildingInfo.DesignOutdoorAir = project.BuildingInfo.VentilationAutomaticSetting;
            // HumanRound is forced to HundredAndFive only on a new export. An update keeps the
            // value already in the file.
            if (isNew == true)
            {
                almDocument.BuildingInfo.HumanRound = HumanRoundType.HundredAndFive;
            }
        }

        private static bool IsOutdoorConditionStabroAlMaster(Project project, AlmMaster almMaster)
        {
            // True only when the project's outdoor condition is read-only and its Number matches
            // the ID of some master OutdoorCondition. An editable condition, or a read-only one
            // whose number is absent from the master, gives false.
            bool blnIsOutdoorConditionStabroAlMaster = 
                    project.BuildingInfo.OutdoorCondition.IsReadOnly && almMaster.OutdoorConditions.Any(item =>
                        item.ID == project.BuildingInfo.OutdoorCondition.Number);

            return blnIsOutdoorConditionStabroAlMaster;
        }

        /// <summary>
        /// ALMファイルのアウトドア条件
        /// </summary>
        /// <param name="almDocument"></param>
        /// <param name="almMaster"></param>
        /// <param name="project"></param>
        public static void SetDesignDistrictData(AlmDocument almDocument, AlmMaster almMaster, Project project, bool isNew = true)
        {
            //登録地区と同じRegionに名称を設定する。
            if (IsOutdoorConditionStabroAlMaster(project, almMaster))
            {
                // Picks the first master district whose OutdoorConditionID equals the project's
                // condition number. The check above has already confirmed that number exists among
                // the master's outdoor conditions.
                almDocument.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item =>
                    item.OutdoorConditionID == project.BuildingInfo.OutdoorCondition.Number);

                // The master row is assigned to the document as it is. Its per-season and per-time
                // accessors then feed the loop below.
                var outdoor = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.OutdoorConditionID);
                almDocument.OutdoorCondition = outdoor;

                //現在の室負荷ツールにはデータベースに入っていません。
                foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                {
                    // Every season and time-type pair overwrites the matching per-time row in the
                    // document. The enum's int value serves as the row index for both the read and
                    // the master accessors.
                    foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                    {
                        int index = (int)time;
                        var outdoorTime = almDocument.ReadOutdoorConditionByTime(season, index);
                        outdoorTime.ID = outdoor.ID;
                        outdoorTime.DB = outdoor.DB(season, index);
                        outdoorTime.RH = outdoor.RH(season, index);
                        outdoorTime.H = outdoor.H(season, index);
                        outdoorTime.X = outdoor.X(season, index);
                    }
                }
            }
            else
            {
                OutdoorConditionMaster x = project.BuildingInfo.OutdoorCondition;

                // The master's district and outdoor condition with ID 25 are used as the base and
                // renumbered to -1. FirstOrDefault returns the master's own objects, so this
                // master instance is changed in place. Each export path loads the master freshly
                // before calling this.
                int tempid = 25;
                int newid = -1;
                almDocument.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item =>
                    item.OutdoorConditionID == tempid);

                almDocument.DesignDistrict.ID = newid;
                almDocument.DesignDistrict.OutdoorConditionID = newid;
                almDocument.DesignDistrict.CombinationDistrictName = x.Name;

                var outdoor = almMaster.OutdoorConditions.FirstOrDefault(k => k.ID == tempid);
                outdoor.ID = newid;
                outdoor.Name = x.Name;
                // Only the name and these two daily values are replaced. Every other field of the
                // row keeps the values of the ID 25 condition.
                outdoor.SummerDBMaxOfDay = x.CoolingDailyMax.DB;
                outdoor.WinterDBMaxOfDay = x.Heating.DB;

                almDocument.OutdoorCondition = outdoor;

                //現在の室負荷ツールにはデータベースに入っていません。
                foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    var outdoorTime = almDocument.ReadOutdoorConditionByTime(SeasonType.Summer, (int)time);
                    outdoorTime.ID = newid;
                    outdoorTime.DB = x.GetValue(time).DB;
                    outdoorTime.RH = x.GetValue(time).RH;
                    outdoorTime.H = x.GetValue(time).H;
                    outdoorTime.X = x.GetValue(time).X;

                    var outdoorTime2 = almDocument.ReadOutdoorConditionByTime(SeasonType.Winter, (int)time);
                    outdoorTime2.ID = newid;
                    outdoorTime2.DB = x.Heating.DB;
                    outdoorTime2.RH = x.Heating.RH;
                    outdoorTime2.H = x.Heating.H;
                    outdoorTime2.X = x.Heating.X;
                }
            }


            //アウトドア条件と関連しているのでここに入れる
            if (isNew == true)
            {
                // The isNew parameter defaults to true, and SetProjectData does not pass it, so a
                // new export always refills these tables. Each district record is chosen by the ID
                // stored on DesignDistrict, and each list is cleared before being refilled so that
                // template rows do not remain alongside the master rows. In the user-defined case
                // these IDs come from the ID 25 district.
                almDocument.GlassSurfaceSolarHeatDistrict = almMaster.GlassSurfaceSolarHeatDistricts.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID);
                almDocument.GlassSurfaceSolarHeats.Clear();
                almDocument.GlassSurfaceSolarHeats.AddRange(almMaster.GlassSurfaceSolarHeats.Where(item =>
                    item.DistrictID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID));

                almDocument.SunAngleDistrict = almMaster.SunAngleDistricts.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.SunAngleDistrictID);
                almDocument.SunAngles.Clear();
                almDocument.SunAngles.AddRange(almMaster.SunAngles.Where(item =>
                    item.DistrictID == almDocument.DesignDistrict.SunAngleDistrictID));

                almDocument.ApparentSunAngleDistrict = almMaster.ApparentSunAngleDistricts.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.ApparentSunAngleDistrictID);
                almDocument.ApparentSunAngles.Clear();
                almDocument.ApparentSunAngles.AddRange(almMaster.ApparentSunAngles.Where(item =>
                    item.DistrictID == almDocument.DesignDistrict.ApparentSunAngleDistrictID));

                almDocument.EtdDistrict = almMaster.EtdDistricts.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.EtdDistrictID);
                almDocument.Etds.Clear();
                almDocument.Etds.AddRange(almMaster.Etds.Where(item =>
                    item.DistrictID == almDocument.DesignDistrict.EtdDistrictID));

                // Only one underground temperature record is taken. It has no row list to refill.
                almDocument.UndergroundTemp = almMaster.UndergroundTemps.FirstOrDefault(item =>
                    item.ID == almDocument.DesignDistrict.UndergroundTempID);
            }
        }

        /// <summary>
        /// Runs four steps in order: design conditions, design district, indoor conditions, rooms.
        /// Rooms must come after indoor conditions because SetRoomData finds exported indoor
        /// conditions by their Tag.
        /// </summary>
        private static void SetProjectData(AlmDocument almDocument, AlmMaster almMaster, Project project, MasterData masterData)
        {
            #region 設計条件 
            //STABRO室負荷データの設計条件へ反映
            SetDesignConditionData(almDocument, project);
            #endregion

            #region 設計地区
            //STABRO室負荷データの設計地区へ反映
            SetDesignDistrictData(almDocument, almMaster, project);
            #endregion

            #region 室内条件
            //STABRO室負荷データの室内条件へ反映
            SetIndoorConditions(almDocument, project);
            #endregion

            #region 室
            //STABRO室負荷データの室へ反映
            SetRoomData(almDocument, almMaster, project, masterData);
            #endregion
        }

        //------室内条件--有「室内条件」の入れ替え----------------------------------
        private static void SetIndoorConditions(AlmDocument almDocument, Project project)
        {
            // Numbering for the exported conditions starts at the count of read-only or
            // direct-input conditions in the project. For example, with three such conditions and
            // two used editable ones, the new entries get IDs 3 and 4.
            int index = project.BuildingInfo.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly || item.IsDirectInput);

            //編集可能な室内条件は、使われているなら出力に含める
            foreach (var indoorCondition in project.BuildingInfo.IndoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly && !item.IsDirectInput))
            {
                // An editable condition is exported only if at least one air-conditioned room uses
                // it. Skipped conditions do not use up an ID.
                bool isInclude = project.RoomContainer.Items.Any(room =>
                    room.IsAirCondition && room.IndoorCondition.Uid == indoorCondition.Uid);
                if (isInclude)
                {
                    var indoorCondition2 = new Belnedex.Stabro.AcLoad6.Model.Entity.IndoorCondition
                    {
                        Tag = indoorCondition.Uid,

                        ID = index,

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
                    // The entries are appended to the IndoorConditions already in the document,
                    // with Tag holding the project Uid for the lookup in SetRoomData.
                    almDocument.IndoorConditions.Add(indoorCondition2);
                    index++;
                }
            }
        }

        #region 室---------------------------------------------------------------
        //ALMファイルの室
        private static void SetRoomData(AlmDocument almDocument, AlmMaster almMaster, Project project, MasterData masterData)
        {
            // Room IDs run from 1 upward in the order of the air-conditioned rooms in the project
            // container.
            int id = 1;

            //階
            int floorId = 0;
            // Takes the first zone, in document order, that no other zone names as its parent. If
            // every zone has a child, or there are no zones, floorId stays 0. All exported rooms
            // go into this one zone.
            foreach (var x in almDocument.Zones)
            {
                bool hasChild = almDocument.Zones.Any(item => item.ParentID == x.ID);
                if (hasChild == false)
                {
                    floorId = x.ID;
                    break;
                }
            }

            //室内負荷を対象としている室を取得する。
            var rooms = project.RoomContainer.Items.Where(item => item.IsAirCondition == true);


            // Only rooms with IsAirCondition set are exported. The room's Floor is copied only as
            // FloorUid and FloorName and does not choose the zone.
            foreach (var room in rooms)
            {
                var almRoom = CreateRoomData(almMaster, project, masterData, room);

                almRoom.ID = id;
                id++;

                almRoom.ZoneID = floorId;

                // The static Equals handles a null Tag and compares by value. Only the editable
                // conditions added in SetIndoorConditions carry a Tag, so other rooms keep the
                // index set in CreateRoomData.
                var exportedIndoorCondition = almDocument.IndoorConditions.FirstOrDefault(item =>
                    Equals(item.Tag, room.IndoorCondition.Uid));
                if (exportedIndoorCondition != null)
                {
                    almRoom.IndoorConditionRoomID = exportedIndoorCondition.ID;
                }

                almDocument.Rooms.Add(almRoom);
            }
        }

        /// <summary>
        /// Builds one STABRO room from a project room. The caller then sets ID and ZoneID and may
        /// replace IndoorConditionRoomID.
        /// </summary>
        private static Belnedex.Stabro.AcLoad6.Model.Entity.Room CreateRoomData(AlmMaster almMaster, Project project, MasterData masterData, Belnedex.Seacd.Model.Room room)
        {
            var almRoom = new Belnedex.Stabro.AcLoad6.Model.Entity.Room();

            almRoom.C_IsAirCondition = room.C_IsAirCondition;
            almRoom.C_IsEnabled = room.C_IsEnabled;

            #region 基本
            almRoom.FloorUid = room.FloorUid = room.FloorUid;
            almRoom.FloorName = room.Floor.Name;
            almRoom.Name = room.Name;
            almRoom.Number = room.Number;
            #endregion

            #region 室面積
            almRoom.AreaExpression = room.Area.ToString();
            almRoom.Area = room.Area;
            almRoom.FloorHeight = room.FloorHeight;
            almRoom.CeilingHeight = room.CeilingHeight;
            almRoom.Volume = room.Volume;
            // Each exported room counts as one room.
            almRoom.RoomCount = 1;
            #endregion

            #region 室内条件
            {
                //室内条件
                var indoorCondition = project.BuildingInfo.IndoorConditionMasterContainer.Items.FirstOrDefault(
                    item => item.Uid == room.IndoorCondition.Uid);
                // The room's ID is the condition's position in the project container, which falls
                // back to 0 when it is not found. For exported editable conditions SetRoomData
                // replaces it with the ID assigned in SetIndoorConditions.
                int indoorCondition2 = project.BuildingInfo.IndoorConditionMasterContainer.Items.IndexOf(indoorCondition);
                almRoom.IndoorConditionRoomID = (indoorCondition2 >= 0) ? indoorCondition2 : 0;
                almRoom.IndoorConditionSummerDB = room.IndoorCondition.Summer.DB;
                almRoom.IndoorConditionSummerRH = room.IndoorCondition.Summer.RH;
                almRoom.IndoorConditionSummerH = room.IndoorCondition.Summer.H;
                almRoom.IndoorConditionSummerX = room.IndoorCondition.Summer.X;
                almRoom.IndoorConditionWinterDB = room.IndoorCondition.Winter.DB;
                almRoom.IndoorConditionWinterRH = room.IndoorCondition.Winter.RH;
                almRoom.IndoorConditionWinterH = room.IndoorCondition.Winter.H;
                almRoom.IndoorConditionWinterX = room.IndoorCondition.Winter.X;
            }
            #endregion

            #region 照明負荷
            // Three lighting modes are written. Direct input gets ID 0 with per-square-metre and
            // per-room power. Power-based calculation gets ID 10001 with unit power and count. The
            // remaining mode uses the master lighting list.
            if (room.Lighting.IsDirectInput)
            {
                almRoom.LightingLoadRoomID = 0;
                almRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                almRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }
            else if (room.Lighting.IsClacByPower)
            {
                almRoom.LightingLoadRoomID = 10001;
                almRoom.LightingLoadPowerConsumptionPerUnit = room.Lighting.OnePower;
                almRoom.LightingLoadUnitCount = (int?)room.Lighting.Count;
            }
            else
            {
                // Looks up the 令和03年版 lighting master by name and stores its position minus one.
                // For example, an entry at position 3 gives ID 2, the first entry gives -1, and a
                // name that is not found gives -2.
                var container = MasterData.GetRoomLightingMasterContainer(masterData, ModelConstants.StabroNumbers.令和03年版);
                var item = container.Items.FirstOrDefault(x => x.Name == room.Lighting.Name);
                almRoom.LightingLoadRoomID = container.Items.IndexOf(item) - 1;

                // The form type is shifted down by one to match LightingLoadType. For example,
                // form type 2 becomes LightingLoadType value 1.
                almRoom.LightingLoadType = ConvertUtilities.ToEnum<LightingLoadType>((int)room.Lighting.LightingFormType - 1);
                almRoom.LightingLoadStandardIllumination = room.Lighting.StandardIllumination;
                almRoom.LightingLoadPowerConsumption = room.Lighting.StandardPower;
                almRoom.LightingLoadCorrectedIllumination = room.Lighting.Illumination;
                almRoom.LightingLoadcorrectionCoef = room.Lighting.AppRevise;

                almRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                almRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }
            #endregion

            #region ヒト負荷
            // The people count comes from the ventilation data, while sensible and latent heat
            // come from the human-load data.
            almRoom.HumanLoadRoomID = 0;
            almRoom.HumanLoadPeopleCount = room.Ventilation.PeopleCount;
            almRoom.HumanLoadSH = room.Human.ValueSH;
            almRoom.HumanLoadLH = room.Human.ValueLH;
            #endregion

            #region その他内部発熱負荷
            {
                // If the master's office-machine table has an entry with the same name, its ID is
                // used. Otherwise the position in the project's other-inner-heat container is
                // used, which is -1 when the name is absent there too.
                var otherInnerHeat1 = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(
                    item => item.Name == room.OtherInnerHeat.Name);
                int otherInnerHeatIndex = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.IndexOf(otherInnerHeat1);
                var otherInnerHeat2 = almMaster.OfficeMachinePowerConsumptions.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
                int otherCandle2Index = (otherInnerHeat2 != null) ? otherInnerHeat2.ID : otherInnerHeatIndex;
                almRoom.OtherLoadRoomID = otherCandle2Index;
                almRoom.OtherLoadOAPowerConsumption = room.OtherInnerHeat.AppPower;
                almRoom.OtherLoadOALoadRate = room.OtherInnerHeat.AppLoadRate;
                almRoom.OtherLoadLargePowerConsumption = room.OtherInnerHeat.LargeAppPower;
                almRoom.OtherLoadLargeLoadRate = room.OtherInnerHeat.LargeAppLoadRate;
                almRoom.OtherLoadSH = room.OtherInnerHeat.ValueSH;
                almRoom.OtherLoadLH = room.OtherInnerHeat.ValueLH;
            }
            #endregion

            #region すきま風負荷
            // The sash draft calculation is always set to automatic and is not taken from the
            // project.
            almRoom.DraftLoadSashCalcCategory = SashDraftCalcType.Automatic;
            #endregion

            #region 外気負荷
            almRoom.OutdoorAirPerPpeople = room.Ventilation.PeopleAirVolume;
            almRoom.OutdoorAirPerRoom = room.Ventilation.TotalPeopleVentilationVolume;
            almRoom.OutdoorAirTimes = room.Ventilation.VentilationCount;
            almRoom.OutdoorAirPerRoomVentilation = room.Ventilation.TotalCountVentilationVolume;

            // The design outdoor air volume is always written as a direct input.
            almRoom.OutdoorAirDesignIsDirect = true;
            almRoom.OutdoorAirDesign = room.Ventilation.DesigningVentilationVolume;

            almRoom.OutdoorAirIsCalc = false;
            // The exchange calculation is switched on when either efficiency is non-zero. Both
            // rates are then copied, even if one of them is 0. Otherwise the rates are left unset.
            if ((room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency != 0) ||
                (room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency != 0))
            {
                almRoom.OutdoorAirIsCalc = true;
                almRoom.OutdoorAirSummerRate = room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency;
                almRoom.OutdoorAirWinterRate = room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency;
            }
            #endregion

            #region 空調機更新負荷・再熱負荷
            switch (room.AirConditionCalcType)
            {
                // None maps to None. Every other value is shifted down by one to line up with
                // AirconCalcType.
                case ModelConstants.AirConditionCalcTypes.None:
                    almRoom.AirconCalcType = AirconCalcType.None;
                    break;
                default:
                    int index = (int)room.AirConditionCalcType - 1;
                    almRoom.AirconCalcType = ConvertUtilities.ToEnum<Belnedex.Stabro.AcLoad6.Model.AirconCalcType>(index);
                    break;
            }
            #endregion

            #region 天井負荷
            // The ceiling temperature correction is always a direct input with a coefficient of
            // 1.00.
            almRoom.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.DirectInput;
            almRoom.CeilingTempCorrectionCoefDirectInput = 1.00M;
            #endregion

            #region 負荷一覧
            // These correction coefficients are fixed for every room and are not read from the
            // project.
            almRoom.SHLoadCorrectionCoefSummarMargin = 1.10M;
            almRoom.SHLoadCorrectionCoefSummarIntermittent = 1.10M;
            almRoom.SHLoadCorrectionCoefSummerFun = 1.05M;
            almRoom.SHLoadCorrectionCoefWinterMargin = 1.10M;
            almRoom.SHLoadCorrectionCoefWinterIntermittent = 1.10M;
            #endregion

            #region 熱取得(10)壁体からの熱取得
            // A fixed list of 18 comma-separated coefficients, the same for every exported room.
            almRoom.DirectionCoefCsv = "1.2,1.2,1.1,1.1,1.1,1.1,1.1,1.1,1.05,1.05,1,1.05,1.05,1.1,1.1,1.1,1.1,1.1";
            #endregion

            #region 熱取得(11)(12)ガラス熱取得
            // The blind settings and solar heat value are constants applied to every room.
            almRoom.BlindAt9OpenCloseType = BlindOpenType.AllDay;
            almRoom.BlindOtherAt9OpenCloseType = BlindOpenType.AllDay;
            almRoom.BlindSolarHeatValue = 116;
            #endregion

            #region 内壁・天井夏負荷
            // The winter inner-wall calculation is always switched off.
            almRoom.WinterInnerIsCalc = false;
            #endregion

            #region 設備領域
            // Both seasons always use AllValue.
            almRoom.MinusTypeSummer = LoadValueMinusType.AllValue;
            almRoom.MinusTypeWinter = LoadValueMinusType.AllValue;
            #endregion

            return almRoom;
        }
        #endregion

        /// <summary>
        /// Builds a fresh document through GetAlmDocument and wraps each room in AlmRoomAdapterR03.
        /// If building fails, the error has already been shown and an empty list is returned rather
        /// than null.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromProject(Project project, MasterData masterData)
        {
            List<IAlmRoom> rooms = new List<IAlmRoom>();

            AlmDocument almDocument = GetAlmDocument(project, masterData);
            if (almDocument == null)
            {
                return rooms;
            }
            foreach (var r in almDocument.Rooms)
            {
                rooms.Add(new AlmRoomAdapterR03(r));
            }

            return rooms;
        }

        /// <summary>
        /// Wraps the rooms of a document that has already been built, without filling anything.
        /// almDocument must not be null.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromAlmDocument(AlmDocument almDocument)
        {
            List<IAlmRoom> rooms = new List<IAlmRoom>();

            foreach (var r in almDocument.Rooms)
            {
                rooms.Add(new AlmRoomAdapterR03(r));
            }

            return rooms;
        }
    }
}
