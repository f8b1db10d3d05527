/*
 * Turns the current SeACD project into a STABRO load-calculation document in the R03 format,
 * either as a new file or by handing an existing file to an update dialog. A new export loads a
 * fresh copy of the bundled template document and the bundled master JSON, then fills the template
 * in place. The fill order is building info, design district and outdoor conditions, user indoor
 * conditions, and then one STABRO room per air-conditioned SeACD room. GetAlmDocument runs the
 * same fill in memory without saving, and the room-list helpers wrap the resulting rooms in
 * adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.Seacd.Model;
using Belnedex.Stabro.AcLoad6.Model;
using Belnedex.Stabro.AcLoad6.Model.Entity;
using System.Reflection;
using System.IO;
using Belnedex.CommonEntity;
using Belnedex.Seacd.ViewModel;
using Microsoft.Win32;
using Belnedex.Seacd.View;
using Belnedex.Seacd.Command;
using System.Windows;
using Belnedex.Seacd.Logic;
using ModelConstants = Belnedex.Seacd.Model.ModelConstants;
using Room = Belnedex.Seacd.Model.Room;
using AlmRoom = Belnedex.Stabro.AcLoad6.Model.Entity.Room;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Keeps no mutable state; the only fields are read-only paths fixed when the type is first
    /// used, so each export starts again from the files on disk.
    /// </summary>
    public static class AlmExportLogicR03
    {
        /// <summary>
        /// R03テンプレートファイルパス
        /// </summary>
        static readonly string constantPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        static readonly string almDocumentTemplate = "AlmDocumentTemplate.issal6";
        /// <summary>
        /// Resolves to the executing assembly's folder plus
        /// Template\AlmDocumentR03\AlmDocumentTemplate.issal6. Path.Combine with one argument
        /// returns the folder unchanged, so constantPath is just that folder.
        /// </summary>
        static readonly string almDocumentPath = Path.Combine(constantPath, "Template\\AlmDocumentR03", almDocumentTemplate);

        static readonly string almConstantData = "AlmConstantData.json";
        /// <summary>
        /// The master JSON sits in the same template folder. It is deserialized again on every
        /// export, so edits made to the master objects during one export do not reach the next.
        /// </summary>
        static readonly string almConstantPath = Path.Combine(constantPath, "Template\\AlmDocumentR03", almConstantData);

        /// <summary>
        /// Used for the default export name and for the file-dialog filter, so both dialogs offer
        /// the same extension.
        /// </summary>
        public static readonly string AlmExtensionName = ".issal6";

        /// <summary>
        /// STABROエクスポート
        /// </summary>  
        public static void AlmExportExecute()
        {
            // Yes creates a new file and No updates an existing one. Cancel, or closing the box,
            // falls through both branches and does nothing.
            MessageBoxResult result = MessageBox.Show(
                "SeACD入力情報からSTABRO負荷計算ファイルを新規作成します。\n" +
                "\n" +
                "「はい」...新規作成\n" +
                "「いいえ」...既存ファイルを更新",
                "STABRO負荷計算データのエクスポート",
                MessageBoxButton.YesNoCancel,
                 MessageBoxImage.Asterisk );
            if (result == MessageBoxResult.Yes)
            {
                NewAlmExport();
                return;
            }
            else if (result == MessageBoxResult.No)
            {
                UpdAlmExport();
            }
        }

        /// <summary>
        /// Validates the project first, so validation runs before any dialog is shown. It then asks
        /// for a save path, backs up any file it would overwrite, writes the filled template, and
        /// reports the result or the exception.
        /// </summary>
        private static void NewAlmExport()
        {
            //1.エラーチェック
            WorkViewLogic.Validation();

            //名前を付けて保存ダイアログを表示し、保存先ファイルパス取得
            string fileName = Project.Current.CombineFilePath("", true) + AlmExtensionName;
            // A previously used export folder takes priority; otherwise the folder part of the
            // project's combined file path is used.
            string directory;
            if (Project.Current.ViewCache.ExportDirectory != null)
            {
                directory = Project.Current.ViewCache.ExportDirectory;
            }
            else
            {
                directory = Path.GetDirectoryName(fileName);
            }
            // Puts the default name into the chosen folder, so a remembered export folder wins
            // over the project's own folder.
            fileName = Path.Combine(directory, Path.GetFileName(fileName));
            fileName = FileTools.GetNewFilePath(fileName);
            var save = new SaveFileDialog();
            save.Title = "STABRO負荷計算データのエクスポート";
            save.InitialDirectory = directory;
            save.FileName = Path.GetFileName(fileName);
            save.Filter = GetDialgFilter();
            // ShowDialog returns a nullable bool, so the comparison with true also treats a null
            // result as a cancel.
            if (save.ShowDialog() == true)
            {
                // Remembered only after the user confirms, so the next export or update dialog
                // opens in this folder.
                Project.Current.ViewCache.ExportDirectory = Path.GetDirectoryName(save.FileName); // カレントフォルダの保存

                string almDocimentPath = save.FileName;

                //既存ファイルあったらバックアップ
                if (File.Exists(almDocimentPath))
                {
                    // The copy does not overwrite an existing backup, and any failure is
                    // swallowed. The export then goes on without a backup rather than stopping.
                    try
                    {
                        string backup = FileTools.GetBackupFilePath(almDocimentPath);
                        File.Copy(almDocimentPath, backup, false);
                    }
                    catch  { }
                }

                try
                {

                    AlmDocument almDocument;
                    AlmMaster almMaster;

                    // The template is loaded from disk each time, so the rooms and indoor
                    // conditions added below are appended to the template's own content and not to
                    // a previous export.
                    almDocument = AlmDocument.LoadFileForApp( almDocumentPath);
                    almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(almConstantPath);

                    //AlmDocumentに値をセットしSTABRO負荷計算ファイルで保存
                    SetProjectData(almDocument, almMaster, Project.Current, MasterData.Current);
                    // The file is written before the extra message is worked out. A failure while
                    // saving skips the message and the launch and goes to the catch below.
                    almDocument.SaveFileForApp(almDocimentPath);

                    string addMessage = "";
                    // The note about unset district data is only added when the project's outdoor
                    // condition is not matched to STABRO master data. That is the same test
                    // SetDesignDistrictData uses to pick its branch.
                    if (!IsOutdoorConditionStabroAlMaster(Project.Current, almMaster))
                    {
                        addMessage = "\n" +
                            "\n" +
                            "「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。\n" +
                            "STABRO負荷計算にて、確認および設定してください。\n" +
                            "\n" +
                            "「設計用屋外条件」－「最多風向」\n" +
                            "「ガラス面標準日射取得IG」\n" +
                            "「太陽高度、太陽方位」\n" +
                            "「見掛けの太陽高度と方位角」\n" +
                            "「実効温度差ETD」\n" +
                            "「暖房設計用地中温度」";
                    }

                    //エクスポート成功メッセージ表示またはファイル起動、アプリ起動
                    ExportCommands.TryRunStabroApplication(almDocimentPath, addMessage);
                }
                catch (Exception ex)
                {
                    // Any failure while loading, filling or saving ends here. The save path stays
                    // remembered even when nothing was written.
                    ExceptionLogic.Show(ex);
                }
            }
        }

        /// <summary>
        /// Lets the user pick an existing STABRO file, loads it, and passes the loaded document to
        /// StabroFileExportView. The view model receives the project, the document and the path,
        /// and what is written depends on that dialog.
        /// </summary>
        private static void UpdAlmExport()
        {
            //1.エラーチェック
            WorkViewLogic.Validation();

            var open = new OpenFileDialog();
            string directory;
            if (Project.Current.ViewCache.ExportDirectory != null)
            {
                directory = Project.Current.ViewCache.ExportDirectory;
            }
            else
            {
                // With no remembered export folder, the dialog starts in the folder of the saved
                // project file.
                directory = Path.GetDirectoryName(Project.Current.FilePath);
            }
            open.InitialDirectory = directory;
            open.DefaultExt = Project.ExtensionName;
            open.Filter = GetDialgFilter();
            open.FilterIndex = 0;
            if (open.ShowDialog() == true)
            {
                Project.Current.ViewCache.ExportDirectory = Path.GetDirectoryName(open.FileName); // カレントフォルダの保存

                //ファイルからAlmDocumentを作成
                AlmDocument almProject=null;
                // A file that cannot be loaded is reported as a warning, and the method returns
                // without opening the update view.
                try
                {
                    almProject = AlmDocument.LoadFileForApp(open.FileName);
                }
                catch (Exception ex)
                {
                    ExceptionLogic.Show(ex, MessageBoxImage.Warning);
                    return;
                }
                // The view is owned by the main window, so it shows as a modal child of it.
                var view = new StabroFileExportView();
                var viewModel = new StabroFileExportViewModel(Project.Current, almProject, open.FileName);
                view.DataContext = viewModel;
                view.Owner = MainView.Current;
                if (view.ShowDialog() == true)
                {
                    // The STABRO launch uses the view model's OutputPath, which the update view
                    // sets, and not the path picked in the open dialog.
                    ExportCommands.TryRunStabroApplication(viewModel.OutputPath, "");
                    return;
                }
            }
        }

        /// <summary>
        /// ALM形式データ取得
        /// </summary>
        /// <param name="project">Nullはカレントプロジェクトデータ</param>
        public static AlmDocument GetAlmDocument(Project project )
        {
            // Builds the same document as a new export without saving it. A null project means
            // Project.Current. Any exception is shown to the user and null is returned, so callers
            // get either a filled document or null.
            try
            {
                AlmDocument almDocument;
                AlmMaster almMaster;

                almDocument = AlmDocument.LoadFileForApp(almDocumentPath);
                almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(almConstantPath);

                //AlmDocumentに値をセット
                if (project == null)
                {
                    project = Project.Current;
                }
                SetProjectData(almDocument, almMaster, project, MasterData.Current);
                return almDocument;
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
                return null;
            }
        }

        /// <summary>
        /// Fills the loaded template in place with building info, then district and outdoor data,
        /// then user indoor conditions, then rooms.
        /// </summary>
        private static void SetProjectData(AlmDocument almProject, AlmMaster almMaster, Project project, MasterData masterData)
        {
            SetDesignConditionData(almProject, project);
            SetDesignDistrictData(almProject, almMaster, project);
            SetIndoorConditions(almProject, project);
            SetRoomData(almProject, almMaster, project, masterData);
        }

        private static void SetDesignConditionData(AlmDocument almProject, Project project)
        {
            almProject.BuildingInfo.Subject = project.BuildingInfo.Subject;
            almProject.BuildingInfo.Name = project.BuildingInfo.Name;
            almProject.BuildingInfo.Location = project.BuildingInfo.Address;
            almProject.BuildingInfo.Model = project.BuildingInfo.BuildingUses;
            almProject.BuildingInfo.Construction = project.BuildingInfo.BuildingStructure;
            almProject.BuildingInfo.GroundFloorCount = project.BuildingInfo.GroundFloorCount;
            almProject.BuildingInfo.UndergroundFloorCount = project.BuildingInfo.UndergroundFloorCount;
            almProject.BuildingInfo.PenthouseFloorCount = project.BuildingInfo.PenthouseFloorCount;
            // Total floor space is rounded to zero decimals and cast to int?. For example, 1234.5
            // is rounded to a whole number before being stored as the document's area.
            almProject.BuildingInfo.Area = (int?)MathUtilities.Round(project.BuildingInfo.TotalFloorSpace, 0);
            almProject.BuildingInfo.Writer = project.BuildingInfo.ReportWriter;
            almProject.BuildingInfo.Note = project.BuildingInfo.Remark;
        }

        /// <summary>
        /// 屋外条件 設定対象１　STABRO地区データを指定
        /// </summary>
        private static bool IsOutdoorConditionStabroAlMaster( Project project, AlmMaster almMaster )
        {
            // Both conditions are required: the project's outdoor condition must be read-only, and
            // its Number must equal the ID of some master OutdoorCondition. A user-registered
            // condition is never treated as master data, even when its number matches.
            return project.BuildingInfo.OutdoorCondition.IsReadOnly && almMaster.OutdoorConditions.Any(item => item.ID == project.BuildingInfo.OutdoorCondition.Number);
        }

        private static void SetDesignDistrictData(AlmDocument almProject, AlmMaster almMaster, Project project)
        {
            // Chooses where the outdoor values come from. The master branch copies STABRO's own
            // per-season, per-time values; the other branch adapts a fixed master entry and
            // overwrites its values with the project's.
            if (IsOutdoorConditionStabroAlMaster(project, almMaster))
            {
                // STABRO地区データ
                almProject.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == project.BuildingInfo.OutdoorCondition.Number );
                // The district is looked up by outdoor-condition ID, and then the outdoor
                // condition by that district's ID. Both come from the master file and not from the
                // template.
                OutdoorCondition stabroOutdoorCondition = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == almProject.DesignDistrict.OutdoorConditionID);
                almProject.OutdoorCondition = stabroOutdoorCondition;

                // Every SeasonType and every TimeTypes value is visited, so each time slot the
                // document exposes is overwritten with the master's DB, RH, H and X for that
                // season and time.
                foreach (SeasonType seasonType in Enum.GetValues(typeof(SeasonType)))
                {
                    foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                    {
                        int timeType = (int)time;

                        OutdoorConditionByTime projectOutdoorConditionByTime = almProject.ReadOutdoorConditionByTime(seasonType, timeType);
                        projectOutdoorConditionByTime.ID = stabroOutdoorCondition.ID;
                        projectOutdoorConditionByTime.DB = stabroOutdoorCondition.DB(seasonType, timeType);
                        projectOutdoorConditionByTime.RH = stabroOutdoorCondition.RH(seasonType, timeType);
                        projectOutdoorConditionByTime.H = stabroOutdoorCondition.H(seasonType, timeType);
                        projectOutdoorConditionByTime.X = stabroOutdoorCondition.X(seasonType, timeType);
                    }
                }
            }
            else
            {
                // ユーザー登録地区データ
                OutdoorConditionMaster seacdOutdoorCondition = project.BuildingInfo.OutdoorCondition;
                // The master district and outdoor condition with ID 25 serve as the base. Their
                // IDs are set to -1 and their names to the project's condition name, while the
                // district's other table IDs stay as they are.
                int outdoorConditionID = 25;
                int id = -1;
                almProject.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == outdoorConditionID);
                almProject.DesignDistrict.ID = id;
                almProject.DesignDistrict.OutdoorConditionID = id;
                almProject.DesignDistrict.CombinationDistrictName = seacdOutdoorCondition.Name;
                OutdoorCondition stabroOutdoorCondition = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == outdoorConditionID);
                stabroOutdoorCondition.ID = id;
                stabroOutdoorCondition.Name = seacdOutdoorCondition.Name;
                // The daily summer maximum comes from the cooling daily-max state, and the winter
                // maximum from the heating design state.
                stabroOutdoorCondition.SummerDBMaxOfDay = seacdOutdoorCondition.CoolingDailyMax.DB;
                stabroOutdoorCondition.WinterDBMaxOfDay = seacdOutdoorCondition.Heating.DB;
                almProject.OutdoorCondition = stabroOutdoorCondition;

                // Summer slots take the project's per-time values from GetValue(time). Winter
                // slots all receive the single heating state, so every winter time has the same
                // DB, RH, H and X.
                foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    OutdoorConditionByTime summerDB = almProject.ReadOutdoorConditionByTime(SeasonType.Summer, (int)time);
                    summerDB.ID = id;
                    summerDB.DB = seacdOutdoorCondition.GetValue(time).DB;
                    summerDB.RH = seacdOutdoorCondition.GetValue(time).RH;
                    summerDB.H = seacdOutdoorCondition.GetValue(time).H;
                    summerDB.X = seacdOutdoorCondition.GetValue(time).X;
                    OutdoorConditionByTime winterDB = almProject.ReadOutdoorConditionByTime(SeasonType.Winter, (int)time);
                    winterDB.ID = id;
                    winterDB.DB = seacdOutdoorCondition.Heating.DB;
                    winterDB.RH = seacdOutdoorCondition.Heating.RH;
                    winterDB.H = seacdOutdoorCondition.Heating.H;
                    winterDB.X = seacdOutdoorCondition.Heating.X;
                }
            }

            // Runs after either branch. Each district-dependent table is chosen by the IDs on
            // DesignDistrict, so in the user-registered branch the tables follow the ID-25
            // district's IDs.
            almProject.GlassSurfaceSolarHeatDistrict = almMaster.GlassSurfaceSolarHeatDistricts.FirstOrDefault(item => item.ID == almProject.DesignDistrict.GlassSurfaceSolarHeatDistrictID);
            // Each list is cleared before it is refilled, so rows from the template are replaced
            // and not mixed with the master rows for this district.
            almProject.GlassSurfaceSolarHeats.Clear();
            almProject.GlassSurfaceSolarHeats.AddRange(almMaster.GlassSurfaceSolarHeats.Where(item => item.DistrictID == almProject.DesignDistrict.GlassSurfaceSolarHeatDistrictID));
            almProject.SunAngleDistrict = almMaster.SunAngleDistricts.FirstOrDefault(item => item.ID == almProject.DesignDistrict.SunAngleDistrictID);
            almProject.SunAngles.Clear();
            almProject.SunAngles.AddRange(almMaster.SunAngles.Where(item => item.DistrictID == almProject.DesignDistrict.SunAngleDistrictID));
            almProject.ApparentSunAngleDistrict = almMaster.ApparentSunAngleDistricts.FirstOrDefault(item => item.ID == almProject.DesignDistrict.ApparentSunAngleDistrictID);
            almProject.ApparentSunAngles.Clear();
            almProject.ApparentSunAngles.AddRange(almMaster.ApparentSunAngles.Where(item => item.DistrictID == almProject.DesignDistrict.ApparentSunAngleDistrictID));
            almProject.EtdDistrict = almMaster.EtdDistricts.FirstOrDefault(item => item.ID == almProject.DesignDistrict.EtdDistrictID);
            almProject.Etds.Clear();
            almProject.Etds.AddRange(almMaster.Etds.Where(item => item.DistrictID == almProject.DesignDistrict.EtdDistrictID));
            almProject.UndergroundTemp = almMaster.UndergroundTemps.FirstOrDefault(item => item.ID == almProject.DesignDistrict.UndergroundTempID);
        }

        /// <summary>
        /// Adds only user-registered indoor conditions, meaning those neither read-only nor direct
        /// input, and only when some air-conditioned room uses them. IDs continue after the count
        /// of read-only and direct-input items. For example, with 12 such items and two used user
        /// conditions, the new entries get IDs 12 and 13.
        /// </summary>
        private static void SetIndoorConditions(AlmDocument almProject, Project project)
        {
            //マスター設定数
            int cnt = project.BuildingInfo.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly || item.IsDirectInput );

            foreach (var indoorCondition in 
                project.BuildingInfo.IndoorConditionMasterContainer.Items.Where( item=>!item.IsReadOnly && !item.IsDirectInput ) )
            {
                // Unused conditions, or conditions used only by rooms without air conditioning,
                // are skipped and do not take up an ID.
                if (project.RoomContainer.Items.Any( room=>room.IsAirCondition && room.IndoorCondition.Uid == indoorCondition.Uid ))
                {
                    IndoorCondition id = new IndoorCondition();

                    // Tag keeps the SeACD Uid of the source condition next to the STABRO ID it was
                    // given.
                    id.Tag = indoorCondition.Uid;
                    id.ID = cnt;
                    id.IsReadOnly = false;
                    id.Name = indoorCondition.Name;
                    id.SummerDB = indoorCondition.Summer.DB;
                    id.SummerWB = indoorCondition.Summer.WB;
                    id.SummerDP = indoorCondition.Summer.DP;
                    id.SummerRH = indoorCondition.Summer.RH;
                    id.SummerH = indoorCondition.Summer.H;
                    id.SummerX = indoorCondition.Summer.X;
                    id.WinterDB = indoorCondition.Winter.DB;
                    id.WinterWB = indoorCondition.Winter.WB;
                    id.WinterDP = indoorCondition.Winter.DP;
                    id.WinterRH = indoorCondition.Winter.RH;
                    id.WinterH = indoorCondition.Winter.H;
                    id.WinterX = indoorCondition.Winter.X;
                    id.Note = indoorCondition.Note;

                    almProject.IndoorConditions.Add(id);

                    cnt++;
                }
            }
        }

        private static void SetRoomData(AlmDocument almProject, AlmMaster almMaster, Project project, MasterData masterData)
        {
            // Room IDs start at 1 and go up in container order. Only air-conditioned rooms get an
            // ID, so the numbering has no gaps.
            int roomid = 1;
            int lastChildZoneId = 0;

            //親がないゾーンを割当先とします。
            foreach (var zone in almProject.Zones)
            {
                // Picks the first zone, in template order, that no other zone names as its parent,
                // which makes it a leaf zone. If there is none, the zone ID stays 0.
                if ((!almProject.Zones.Any(item => item.ParentID == zone.ID)))
                {
                    lastChildZoneId = zone.ID;
                    break;
                }

            }

            // Every exported room is put into the same leaf zone found above.
            foreach (Room room in project.RoomContainer.Items.Where(item => item.IsAirCondition))
            {
                AlmRoom ar = CreateRoomData(almMaster, project, masterData, room);
                ar.ID = roomid;
                roomid++;

                ar.ZoneID = lastChildZoneId;

                almProject.Rooms.Add(ar);
            }
        }
        /// <summary>
        /// Builds one STABRO room from a SeACD room: room info, indoor condition, lighting, people,
        /// other internal heat and ventilation, followed by fixed defaults. The air-conditioning
        /// calc type maps the all-hours average to カーテン and shifts every other value down by one.
        /// For example, a calc type whose int value is 3 becomes AirconCalcType 2.
        /// </summary>
        private static AlmRoom CreateRoomData(AlmMaster almMaster, Project project, MasterData masterData, Room room)
        {
            AlmRoom ar = new AlmRoom();

            ar.C_IsAirCondition = room.C_IsAirCondition;
            ar.C_IsEnabled = room.C_IsEnabled;

            //部屋情報
            ar.FloorUid = room.FloorUid = room.FloorUid;
            ar.FloorName = room.Floor.Name;
            ar.Name = room.Name;
            ar.Number = room.Number;
            // The area expression is just the area's number as text, so STABRO receives a plain
            // value and not a formula.
            ar.AreaExpression = room.Area.ToString();
            ar.Area = room.Area;
            ar.FloorHeight = room.FloorHeight;
            ar.CeilingHeight = room.CeilingHeight;
            ar.Volume = room.Volume;
            //室数

            //◆CSV置き換えに伴い、室数は 1 固定になっています。

            ar.RoomCount = 1;

            //室内条件
            // The ID SetIndoorConditions gives the room's condition; 0 when it is not found.
            ar.IndoorConditionRoomID = StabroAlFileExportH30.GetIndoorConditionRoomID(project, room); //室CSV履歴の IndoorConditionRoomID	要素名	0を割り当てる。
            // The actual temperature and humidity values are copied from the room's own indoor
            // condition, whatever ID was found above.
            ar.IndoorConditionSummerDB = room.IndoorCondition.Summer.DB;
            ar.IndoorConditionSummerRH = room.IndoorCondition.Summer.RH;
            ar.IndoorConditionSummerH = room.IndoorCondition.Summer.H;
            ar.IndoorConditionSummerX = room.IndoorCondition.Summer.X;
            ar.IndoorConditionWinterDB = room.IndoorCondition.Winter.DB;
            ar.IndoorConditionWinterRH = room.IndoorCondition.Winter.RH;
            ar.IndoorConditionWinterH = room.IndoorCondition.Winter.H;
            ar.IndoorConditionWinterX = room.IndoorCondition.Winter.X;

            //SeACDから
            if (room.Lighting.IsDirectInput)
            {
                //直接入力
                ar.LightingLoadRoomID = 0;
                // Direct input is exported as room ID 0 and carries only the per-square-metre and
                // per-room power.
                ar.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                ar.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }
            else if (room.Lighting.IsClacByPower)
            {
                //使用照明器具数より
                ar.LightingLoadRoomID = 10001;
                // Fixture-count lighting uses room ID 10001 and sends only the per-unit power and
                // the fixture count, cast to int?.
                ar.LightingLoadPowerConsumptionPerUnit = room.Lighting.OnePower;
                ar.LightingLoadUnitCount = (int?)room.Lighting.Count;
            }
            else
            {
                // マスターより
                RoomLightingMasterContainer rlmContainer = MasterData.GetRoomLightingMasterContainer(masterData, ModelConstants.StabroNumbers.令和03年版);
                RoomLightingMaster rlm = rlmContainer.Items.FirstOrDefault(item => item.Name == room.Lighting.Name);
                // The lighting room ID is the master item's position minus one. For example, the
                // item at index 5 becomes ID 4. The item is matched by name against the R03
                // lighting master.
                ar.LightingLoadRoomID = rlmContainer.Items.IndexOf(rlm) - 1;
                // The lighting form enum is shifted down by one to map onto LightingLoadType, and
                // its leading None has no counterpart, so it maps to null.
                ar.LightingLoadType = (room.Lighting.LightingFormType == ModelConstants.LightingFormTypes.None) ?
                    null : (LightingLoadType?)ConvertUtilities.ToEnum<LightingLoadType>((int)room.Lighting.LightingFormType - 1);
                ar.LightingLoadStandardIllumination = room.Lighting.StandardIllumination;
                ar.LightingLoadPowerConsumption = room.Lighting.StandardPower;
                ar.LightingLoadCorrectedIllumination = room.Lighting.Illumination;
                ar.LightingLoadcorrectionCoef = room.Lighting.AppRevise;
                ar.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                ar.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }

            // 標準値
            ar.HumanLoadRoomID = 0;
            ar.HumanLoadPeopleDensity = null;
            // The people count comes from the ventilation data, and density is left null, so
            // STABRO works from the count.
            ar.HumanLoadPeopleCount = room.Ventilation.PeopleCount;
            ar.HumanLoadSH = room.Human.ValueSH;
            ar.HumanLoadLH = room.Human.ValueLH;

            var roomOtherInnerHeat = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
            var indexValue = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.IndexOf(roomOtherInnerHeat);
            var otherInnerHeatMaster = almMaster.OfficeMachinePowerConsumptions.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
            // If the name matches a STABRO office-machine master entry, that entry's ID is used.
            // Otherwise the position of the name in the project's own other-heat list is used. For
            // example, a name found only at index 3 of the project list gives ID 3.
            var otherLoadRoomID = (otherInnerHeatMaster != null) ? otherInnerHeatMaster.ID : indexValue;
            ar.OtherLoadRoomID = otherLoadRoomID; 

            ar.OtherLoadOAPowerConsumption = room.OtherInnerHeat.AppPower;
            ar.OtherLoadOALoadRate = room.OtherInnerHeat.AppLoadRate;
            ar.OtherLoadLargePowerConsumption = room.OtherInnerHeat.LargeAppPower;
            ar.OtherLoadLargeLoadRate = room.OtherInnerHeat.LargeAppLoadRate;
            ar.OtherLoadSH = room.OtherInnerHeat.ValueSH;
            ar.OtherLoadLH = room.OtherInnerHeat.ValueLH;

            // 換気
            ar.DraftLoadSashCalcCategory = SashDraftCalcType.換気経済型A比;
            // Outdoor air is the room's total design ventilation volume. Whether STABRO calculates
            // heat exchange depends only on whether a heat exchanger exists.
            ar.OutdoorAirPerRoom = room.LoadValue.GetTotalDesigningVentilationVolume();
            ar.OutdoorAirIsCalc = room.Ventilation.HeatExchangerExists;
            if (room.Ventilation.HeatExchangerExists)
            {
                // Efficiencies are rounded to whole numbers and are set only when a heat exchanger
                // exists; otherwise the rates keep the values a new room starts with.
                ar.OutdoorAirSummerRate = MathUtilities.Round(room.Ventilation.CoolingTotalHeatExchangeEfficiency, 0);
                ar.OutdoorAirWinterRate = MathUtilities.Round(room.Ventilation.HeatingTotalHeatExchangeEfficiency, 0);
            }

            // STABRO推定
            ar.AirconCalcType = (room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.全空調使用時間平均 )
                ? AirconCalcType.カーテン
                : ConvertUtilities.ToEnum<AirconCalcType>((int)room.AirConditionCalcType - 1);

            ar.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.ユーザー;
            ar.CeilingTempCorrectionCoefDirectInput = 1.00M;

            // These correction factors, and the values down to the minus types, are fixed for
            // every exported room and do not depend on any SeACD input.
            ar.SHLoadCorrectionCoefSummarMargin = 1.10M;
            ar.SHLoadCorrectionCoefSummarIntermittent = 1.10M;
            ar.SHLoadCorrectionCoefSummerFun = 1.05M;
            ar.SHLoadCorrectionCoefWinterMargin = 1.10M;
            ar.SHLoadCorrectionCoefWinterIntermittent = 1.10M;
            // A comma-separated list of 18 direction coefficients, passed through as one string.
            ar.DirectionCoefCsv = "1.2,1.2,1.1,1.1,1.1,1.1,1.1,1.1,1.05,1.05,1,1.05,1.05,1.1,1.1,1.1,1.1,1.1";
            ar.BlindAt9OpenCloseType =  BlindOpenType.開放;
            ar.BlindOtherAt9OpenCloseType = BlindOpenType.開放;
            // Like the blind settings around it, this is a fixed number written to every room.
            ar.BlindSolarHeatValue = 116;
            ar.WinterInnerIsCalc = false;
            ar.MinusTypeSummer = LoadValueMinusType.なし;
            ar.MinusTypeWinter = LoadValueMinusType.なし;


            return ar;
        }

        /// <summary>
        /// Uses the "label|pattern" format expected by the WPF file dialogs, and both the save and
        /// open dialogs use it.
        /// </summary>
        public static string GetDialgFilter()
        {
            return "STABRO 負荷計算 R03 ファイル (*" + AlmExtensionName + ")| *" + AlmExtensionName;
        }

        /// <summary>
        /// Seacdプロジェクトから負荷計算対応室データを取得します
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static IList<IAlmRoom> GetAlmRoomsFromProject(Project project)
        {
            // Builds a full document from the project through GetAlmDocument and wraps each of its
            // rooms in an R03 adapter, keeping room order.
            List<IAlmRoom> work = new List<IAlmRoom>();

            AlmDocument document = GetAlmDocument(project);
            foreach (var r in document.Rooms)
            {
                work.Add(new AlmRoomAdapterR03(r));
            }

            return work;
        }

        /// <summary>
        /// STABRO負荷計算データ(R03)から負荷計算対応室データを取得します
        /// </summary>
        /// <param name="almDocument"></param>
        /// <returns></returns>
        public static IList<IAlmRoom> GetAlmRoomsFromAlmDocument(AlmDocument almDocument)
        {
            // Wraps the rooms of an existing document in R03 adapters in the order they appear,
            // without filling or changing the document.
            List<IAlmRoom> work = new List<IAlmRoom>();
            foreach (var r in almDocument.Rooms)
            {
                work.Add(new AlmRoomAdapterR03(r));
            }

            return work;
        }
    }

}
