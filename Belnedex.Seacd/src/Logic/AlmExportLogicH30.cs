/*
 * Exports the current SeACD project as a STABRO load-calculation file in the H30 format.
 * AlmExportExecute asks whether to create a new file or update an existing one. The new path loads
 * a template document and a JSON master table from the Template\AlmDocumentH30 folder beside the
 * executing assembly, fills them through SetProjectData, saves the result and hands it to STABRO;
 * the update path hands an opened file to a separate export window. SetProjectData fills the
 * document in a fixed order: building information, then design district and outdoor conditions,
 * then indoor conditions, then one room per air-conditioned SeACD room. The template and master
 * are read fresh on every build, so changes SetDesignDistrictData makes to master entries do not
 * carry over between exports.
 */
using Belnedex.CommonEntity;
using Belnedex.DrawingObjects;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Belnedex.Stabro.AcLoad.Model;
using Belnedex.Stabro.AcLoad.Model.Entity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Room = Belnedex.Stabro.AcLoad.Model.Entity.Room;
using IndoorCondition = Belnedex.Stabro.AcLoad.Model.Entity.IndoorCondition;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// Holds no mutable state of its own; calls share only Project.Current, MasterData.Current and
    /// the template files on disk.
    /// </summary>
    public static class AlmExportLogicH30
    {
        /// <summary>
        /// Appended to the default output name and used in the dialog filter, so the suggested file
        /// and the offered file type agree.
        /// </summary>
        public static readonly string AlmExtensionName = ".issal";

        /// <summary>constantデータのあるディレクトリ</summary>
        private static readonly string constantPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        /// <summary>ドキュメントデータのテンプレート</summary>
        private static readonly string almDocumentTemplate = "AlmDocumentTemplate.issal";
        /// <summary>ドキュメントデータのフルパス</summary>
        private static readonly string almDocumentPath = Path.Combine(constantPath, System.IO.Path.Combine(@"Template\AlmDocumentH30", almDocumentTemplate));
        /// <summary>コンスタントデータのファイル名</summary>
        private static readonly string almConstantData = "AlmConstantData.json";
        /// <summary>コンスタントデータのフルパス</summary>
        private static readonly string almConstantPath = Path.Combine(constantPath, System.IO.Path.Combine(@"Template\AlmDocumentH30", almConstantData));


        /// <summary>
        /// 出力
        /// </summary>
        public static void AlmExportExecute()
        {
            //「はい/押下」...新規作成
            //「いいえ/押下」...更新
            //「キャンセル」...処理を抜ける
            MessageBoxResult result = MessageBox.Show
                ("SeACD入力情報からSTABRO負荷計算ファイルを新規作成します。\n\n「はい」...新規作成\n「いいえ」...既存ファイルを更新",
                "STABRO負荷計算データのエクスポート",
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Asterisk);

            // Only Yes and No act; Cancel or closing the box fails both tests and nothing is
            // exported.
            if (result == MessageBoxResult.Yes)
            {
                //「はい/押下」...新規作成
                NewAlmExport();
            }
            else if (result == MessageBoxResult.No)
            {
                //「いいえ/押下」...更新
                UpdAlmExport();
            }
        }

        #region プライベートメソッド

        /// <summary>
        /// Almファイル新規作成及び編集
        /// </summary>
        private static void NewAlmExport()
        {
            // Runs before any dialog appears, so validation happens even if the user then cancels.
            WorkViewLogic.Validation();

            // The default name is the project's combined path with the STABRO extension appended;
            // only its file-name part is kept once the directory is chosen below.
            string outputPath = Project.Current.CombineFilePath("", true) + AlmExtensionName;
            // Prefers the directory of the last export cached in ViewCache and falls back to the
            // folder of the default path.
            string initialDirectory =
                Project.Current.ViewCache.ExportDirectory != null ?
                Project.Current.ViewCache.ExportDirectory : Path.GetDirectoryName(outputPath);

            outputPath = Path.Combine(initialDirectory, Path.GetFileName(outputPath));
            // Only the file name from FileTools.GetNewFilePath's result reaches the dialog; the
            // dialog's folder still comes from initialDirectory.
            outputPath = FileTools.GetNewFilePath(outputPath);

            SaveFileDialog ofd = new SaveFileDialog();
            ofd.Title = "STABRO負荷計算データのエクスポート";
            ofd.InitialDirectory = initialDirectory;
            ofd.FileName = Path.GetFileName(outputPath);
            ofd.Filter = GetDialgFilter();
            if (ofd.ShowDialog() == true)
            {
                // The directory is cached as soon as the dialog is accepted and before the file is
                // written, so it is remembered even when the export below fails.
                Project.Current.ViewCache.ExportDirectory = Path.GetDirectoryName(ofd.FileName);

                string filePath = ofd.FileName;
                // An existing target is copied to the path FileTools.GetBackupFilePath returns
                // before the save below overwrites it.
                if (File.Exists(filePath))
                {
                    // STABROの過去ファイルのバックアップを作成
                    try
                    {
                        string backupPath = FileTools.GetBackupFilePath(filePath);
                        // With overwrite set to false, an already existing backup path makes
                        // File.Copy throw; the empty catch swallows that and any other copy
                        // failure, so the export continues without a backup.
                        File.Copy(filePath, backupPath, false);
                    }
                    catch { }
                }

                // Any failure while loading, filling or saving is shown through ExceptionLogic and
                // STABRO is not started; when the failure comes before SaveFile, the target file
                // is left as it was.
                try
                {
                    // Both the template and the master are read again on each export, so each call
                    // starts from unmodified data.
                    AlmDocument almProject = EntityBase.LoadFile<AlmDocument>(almDocumentPath);
                    AlmMaster almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(almConstantPath);
                    // Fills the freshly loaded template in place from the current project and the
                    // current master data.
                    SetProjectData(almProject, almMaster, Project.Current, MasterData.Current);

                    almProject.SaveFile(filePath);

                    string message = "";
                    // Uses the same test SetDesignDistrictData used. When the outdoor condition is
                    // not a read-only master entry, the notice passed to STABRO lists the district
                    // data the user has to review there; otherwise the message stays empty.
                    if (!IsOutdoorConditionStabroAlMaster(Project.Current, almMaster))
                    {
                        message = "\n\n「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。\nSTABRO負荷計算にて、確認および設定してください。\n\n" +
                            "「設計用屋外条件」－「最多風向」\n「ガラス面標準日射取得IG」\n「太陽高度、太陽方位」\n「見掛けの太陽高度と方位角」\n「実効温度差ETD」\n「暖房設計用地中温度」";
                    }

                    // STABROが起動していない場合は起動し、下記メソッドで出力したファイルのインポートを行う。
                    ExportCommands.TryRunStabroApplication(filePath, message);
                }
                catch (Exception ex)
                {
                    ExceptionLogic.Show(ex);
                }
            }
        }

        /// <summary>
        /// Almファイル更新及び編集
        /// </summary>
        private static void UpdAlmExport()
        {
            // The same validation the new-file path runs, again before any dialog.
            WorkViewLogic.Validation();

            OpenFileDialog ofd = new OpenFileDialog();
            // Falls back to the project file's own folder, because this path suggests no output
            // file name.
            string initialDirectory =
                Project.Current.ViewCache.ExportDirectory != null ?
                Project.Current.ViewCache.ExportDirectory : Path.GetDirectoryName(Project.Current.FilePath);
            ofd.InitialDirectory = initialDirectory;
            ofd.DefaultExt = Project.ExtensionName;
            ofd.Filter = GetDialgFilter();
            ofd.FilterIndex = 0;

            if (ofd.ShowDialog() == true)
            {
                Project.Current.ViewCache.ExportDirectory = Path.GetDirectoryName(ofd.FileName);

                // 新規Stabroファイル出力のウィンドウ
                StabroFileExportView window = new StabroFileExportView();
                // Unlike the new-file path, this load is not inside a try block, so its exceptions
                // propagate to the caller of AlmExportExecute.
                AlmDocument refAlmDocument = EntityBase.LoadFile<AlmDocument>(ofd.FileName);
                // The view model receives the current project, the loaded document and its path;
                // what is written, and where, is decided there, and its OutputPath is read after
                // the window closes.
                StabroFileExportViewModel vm = new StabroFileExportViewModel(Project.Current, refAlmDocument, ofd.FileName);
                window.DataContext = vm;
                // Owned by the main view, so the modal window stays above it.
                window.Owner = MainView.Current;
                // STABRO is launched only when the window returns true, with an empty message
                // because this path builds no outdoor-condition notice.
                if (window.ShowDialog() == true)
                {
                    // STABROが起動していない場合は起動し、下記メソッドで出力したファイルのインポートを行う。
                    ExportCommands.TryRunStabroApplication(vm.OutputPath, "");
                }
            }
        }

        /// <summary>
        /// Stabroドキュメントデータ取得
        /// </summary>
        /// <returns></returns>
        public static AlmDocument GetAlmDocument(Project project)
        {
            // Builds the same document as a new export but saves nothing; the caller gets the
            // in-memory document, or null after the error has been shown.
            try
            {
                var almProject = EntityBase.LoadFile<AlmDocument>(almDocumentPath);
                var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(almConstantPath);
                // A null project means the current one, so callers can pass null to export the
                // open project.
                if (project == null)
                {
                    project = Project.Current;
                }
                // Master data always comes from MasterData.Current, even when another project is
                // passed in.
                SetProjectData(almProject, almMaster, project, MasterData.Current);
                return almProject;
            }
            catch (Exception ex)
            {
                ExceptionLogic.Show(ex);
                return null;
            }
        }

        /// <summary>
        /// プロジェクトから情報に変換する
        /// </summary>
        /// <param name="almProject"></param>
        /// <param name="almMaster"></param>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        private static void SetProjectData(AlmDocument almProject, AlmMaster almMaster, Project project, MasterData masterData)
        {
            //何もコピーしていないものは
            //AlmProject.Options（オプション）
            //AlmProject.PrintSettings（印刷設定）
            //AlmProject.ReportFileName（帳票ファイル名）
            //AlmProject.Status（未使用）
            //の設定が無い

            SetDesignConditionData(almProject, project);
            // Chooses the design district and copies its outdoor conditions and related district
            // tables into the document.
            SetDesignDistrictData(almProject, almMaster, project);
            // Adds only the indoor conditions that air-conditioned rooms actually use.
            SetIndoorConditions(almProject, project);
            // Adds one room per air-conditioned SeACD room, with sequential IDs, all in a single
            // zone.
            SetRoomData(almProject, project, masterData);
        }

        /// <summary>設計条件のデータを設定する</summary>
        /// <param name="almProject"></param>
        /// <param name="project"></param>
        private static void SetDesignConditionData(AlmDocument almProject, Project project)
        {
            // A direct field copy; note that Address goes to Location, BuildingUses to Model,
            // BuildingStructure to Construction, ReportWriter to Writer and Remark to Note.
            almProject.BuildingInfo.Subject = project.BuildingInfo.Subject;
            almProject.BuildingInfo.Name = project.BuildingInfo.Name;
            almProject.BuildingInfo.Location = project.BuildingInfo.Address;
            almProject.BuildingInfo.Model = project.BuildingInfo.BuildingUses;
            almProject.BuildingInfo.Construction = project.BuildingInfo.BuildingStructure;
            almProject.BuildingInfo.GroundFloorCount = project.BuildingInfo.GroundFloorCount;
            almProject.BuildingInfo.UndergroundFloorCount = project.BuildingInfo.UndergroundFloorCount;
            almProject.BuildingInfo.PenthouseFloorCount = project.BuildingInfo.PenthouseFloorCount;
            // Total floor space is rounded to zero decimals and cast to int?, so 1234.4 becomes
            // 1234.
            almProject.BuildingInfo.Area = (int?)MathUtilities.Round(project.BuildingInfo.TotalFloorSpace, 0);
            almProject.BuildingInfo.Writer = project.BuildingInfo.ReportWriter;
            almProject.BuildingInfo.Note = project.BuildingInfo.Remark;
        }

        /// <summary>
        /// 設計用屋外条件がSTABRO負荷計算にマスターデータとして保存されているか確認
        /// </summary>
        /// <param name="project"></param>
        /// <param name="almMaster"></param>
        /// <returns></returns>
        private static bool IsOutdoorConditionStabroAlMaster(Project project, AlmMaster almMaster)
        {
            // Both tests must pass. An editable user entry fails even when its Number equals a
            // master ID, and a read-only entry whose Number is absent from the master also fails.
            bool outdoorConditionIsStabroData =
                project.BuildingInfo.OutdoorCondition.IsReadOnly
                && almMaster.OutdoorConditions.Any(item => item.ID == project.BuildingInfo.OutdoorCondition.Number);

            return outdoorConditionIsStabroData;
        }

        /// <summary>
        /// 地区のデータを設定する
        /// </summary>
        /// <param name="almProject"></param>
        /// <param name="almMaster"></param>
        /// <param name="project"></param>
        private static void SetDesignDistrictData(AlmDocument almProject, AlmMaster almMaster, Project project)
        {
            // Chooses between copying a master district as it stands and building one from the
            // project's own outdoor values.
            if (IsOutdoorConditionStabroAlMaster(project, almMaster))
            {
                //項目設計用屋外条件の値がStabro負荷計算ファイルがある場合は対象のデータを取得し出力する。
                almProject.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == project.BuildingInfo.OutdoorCondition.Number);
                // The district is found first; the outdoor condition is then looked up through the
                // district's OutdoorConditionID, which equals the project's Number by the test
                // above.
                var oc = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == almProject.DesignDistrict.OutdoorConditionID);
                almProject.OutdoorCondition = oc;
                // For every season and every time type, the document's per-time record is
                // overwritten with the master condition's values, and each record takes the master
                // condition's ID.
                foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
                {
                    foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                    {
                        // The enum is passed as an int because ReadOutdoorConditionByTime and the
                        // condition's accessors take the time type as an integer.
                        int intTimeType = (int)timeType;
                        var outdoorConditionByTime = almProject.ReadOutdoorConditionByTime(season, intTimeType);
                        outdoorConditionByTime.ID = oc.ID;
                        outdoorConditionByTime.DB = oc.DB(season, intTimeType);
                        outdoorConditionByTime.RH = oc.RH(season, intTimeType);
                        outdoorConditionByTime.H = oc.H(season, intTimeType);
                        outdoorConditionByTime.X = oc.X(season, intTimeType);
                    }
                }
            }
            else
            {
                //項目設計用屋外条件の値がプロジェクトで登録されている場合は、最新のプロジェクトの値を保持するデータを構築し出力する。
                OutdoorConditionMaster outdoorCondition = project.BuildingInfo.OutdoorCondition;
                // The master district and outdoor condition with this ID serve as a base that the
                // lines below partly overwrite.
                var outdoorConditionID = 25;//「～都道府県から～」
                // The value -1 marks user data that is not stored as a master entry; it is written
                // into the district ID, the district's OutdoorConditionID, the condition's ID and
                // every per-time record.
                var OutdoorConditionMasterID = -1;//マスタとして保存されていないユーザデータ

                // FirstOrDefault returns the master's own object, so the changes below alter the
                // freshly loaded master entry that is also assigned to the document. Its
                // sub-district IDs are left untouched, so the table lookups after this branch
                // fetch the base district's solar, sun-angle, ETD and ground-temperature data.
                almProject.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == outdoorConditionID);
                almProject.DesignDistrict.ID = OutdoorConditionMasterID;
                almProject.DesignDistrict.OutdoorConditionID = OutdoorConditionMasterID;
                almProject.DesignDistrict.CombinationDistrictName = outdoorCondition.Name;

                // Only the ID, the name and the two daily maximum dry-bulb values are replaced;
                // every other field keeps the base entry's values.
                var oc = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == outdoorConditionID);
                oc.ID = OutdoorConditionMasterID;
                oc.Name = outdoorCondition.Name;
                oc.SummerDBMaxOfDay = outdoorCondition.CoolingDailyMax.DB;
                oc.WinterDBMaxOfDay = outdoorCondition.Heating.DB;

                almProject.OutdoorCondition = oc;
                // Only summer and winter records are written in this branch, one pair per time
                // type.
                foreach (ModelConstants.TimeTypes timeType in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
                {
                    // Summer per-time values come from the project condition's value for that time
                    // type.
                    var summerOutdoorConditionByTime = almProject.ReadOutdoorConditionByTime(SeasonType.Summer, (int)timeType);
                    summerOutdoorConditionByTime.ID = OutdoorConditionMasterID;
                    summerOutdoorConditionByTime.DB = outdoorCondition.GetValue(timeType).DB;
                    summerOutdoorConditionByTime.RH = outdoorCondition.GetValue(timeType).RH;
                    summerOutdoorConditionByTime.H = outdoorCondition.GetValue(timeType).H;
                    summerOutdoorConditionByTime.X = outdoorCondition.GetValue(timeType).X;


                    // Winter uses the Heating values for every time type, so all winter time slots
                    // get the same DB, RH, H and X.
                    var winterOutdoorConditionByTime = almProject.ReadOutdoorConditionByTime(SeasonType.Winter, (int)timeType);
                    winterOutdoorConditionByTime.ID = OutdoorConditionMasterID;
                    winterOutdoorConditionByTime.DB = outdoorCondition.Heating.DB;
                    winterOutdoorConditionByTime.RH = outdoorCondition.Heating.RH;
                    winterOutdoorConditionByTime.H = outdoorCondition.Heating.H;
                    winterOutdoorConditionByTime.X = outdoorCondition.Heating.X;
                }
            }

            // After either branch, the related district tables are looked up through the IDs held
            // by the chosen DesignDistrict; the single-record lookups give null when no ID
            // matches.
            almProject.GlassSurfaceSolarHeatDistrict = almMaster.GlassSurfaceSolarHeatDistricts.FirstOrDefault(item => item.ID == almProject.DesignDistrict.GlassSurfaceSolarHeatDistrictID);

            // Cleared before AddRange so the template's rows are replaced rather than appended to;
            // the lists below follow the same pattern.
            almProject.GlassSurfaceSolarHeats.Clear();
            // Every master row with a matching DistrictID is copied in master order; if none
            // match, the list stays empty.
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

        /// <summary>室内条件設定のデータを設定する</summary>
        /// <param name="almProject"></param>
        /// <param name="project"></param>
        private static void SetIndoorConditions(AlmDocument almProject, Project project)
        {
            // Read-only and direct-input entries are not exported, but their count becomes the
            // first ID for exported entries. For example, with two such entries followed by user
            // conditions A (used), B (unused) and C (used), A gets ID 2, C gets ID 3, and B is
            // skipped.
            var directCount = project.BuildingInfo.IndoorConditionMasterContainer.Items.Count(item => item.IsReadOnly || item.IsDirectInput);
            // 直接入力・及びモデル名が入力されているものだけ作成
            foreach (var indoorCondition in project.BuildingInfo.IndoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly && !item.IsDirectInput))
            {
                // A condition is exported only if at least one air-conditioned room refers to it
                // by Uid; unused conditions consume no ID.
                if (project.RoomContainer.Items.Any(room => room.IsAirCondition && (room.IndoorCondition.Uid == indoorCondition.Uid)))
                {
                    // 部屋に紐づいて、画面上で既に見えている室内条件
                    var entry = new IndoorCondition()
                    {
                        Tag = indoorCondition.Uid,
                        ID = directCount,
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
                    // Tag keeps the SeACD Uid with the exported entry, and the counter advances
                    // only after an entry is actually added.
                    almProject.IndoorConditions.Add(entry);
                    directCount++;
                }
            }
        }

        /// <summary>
        /// 室定義の値を設定する
        /// </summary>
        /// <param name="almProject"></param>
        /// <param name="project"></param>
        private static void SetRoomData(AlmDocument almProject, Project project, MasterData masterData)
        {
            // Room IDs start at 1 and advance only for exported rooms, so rooms [air-conditioned,
            // not air-conditioned, air-conditioned] get IDs 1 and 2.
            int roomCount = 1;  // 部屋のカウンタ

            // 部屋を配置するゾーンを設定する
            int almZoneID = 0;
            // Picks the first zone, in template order, that has no child zone; if every zone has
            // children or there are no zones, almZoneID stays 0.
            foreach (var zone in almProject.Zones)
            {
                // 子ゾーンを持たないゾーンを選定する
                if (almProject.Zones.Any(item => item.ParentID == zone.ID) == false)
                {
                    almZoneID = zone.ID;

                    // 該当するゾーンが見つかったら終了
                    break;
                }
            }

            // 空調対象の室
            foreach (Seacd.Model.Room seacdRoom in project.RoomContainer.Items.Where(item => item.IsAirCondition))
            {
                Room room = CreateRoomData(project, masterData, seacdRoom);
                room.ID = roomCount;
                roomCount++;
                // Every exported room goes into that single zone.
                room.ZoneID = almZoneID;
                almProject.Rooms.Add(room);
            }
        }

        /// <summary>
        /// 室データを作成する。室のAC部は出力しない。
        /// </summary>
        /// <param name="project"></param>
        /// <param name="masterData"></param>
        /// <param name="room"></param>
        /// <returns></returns>
        private static Room CreateRoomData(Project project, MasterData masterData, Belnedex.Seacd.Model.Room room)
        {
            // Fields not assigned in this method keep the defaults of a new STABRO room.
            Room result = new Room();
            // 空調フラグをコピーする
            result.C_IsAirCondition = room.C_IsAirCondition;
            result.C_IsEnabled = room.C_IsEnabled;
            result.FloorUid = room.FloorUid = room.FloorUid;
            // The floor name is read through the room's Floor object, while the floor UID is
            // copied directly.
            result.FloorName = room.Floor.Name;
            result.Name = room.Name;
            result.Number = room.Number;

            // 数式の出力
            result.AreaExpression = room.Area.ToString();
            // The area text also goes into AreaExpression, so STABRO receives the expression as a
            // plain number.
            result.Area = room.Area;
            result.FloorHeight = room.FloorHeight;
            result.CeilingHeight = room.CeilingHeight;
            result.Volume = room.Volume;
            // Each exported room counts as a single room.
            result.RoomCount = 1;


            // 室内条件
            {
                // The ID SetIndoorConditions gives the room's condition, 0 when it is not found;
                // the design values below are copied from the room either way.
                result.IndoorConditionRoomID = StabroAlFileExportH30.GetIndoorConditionRoomID(project, room);
                result.IndoorConditionSummerDB = room.IndoorCondition.Summer.DB;
                result.IndoorConditionSummerRH = room.IndoorCondition.Summer.RH;
                result.IndoorConditionSummerH = room.IndoorCondition.Summer.H;
                result.IndoorConditionSummerX = room.IndoorCondition.Summer.X;
                result.IndoorConditionWinterDB = room.IndoorCondition.Winter.DB;
                result.IndoorConditionWinterRH = room.IndoorCondition.Winter.RH;
                result.IndoorConditionWinterH = room.IndoorCondition.Winter.H;
                result.IndoorConditionWinterX = room.IndoorCondition.Winter.X;
            }


            // 照明設備
            if (room.Lighting.IsDirectInput)
            {
                // Direct input exports ID 0 with only the per-square-metre and per-room power.
                result.LightingLoadRoomID = 0;      // 直接入力に変更
                result.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                result.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }
            else if (room.Lighting.IsClacByPower)
            {
                // Calculation by power exports this fixed ID with the per-unit power and the unit
                // count; the per-area values are not set in this case.
                result.LightingLoadRoomID = 10001;  // 照明設備の直接入力ID（H30年度版）
                result.LightingLoadPowerConsumptionPerUnit = room.Lighting.OnePower;
                result.LightingLoadUnitCount = (int?)room.Lighting.Count;
            }
            else
            {
                // Looks up the lighting master by name in the H30 container of the masterData
                // argument, not the project's own lists.
                RoomLightingMasterContainer roomLightingMasterContainer = MasterData.GetRoomLightingMasterContainer(masterData, ModelConstants.StabroNumbers.平成30年版);
                RoomLightingMaster master = roomLightingMasterContainer.Items.FirstOrDefault(item => item.Name == room.Lighting.Name);

                // The exported ID is the master's list index minus one; for example, index 3 gives
                // ID 2.
                result.LightingLoadRoomID = roomLightingMasterContainer.Items.IndexOf(master) - 1;
                // The Seacd lighting form enum is offset by one from STABRO's LightingLoadType
                // because of its leading None entry; for example, form value 2 maps to
                // LightingLoadType 1, and None maps to null.
                result.LightingLoadType = room.Lighting.LightingFormType == ModelConstants.LightingFormTypes.None ? null as LightingLoadType? : ConvertUtilities.ToEnum<LightingLoadType>(((int)room.Lighting.LightingFormType - 1));
                result.LightingLoadStandardIllumination = room.Lighting.StandardIllumination;
                result.LightingLoadPowerConsumption = room.Lighting.StandardPower;
                result.LightingLoadCorrectedIllumination = room.Lighting.Illumination;
                result.LightingLoadcorrectionCoef = room.Lighting.AppRevise;
                result.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
                result.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
            }


            // 人体発熱
            result.HumanLoadRoomID = 0;
            // The room ID is 0 and no density is exported; the head count comes from the
            // ventilation settings, while the sensible and latent heat values come from Human.
            result.HumanLoadPeopleDensity = null;
            result.HumanLoadPeopleCount = room.Ventilation.PeopleCount;
            result.HumanLoadSH = room.Human.ValueSH;
            result.HumanLoadLH = room.Human.ValueLH;


            // 器具発熱
            {
                // Other heat is matched by name in the project's own master list, and its index is
                // used as the ID with no offset, unlike lighting; index 2 gives ID 2.
                RoomOtherInnerHeatMaster master = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
                result.OtherLoadRoomID = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.IndexOf(master);
                result.OtherLoadOAPowerConsumption = room.OtherInnerHeat.AppPower;
                result.OtherLoadOALoadRate = room.OtherInnerHeat.AppLoadRate;
                result.OtherLoadLargePowerConsumption = room.OtherInnerHeat.LargeAppPower;
                result.OtherLoadLargeLoadRate = room.OtherInnerHeat.LargeAppLoadRate;
                result.OtherLoadSH = room.OtherInnerHeat.ValueSH;
                result.OtherLoadLH = room.OtherInnerHeat.ValueLH;
            }


            // ドアすき間風
            result.DraftLoadSashCalcCategory = SashDraftCalcType.風量計算法;
            // The sash calculation is fixed to 風量計算法. For each season, the ventilation count is
            // exported when it has a value and the air volume otherwise, so only one field of each
            // pair is set.
            if (room.Draft.VentilationCountCooling.HasValue)
            {
                result.DraftLoadDoorSummerVentilationCount = room.Draft.VentilationCountCooling;
            }
            else
            {
                result.DraftLoadDoorSummerAirVolume = room.Draft.WindVolumeCooling;
            }
            if (room.Draft.VentilationCountHeating.HasValue)
            {
                result.DraftLoadDoorWinterVentilationCount = room.Draft.VentilationCountHeating;
            }
            else
            {
                result.DraftLoadDoorWinterAirVolume = room.Draft.WindVolumeHeating;
            }

            // 室外換気量(部屋単位の外気量)
            result.OutdoorAirPerRoom = room.LoadValue.GetTotalDesigningVentilationVolume(); //換気量決定値（人間・O/Aの多い方）

            // The outdoor air per room, set just above, is the total design ventilation volume;
            // the heat-exchanger flag decides whether STABRO calculates with exchange
            // efficiencies.
            result.OutdoorAirIsCalc = room.Ventilation.HeatExchangerExists;                 // 全熱交換器を使用
            if (room.Ventilation.HeatExchangerExists)
            {
                // Efficiencies are rounded to whole numbers, so 72.4 becomes 72; without an
                // exchanger, both rates keep the room's defaults.
                result.OutdoorAirSummerRate = MathUtilities.Round(room.Ventilation.CoolingTotalHeatExchangeEfficiency, 0);        // 全熱交冷房効率
                result.OutdoorAirWinterRate = MathUtilities.Round(room.Ventilation.HeatingTotalHeatExchangeEfficiency, 0);        // 全熱交暖房効率
            }


            // 計算方法
            result.AirconCalcType = room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.None ? AirconCalcType.空調機計算法 : ConvertUtilities.ToEnum<AirconCalcType>((int)room.AirConditionCalcType - 1);
            // The calculation type set just above maps None to 空調機計算法 and otherwise shifts the
            // SeACD value down by one, so value 2 becomes AirconCalcType 1. The ceiling
            // temperature correction is then fixed to the 係数0 condition with a direct-input
            // coefficient of 1.00.
            result.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.係数0;
            result.CeilingTempCorrectionCoefDirectInput = 1.00m;



            // 顕熱負荷補正係数
            result.SHLoadCorrectionCoefSummarMargin = 1.10m;
            // The correction coefficients are constants, the same for every room and not taken
            // from room data: 1.10 for margin and intermittent operation in both seasons, and 1.05
            // for the summer fan.
            result.SHLoadCorrectionCoefSummarIntermittent = 1.10m;
            result.SHLoadCorrectionCoefSummerFun = 1.05m;
            result.SHLoadCorrectionCoefWinterMargin = 1.10m;
            result.SHLoadCorrectionCoefWinterIntermittent = 1.10m;


            // 壁面方位係数
            result.DirectionCoefCsv = "1.2,1.2,1.1,1.1,1.1,1.1,1.1,1.1,1.05,1.05,1,1.05,1.05,1.1,1.1,1.1,1.1,1.1";



            // ブラインドの有無
            result.BlindAt9OpenCloseType = BlindOpenType.調節なし;
            // The blind settings, the value 116, the disabled winter inner-load calculation and
            // the minus-value handling are fixed for every room, like the 18-value wall direction
            // coefficient string set above.
            result.BlindOtherAt9OpenCloseType = BlindOpenType.調節なし;
            result.BlindSolarHeatValue = 116;


            // 冬室内負荷の計算方法（ﾏｲﾅｽ値処理）
            result.WinterInnerIsCalc = false;


            // 室内負荷のマイナス処理方法
            result.MinusTypeSummer = LoadValueMinusType.設定なし; // 夏
            result.MinusTypeWinter = LoadValueMinusType.設定なし; // 冬


            // The caller assigns the room's ID and ZoneID after this returns.
            return result;
        }

        /// <summary>
        /// STABRO入力ファイル取り込みボタンのファイルの種類を作る
        /// </summary>
        /// <returns></returns>
        public static string GetDialgFilter()
        {
            // With the .issal extension this gives "STABRO 負荷計算 H30 ファイル (*.issal)| *.issal": the
            // description before the bar and the file pattern after it, the form both file dialogs
            // expect.
            var result = "STABRO 負荷計算 H30 ファイル (*" + AlmExtensionName + ")| *" + AlmExtensionName;

            return result;
        }

        /// <summary>
        /// Builds a complete document in memory through GetAlmDocument, where a null project means
        /// the current one, and wraps its rooms in AlmRoomAdapterH30 in document order; nothing is
        /// saved.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromProject(Project project)
        {
            List<IAlmRoom> result = new List<IAlmRoom>();
            AlmDocument almDocument = GetAlmDocument(project);
            foreach(var room in almDocument.Rooms)
            {
                result.Add(new AlmRoomAdapterH30(room));
            }
            return result;
        }

        /// <summary>
        /// Wraps the rooms of an existing document, such as one loaded from a file, in the same
        /// adapter and order, without changing the document.
        /// </summary>
        public static IList<IAlmRoom> GetAlmRoomsFromAlmDocument(AlmDocument almDocument)
        {
            List<IAlmRoom> result = new List<IAlmRoom>();
            foreach (var room in almDocument.Rooms)
            {
                result.Add(new AlmRoomAdapterH30(room));
            }
            return result;
        }

        #endregion プライベートメソッド
    }
}
