/*
 * Imports a STABRO load-calculation R03 file into a project and turns its rooms into import
 * entries. Import validates the work view, asks for a file, and loads the document. Only when the
 * document's DataID matches and its format major version is 2 does it append room loads from a
 * "RoomLoads" folder and read the master from a fixed path. It then hands the document and master
 * to a modal import view, and on OK saves the outdoor-condition user master and updates the
 * project. CreateImportRoomInfoList maps each document room onto a Seacd room, looking master
 * entries up by ID and falling back to direct input, and GetLightingFormType translates the
 * lighting type.
 */
using Belnedex.Seacd.Model;
using Belnedex.Seacd.View;
using Belnedex.Seacd.ViewModel;
using Belnedex.Stabro.AcLoad6.Model.Entity;
using Belnedex.Stabro.AcLoad6.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnedex.CommonEntity;
using System.IO;

namespace Belnedex.Seacd.Logic
{
	/// <summary>
	/// STABRO負荷計算R03インポートロジック
	/// </summary>
	public static class StaborAlFileImportR03
	{
		/// <summary>
		/// STABRO負荷計算R03インポート
		/// </summary>
		/// <returns></returns>
		public static bool Import(Project project, bool isNew = false)
		{
			WorkViewLogic.Validation();

			var dialog = new OpenFileDialog()
			{
				Title = "STABRO負荷計算R3ファイルのインポート",
				InitialDirectory = Root.GetFileAccessDirPath(),
				DefaultExt = ModelConstants.AlmExtensionNameR03,
				Filter = ModelConstants.AlmFilterR03,
				FilterIndex = 0
			};

			Exception exception;
			// ShowDialog returns true only when a file was chosen; any other result goes to the
			// else branch, which reports an error only if an exception came back, so a plain
			// cancel returns false silently.
			if (FileTools.ShowDialog(dialog, out exception) == true)
			{
				// The chosen folder is stored before loading, so it is kept even when the file
				// later proves invalid.
				Root.FileAccessDirPath = System.IO.Path.GetDirectoryName(dialog.FileName);

				// STABRO負荷計算
				Stabro.AcLoad6.Model.AlmDocument importAlmDocument = null;
				// almMaster doubles as the success flag: it is assigned only at the end of the
				// version-2 branch, so a different DataID, another major version or any exception
				// leaves it null and leads to the format error below.
				Stabro.AcLoad6.Model.AlmMaster almMaster = null;

				// The empty catch swallows every load or parse exception; such failures surface
				// only through the almMaster null check.
				try
				{
					// STABRO負荷計算
					importAlmDocument = Stabro.AcLoad6.Model.AlmDocument.LoadFileForApp(dialog.FileName);

					// DataIDで形式を確認
					if (importAlmDocument.Information.DataID == "Belnedex.Stabro.AcLoad")
					{
						// Majorバージョンによってファイルを切り替え
						if (importAlmDocument.Information.FormatVersion.Major == 2)
						{
							// ルームロード読み込み(要求に応じてファイルを分割したため)
							string filename;
							// This second load is made for its out filename, which is the base
							// path of the RoomLoads folder below.
							var almDocument = CommonEntity.EntityBase.LoadFile<Stabro.AcLoad6.Model.AlmDocument>(dialog.FileName, null, out filename);

							var roomLoadsPath = System.IO.Path.Combine(filename, "RoomLoads");
							// Without a RoomLoads folder, the document keeps whatever room loads
							// LoadFileForApp produced.
							if (System.IO.Directory.Exists(roomLoadsPath) == true)
							{
								var files = System.IO.Directory.GetFiles(roomLoadsPath).ToList();
								// Sorting the paths appends the split room-load files in a fixed
								// name order instead of the order the file system returns.
								files.Sort();
								foreach (var file in files)
								{
									// Each file holds a JSON list of room loads, and they are
									// appended to importAlmDocument, the document passed on to the
									// view model.
									var roomLoads = CommonEntity.EntityBase.DeserializeJsonFile<List<Stabro.AcLoad6.Model.Entity.RoomLoad>>(file);
									importAlmDocument.RoomLoads.AddRange(roomLoads);
								}
							}

							// The master comes from a fixed constant path, not from the imported
							// file.
							almMaster = CommonEntity.EntityBase.DeserializeJsonFile<Stabro.AcLoad6.Model.AlmMaster>(ModelConstants.AlmConstantPathR03);
						}
					}
				}
				catch { }

				// nullチェック
				if (almMaster == null)
				{
					// The message combines the file name with a format-mismatch note, is shown as
					// an exclamation, and the import stops with false.
					var text = ProjectFileLogic.GetOpenErrorMessageText(dialog.FileName, "STABRO負荷計算のファイル形式と異なります。");
					var exp = new Exception(text);
					ExceptionLogic.Show(exp, MessageBoxImage.Exclamation);
					return false;
				}

				// インポート
				var view = new StabroFileImportView();
				var viewModel = new StabroFileImportViewModel(project, importAlmDocument, almMaster, dialog.FileName, isNew);
				view.DataContext = viewModel;
				view.Owner = MainView.Current;
				// ShowDialog blocks until the import view closes, and it is owned by the main
				// view.
				view.ShowDialog();

				// インポート完了
				if (view.DialogResult == true)
				{
					// 外気条件のユーザーマスター保存
					string path = Seacd.Model.OutdoorConditionMasterContainer.GetFilePath(Root.Current.GeneralMasterDirPath, project.BuildingInfo.StabroNumber);
					project.BuildingInfo.OutdoorConditionMasterContainer.SaveUserJson(path);

					project.Update();

					return true;
				}
			}
			// 例外発生
			else
			{
				if (exception != null)
					ExceptionLogic.Show("ファイルダイアログが開けませんでした。", exception);
			}

			return false;
		}
		/// <summary>
		/// 負荷室情報リストインポート情報を作成
		/// </summary>
		/// <param name="almDocument"></param>
		/// <param name="almMaster"></param>
		/// <returns></returns>
		public static List<ImportRoomInfo> CreateImportRoomInfoList(Belnedex.Stabro.AcLoad6.Model.AlmDocument almDocument, Belnedex.Stabro.AcLoad6.Model.AlmMaster almMaster)
		{
			// One ImportRoomInfo is built for each document room, in document order; a document
			// with no rooms yields an empty list.
			var list = new List<Seacd.ViewModel.ImportRoomInfo>();
			foreach (var almRoom in almDocument.Rooms)
			{
				var irinfo = new ImportRoomInfo();
				irinfo.FloorName = almRoom.FloorName;
				var room = new Seacd.Model.Room()
				{
					// 負荷室
					C_IsAirCondition = almRoom.C_IsAirCondition,
					C_IsEnabled = almRoom.C_IsEnabled,
					Name = almRoom.Name,
					Number = almRoom.Number,
					Area = almRoom.Area,
					FloorHeight = almRoom.FloorHeight,
					CeilingHeight = almRoom.CeilingHeight,
					Volume = almRoom.Volume,
				};
				
				// 外気
				room.Ventilation.PeopleDensity = almRoom.HumanLoadPeopleDensity;
				room.Ventilation.PeopleCount = almRoom.HumanLoadPeopleCount;
				room.Ventilation.PeopleAirVolume = almRoom.OutdoorAirPerPpeople;
				room.Ventilation.VentilationCount = almRoom.OutdoorAirTimes;
				// The designed volume is marked as direct input, so the imported OutdoorAirDesign
				// is kept as given.
				room.Ventilation.IsDesigningVolumeDirectInput = true;
				room.Ventilation.DesigningVentilationVolume = almRoom.OutdoorAirDesign;
				// Enthalpy exchange efficiencies are copied only when OutdoorAirIsCalc is set;
				// otherwise both are cleared to null.
				if (almRoom.OutdoorAirIsCalc)
				{
					// 全熱交換率
					room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = almRoom.OutdoorAirSummerRate;
					room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = almRoom.OutdoorAirWinterRate;
				}
				else
				{
					// 全熱交換率
					room.Ventilation.DesigningCoolingEnthalpyExchangeEfficiency = null;
					room.Ventilation.DesigningHeatingEnthalpyExchangeEfficiency = null;
				}

				// 負荷計算種別
				switch (almRoom.AirconCalcType)
				{
					case AirconCalcType.冷暖房負荷:
						room.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷暖房負荷;
						break;
					case AirconCalcType.冷房負荷のみ:
						room.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.冷房負荷のみ;
						break;
					case AirconCalcType.暖房負荷のみ:
						room.AirConditionCalcType = ModelConstants.AirConditionCalcTypes.暖房負荷のみ;
						break;
				}

				// 室内条件
				var ic = almMaster.IndoorConditions.FirstOrDefault(item => item.ID == almRoom.IndoorConditionRoomID);
				if (ic == null)
				{
					room.IndoorCondition.Name = "(直接入力)";
					room.IndoorCondition.IsDirectInput = true;
				}
				else
				{
					room.IndoorCondition.Name = ic.Name;
				}

				var summer = new AirTemperature()
				{
					DB = almRoom.IndoorConditionSummerDB,
					RH = almRoom.IndoorConditionSummerRH,
					H = almRoom.IndoorConditionSummerH,
					X = almRoom.IndoorConditionSummerX,
				};
				// WB is not read from the room, so it is computed once DB, RH, H and X are set.
				summer.CalcWB();
				room.IndoorCondition.Summer = summer;

				var winter = new AirTemperature()
				{
					DB = almRoom.IndoorConditionWinterDB,
					RH = almRoom.IndoorConditionWinterRH,
					H = almRoom.IndoorConditionWinterH,
					X = almRoom.IndoorConditionWinterX,
				};
				winter.CalcWB();
				room.IndoorCondition.Winter = winter;

				// 人体発熱
				room.Human.Name = "(直接入力)";
				room.Human.IsDirectInput = true;
				room.Human.ValueSH = almRoom.HumanLoadSH;
				room.Human.ValueLH = almRoom.HumanLoadLH;

				// 照明
				var lighting = almMaster.LightingPowerConsumptions.FirstOrDefault(item => item.ID == almRoom.LightingLoadRoomID);
				if (lighting == null)
				{
					// When no master entry matches, the ID 10001 selects input by per-unit power
					// and unit count; any other unmatched ID becomes direct input.
					if (almRoom.LightingLoadRoomID == 10001)
					{
						room.Lighting.Name = "(消費電力より算出入力)";
						room.Lighting.IsClacByPower = true;
						room.Lighting.OnePower = almRoom.LightingLoadPowerConsumptionPerUnit;
						room.Lighting.Count = (decimal?)almRoom.LightingLoadUnitCount;
					}
					else
					{
						room.Lighting.Name = "(直接入力)";
						room.Lighting.IsDirectInput = true;
						room.Lighting.Power = almRoom.LightingLoadPowerConsumptionPerSquareMeter;
						room.Lighting.PowerTotal = almRoom.LightingLoadPowerConsumptionPerRoom;
					}
				}
				else
				{
					room.Lighting.Name = lighting.Name;
					room.Lighting.LightingFormType = GetLightingFormType(almRoom.LightingLoadType);
					room.Lighting.StandardIllumination = almRoom.LightingLoadStandardIllumination;
					room.Lighting.StandardPower = almRoom.LightingLoadPowerConsumption;
					room.Lighting.Illumination = almRoom.LightingLoadCorrectedIllumination;
					room.Lighting.AppRevise = almRoom.LightingLoadcorrectionCoef;
				}
				// These two values are copied for every room after the branch, so master-matched
				// rooms also carry the room's own per-square-metre and per-room power.
				room.Lighting.Power = almRoom.LightingLoadPowerConsumptionPerSquareMeter;
				room.Lighting.PowerTotal = almRoom.LightingLoadPowerConsumptionPerRoom;

				// 他室内発熱
				var otherRab = almMaster.OfficeMachinePowerConsumptions.FirstOrDefault(item => item.ID == almRoom.OtherLoadRoomID);
				// A master match supplies both the name and the appliance power, taking the
				// master's PowerConsumption instead of the room's OA power; with no match, the
				// room's OA power is used directly.
				if (otherRab == null)
				{
					room.OtherInnerHeat.Name = "(直接入力)";
					room.OtherInnerHeat.IsDirectInput = true;
					room.OtherInnerHeat.AppPower = almRoom.OtherLoadOAPowerConsumption;
				}
				else
				{
					room.OtherInnerHeat.Name = otherRab.Name;
					room.OtherInnerHeat.AppPower = otherRab.PowerConsumption;
				}
				// Load rates, large-appliance power and SH/LH always come from the room,
				// regardless of the master match.
				room.OtherInnerHeat.AppLoadRate = almRoom.OtherLoadOALoadRate;
				room.OtherInnerHeat.LargeAppPower = almRoom.OtherLoadLargePowerConsumption;
				room.OtherInnerHeat.LargeAppLoadRate = almRoom.OtherLoadLargeLoadRate;
				room.OtherInnerHeat.ValueSH = almRoom.OtherLoadSH;
				room.OtherInnerHeat.ValueLH = almRoom.OtherLoadLH;

				// 負荷計算結果
				var roomLoad = almDocument.ReadRoomLoad(almRoom.ID);
				if (roomLoad == null)
				{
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
					// The 9, 12, 14 and 16 o'clock slots map to At09, At12, At14 and At16, and
					// heating takes WinterTH, both for the indoor totals and for the outdoor-air
					// load.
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

				irinfo.Room = room;
				list.Add(irinfo);
			}

			return list;
		}
		/// <summary>
		/// 形体の種類取得
		/// </summary>
		/// <param name="lightingLoadType"></param>
		/// <returns></returns>
		private static ModelConstants.LightingFormTypes GetLightingFormType(LightingLoadType? lightingLoadType)
		{
			// A null type, or any value other than the five listed, returns None.
			if (lightingLoadType != null)
			{
				switch (lightingLoadType)
				{
					case LightingLoadType.蛍光灯_下面開放形:
						return ModelConstants.LightingFormTypes.蛍光灯_下面開放形;
					case LightingLoadType.蛍光灯_ルーバー有:
						return ModelConstants.LightingFormTypes.蛍光灯_ルーバー有;
					case LightingLoadType.蛍光灯_アクリルカバー有:
						return ModelConstants.LightingFormTypes.蛍光灯_アクリルカバー有;
					case LightingLoadType.LED_下面開放形:
						return ModelConstants.LightingFormTypes.LED_下面開放形;
					case LightingLoadType.LED_ルーバー有:
						return ModelConstants.LightingFormTypes.LED_ルーバー有;
				}
			}

			return ModelConstants.LightingFormTypes.None;
		}
	}
}
