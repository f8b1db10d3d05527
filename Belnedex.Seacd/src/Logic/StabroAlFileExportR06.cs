/*
 * Builds a STABRO load-calculation R6 document from a Seacd project and either saves it as a new
 * file or hands an existing one to an update dialog, then tries to launch the STABRO application
 * on the result. Building always runs through SetProjectData in a fixed order: building info,
 * district and outdoor-condition data, indoor conditions, then rooms. Rooms look up
 * indoor-condition IDs that the previous step assigned. The template document and the master are
 * loaded fresh from fixed paths for each build and are changed in place. The same document can
 * also be turned into a list of IAlmRoom adapters, one per room.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Belnedex.Seacd.Model;
using Microsoft.Win32;
using Belnedex.Stabro.AcLoad7.Model;
using System;
using Belnedex.Stabro.AcLoad7.Model.Entity;
using Zone = Belnedex.Stabro.AcLoad7.Model.Entity.Zone;
using Belnedex.CommonEntity;

namespace Belnedex.Seacd.Logic
{
	using Belnedex.Seacd.Command;
	using Belnedex.Seacd.View;
	using Belnedex.Seacd.ViewModel;

	/// <summary>
	/// STABRO負荷計算R6ファイルのエクスポート・処理です。
	/// </summary>
	public static class StabroAlFileExportR06
	{
		#region エクスポート

		/// <summary>
		/// STABRO負荷計算R6ファイルを出力します。
		/// </summary>
		/// <param name="project">データの入ったプロジェクト。</param>
		/// <param name="masterData">マスタデータ。</param>
		public static void Export(Project project, MasterData masterData)
		{
			// Yes builds a new file, No updates an existing file, and Cancel or closing the box
			// does nothing.
			var msgRet = MessageBox.Show(
				"SeACDからSTABRO負荷計算を新規作成します。" + "\n\n" +
				"「はい」...新規作成" + "\n" +
				"「いいえ」...既存ファイルを更新",
				"STABRO負荷計算R6ファイルのエクスポート", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk);

			switch (msgRet)
			{
				case MessageBoxResult.Yes:
					NewExport(project, masterData);
					break;
				case MessageBoxResult.No:
					UpdateExport(project, masterData);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 新規出力
		/// </summary>
		/// <param name="project"></param>
		/// <param name="masterData"></param>
		private static void NewExport(Project project, MasterData masterData)
		{
			// Both export paths run this before any file dialog opens.
			WorkViewLogic.Validation();

			// ファイルダイアログ表示
			var fileName = project.CombineFilePath("", true) + ModelConstants.AlmExtensionNameR06;

			var dialog = new SaveFileDialog
			{
				Title = "STABRO負荷計算R6ファイルのエクスポート",
				InitialDirectory = Root.GetFileAccessDirPath(),
				FileName = Path.GetFileName(fileName),
				Filter = ModelConstants.AlmFilterR06,
			};

			if (dialog.ShowDialog() == true)
			{
				// Remembers the chosen folder so the next file dialog opens there.
				Root.FileAccessDirPath = Path.GetDirectoryName(dialog.FileName);
				string fname = dialog.FileName;

				// バックアップファイル作成
				if (File.Exists(fname))
				{
					try
					{
						// The existing file is copied to a backup path before it is overwritten;
						// with overwrite set to false, File.Copy throws if the backup already
						// exists, and that failure is ignored so the export still goes ahead.
						string bkFname = FileTools.GetBackupFilePath(fname);
						File.Copy(fname, bkFname, false);
					}
					catch
					{
						// 失敗しても続行
					}
				}

				// AL計算書ファイル作成
				try
				{
					// The template document and the master are read from fixed paths on every
					// export, so each new file starts from the template and master changes made
					// during the build last only for this run.
					var almDocument = AlmDocument.LoadFileForApp(ModelConstants.AlmDocumentPathR06);
					var almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
					SetProjectData(almDocument, almMaster, project, masterData);
					almDocument.SaveFileForApp(fname);

					// 「設計用屋外条件」地区選択リストから地区を指定している場合
					// 地区データ(「ガラス面標準日射取得IG」～「暖房設計用地中温度」)は、使用しない
					// 「設計用屋外条件」がユーザー登録データの場合は、地区データが空欄
					var diasetMessage = "";
					// The extra notice is added only when the outdoor condition is not a district
					// chosen from the master list, that is, when it is user-registered data.
					if (IsOutdoorConditionStabroAlMaster(project, almMaster) == false)
					{
						diasetMessage = "\n\n" +
							"「設計用屋外条件」がユーザー登録データのため、次の地区データは未設定です。" + "\n" +
							"STABRO負荷計算にて、確認および設定してください。" + "\n\n" +
							"「設計用屋外条件」－「最多風向」" + "\n" +
							"「ガラス面標準日射取得IG」" + "\n" +
							"「太陽高度、太陽方位」" + "\n" +
							"「見掛けの太陽高度と方位角」" + "\n" +
							"「実効温度差ETD」" + "\n" +
							"「暖房設計用地中温度」";
					}
					// Called only after the save succeeds, because any exception in loading,
					// building or saving jumps to the catch block and skips the launch.
					ExportCommands.TryRunStabroApplication(fname, diasetMessage, "");
				}
				catch (System.Exception ex)
				{
					// Shows any failure from loading the template, building the document or saving
					// the file, and no launch happens.
					ExceptionLogic.Show(ex);
				}
			}
		}

		/// <summary>
		/// 既存ファイルを更新して出力する。
		/// </summary>
		/// <param name="project"></param>
		/// <param name="masterData"></param>
		private static void UpdateExport(Project project, MasterData masterData)
		{
			WorkViewLogic.Validation();

			// ファイルダイアログ表示
			var openDialog = new OpenFileDialog();
			openDialog.InitialDirectory = Root.GetFileAccessDirPath();
			openDialog.Filter = ModelConstants.AlmFilterR06;
			openDialog.FilterIndex = 0;
			// Nothing happens if the dialog is cancelled.
			if (openDialog.ShowDialog() == true)
			{
				Root.FileAccessDirPath = Path.GetDirectoryName(openDialog.FileName);

				// AL計算書読み込み
				AlmDocument almDocument = null;
				AlmMaster almMaster = null;
				try
				{
					almDocument = AlmDocument.LoadFileForApp(openDialog.FileName);
					// A file is accepted only when its DataID matches and its format major version
					// is 3; any other file leaves almMaster null and is rejected below.
					if (almDocument.Information.DataID == "Belnedex.Stabro.AcLoad7" &&
						almDocument.Information.FormatVersion.Major == 3)
					{
						almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
					}
				}
				catch
				{
					// Excelファイルを選択した時に通る。
				}
				// almMaster is still null when loading threw or when the format check failed, so
				// both cases give the same warning and the method returns without opening the
				// update view.
				if (almMaster == null)
				{
					string disp = ProjectFileLogic.GetOpenErrorMessageText(openDialog.FileName, "STABRO負荷計算のファイル形式と異なります。");
					var ex1 = new System.Exception(disp);
					ExceptionLogic.Show(ex1, MessageBoxImage.Warning);
					return;
				}

				// The modal view gets the project, the loaded document, the master and the chosen
				// path, and is owned by the main window.
				var view = new StabroFileExportView();
				var chkviewModel = new StabroFileExportViewModel(project, masterData, almDocument, almMaster, openDialog.FileName);
				view.DataContext = chkviewModel;
				view.Owner = MainView.Current;
				var ret = view.ShowDialog();
				// The STABRO application is launched only when the view closes with a true result,
				// using the output path the view model reports.
				if (ret == true)
				{
					// 「設計用屋外条件」地区選択リストから地区を指定している場合
					// 地区データ(「ガラス面標準日射取得IG」～「暖房設計用地中温度」)は、更新されない
					// 「設計用屋外条件」がユーザー登録データの場合は、地区データが空欄
					var diasetMessage = "";
					// The notice is shown only when the update included the outdoor condition and
					// that condition is user-registered data.
					if (chkviewModel.IsUpdateOutdoorCondition &&
						IsOutdoorConditionStabroAlMaster(project, almMaster) == false)
					{
						diasetMessage = "\n\n" +
							"「設計用屋外条件」がユーザー登録データのため、次の地区データは更新していません。" + "\n" +
							"STABRO負荷計算にて、確認および設定してください。" + "\n\n" +
							"「設計用屋外条件」－「最多風向」" + "\n" +
							"「ガラス面標準日射取得IG」" + "\n" +
							"「太陽高度、太陽方位」" + "\n" +
							"「見掛けの太陽高度と方位角」" + "\n" +
							"「実効温度差ETD」" + "\n" +
							"「暖房設計用地中温度」";
					}
					ExportCommands.TryRunStabroApplication(chkviewModel.OutputPath, diasetMessage, "");
				}
			}
		}

		/// <summary>
		/// プロジェクトからAL計算書ドキュメント情報を更新して返す。
		/// </summary>
		/// <param name="project"></param>
		/// <param name="masterData"></param>
		/// <returns></returns>
		public static AlmDocument GetAlmDocument(Project project, MasterData masterData)
		{
			// Returns the built document, or null after showing the error when loading or building
			// fails; GetAlmRoomsFromProject relies on that null.
			AlmDocument almDocument = null;
			AlmMaster almMaster = null;
			try
			{
				almDocument = AlmDocument.LoadFileForApp(ModelConstants.AlmDocumentPathR06);
				almMaster = EntityBase.DeserializeJsonFile<AlmMaster>(ModelConstants.AlmConstantPathR06);
				SetProjectData(almDocument, almMaster, project, masterData);
			}
			catch (System.Exception ex)
			{
				ExceptionLogic.Show(ex);
				almDocument = null;
			}
			return almDocument;
		}


		#endregion エクスポート

		#region エクスポート 設計条件データ

		/// <summary>
		/// AL計算書ドキュメントに設計条件情報を設定する。
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="project"></param>
		public static void SetDesignConditionData(AlmDocument almDocument, Project project)
		{
			// 建物情報
			almDocument.BuildingInfo.Subject = project.BuildingInfo.Subject;						// 件名
			almDocument.BuildingInfo.Name = project.BuildingInfo.Name;								// 建物名
			almDocument.BuildingInfo.Location = project.BuildingInfo.Address;							// 建物所在地
			almDocument.BuildingInfo.Model = project.BuildingInfo.BuildingUses;					// 建物用途
			// The structure type is carried across by its numeric value, so the Seacd and STABRO
			// enums must use the same numbers for each structure type.
			var impUnsigned = (uint)project.BuildingInfo.BuildingStructureTypes;
			almDocument.BuildingInfo.BuildingStructureType = ConvertUtilities.ToEnum<BuildingStructureTypes>((int)impUnsigned);	// 構造種別
			almDocument.BuildingInfo.BuildingStructureOther = project.BuildingInfo.BuildingStructureOther;				// 構造種別その他
			almDocument.BuildingInfo.Construction = project.BuildingInfo.BuildingStructure; 			// 構造階数
			almDocument.BuildingInfo.GroundFloorCount = project.BuildingInfo.GroundFloorCount;     	// 地上階数
			almDocument.BuildingInfo.UndergroundFloorCount = project.BuildingInfo.UndergroundFloorCount;	// 地下階数
			almDocument.BuildingInfo.PenthouseFloorCount = project.BuildingInfo.PenthouseFloorCount;	// 塔屋階数
			almDocument.BuildingInfo.Area = project.BuildingInfo.TotalFloorSpace.RoundDown(2);		// 延床面積
			almDocument.BuildingInfo.Writer = project.BuildingInfo.ReportWriter;						// 作成者
			almDocument.BuildingInfo.Note = project.BuildingInfo.Remark;								// 備考

			// 送風量自動設定
			almDocument.BuildingInfo.DesignOutdoorAir = project.BuildingInfo.VentilationAutomaticSetting;
		}

		/// <summary>
		/// 設計条件：設計用屋外条件地区データが地区選択になっているか確認する。
		/// </summary>
		/// <param name="project"></param>
		/// <param name="almMaster"></param>
		/// <returns></returns>
		private static bool IsOutdoorConditionStabroAlMaster(Project project, AlmMaster almMaster)
		{
			// A district counts as selected only when the project's outdoor condition is read-only
			// and its Number matches the ID of some master outdoor condition; if either check
			// fails, the condition is treated as user-registered data.
			var isDistrict = (
				(project.BuildingInfo.OutdoorCondition.IsReadOnly == true) &&
				almMaster.OutdoorConditions.Any(item => item.ID == project.BuildingInfo.OutdoorCondition.Number));

			return isDistrict;
		}

		/// <summary>
		/// AL計算書ドキュメントに設計条件地区タイムテーブルを設定する。
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="almMaster"></param>
		/// <param name="project"></param>
		/// <param name="isNew">新規は全てを更新する、既存は更新しない、地区は更新している。</param>
		public static void SetDesignDistrictData(AlmDocument almDocument, AlmMaster almMaster, Project project, bool isNew = true)
		{
			// 地区の選択がある場合
			if (IsOutdoorConditionStabroAlMaster(project, almMaster))
			{
				// 設計用屋外条件
				almDocument.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == project.BuildingInfo.OutdoorCondition.Number);
				// Takes the master outdoor condition whose ID matches the chosen district's
				// outdoor-condition ID, and the document then holds that master object itself.
				var outdoorCondition = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.OutdoorConditionID);
				almDocument.OutdoorCondition = outdoorCondition;
				// A master entry with an empty Uid gets a new Guid, so the outdoor condition in
				// the document never has Guid.Empty.
				if (almDocument.OutdoorCondition.Uid == Guid.Empty)
				{
					almDocument.OutdoorCondition.Uid = Guid.NewGuid();
				}
				// 設計用屋外条件時刻別
				foreach (SeasonType season in Enum.GetValues(typeof(SeasonType)))
				{
					foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
					{
						var t = (int)time;
						// Heating rows stop after the Time14 time type, so a heating season has
						// fewer time rows than cooling; this break assumes that enum value's
						// position and that the TimeTypes enum is declared in ascending order.
						if ((season == SeasonType.Heating) && (t > (int)ModelConstants.TimeTypes.Time14))
						{
							break;
						}

						// Fills the document's row for this season and time with the master
						// condition's DB, RH, H and X values for that same season and time, and
						// stamps the condition's ID on it.
						var outdoorConditionByTime = almDocument.ReadOutdoorConditionByTime(season, t, false);
						outdoorConditionByTime.ID = outdoorCondition.ID;
						outdoorConditionByTime.DB = outdoorCondition.DB(season, t);
						outdoorConditionByTime.RH = outdoorCondition.RH(season, t);
						outdoorConditionByTime.H = outdoorCondition.H(season, t);
						outdoorConditionByTime.X = outdoorCondition.X(season, t);
					}
				}
			}
			else
			{
				// ユーザー登録データ
				var projectOutdoorCondition = project.BuildingInfo.OutdoorCondition;
				// User-registered data reuses the master's template district and outdoor condition
				// stored under the user-data number, then relabels both with ID -1 and the
				// project's name.
				var outdoorConditionID = (int)OutdoorConditionNumber.ユーザー登録データ;
				var id = -1;

				// 設計用屋外条件(地区指定のIDでは無い)
				almDocument.DesignDistrict = almMaster.DesignDistricts.FirstOrDefault(item => item.OutdoorConditionID == outdoorConditionID);
				// These writes change the master's own district object, which is now also the
				// document's DesignDistrict.
				almDocument.DesignDistrict.ID = id;
				almDocument.DesignDistrict.OutdoorConditionID = id;                           	// 設計用屋外条件ID (地区ID)
				almDocument.DesignDistrict.CombinationDistrictName = projectOutdoorCondition.Name;      	// 地区名称
				var outdoorCondition = almMaster.OutdoorConditions.FirstOrDefault(item => item.ID == outdoorConditionID);
				outdoorCondition.ID = id;                                                       // ユーザー登録データID
				outdoorCondition.Name = projectOutdoorCondition.Name;                                 // ユーザー登録データ名称
				// Only the summer daily maximum and the winter heating DB are copied into the
				// condition's summary fields; the hourly values go into the rows below.
				outdoorCondition.SummerDBMaxOfDay = projectOutdoorCondition.CoolingDailyMax.DB;       // 夏期日最高乾球温度
				outdoorCondition.WinterDBMaxOfDay = projectOutdoorCondition.Heating.DB;               // 冬期日最高乾球温度
				almDocument.OutdoorCondition = outdoorCondition;

				// 設計用屋外条件ユーザー登録データの時刻別
				foreach (ModelConstants.TimeTypes time in Enum.GetValues(typeof(ModelConstants.TimeTypes)))
				{
					// Cooling rows take per-time values from the project, so each time can differ.
					var outdoorConditionByTime1 = almDocument.ReadOutdoorConditionByTime(SeasonType.Cooling, (int)time, false);
					outdoorConditionByTime1.ID = id;
					outdoorConditionByTime1.DB = projectOutdoorCondition.GetValue(time).DB;
					outdoorConditionByTime1.RH = projectOutdoorCondition.GetValue(time).RH;
					outdoorConditionByTime1.H = projectOutdoorCondition.GetValue(time).H;
					outdoorConditionByTime1.X = projectOutdoorCondition.GetValue(time).X;
					// The cooling row for each time is written before this check, so cooling gets
					// every TimeTypes value, including the first one past Time14, while heating
					// stops before it. Moving the check above the cooling writes would drop that
					// cooling row.
					if ((int)time > (int)ModelConstants.TimeTypes.Time14)
					{
						break;
					}
					// Every heating row gets the same single Heating values, so all heating times
					// hold identical DB, RH, H and X.
					var outdoorConditionByTime2 = almDocument.ReadOutdoorConditionByTime(SeasonType.Heating, (int)time, false);
					outdoorConditionByTime2.ID = id;
					outdoorConditionByTime2.DB = projectOutdoorCondition.Heating.DB;
					outdoorConditionByTime2.RH = projectOutdoorCondition.Heating.RH;
					outdoorConditionByTime2.H = projectOutdoorCondition.Heating.H;
					outdoorConditionByTime2.X = projectOutdoorCondition.Heating.X;
				}
			}

			// SetProjectData uses the default of true, so a newly built document always gets these
			// district tables. Passing false keeps whatever tables the document already has.
			if (isNew)
			{
				// ガラス面標準日射取得
				almDocument.GlassSurfaceSolarHeatDistrict = almMaster.GlassSurfaceSolarHeatDistricts.FirstOrDefault(item =>	item.ID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID);
				// Each list is cleared before AddRange, so calling this again replaces the rows
				// and does not duplicate them.
				almDocument.GlassSurfaceSolarHeats.Clear();
				almDocument.GlassSurfaceSolarHeats.AddRange(almMaster.GlassSurfaceSolarHeats.Where(item => item.DistrictID == almDocument.DesignDistrict.GlassSurfaceSolarHeatDistrictID));

				// 太陽高度、太陽方位
				almDocument.SunAngleDistrict = almMaster.SunAngleDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.SunAngleDistrictID);
				almDocument.SunAngles.Clear();
				almDocument.SunAngles.AddRange(almMaster.SunAngles.Where(item => item.DistrictID == almDocument.DesignDistrict.SunAngleDistrictID));

				// 見掛けの太陽高度と方位角
				almDocument.ApparentSunAngleDistrict = almMaster.ApparentSunAngleDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.ApparentSunAngleDistrictID);
				almDocument.ApparentSunAngles.Clear();
				almDocument.ApparentSunAngles.AddRange(almMaster.ApparentSunAngles.Where(item => item.DistrictID == almDocument.DesignDistrict.ApparentSunAngleDistrictID));

				// 実効気温差 (ETD)
				almDocument.EtdDistrict = almMaster.EtdDistricts.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.EtdDistrictID);
				almDocument.Etds.Clear();
				// Only ETD rows for the cooling room temperature are copied.
				almDocument.Etds.AddRange(almMaster.Etds.Where(item => item.DistrictID == almDocument.DesignDistrict.EtdDistrictID && item.RoomTemp == ETDRoomTempType.冷房));

				// 暖房設計用地中温度
				almDocument.UndergroundTemp = almMaster.UndergroundTemps.FirstOrDefault(item => item.ID == almDocument.DesignDistrict.UndergroundTempID);
			}
		}

		/// <summary>
		/// 室内条件を書き出す。
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="almMaster"></param>
		/// <param name="project"></param>
		public static void SetIndoorConditions(AlmDocument almDocument, AlmMaster almMaster, Project project)
		{
			// New indoor conditions are numbered after the master range. For example, with 20
			// master entries the base is 21, and a new entry gets 21 plus the number of entries
			// already in the document's list at that moment.
			var indoorConditionMin = almMaster.IndoorConditions.Count + 1;
			// Only editable, non-direct-input conditions are candidates, and the filter below
			// keeps only those used by at least one air-conditioned room.
			var indoorConditions = project.BuildingInfo.IndoorConditionMasterContainer.Items.Where(item => !item.IsReadOnly && !item.IsDirectInput);
			// Rooms without an indoor condition or without a Uid are left out, so their conditions
			// are never exported here.
			var usedRoomIndoorConditionsUids = project.RoomContainer.Items
				.Where(room => room.IsAirCondition && room.IndoorCondition?.Uid is not null)
				.Select(room => room.IndoorCondition.Uid ?? Guid.Empty).ToHashSet();
			foreach (var indoorCondition in indoorConditions.Where(item => usedRoomIndoorConditionsUids.Contains(item.Uid ?? Guid.Empty)))
			{
				// When the Uid matches a master entry, that master object is overwritten and then
				// added to the document.
				var almIndoorCondition = almMaster.IndoorConditions.FirstOrDefault(item => item.Uid == indoorCondition.Uid);
				if (almIndoorCondition is not null)
				{
					// The entry is marked not read-only so STABRO lets it be overwritten; all
					// values are then replaced with the project's values.
					almIndoorCondition.IsReadOnly = false; // 室内条件は上書きできるように意味のないfalseをセット
					almIndoorCondition.Name = indoorCondition.Name;
					almIndoorCondition.SummerDB = indoorCondition.Summer.DB;
					almIndoorCondition.SummerWB = indoorCondition.Summer.WB;
					almIndoorCondition.SummerDP = indoorCondition.Summer.DP;
					almIndoorCondition.SummerRH = indoorCondition.Summer.RH;
					almIndoorCondition.SummerH = indoorCondition.Summer.H;
					almIndoorCondition.SummerX = indoorCondition.Summer.X;
					almIndoorCondition.WinterDB = indoorCondition.Winter.DB;
					almIndoorCondition.WinterWB = indoorCondition.Winter.WB;
					almIndoorCondition.WinterDP = indoorCondition.Winter.DP;
					almIndoorCondition.WinterRH = indoorCondition.Winter.RH;
					almIndoorCondition.WinterH = indoorCondition.Winter.H;
					almIndoorCondition.WinterX = indoorCondition.Winter.X;
					almIndoorCondition.Note = indoorCondition.Note;
					// Adding this entry raises the document's count, so any new entry created
					// later in the loop gets an ID one higher.
					almDocument.IndoorConditions.Add(almIndoorCondition);
				}
				else
				{
					// Keeps the project Uid so later lookups by Uid, such as the room step, can
					// find this entry.
					var almIndoorConditionAdd = new Stabro.AcLoad7.Model.Entity.IndoorCondition
					{
						Uid = indoorCondition.Uid.GetValueOrDefault(),
						ID = indoorConditionMin + almDocument.IndoorConditions.Count,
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
					almDocument.IndoorConditions.Add(almIndoorConditionAdd);
				}
			}
		}

		#endregion エクスポート 設計条件データ

		#region AlManガー

		/// <summary>
		/// プロジェクトからAL計算書の図面情報を更新する。
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="almMaster"></param>
		/// <param name="project"></param>
		/// <param name="masterData"></param>
		private static void SetProjectData(AlmDocument almDocument, AlmMaster almMaster, Project project, MasterData masterData)
		{
			// The order matters: SetRoomData reads IDs from the document's indoor-condition list,
			// and SetIndoorConditions fills that list.
			SetDesignConditionData(almDocument, project);		// 設計条件
			SetDesignDistrictData(almDocument, almMaster, project);	// 設計条件地区データ
			SetIndoorConditions(almDocument, almMaster, project);
			SetRoomData(almDocument, almMaster, project, masterData);
		}

		/// <summary>
		/// 室図面情報を更新する
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="almMaster"></param>
		/// <param name="project"></param>
		/// <param name="masterData"></param>
		public static void SetRoomData(AlmDocument almDocument, AlmMaster almMaster, Project project, MasterData masterData)
		{
			// Room IDs are numbered from 1 in the order the air-conditioned rooms appear in the
			// project.
			var id = 1;
			var zoneID = 0;

			// 末端にある種別のデータから先頭部にあるID番号を収得する。
			foreach (var zone in almDocument.Zones)
			{
				// Picks the first zone, in list order, that is no other zone's parent, meaning a
				// leaf zone. If the document has no zones, zoneID stays 0.
				if (!almDocument.Zones.Any(item => item.ParentID == zone.ID))
				{
					zoneID = zone.ID;
					break;
				}
			}

			// Only air-conditioned rooms are exported, and all of them go into the single leaf
			// zone found above.
			var airconRooms = project.RoomContainer.Items.Where(item => item.IsAirCondition);
			foreach (var room in airconRooms)
			{
				var almRoom = CreateRoomData(almMaster, project, almDocument, masterData, room);
				almRoom.ID = id;
				id++;
				almRoom.ZoneID = zoneID;
				almDocument.Rooms.Add(almRoom);
			}
		}

		/// <summary>
		/// 再現計算書Alファイル 部屋設定データを新規作成します。
		/// </summary>
		/// <param name="almMaster"></param>
		///<param name="project"></param>
		///<param name="almDocument"></param>
		///<param name="masterData"></param>
		/// <param name="room"></param>
		/// <returns></returns>
		private static Belnedex.Stabro.AcLoad7.Model.Entity.Room CreateRoomData(AlmMaster almMaster, Project project, AlmDocument almDocument, MasterData masterData, Belnedex.Seacd.Model.Room room)
		{
			// Creates a new STABRO room for each call and copies values from the Seacd room;
			// nothing is shared between rooms.
			var almRoom = new Belnedex.Stabro.AcLoad7.Model.Entity.Room();

			almRoom.C_IsAirCondition = room.C_IsAirCondition;
			almRoom.C_IsEnabled = room.C_IsEnabled;
			almRoom.FloorUid = room.FloorUid = room.FloorUid;
			almRoom.FloorName = room.Floor.Name;
			almRoom.Name = room.Name;
			almRoom.Number = room.Number;
			almRoom.AreaExpression = (room.Area).ToString();
			almRoom.Area = room.Area;
			almRoom.FloorHeight = room.FloorHeight;
			almRoom.CeilingHeight = room.CeilingHeight;
			almRoom.Volume = room.Volume;
			// Each Seacd room is exported as one room, so the room count is always 1.
			almRoom.RoomCount = 1;
			// 室内条件
			{
				var indoorCondition = project.BuildingInfo.IndoorConditionMasterContainer.Items
					.FirstOrDefault(item => item.Uid == room.IndoorCondition.Uid);
				// A read-only (master) condition is referenced by its position in the project's
				// condition container. Any other condition, or one with no match, is referenced by
				// the ID that SetIndoorConditions gave it, or 0 if the document has no entry with
				// that Uid.
				if (indoorCondition?.IsReadOnly ?? false)
				{
					var idx = project.BuildingInfo.IndoorConditionMasterContainer.Items.IndexOf(indoorCondition);
					almRoom.IndoorConditionRoomID = idx;
				}
				else
				{
					var indoorCondition_index = almDocument.IndoorConditions.FirstOrDefault(x => x.Uid == room.IndoorCondition.Uid);
					almRoom.IndoorConditionRoomID = indoorCondition_index?.ID ?? 0;
				}

				almRoom.IndoorConditionSummerDB = room.IndoorCondition.Summer.DB;
				almRoom.IndoorConditionSummerRH = room.IndoorCondition.Summer.RH;
				almRoom.IndoorConditionSummerH = room.IndoorCondition.Summer.H;
				almRoom.IndoorConditionSummerX = room.IndoorCondition.Summer.X;
				almRoom.IndoorConditionWinterDB = room.IndoorCondition.Winter.DB;
				almRoom.IndoorConditionWinterRH = room.IndoorCondition.Winter.RH;
				almRoom.IndoorConditionWinterH = room.IndoorCondition.Winter.H;
				almRoom.IndoorConditionWinterX = room.IndoorCondition.Winter.X;
			}
			// 照明
			{
				if (room.Lighting.IsDirectInput)
				{
					// Direct input sends ID 0 and only the per-square-metre and per-room power
					// values.
					almRoom.LightingLoadRoomID = 0;
					almRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
					almRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
				}
				else if (room.Lighting.IsClacByPower)
				{
					// When lighting is worked out from fixture power, this fixed ID is sent along
					// with the per-unit power and the unit count.
					almRoom.LightingLoadRoomID = 10001;
					almRoom.LightingLoadPowerConsumptionPerUnit = room.Lighting.OnePower;
					almRoom.LightingLoadUnitCount = (int?)room.Lighting.Count;
				}
				else
				{
					// Otherwise the master entry is found by name in the 令和03年版 lighting master,
					// and its ID is sent as its position minus one. For example, an entry at index
					// 3 is sent as ID 2.
					var lightingMasterContainer = MasterData.GetRoomLightingMasterContainer(masterData, ModelConstants.StabroNumbers.令和03年版);
					var lightingMaster = 
						lightingMasterContainer.Items.FirstOrDefault(item => item.Name == room.Lighting.Name);
					var idx = lightingMasterContainer.Items.IndexOf(lightingMaster);
					almRoom.LightingLoadRoomID = idx - 1;
					// The lighting form value is shifted down by one before it is converted by
					// number, so Seacd value 2 becomes LightingLoadType value 1.
					var type = (int)room.Lighting.LightingFormType - 1;
					almRoom.LightingLoadType = ConvertUtilities.ToEnum<LightingLoadType>(type);
					almRoom.LightingLoadStandardIllumination = room.Lighting.StandardIllumination;
					almRoom.LightingLoadPowerConsumption = room.Lighting.StandardPower;
					almRoom.LightingLoadCorrectedIllumination = room.Lighting.Illumination;
					almRoom.LightingLoadcorrectionCoef = room.Lighting.AppRevise;
					almRoom.LightingLoadPowerConsumptionPerSquareMeter = room.Lighting.Power;
					almRoom.LightingLoadPowerConsumptionPerRoom = room.Lighting.PowerTotal;
				}
			}
			// 人体
			{
				// Human load is always sent with ID 0; the people count comes from the ventilation
				// settings and the heat values from the human settings.
				almRoom.HumanLoadRoomID = 0;
				almRoom.HumanLoadPeopleCount = room.Ventilation.PeopleCount;
				almRoom.HumanLoadSH = room.Human.ValueSH;
				almRoom.HumanLoadLH = room.Human.ValueLH;
			}
			// その他発熱
			{
				// The ID is the master office-machine entry's ID when its name matches. If no name
				// matches, the ID falls back to the position of the same-named entry in the
				// project's other-heat container.
				var otherInnerHeat = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
				var otherInnerHeatIndex = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.IndexOf(otherInnerHeat);

				var officeMachinePowerConsumption = almMaster.OfficeMachinePowerConsumptions.FirstOrDefault(item => item.Name == room.OtherInnerHeat.Name);
				var idx = officeMachinePowerConsumption?.ID ?? otherInnerHeatIndex;
				almRoom.OtherLoadRoomID = idx;
				almRoom.OtherLoadOAPowerConsumption = room.OtherInnerHeat.AppPower;
				almRoom.OtherLoadOALoadRate = room.OtherInnerHeat.AppLoadRate;
				almRoom.OtherLoadLargePowerConsumption = room.OtherInnerHeat.LargeAppPower;
				almRoom.OtherLoadLargeLoadRate = room.OtherInnerHeat.LargeAppLoadRate;
				almRoom.OtherLoadSH = room.OtherInnerHeat.ValueSH;
				almRoom.OtherLoadLH = room.OtherInnerHeat.ValueLH;

				// Every room gets this same fixed sash draft category.
				almRoom.DraftLoadSashCalcCategory = SashDraftCalcType.通過していない引き違い窓である;
			}
			// 換気設定
			{
				almRoom.OutdoorAirPerPpeople = room.Ventilation.PeopleAirVolume;
				almRoom.OutdoorAirPerRoom = room.Ventilation.TotalPeopleVentilationVolume;
				almRoom.OutdoorAirTimes = room.Ventilation.VentilationCount;
				almRoom.OutdoorAirPerRoomVentilation = room.Ventilation.TotalCountVentilationVolume;
				// The design outdoor-air volume is always sent as direct input. Calculation is
				// switched on only when an enthalpy exchange efficiency is set.
				almRoom.OutdoorAirDesignIsDirect = true;
				almRoom.OutdoorAirDesign = room.Ventilation.DesigningVentilationVolume;
				almRoom.OutdoorAirIsCalc = false;

				// A null efficiency counts as 0. For example, cooling null and heating 0.5 turns
				// calculation on and copies both values, so the summer rate stays null.
				if ( room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency.GetValueOrDefault() != 0 ||
					 room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency.GetValueOrDefault() != 0 )
				{
					almRoom.OutdoorAirIsCalc = true;	// エンタルピー効率
					almRoom.OutdoorAirSummerRate = room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency;
					almRoom.OutdoorAirWinterRate = room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency;
				}
			}

			// 空調負荷
			{
				// This one calc type is mapped by name. Every other type is shifted down by one
				// and converted by number, so Seacd value 3 becomes AirconCalcType value 2.
				if (room.AirConditionCalcType == ModelConstants.AirConditionCalcTypes.全空調使用時間平均)
				{
					// 全空調使用時間平均最大値
					almRoom.AirconCalcType = Stabro.AcLoad7.Model.AirconCalcType.全空調使用時間平均最大値;
				}
				else
				{
					var type = (int)room.AirConditionCalcType - 1;
					almRoom.AirconCalcType = ConvertUtilities.ToEnum<AirconCalcType>(type);
				}

				// These correction factors, blind settings and flags are fixed defaults, the same
				// for every room. They are not taken from the project.
				almRoom.SHLoadCorrectionCoefSummarMargin = 1.10M;
				almRoom.SHLoadCorrectionCoefSummarIntermittent = 1.10M;
				almRoom.SHLoadCorrectionCoefSummerFun = 1.05M;
				almRoom.SHLoadCorrectionCoefWinterMargin = 1.10M;
				almRoom.SHLoadCorrectionCoefWinterIntermittent = 1.10M;
				almRoom.BlindAt9OpenCloseType = BlindOpenType.なし;
				almRoom.BlindOtherAt9OpenCloseType = BlindOpenType.なし;
				almRoom.BlindSolarHeatValue = 116;
				almRoom.MinusTypeSummer = LoadValueMinusType.なし;
				almRoom.MinusTypeWinter = LoadValueMinusType.なし;
				almRoom.CeilingTempCorrectionCondition = CeilingTempCorrectionConditionType.設定しない;
				almRoom.CeilingTempCorrectionCoefDirectInput = 1.00M;
				almRoom.AllTimeAirconIsCalc = false;
				// A fixed string of 18 comma-separated factors is written unchanged for every
				// room.
				almRoom.DirectionCoefCsv = "1.2,1.2,1.1,1.1,1.1,1.1,1.1,1.1,1.05,1.05,1,1.05,1.05,1.1,1.1,1.1,1.1,1.1";
				almRoom.WinterInnerIsCalc = false;
				almRoom.HumidificationIsCalc = true;
			}
			return almRoom;
		}

		/// <summary>
		/// プロジェクトデータから再現計算書Alデータ作成します。
		/// </summary>
		/// <param name="project"></param>
		public static IList<IAlmRoom> GetAlmRoomsFromProject(Project project, MasterData masterData)
		{
			List<IAlmRoom> list = new List<IAlmRoom>();

			// GetAlmDocument returns null when building the document fails, and in that case an
			// empty list is returned.
			var almDocument = GetAlmDocument(project, masterData);
			if (almDocument == null)
			{
				return list;
			}
			// Builds one adapter per room in document order, using the document's indoor
			// conditions to fill each adapter's Uid.
			foreach (var room in almDocument.Rooms)
			{
				list.Add(CreatAlmRoom(almDocument, room));
			}

			return list;
		}

		/// <summary>
		/// 部屋設定データを整理します。
		/// </summary>
		/// <param name="room"></param>
		/// <returns></returns>
		public static IAlmRoom CreatAlmRoom(AlmDocument almDocument, Belnedex.Stabro.AcLoad7.Model.Entity.Room room)
		{
			AlmRoomAdapterR06 ar = new AlmRoomAdapterR06(room);

			// 室内条件は、ユーザー登録データの場合もあるので、Numberでは無く、IDで検索する。
			var AlmIndoorConditionIndex = almDocument.IndoorConditions.FindIndex(x => x.ID == room.IndoorConditionRoomID);
			if (AlmIndoorConditionIndex >= 0)
			{
				ar.IndoorConditionUID = almDocument.IndoorConditions[AlmIndoorConditionIndex].Uid;
			}

			return ar;
		}

		/// <summary>
		/// AL計算書ドキュメントから再現計算書Alデータ作成します。
		/// </summary>
		/// <param name="almDocument"></param>
		public static IList<IAlmRoom> GetAlmRoomsFromAlmDocument(AlmDocument almDocument)
		{
			// Works only from the given document, with no Project or master, so it can be used on
			// any loaded document.
			List<IAlmRoom> list = new List<IAlmRoom>();

			foreach (var room in almDocument.Rooms)
			{
				list.Add(CreatAlmRoomFromAlmDocument(almDocument, room));
			}

			return list;
		}

		/// <summary>
		/// 部屋設定データを整理します。
		/// </summary>
		/// <param name="room"></param>
		/// <returns></returns>
		public static IAlmRoom CreatAlmRoomFromAlmDocument(AlmDocument almDocument, Belnedex.Stabro.AcLoad7.Model.Entity.Room room)
		{
			// Follows the same steps as CreatAlmRoom: wraps the room and sets IndoorConditionUID
			// only when a document entry's ID matches the room's indoor-condition ID.
			AlmRoomAdapterR06 ar = new AlmRoomAdapterR06(room);

			// 室内条件は、ユーザー登録データの場合もあるので、Numberでは無く、IDで検索する。
			var AlmIndoorConditionIndex = almDocument.IndoorConditions.FindIndex(x => x.ID == room.IndoorConditionRoomID);
			if (AlmIndoorConditionIndex >= 0)
			{
				ar.IndoorConditionUID = almDocument.IndoorConditions[AlmIndoorConditionIndex].Uid;
			}

			return ar;
		}

		#endregion AlManガー
	}
}
