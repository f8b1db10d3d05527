/*
 * Writes the current project's building, design-district and room data into a load-calculation
 * file. It loads two template databases that sit beside the assembly, fills one of them, and saves
 * it under a path the user picks. AlmExportExecute validates the project, asks for the path, backs
 * up any file already there, then calls setPropertyTable, setDistrictTable and setRoomTable in
 * that order on the summary database. It then saves that database and starts the external
 * application on the result. setDistrictTable also reads the constant-data database to copy
 * climate and solar rows, chosen through the project's outdoor condition. The static dictionaries
 * turn model names and enum values into the numeric codes the file stores.
 */
using Belnedex.AlmFileAccess;
using Belnedex.Seacd.Command;
using Belnedex.Seacd.Model;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Belnedex.Seacd.Logic
{
    /// <summary>
    /// STABRO-H27負荷計算データ出力処理クラス
    /// </summary>
    public static class AlmExportLogicH27
    {
        /// <summary>
        /// エクスポート拡張子
        /// </summary>
        private static string AlmExtensionName = ".isalm";

        /// <summary>
        /// These template file names are joined with the Template\AlmDocumentH27 folder beside the
        /// assembly. If either template cannot be loaded, the failure happens inside the export's
        /// try block. The error is then shown and Save is never reached, although a backup of an
        /// existing target may already have been made.
        /// </summary>
        private static string almDocumentSoftec = "AlmDocument.softec";
        private static string almConstantDataSoftec = "AlmConstantData.softec";

        /// <summary>
        /// Maps an indoor condition name to the code written to IndoorConditionRoomID. The
        /// dictionary uses the default string comparer, so a key must match character for
        /// character, including case. Any other spelling falls back to 0 in setRoomTable.
        /// </summary>
        private static System.Collections.Generic.IDictionary<string, int> dcIndoorConditionRoom
            = new System.Collections.Generic.Dictionary<string, int>() {
                { "(直接入力)", 0 },
                { "一般事務室(1)", 1 },
                { "一般事務室(2)", 2 },
                { "コンピュータ室", 3 },
                { "フリーアクセスフロア室", 4 },
            };
        /// <summary>
        /// Maps a lighting name to the code written to LightRoomID. The named room kinds use 1 to
        /// 7, direct input uses 0, and one entry uses 10001, outside that range. A name not listed
        /// also gives 0.
        /// </summary>
        private static System.Collections.Generic.IDictionary<string, int> dcLightingLoadRoom
            = new System.Collections.Generic.Dictionary<string, int>() {
                { "(直接入力)", 0 },
                { "(消費電力より算出入力)", 10001 },
                { "事務室、上級室、設計室、製図室", 1 },
                { "電子計算機室、会議室、講堂、厨房、監視室、制御室", 2 },
                { "受付、食堂", 3 },
                { "電気室、機械室、書庫、湯沸室、便所、洗面所、更衣室", 4 },
                { "階段室", 5 },
                { "玄関ホール、廊下、倉庫", 6 },
                { "車庫", 7 },
            };
        /// <summary>
        /// Maps the lighting form enum to LightFormID. None and the first fluorescent form both map
        /// to 0, so a room with no form set exports the same code as that form.
        /// </summary>
        private static System.Collections.Generic.IDictionary<ModelConstants.LightingFormTypes, int> dcLightFormID
            = new System.Collections.Generic.Dictionary<ModelConstants.LightingFormTypes, int>() {
                { ModelConstants.LightingFormTypes.None, 0 },
                { ModelConstants.LightingFormTypes.蛍光灯_下面開放形, 0 },
                { ModelConstants.LightingFormTypes.蛍光灯_ルーバー有, 1 },
                { ModelConstants.LightingFormTypes.蛍光灯_アクリルカバー有, 2 },
                { ModelConstants.LightingFormTypes.LED_下面開放形, 3 },
            };
        /// <summary>
        /// Maps an other-heat name to OtherInnerHeatAppRoomID codes 0 to 6. The minimum and maximum
        /// variants are separate keys, and each includes the space before its parenthesis. A name
        /// must match exactly or it falls back to 0.
        /// </summary>
        private static System.Collections.Generic.IDictionary<string, int> dcOtherLoadRoom
            = new System.Collections.Generic.Dictionary<string, int>() {
                { "(直接入力)", 0 },
                { "一般事務室", 1 },
                { "一般事務室 (最小消費電力)", 2 },
                { "一般事務室 (最大消費電力)", 3 },
                { "OA化を考慮した事務室", 4 },
                { "OA化を考慮した事務室 (最小消費電力)", 5 },
                { "OA化を考慮した事務室 (最大消費電力)", 6 },
            };
        /// <summary>
        /// Maps the calculation type to AirConditioningCalcTypeID, and None shares 0 with the
        /// combined cooling-and-heating type. setRoomTable reads this dictionary with the indexer,
        /// not with a Contains check. An enum value not listed therefore throws, and the export
        /// stops with an error shown.
        /// </summary>
        private static System.Collections.Generic.IDictionary<ModelConstants.AirConditionCalcTypes, int> dcAcCalcType
            = new System.Collections.Generic.Dictionary<ModelConstants.AirConditionCalcTypes, int>() {
                { ModelConstants.AirConditionCalcTypes.None, 0 },
                { ModelConstants.AirConditionCalcTypes.冷暖房負荷, 0 },
                { ModelConstants.AirConditionCalcTypes.冷房負荷のみ, 1 },
                { ModelConstants.AirConditionCalcTypes.暖房負荷のみ, 2 },
            };

        /// <summary>
        /// ALMファイルエクスポート実行
        /// </summary>
        public static void AlmExportExecute()
        {
            // Templates are loaded from a Template folder beside this assembly, not from the
            // working directory.
            string LoadExecRunFilePath = Assembly.GetExecutingAssembly().Location; //(初期のアセンブリ)ロードしているアセンブリの場所
            // Path.Combine with one argument returns that argument as given, so this is simply the
            // folder that holds the assembly. Both template paths below are built from it.
            string LoadExecDirectory = Path.Combine(Path.GetDirectoryName(LoadExecRunFilePath)); //ロードしているアセンブリがあるディレクトリ

            // チェック
            WorkViewLogic.Validation();

            // 保存先フォルダを決める。
            // 初期値はプロジェクトファイルのあるフォルダ。
            string newFilePath = Project.Current.CombineFilePath("", true) + AlmExtensionName;
            // The last export folder is preferred; on the first export the project file's folder
            // is used.
            string exportDirectory = (Project.Current.ViewCache.ExportDirectory != null ? Project.Current.ViewCache.ExportDirectory
                                                                                        : Path.GetDirectoryName(newFilePath));
            // Only the file name of the project-derived path is kept and joined to
            // exportDirectory. The suggested name therefore follows the project, while the folder
            // follows the last export.
            newFilePath = Path.Combine(exportDirectory, Path.GetFileName(newFilePath));

            // 既存ファイル名を避ける。
            newFilePath = FileTools.GetNewFilePath(newFilePath);

            // ダイアログを開く。
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "STABRO負荷計算データのエクスポート";
            dlg.InitialDirectory = exportDirectory;
            // Only the name part is passed here, and the folder comes from InitialDirectory. The
            // path computed above is just a suggestion that the user may change in the dialog.
            dlg.FileName = Path.GetFileName(newFilePath);
            dlg.Filter = "STABRO 負荷計算 H27 ファイル (*" + AlmExtensionName + ")| *" + AlmExtensionName;
            var runFlg = dlg.ShowDialog();
            // ShowDialog returns bool?, so cancelling or closing the dialog without a choice skips
            // the export.
            if (runFlg == true)
            {
                // ダイアログで指定したディレクトリ。
                Project.Current.ViewCache.ExportDirectory = Path.GetDirectoryName(dlg.FileName);

                // The chosen path serves both as the backup source and as the save target. The
                // remembered folder has already been updated, so it stays stored even if the
                // export then fails.
                string filePath = dlg.FileName;

                // ファイル存在チェック
                if (File.Exists(filePath))
                {
                    // ファイルの場合は、バックアップしておく。
                    try
                    {
                        // FileTools decides how the backup is named. The copy runs before the new
                        // data is saved, so the previous file's content survives the overwrite
                        // whenever the copy succeeds.
                        string almBackupFilePath = FileTools.GetBackupFilePath(filePath);
                        // A failed backup is ignored so the export still goes ahead; overwrite is
                        // false, so an existing backup path makes the copy fail.
                        File.Copy(filePath, almBackupFilePath, false);
                    }
                    catch
                    {
                    }
                }

                // Any failure while loading, filling, saving or launching is shown to the user
                // instead of propagating.
                try
                {
                    // Both templates are loaded from disk on every export, and only the filled
                    // copy is saved, to the user's path. The template files themselves are never
                    // written by this method.
                    string path = "";

                    //概要データファイル(.Softec)パス設定
                    path = Path.Combine(LoadExecDirectory, @"Template\AlmDocumentH27", almDocumentSoftec);

                    //データをDaoクラスにロードする（概要データ）
                    var dd = Belnedex.AlmFileAccess.SoftecFileAccess.Load(path);

                    //常設データファイル(．softec)パス設定
                    path = Path.Combine(LoadExecDirectory, @"Template\AlmDocumentH27", almConstantDataSoftec);

                    //データをDaoクラスにロードする（常設データ）
                    var ddc = Belnedex.AlmFileAccess.SoftecFileAccess.Load(path);


                    //概要設定　（物件、設計地区、室）
                    setPropertyTable(dd);

                    //設計地区　（Dao-概要データ、Dao-常設データ）
                    setDistrictTable(dd, ddc);

                    //室　（Dao-概要データ、常設データ）
                    setRoomTable(dd);

                    // The filled summary database dd is saved; the constant data ddc is only read
                    // as a source.
                    Belnedex.AlmFileAccess.SoftecFileAccess.Save(dd, filePath);

                    // 負荷計算支援の起動
                    ExportCommands.TryRunStabroApplication(filePath, "");
                }
                catch (Exception ex)
                {
                    // Errors from every step in the try block end up here and are only shown. This
                    // covers a missing template, a failed lookup or a parse failure in the
                    // district data. A backup made earlier is not removed, and the remembered
                    // export folder is not reset.
                    ExceptionLogic.Show(ex);
                }
            }
        }

        //概要設定
        private static void setPropertyTable(DaoDatabase dd)
        {
            // Writes ten building-information values into the Value column of the property table's
            // first ten rows, one value per row. The order is subject, name, address, uses,
            // structure, total floor space, ground floors, underground floors, report writer and
            // remark. Each value goes only into the column named Value, so the other columns of
            // these rows keep the template content.
            DaoRow dr = null;

            // The table is taken by name and its rows by position. The template must therefore
            // have this table with at least ten rows, or the indexer fails inside the caller's try
            // block.
            var dt = dd.Tables[AlmConstants.Alm_TableNames.PropertyTable];
            // BuildingInfo is read when the method runs, after the user has confirmed the dialog.
            // The file therefore reflects the project as it is at that moment.
            var bldginfo = Belnedex.Seacd.Model.Project.Current.BuildingInfo;
            // rowNum advances at every step, whether or not a value is written. A blank source
            // value therefore never moves later values into the wrong row.
            int rowNum = 0;

            // Rows are used in this fixed order, so the template's property rows must follow the
            // same sequence; an empty source value leaves the template value unchanged.
            dr = dt.Rows[rowNum++];
            // IsNullOrEmpty treats both null and "" as missing, so both keep the template text. A
            // string of only spaces is not empty and is written as it is.
            if (!string.IsNullOrEmpty(bldginfo.Subject))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.Subject);
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.Name))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.Name);
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.Address))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.Address);
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.BuildingUses))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.BuildingUses);
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.BuildingStructure))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.BuildingStructure);
            }

            dr = dt.Rows[rowNum++];
            if (bldginfo.TotalFloorSpace != null)
            {
                // Total floor space is rounded to a whole number before it is written.
                dr.SetValue(dt.Fields["Value"], bldginfo.TotalFloorSpace.Round(0).ToString());
            }

            dr = dt.Rows[rowNum++];
            if (bldginfo.GroundFloorCount != null)
            {
                // A null count keeps the template value. A non-null count is written through
                // ToString, and that includes zero.
                dr.SetValue(dt.Fields["Value"], bldginfo.GroundFloorCount.ToString());
            }

            dr = dt.Rows[rowNum++];
            if (bldginfo.UndergroundFloorCount != null)
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.UndergroundFloorCount.ToString());
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.ReportWriter))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.ReportWriter);
            }

            dr = dt.Rows[rowNum++];
            if (!string.IsNullOrEmpty(bldginfo.Remark))
            {
                dr.SetValue(dt.Fields["Value"], bldginfo.Remark);
            }
        }

        //設計地区
        private static void setDistrictTable(DaoDatabase dd, DaoDatabase ddc)
        {
            // Fills the design-district part of the summary database from the constant data,
            // driven by area point IDs. The method first finds the project's outdoor condition by
            // name to get an ID, writes that ID to property row 10 and copies the matching
            // district row. It then reads that district's per-table area point IDs back from the
            // copied row. Each ID then selects the rows copied for outdoor conditions, hourly
            // design air states, glass solar gain, solar angles, ETD and ground temperature.
            var BuildingInfo = Belnedex.Seacd.Model.Project.Current.BuildingInfo;
            DaoRow dr = null;
            // This is the fallback area point ID when the outdoor condition name has no match. The
            // same variable then selects the district row copied below.
            int defaultAreaPointID = 25;

            int defaultETDAreaPointID = 3;
            int defaultGlassSunlightAreaPointID = 3;
            int defaultSunConstAngleAreaPointID = 3;
            int defaultSunLooksAngleAreaPointID = 3;
            int defaultGroundTempAreaPointID = 12;

            #region アメダス地点
            // The constant outdoor-condition table is used twice. Here it maps the project's
            // condition name to an ID, and later it supplies the design values for the district's
            // air-temperature ID.
            var dtc = ddc.Tables[AlmConstants.Alm_TableNames.設計用屋外条件];
            // Matching is by exact outdoor condition name; when no name matches, the area point ID
            // keeps its default of 25.
            var dr_dtc = dtc.Rows.FirstOrDefault(x => x.GetValue("Name").ToString() == BuildingInfo.OutdoorCondition.Name);
            if (dr_dtc != null)
            {
                defaultAreaPointID = dr_dtc.GetValueInteger("ID");
            }

            var dt = dd.Tables[AlmConstants.Alm_TableNames.PropertyTable];
            // Row 10 is the first row after the ten property rows filled in setPropertyTable, so
            // the template's row order must match both methods.
            dr = dt.Rows[10];
            // Unlike the string values in the earlier property rows, this value is written as an
            // integer.
            dr.SetValue(dt.Fields["Value"], defaultAreaPointID);
            #endregion

            #region 設計地区（初期値）
            dtc = ddc.Tables[AlmConstants.Alm_TableNames.設計地区];

            //初期値
            var defaultRow = dtc.Rows[024];
            // C# has no octal literals, so the fallback above is row index 24, the 25th row. It is
            // replaced by the district whose ID equals the area point ID when one exists. Example:
            // with area point ID 7 and a district row whose ID is 7, that row is copied. With no
            // such row, row 24 is copied whatever its ID.
            var selectRow = dtc.Rows.Where(x => x.GetValueInteger("ID") == defaultAreaPointID).FirstOrDefault();
            if (selectRow != null)
            {
                defaultRow = selectRow;
            }

            // Only row 0 of the exported district table is written, so the file carries a single
            // district.
            dt = dd.Tables[AlmConstants.Alm_TableNames.設計地区];
            dr = dt.Rows[0];

            // A column is copied only when both tables have a column of that name and it is an
            // integer or text type. Columns of any other type keep the template's values.
            foreach (var fi in dt.Fields)
            {
                if (dtc.Fields.Contains(fi.Name))
                {
                    switch (fi.DataType)
                    {
                        case DaoDataTypes.Short:
                        case DaoDataTypes.Integer:
                            // GetValueInteger serves both Short and Integer columns, so short
                            // values are written as int.
                            dr.SetValue(fi, defaultRow.GetValueInteger(fi.Name));
                            break;
                        case DaoDataTypes.Char:
                        case DaoDataTypes.Text:
                            dr.SetValue(fi, defaultRow.GetValueString(fi.Name));
                            break;
                        default:
                            break;
                    }
                }
            }

            // ID and Order are set after the copy and override whatever ID the chosen district
            // had. This keeps the row consistent with the key value 1 that the tables below use.
            dr.SetValue(dt.Fields["ID"], 1);
            dr.SetValue(dt.Fields["Order"], 1);

            // The per-table area point IDs are read back from the district row just written, so
            // later lookups follow the chosen district rather than the hard-coded defaults above.
            defaultAreaPointID = dr.GetValueInteger("AirTempAreaPointID");
            defaultETDAreaPointID = dr.GetValueInteger("ETDAreaPointID");
            defaultGlassSunlightAreaPointID = dr.GetValueInteger("GlassSunlightAreaPointID");
            defaultSunConstAngleAreaPointID = dr.GetValueInteger("SunConstAngleAreaPointID");
            defaultSunLooksAngleAreaPointID = dr.GetValueInteger("SunLooksAngleAreaPointID");
            defaultGroundTempAreaPointID = dr.GetValueInteger("GroundTempAreaPointID");

            #endregion

            #region 設計用屋外条件

            // This is the same constant table as at the start. Now it is searched by the
            // district's AirTempAreaPointID rather than by name, so it can return a different row
            // than the name match did.
            dtc = ddc.Tables[AlmConstants.Alm_TableNames.設計用屋外条件];

            // 出力先シートの入力データをクリア
            string CoolDB1 = "";
            // CoolDB1 to CoolDB4 are the four cooling dry-bulbs and MinDB2 is the heating
            // dry-bulb. X1 and X2 are the cooling and heating humidities used with them. All are
            // taken from the matched row and reused for the hourly rows.
            string CoolDB2 = "";
            string CoolDB3 = "";
            string CoolDB4 = "";
            string MinDB2 = "";
            string X1 = "";
            string X2 = "";

            // In this destination table only row 0 is written, and only its text columns.
            dt = dd.Tables[AlmConstants.Alm_TableNames.設計用屋外条件];
            // When no outdoor-condition row matches, the design strings stay empty and
            // decimal.Parse on them below throws FormatException, which aborts the export.
            var dr_dtc2 = dtc.Rows.Where(x => x.GetValueInteger("ID") == defaultAreaPointID).FirstOrDefault();
            // When no row matches, row 0 of the destination keeps its template text.
            if (dr_dtc2 != null)
            {
                dr = dt.Rows[0];
                foreach (var fi in dt.Fields)
                {
                    if (dtc.Fields.Contains(fi.Name))
                    {
                        switch (fi.DataType)
                        {
                            case DaoDataTypes.Char:
                            case DaoDataTypes.Text:
                                dr.SetValue(fi, dr_dtc2.GetValueString(fi.Name));
                                break;
                            default:
                                break;
                        }
                    }
                }

                // These values are read as strings and parsed later with decimal.Parse. That call
                // uses the current culture, so the stored text must be in a number format that
                // culture accepts.
                CoolDB1 = dr_dtc2.GetValueString("CoolDB1");
                CoolDB2 = dr_dtc2.GetValueString("CoolDB2");
                CoolDB3 = dr_dtc2.GetValueString("CoolDB3");
                CoolDB4 = dr_dtc2.GetValueString("CoolDB4");
                MinDB2 = dr_dtc2.GetValueString("MinDB2");
                X1 = dr_dtc2.GetValueString("X1");
                X2 = dr_dtc2.GetValueString("X2");
            }

            #region 冷房設計時刻
            // Rows 0 to 3 receive the cooling design times and rows 4 to 7 the heating one. Each
            // later row is appended if it is missing before it is indexed, so a short template
            // grows to eight rows. Row 0 must already exist.
            dt = dd.Tables[AlmConstants.Alm_TableNames.設計用屋外条件_時刻別];

            //冷房設計時刻　行１
            dr = null;

            dr = dt.Rows[0];

            dr.SetValue(dt.Fields["DB"], CoolDB1);

            // RH is rounded to a whole percent and enthalpy to one decimal, both half away from
            // zero, so 52.5 becomes 53 rather than the banker's 52.
            string tmp_rh = Math.Round(AirTempXAndH.GetAirRH(CoolDB1, X1)
                        , MidpointRounding.AwayFromZero).ToString();

            // GetAirRH takes the raw strings, while GetAirH takes the parsed decimals. H keeps one
            // decimal place, half away from zero, so 61.25 becomes 61.3 and 61.24 becomes 61.2.
            string tmp_h = Math.Round(AirTempXAndH.GetAirH(decimal.Parse(CoolDB1), decimal.Parse(X1)), 1
                        , MidpointRounding.AwayFromZero).ToString();

            // The rounded strings pass through the AirTempXAndH validators before they are stored.
            // Whatever those return is what the file receives.
            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //冷房設計時刻　行２
            if (dt.Rows.Count <= 1)
            {
                // A new row is added empty. Any field of it not set below is left untouched by
                // this method and does not get a template value.
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }
            // Rows 0 to 3 hold the four cooling design times, each with its own dry-bulb but the
            // same humidity X1.
            dr = dt.Rows[1];

            dr.SetValue(dt.Fields["DB"], CoolDB2);

            tmp_rh = Math.Round(AirTempXAndH.GetAirRH(CoolDB2, X1)
                        , MidpointRounding.AwayFromZero).ToString();

            tmp_h = Math.Round(AirTempXAndH.GetAirH(decimal.Parse(CoolDB2), decimal.Parse(X1)), 1
                        , MidpointRounding.AwayFromZero).ToString();

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //冷房設計時刻　行３
            if (dt.Rows.Count <= 2)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }
            dr = dt.Rows[2];

            dr.SetValue(dt.Fields["DB"], CoolDB3);

            tmp_rh = Math.Round(AirTempXAndH.GetAirRH(CoolDB3, X1)
                        , MidpointRounding.AwayFromZero).ToString();

            tmp_h = Math.Round(AirTempXAndH.GetAirH(decimal.Parse(CoolDB3), decimal.Parse(X1)), 1
                        , MidpointRounding.AwayFromZero).ToString();

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //冷房設計時刻　行４
            if (dt.Rows.Count <= 3)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }
            dr = dt.Rows[3];

            dr.SetValue(dt.Fields["DB"], CoolDB4);

            tmp_rh = Math.Round(AirTempXAndH.GetAirRH(CoolDB4, X1)
                        , MidpointRounding.AwayFromZero).ToString();

            tmp_h = Math.Round(AirTempXAndH.GetAirH(decimal.Parse(CoolDB4), decimal.Parse(X1)), 1
                        , MidpointRounding.AwayFromZero).ToString();

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            #endregion

            #region 暖房設計時刻
            //暖房設計時刻　行５
            if (dt.Rows.Count <= 4)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }

            dr = dt.Rows[4];

            // The heating rows pair MinDB2 with X2, not a cooling dry-bulb with X1. Their RH and H
            // are computed from those two values.
            dr.SetValue(dt.Fields["DB"], MinDB2);

            tmp_rh = Math.Round(AirTempXAndH.GetAirRH(MinDB2, X2)
                        , MidpointRounding.AwayFromZero).ToString();

            tmp_h = Math.Round(AirTempXAndH.GetAirH(decimal.Parse(MinDB2), decimal.Parse(X2)), 1
                        , MidpointRounding.AwayFromZero).ToString();

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //暖房設計時刻　行６
            if (dt.Rows.Count <= 5)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }

            dr = dt.Rows[5];

            // Rows 5 to 7 copy row 4's heating values, whose RH and H strings were computed once
            // for MinDB2 and X2.
            dr.SetValue(dt.Fields["DB"], MinDB2);

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //暖房設計時刻　行７
            if (dt.Rows.Count <= 6)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }

            dr = dt.Rows[6];

            dr.SetValue(dt.Fields["DB"], MinDB2);

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));

            //暖房設計時刻　行８
            if (dt.Rows.Count <= 7)
            {
                dr = new DaoRow();
                dt.Rows.Add(dr);
            }

            dr = dt.Rows[7];

            dr.SetValue(dt.Fields["DB"], MinDB2);

            dr.SetValue(dt.Fields["RH"], AirTempXAndH.ValidateTempRH(tmp_rh));

            dr.SetValue(dt.Fields["H"], AirTempXAndH.ValidateTempH(tmp_h));
            #endregion

            // qnum is shared by every copy loop below, and each loop resets it to 0. After a loop
            // it holds that loop's row count, but nothing reads it there.
            int qnum = 0;

            #region ガラス面標準日射熱取得・ガラス面標準日射熱取得(地区)
            // The block makes two passes over the same logic. When i is 0 it handles the point
            // table, and when i is 1 the district table; the two differ only in table name and key
            // column.
            for (int i = 0; i <= 1; i++)
            {
                string AlmTable = string.Empty;
                string IDType = string.Empty;

                if (i == 0)
                {
                    AlmTable = AlmConstants.Alm_TableNames.ガラス面標準日射熱取得;
                    IDType = "AreaPointID";
                }
                else
                {
                    AlmTable = AlmConstants.Alm_TableNames.ガラス面標準日射熱取得地区;
                    IDType = "ID";
                }

                // The source and destination tables share one table name, and their columns are
                // matched by name.
                dtc = ddc.Tables[AlmTable];
                dt = dd.Tables[AlmTable];

                // The same area point ID selects the rows of both the point table, keyed by
                // AreaPointID, and the district table, keyed by ID.
                var temp_list = dtc.Rows.ToList().FindAll(item => item.GetValueInteger(IDType) == defaultGlassSunlightAreaPointID);

                // If no constant rows match, the destination table is left as the template has it.
                if (temp_list.Count > 0)
                {
                    for (qnum = 0; qnum < temp_list.Count; qnum++)
                    {
                        // Template rows are overwritten by position, so the template must already
                        // hold at least as many rows as matching constant rows.
                        dr = dt.Rows[qnum];

                        foreach (var fi in dt.Fields)
                        {
                            if (dtc.Fields.Contains(fi.Name))
                            {
                                if (fi.Name == "AreaPointID" || fi.Name == "ID" || fi.Name == "Order")
                                {
                                    // Key columns are forced to 1 so the exported rows refer to
                                    // the single district written with ID 1.
                                    dr.SetValue(fi, 1);
                                }

                                // The switch copies only text columns; numeric columns keep their
                                // template values apart from the keys set to 1.
                                switch (fi.DataType)
                                {
                                    case DaoDataTypes.Char:
                                    case DaoDataTypes.Text:
                                        dr.SetValue(fi, temp_list[qnum].GetValueString(fi.Name));
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 太陽角度
            // This is the same two-pass copy as the glass solar gain block, keyed by the
            // district's SunConstAngleAreaPointID.
            for (int i = 0; i <= 1; i++)
            {
                string AlmTable = string.Empty;
                string IDType = string.Empty;

                if (i == 0)
                {
                    AlmTable = AlmConstants.Alm_TableNames.太陽角度;
                    IDType = "AreaPointID";
                }
                else
                {
                    AlmTable = AlmConstants.Alm_TableNames.太陽角度地区;
                    IDType = "ID";
                }

                dtc = ddc.Tables[AlmTable];
                dt = dd.Tables[AlmTable];

                var temp_list = dtc.Rows.ToList().FindAll(item => item.GetValueInteger(IDType) == defaultSunConstAngleAreaPointID);

                if (temp_list.Count > 0)
                {
                    for (qnum = 0; qnum < temp_list.Count; qnum++)
                    {
                        dr = dt.Rows[qnum];

                        foreach (var fi in dt.Fields)
                        {
                            if (dtc.Fields.Contains(fi.Name))
                            {
                                if (fi.Name == "AreaPointID" || fi.Name == "ID" || fi.Name == "Order")
                                {
                                    dr.SetValue(fi, 1);
                                }

                                switch (fi.DataType)
                                {
                                    case DaoDataTypes.Char:
                                    case DaoDataTypes.Text:
                                        dr.SetValue(fi, temp_list[qnum].GetValueString(fi.Name));
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 太陽角度(見掛け)
            // This is the same two-pass pattern for apparent solar angles, keyed by
            // SunLooksAngleAreaPointID.
            for (int i = 0; i <= 1; i++)
            {
                string AlmTable = string.Empty;
                string IDType = string.Empty;

                if (i == 0)
                {
                    AlmTable = AlmConstants.Alm_TableNames.見掛けの太陽角度;
                    IDType = "AreaPointID";
                }
                else
                {
                    AlmTable = AlmConstants.Alm_TableNames.見掛けの太陽角度地区;
                    IDType = "ID";
                }

                dtc = ddc.Tables[AlmTable];
                dt = dd.Tables[AlmTable];

                var temp_list = dtc.Rows.ToList().FindAll(item => item.GetValueInteger(IDType) == defaultSunLooksAngleAreaPointID);

                if (temp_list.Count > 0)
                {
                    for (qnum = 0; qnum < temp_list.Count; qnum++)
                    {
                        dr = dt.Rows[qnum];

                        foreach (var fi in dt.Fields)
                        {
                            if (dtc.Fields.Contains(fi.Name))
                            {
                                if (fi.Name == "AreaPointID" || fi.Name == "ID" || fi.Name == "Order")
                                {
                                    dr.SetValue(fi, 1);
                                }

                                switch (fi.DataType)
                                {
                                    case DaoDataTypes.Char:
                                    case DaoDataTypes.Text:
                                        dr.SetValue(fi, temp_list[qnum].GetValueString(fi.Name));
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 実効温度差ETD・実効温度差ETD(地区)
            // The point ETD table always writes 108 rows; rows past the matching data are blanked
            // so no stale template values remain.
            int qmax = 108;

            // This makes two passes like the blocks above, keyed by ETDAreaPointID. Only the point
            // table differs, because of its fixed row count.
            for (int i = 0; i <= 1; i++)
            {
                string AlmTable = string.Empty;
                string IDType = string.Empty;

                if (i == 0)
                {
                    AlmTable = AlmConstants.Alm_TableNames.実効温度差ETD;
                    IDType = "AreaPointID";
                }
                else
                {
                    AlmTable = AlmConstants.Alm_TableNames.実効温度差ETD地区;
                    IDType = "ID";
                }

                dtc = ddc.Tables[AlmTable];
                dt = dd.Tables[AlmTable];

                var temp_list = dtc.Rows.ToList().FindAll(item => item.GetValueInteger(IDType) == defaultETDAreaPointID);
                if (temp_list.Count > 0)
                {
                    int max_count = 0;
                    // The district ETD table writes only as many rows as match, like the other
                    // tables.
                    max_count = (AlmTable == AlmConstants.Alm_TableNames.実効温度差ETD) ? qmax : temp_list.Count;

                    // For the point table the loop indexes up to row 107, so the template must
                    // hold 108 rows. If more than 108 rows match, only the first 108 are written.
                    // Example: 90 matches fill rows 0 to 89 and blank the text columns of rows 90
                    // to 107.
                    for (qnum = 0; qnum < max_count; qnum++)
                    {
                        dr = dt.Rows[qnum];

                        foreach (var fi in dt.Fields)
                        {
                            if (dtc.Fields.Contains(fi.Name))
                            {
                                if (fi.Name == "AreaPointID" || fi.Name == "ID" || fi.Name == "Order")
                                {
                                    dr.SetValue(fi, 1);
                                }

                                switch (fi.DataType)
                                {
                                    case DaoDataTypes.Char:
                                    case DaoDataTypes.Text:
                                        if (qnum < temp_list.Count)
                                        {
                                            dr.SetValue(fi, temp_list[qnum].GetValueString(fi.Name));
                                        }
                                        else
                                        {
                                            dr.SetValue(fi, "");
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region 暖房設計用地中温度
            // Ground temperature is keyed by the district's GroundTempAreaPointID and written into
            // row 0 only.
            dtc = ddc.Tables[AlmConstants.Alm_TableNames.暖房設計用地中温度];
            dt = dd.Tables[AlmConstants.Alm_TableNames.暖房設計用地中温度];

            // Only the first matching ground temperature row is used, even when several rows share
            // the ID.
            var dr_list = dtc.Rows.ToList().FindAll(item => item.GetValueInteger("ID") == defaultGroundTempAreaPointID);
            if (dr_list.Count > 0)
            {
                dr = dt.Rows[0];
                foreach (var fi in dt.Fields)
                {
                    if (dtc.Fields.Contains(fi.Name))
                    {
                        // The key check here lists only ID and Order. Any other numeric column
                        // keeps its template value.
                        if (fi.Name == "ID" || fi.Name == "Order")
                        {
                            dr.SetValue(fi, 1);
                        }

                        switch (fi.DataType)
                        {
                            case DaoDataTypes.Char:
                            case DaoDataTypes.Text:
                                // Every text column is taken from the same first matching row.
                                dr.SetValue(fi, dr_list.First().GetValueString(fi.Name));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            #endregion

            #endregion
        }

        //室
        private static void setRoomTable(DaoDatabase dd)
        {
            // Appends one room row for each air-conditioned room in the project and removes the
            // template row at the end. Each new row is first seeded from the template's first room
            // row and then overwritten with that room's values. A missing sub-object or a null
            // value leaves the seeded template value in place. The exceptions are fields that this
            // code writes as an empty string in that case.
            DaoRow dr = null;
            int roomCounter = 0;

            var dt = dd.Tables[AlmConstants.Alm_TableNames.室];
            // Row 0 of the template room table is the pattern every exported room is copied from,
            // so the template must ship with at least one room row.
            var dr_org = dt.Rows[0];

            // Rooms are exported in the container's order, and that order fixes their ID and Order
            // numbers.
            var roomList = Belnedex.Seacd.Model.Project.Current.RoomContainer.Items;

            foreach (var r in roomList)
            {
                if (r.IsAirCondition == false)
                    continue;

                // Each new row is added before it is filled, while the template row still sits at
                // index 0. The template row is removed only after the loop, so dr_org stays
                // readable for every room.
                dr = new DaoRow();
                dt.Rows.Add(dr);

                // Every typed column of the template row is copied so that a new room starts with
                // the template defaults; other data types are left unset.
                foreach (var fi in dt.Fields)
                {
                    switch (fi.DataType)
                    {
                        case DaoDataTypes.Char:
                        case DaoDataTypes.Text:
                            dr.SetValue(dt.Fields[fi.Name], dr_org.GetValueString(fi.Name));
                            break;
                        case DaoDataTypes.Boolean:
                            dr.SetValue(dt.Fields[fi.Name], dr_org.GetValueBoolean(fi.Name));
                            break;
                        case DaoDataTypes.Byte:
                            // The byte that is read is cast to int before it is written.
                            dr.SetValue(dt.Fields[fi.Name], (int)dr_org.GetValueByte(fi.Name));
                            break;
                        case DaoDataTypes.Short:
                        case DaoDataTypes.Integer:
                            dr.SetValue(dt.Fields[fi.Name], dr_org.GetValueInteger(fi.Name));
                            break;
                        case DaoDataTypes.Single:
                            dr.SetValue(dt.Fields[fi.Name], dr_org.GetValueSingle(fi.Name));
                            break;
                        case DaoDataTypes.Double:
                            dr.SetValue(dt.Fields[fi.Name], dr_org.GetValueDouble(fi.Name));
                            break;
                        default:
                            break;
                    }
                }

                roomCounter++;
                // IDs and Order are numbered 1, 2, 3 … over air-conditioned rooms only, so a
                // skipped room leaves no gap; with no air-conditioned rooms the table ends up
                // empty once the template row is removed.
                dr.SetValue(dt.Fields["ID"], roomCounter);
                dr.SetValue(dt.Fields["Order"], roomCounter);

                // 番号
                if (!string.IsNullOrEmpty(r.Number))
                {
                    dr.SetValue(dt.Fields["Number"], r.Number);
                }

                // 実室名称
                if (!string.IsNullOrEmpty(r.Name))
                {
                    dr.SetValue(dt.Fields["Name"], r.Name);
                }

                // 実室階名
                if (!string.IsNullOrEmpty(r.Floor.Name))
                {
                    dr.SetValue(dt.Fields["FloorName"], r.Floor.Name);
                }

                //面積
                var AreaStr = r.Area != null ? r.Area.ToString() : "";
                // The same area string goes to both SpaceExpression and Space. A null area writes
                // an empty string rather than keeping the template value.
                dr.SetValue(dt.Fields["SpaceExpression"], AreaStr);   //面積式

                //天井高
                var CeilingHeightStr = r.CeilingHeight != null ? r.CeilingHeight.ToString() : "";
                // A null ceiling height also writes an empty string. A null FloorHeight or Volume
                // below keeps the template value instead.
                dr.SetValue(dt.Fields["CeilingHeight"], CeilingHeightStr);

                //床ふところ
                if (r.FloorHeight != null)
                {
                    dr.SetValue(dt.Fields["FloorHeight"], r.FloorHeight.ToString());
                }

                dr.SetValue(dt.Fields["Space"], AreaStr); //面積

                //実室容積
                if (r.Volume != null)
                {
                    dr.SetValue(dt.Fields["Volume"], r.Volume.ToString());
                }


                // Every room is exported as a single room with count 1, whatever the template row
                // holds.
                dr.SetValue(dt.Fields["IdenticalRooms"], 1);  //同一室員数

                //室内条件
                var IC = r.IndoorCondition;
                // The code is always written once the condition exists. Each summer and winter
                // value is written only when it is non-null, so a partly filled condition mixes
                // project values with template values.
                if (IC != null)
                {
                    int IndoorConditionRoomID = 0;

                    // Names not listed map to 0, the direct-input code.
                    if (dcIndoorConditionRoom.Keys.Contains(IC.Name))
                        IndoorConditionRoomID = dcIndoorConditionRoom[IC.Name];

                    dr.SetValue(dt.Fields["IndoorConditionRoomID"], IndoorConditionRoomID); //外皮熱負荷計算用室コード

                    if (IC.Summer.DB != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempDB1"], IC.Summer.DB.ToString());   //外皮熱負荷　冷房_室温度
                    }

                    if (IC.Summer.RH != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempRH1"], IC.Summer.RH.ToString());   //外皮熱負荷　冷房_室相対湿度
                    }

                    if (IC.Summer.H != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempH1"], IC.Summer.H.ToString());   //外皮熱負荷　冷房_室比エンタルピー
                    }

                    if (IC.Summer.X != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempX1"], IC.Summer.X.ToString());   //外皮熱負荷　冷房_室絶対湿度
                    }

                    if (IC.Winter.DB != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempDB2"], IC.Winter.DB.ToString());   //外皮熱負荷　暖房_室温度
                    }

                    if (IC.Winter.RH != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempRH2"], IC.Winter.RH.ToString());   //外皮熱負荷　暖房_室相対湿度
                    }

                    if (IC.Winter.H != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempH2"], IC.Winter.H.ToString());   //外皮熱負荷　暖房_室比エンタルピー
                    }

                    if (IC.Winter.X != null)
                    {
                        dr.SetValue(dt.Fields["IndoorConditionTempX2"], IC.Winter.X.ToString());   //外皮熱負荷　暖房_室絶対湿度
                    }


                }

                var L = r.Lighting;
                if (L != null)
                {
                    // 常設データの検索方法は名称
                    int LightRoomID = 0;

                    // A lighting entry without a name leaves every lighting column at its template
                    // value.
                    if (L.Name != null)
                    {
                        if (dcLightingLoadRoom.Keys.Contains(L.Name))
                            LightRoomID = dcLightingLoadRoom[L.Name];

                        // A known name writes its code and an unknown name writes 0. The lighting
                        // values below write an empty string for null and do not keep the template
                        // value.
                        dr.SetValue(dt.Fields["LightRoomID"], LightRoomID);

                        dr.SetValue(dt.Fields["LightOnePower"], L.OnePower != null ? L.OnePower.ToString() : "");
                        dr.SetValue(dt.Fields["LightNumber"], L.Count != null ? L.Count.ToString() : "");
                        // The indexer is used directly here, so a lighting form type missing from
                        // dcLightFormID throws KeyNotFoundException and aborts the whole export
                        // through the outer catch.
                        dr.SetValue(dt.Fields["LightFormID"], dcLightFormID[L.LightingFormType]);
                        dr.SetValue(dt.Fields["LightStandardIllumination"], L.StandardIllumination != null ? L.StandardIllumination.ToString() : "");
                        dr.SetValue(dt.Fields["LightStandardPower"], L.StandardPower != null ? L.StandardPower.ToString() : "");

                        dr.SetValue(dt.Fields["LightIllumination"], L.Illumination != null ? L.Illumination.ToString() : "");   //室の照度
                        dr.SetValue(dt.Fields["LightAppRevise"], L.AppRevise != null ? L.AppRevise.ToString() : "");   //器具修正率
                        dr.SetValue(dt.Fields["LightPower"], L.Power != null ? L.Power.ToString() : "");   // 消費電力
                        dr.SetValue(dt.Fields["LightPowerTotal"], L.PowerTotal != null ? L.PowerTotal.ToString() : "");   //消費電力計
                    }
                }

                //人体発熱
                var H = r.Human;
                // Whenever Human is set, all five human-heat columns are overwritten, and null
                // values become empty strings.
                if (H != null)
                {
                    // Human room code 0 with an empty density means the count below is taken as a
                    // direct entry.
                    dr.SetValue(dt.Fields["HumanRoomID"], 0);
                    dr.SetValue(dt.Fields["HumanDensity"], "");
                    dr.SetValue(dt.Fields["HumanCount"], H.Count != null ? H.Count.ToString() : "");  //人員密度・人員
                    dr.SetValue(dt.Fields["HumanValue1"], H.ValueSH != null ? H.ValueSH.ToString() : "");   //単位顕熱キガク
                    dr.SetValue(dt.Fields["HumanValue2"], H.ValueLH != null ? H.ValueLH.ToString() : ""); //単位潜熱キガク
                }

                //その他内部発熱
                var O = r.OtherInnerHeat;
                if (O != null)
                {
                    int OtherInnerHeatAppRoomID = 0;

                    // As with lighting, an unnamed other-heat entry leaves all of its columns at
                    // the template values.
                    if (O.Name != null)
                    {
                        if (dcOtherLoadRoom.Keys.Contains(O.Name))
                            OtherInnerHeatAppRoomID = dcOtherLoadRoom[O.Name];

                        // This uses the same name-to-code lookup as lighting, with an unknown name
                        // giving 0. Null values in the six columns below become empty strings.
                        dr.SetValue(dt.Fields["OtherInnerHeatAppRoomID"], OtherInnerHeatAppRoomID);

                        dr.SetValue(dt.Fields["OtherInnerHeatAppPower"], O.AppPower != null ? O.AppPower.ToString() : "");
                        dr.SetValue(dt.Fields["OtherInnerHeatAppLoadRate"], O.AppLoadRate != null ? O.AppLoadRate.ToString() : "");
                        dr.SetValue(dt.Fields["OtherInnerHeatLargeAppPower"], O.LargeAppPower != null ? O.LargeAppPower.ToString() : "");
                        dr.SetValue(dt.Fields["OtherInnerHeatLargeAppLoadRate"], O.LargeAppLoadRate != null ? O.LargeAppLoadRate.ToString() : "");

                        dr.SetValue(dt.Fields["OtherInnerHeatValue1"], O.ValueSH != null ? O.ValueSH.ToString() : ""); //単位顕熱キガク
                        dr.SetValue(dt.Fields["OtherInnerHeatValue2"], O.ValueLH != null ? O.ValueLH.ToString() : ""); //単位潜熱キガク
                    }
                }

                //負荷計算条件_隙間風
                var DS = r.Draft;
                // DraftSashCalcStateID is reset to 0 whenever draft data exists. In the four door
                // columns, suffix 1 holds the cooling value and suffix 2 the heating value.
                if (DS != null)
                {
                    dr.SetValue(dt.Fields["DraftSashCalcStateID"], 0);   //サッシ開閉状態
                    dr.SetValue(dt.Fields["DraftDoorVentilationCount1"], DS.VentilationCountCooling != null ? DS.VentilationCountCooling.ToString() : "");   //空調負荷計算条件_隙間風計算条件_扉毎時開閉回数1
                    dr.SetValue(dt.Fields["DraftDoorVentilationCount2"], DS.VentilationCountHeating != null ? DS.VentilationCountHeating.ToString() : "");   //空調負荷計算条件_隙間風計算条件_扉毎時開閉回数2
                    dr.SetValue(dt.Fields["DraftDoorWindVolume1"], DS.WindVolumeCooling != null ? DS.WindVolumeCooling.ToString() : "");   //空調負荷計算条件_隙間風計算条件_扉一開閉当たりの隙間風量1
                    dr.SetValue(dt.Fields["DraftDoorWindVolume2"], DS.WindVolumeHeating != null ? DS.WindVolumeHeating.ToString() : "");   //空調負荷計算条件_隙間風計算条件_扉一開閉当たりの隙間風量2
                }

                // 換気量
                dr.SetValue(dt.Fields["FreshAirVolume"], "");

                // 換気量(合計)
                string volume = r.LoadValue.GetTotalDesigningVentilationVolume().GetValueOrDefault().ToString();
                // FreshAirVolume is cleared, and only the total is written. GetValueOrDefault
                // turns a missing total into its type's default value, so the column gets that
                // value's string rather than staying empty.
                dr.SetValue(dt.Fields["FreshAirVolumeTotal"], volume);

                // 24.10.07 追加
                dr.SetValue(dt.Fields["FreshAirHEXUse"], r.Ventilation.HeatExchangerExists);
                // Both efficiencies are rounded to whole numbers, as the floor space is.
                // HeatExchangerExists is written as it is, even when an efficiency is null and the
                // template rate remains.
                if (r.Ventilation.CoolingTotalHeatExchangeEfficiency != null)
                {
                    dr.SetValue(dt.Fields["FreshAirHEXRate1"], r.Ventilation.CoolingTotalHeatExchangeEfficiency.Round(0).ToString());
                }
                if (r.Ventilation.HeatingTotalHeatExchangeEfficiency != null)
                {
                    dr.SetValue(dt.Fields["FreshAirHEXRate2"], r.Ventilation.HeatingTotalHeatExchangeEfficiency.Round(0).ToString());
                }

                // 空調条件：計算区分
                dr.SetValue(dt.Fields["AirConditioningCalcTypeID"], dcAcCalcType[r.AirConditionCalcType]);

            }

            // 基準階室は削除
            dt.Rows.Remove(dr_org);
        }
    }
}
