/*
 * Models a grille of supply or exhaust type with its air volume, unit count, wind speed, opening
 * ratio and size, and derives per-unit air volume, required opening area and face area from them.
 * The setter of each serialized property does not write its field directly. It hands the new
 * value, the old value and a setter action to DoRecordServer.SetNewValue, so the field changes
 * only when that server invokes the action. Static helpers read a Project's grilles to build the
 * next free app number for a sheet and the combo box lists of wind speeds and opening ratios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model;

[DataContract]
public class Garari : EntityUidBase
{
	public enum GarariTypes
	{
		[Display(Name = "")]
		None,
		[Display(Name = "給気用ガラリ")]
		給気用ガラリ,
		[Display(Name = "排気用ガラリ")]
		排気用ガラリ
	}

	public static readonly decimal DefaultUnitCount = Decimal.One;

	public static readonly decimal DefaultSupplyWindSpeed = 3.0m;

	public static readonly decimal DefaultExhaustWindSpeed = 4.0m;

	public static readonly decimal DefaultOpeningRatio = 0.70m;

	public static readonly decimal MaxWindSpeed = 99.9m;

	public static readonly decimal MaxOpeningRatio = 1.00m;

	public static readonly decimal MaxOpeningArea = 9999.99m;

	public static readonly decimal MaxWidth = 99999m;

	public static readonly decimal MaxHeight = 99999m;

	public static readonly decimal MaxArea = 9999.99m;

	/// <summary>
	/// These defaults, and DefaultOpeningRatios below, are always merged into the combo box lists,
	/// even when no grille in the project uses them.
	/// </summary>
	public static readonly decimal[] DefaultWindSpeeds = new decimal[4] { 1.5m, 2.0m, 3.0m, 4.0m };

	public static readonly decimal[] DefaultOpeningRatios = new decimal[4] { 0.30m, 0.35m, 0.70m, 1.00m };

	private Guid uid = Guid.NewGuid();

	private GarariTypes garariType;

	private string appNumber;

	private decimal? airVolume;

	private bool isAirVolumeInput;

	private decimal? unitCount;

	private decimal? windSpeed;

	private decimal? openingRatio;

	private decimal? width;

	private decimal? height;

	[DataMember]
	public GarariTypes GarariType
	{
		get
		{
			return garariType;
		}
		set
		{
			// The same action is passed to DoRecordValue for both of its callback slots. The field
			// is only assigned inside this action.
			Action<GarariTypes> action = delegate(GarariTypes obj)
			{
				garariType = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<GarariTypes>(value, garariType, action, action));
		}
	}

	[DataMember]
	public string AppNumber
	{
		get
		{
			return appNumber;
		}
		set
		{
			Action<string> action = delegate(string obj)
			{
				appNumber = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<string>(value, appNumber, action, action));
		}
	}

	[DataMember]
	public decimal? AirVolume
	{
		get
		{
			return airVolume;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				airVolume = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, airVolume, action, action));
		}
	}

	[DataMember]
	public bool IsAirVolumeInput
	{
		get
		{
			return isAirVolumeInput;
		}
		set
		{
			Action<bool> action = delegate(bool obj)
			{
				isAirVolumeInput = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isAirVolumeInput, action, action));
		}
	}

	[DataMember]
	public decimal? UnitCount
	{
		get
		{
			return unitCount;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				unitCount = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, unitCount, action, action));
		}
	}

	[DataMember]
	public decimal? WindSpeed
	{
		get
		{
			return windSpeed;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				windSpeed = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, windSpeed, action, action));
		}
	}

	[DataMember]
	public decimal? OpeningRatio
	{
		get
		{
			return openingRatio;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				openingRatio = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, openingRatio, action, action));
		}
	}

	[DataMember]
	public decimal? Width
	{
		get
		{
			return width;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				width = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, width, action, action));
		}
	}

	[DataMember]
	public decimal? Height
	{
		get
		{
			return height;
		}
		set
		{
			Action<decimal?> action = delegate(decimal? obj)
			{
				height = obj;
			};
			DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, height, action, action));
		}
	}

	/// <summary>
	/// Unlike the properties above, this one has no DataMember and does not go through
	/// DoRecordServer, so it is neither serialized nor recorded.
	/// </summary>
	public decimal? AirVolumeByFlowing { get; set; }

	public decimal? AirVolumePerUnit
	{
		get
		{
			decimal? result = null;
			// GetValueOrDefault turns a null UnitCount into zero, so a null or zero count returns
			// null instead of dividing by zero.
			if (AirVolume.HasValue && UnitCount.GetValueOrDefault() != 0m)
			{
				// For example, AirVolume 1000 and UnitCount 3 pass 333.33… to RoundUp with 0
				// decimal places.
				result = MathUtilities.RoundUp(AirVolume / UnitCount, 0);
			}
			return result;
		}
	}

	public decimal? OpeningArea
	{
		get
		{
			int num = 3600;
			// Starts at 0 rather than null, so missing or zero inputs give an area of 0. Area
			// below gives null in the same situation.
			decimal? result = 0m;
			if (AirVolumePerUnit.HasValue && WindSpeed.GetValueOrDefault() != 0m && OpeningRatio.GetValueOrDefault() != 0m)
			{
				// Example: AirVolumePerUnit 360, WindSpeed 2.0 and OpeningRatio 0.5 give 360 /
				// (3600 × 2.0 × 0.5) = 0.1.
				result = MathUtilities.Round(AirVolumePerUnit / (num * WindSpeed * OpeningRatio), 2);
				if (result > MaxOpeningArea)
				{
					result = MaxOpeningArea;
				}
			}
			return result;
		}
	}

	public decimal? Area
	{
		get
		{
			int num = 1000000;
			decimal? result = null;
			if (Width.HasValue && Height.HasValue)
			{
				// Example: Width 500 and Height 400 give 200000 / 1000000 = 0.20. The result is
				// null if either dimension is missing, and it is capped at MaxArea.
				result = MathUtilities.Round(Width * Height / num, 2);
				if (result > MaxArea)
				{
					result = MaxArea;
				}
			}
			return result;
		}
	}

	public Garari()
	{
		// DataContract deserialization does not run constructors, so both paths call Initialize to
		// share one setup.
		Initialize(default(StreamingContext));
	}

	private void Initialize(StreamingContext context)
	{
	}

	[OnDeserializing]
	private void OnDeserializing(StreamingContext context)
	{
		Initialize(context);
	}

	[OnDeserialized]
	private void OnDeserialized(StreamingContext context)
	{
	}

	public void Update()
	{
	}

	public static void Calculation(Project project)
	{
	}

	public static string GetNewAppNumber(Project project, Guid sheetUid, GarariTypes garariType)
	{
		// GarariTypes.None matches no case, so the prefix stays empty.
		string text = "";
		switch (garariType)
		{
		case GarariTypes.給気用ガラリ:
			text = AppConfig.Current.GetValue("DefaultAppNumberPrefixOAG", "OAG-");
			break;
		case GarariTypes.排気用ガラリ:
			text = AppConfig.Current.GetValue("DefaultAppNumberPrefixEAG", "EAG-");
			break;
		}
		// Only numbers of grilles with the same type are collected, so a supply and an exhaust
		// grille may share a suffix.
		var source = from item in project.VContainer.Gararis
			where item.GarariType == garariType
			select item.AppNumber;
		HashSet<string> hashSet = new HashSet<string>(source);
		// Picks the room node on the sheet with the smallest Y, and the smallest X among ties, to
		// choose whose floor names the grille.
		VAirflowNode vAirflowNode = (from item in project.VAirflowContainer.Nodes
			where item.SheetUid == sheetUid && item.IsRoom
			orderby item.Location.Y, item.Location.X
			select item).FirstOrDefault();
		string name = null;
		if (vAirflowNode == null)
		{
			// With no room node on the sheet, the sheet's own name is used instead. If the sheet
			// is not found either, name stays null.
			VAirflowSheet vAirflowSheet = (from item in project.VAirflowContainer.Sheets
				where item.Uid == sheetUid
				select item).FirstOrDefault();
			if (vAirflowSheet != null)
			{
				name = vAirflowSheet.Name;
			}
		}
		else
		{
			Room room = (from item in project.RoomContainer.Items
				where item.Uid == vAirflowNode.RoomUid
				select item).FirstOrDefault();
			if (room != null)
			{
				name = room.Floor.Name;
			}
		}
		string appFloorNumber = ApplianceInfo.GetAppFloorNumber(name);
		string result = "ガラリ";
		// Tries suffixes 1 to 9999 and returns the first unused one. For example, if "-1" and "-2"
		// already exist for this prefix and floor, it returns "-3". If every suffix is taken,
		// "ガラリ" is returned.
		for (int i = 1; i < 10000; i++)
		{
			string text2 = text + appFloorNumber + "-" + i;
			if (!hashSet.Contains(text2))
			{
				result = text2;
				break;
			}
		}
		return result;
	}

	public static IList<decimal> GetComboBoxWindSpeedList(Project project)
	{
		// Distinct values from the project come first. A default is added only when it is absent,
		// and the list is then sorted ascending.
		List<decimal> list = (from item in project.VContainer.Gararis
			where item.WindSpeed.HasValue
			select item.WindSpeed.Value).Distinct().ToList();
		decimal[] defaultWindSpeeds = DefaultWindSpeeds;
		foreach (decimal num in defaultWindSpeeds)
		{
			if (!list.Contains(num))
			{
				list.Add(num);
			}
		}
		list.Sort();
		return list;
	}

	public static IList<decimal> GetComboBoxOpeningRatioList(Project project)
	{
		// Built the same way as the wind speed list, from the opening ratios set on the project's
		// grilles.
		List<decimal> list = (from item in project.VContainer.Gararis
			where item.OpeningRatio.HasValue
			select item.OpeningRatio.Value).Distinct().ToList();
		decimal[] defaultOpeningRatios = DefaultOpeningRatios;
		foreach (decimal num in defaultOpeningRatios)
		{
			if (!list.Contains(num))
			{
				list.Add(num);
			}
		}
		list.Sort();
		return list;
	}
}
