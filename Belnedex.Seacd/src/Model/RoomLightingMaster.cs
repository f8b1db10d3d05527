/*
 * Describes one lighting master entry: a name, a standard illumination, a per-form-type array of
 * standard powers, and flags for direct input and for calculation from power. Scalar setters and
 * whole-array replacement go through DoRecordServer.SetNewValue, while Get/SetStandardPower touch
 * single array slots. GetLightingMaster resolves a RoomLighting against the project's own
 * container and falls back to the direct-input entry.
 */
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using System;
using System.Linq;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;
using static Belnedex.Seacd.Model.ModelConstants;

namespace Belnedex.Seacd.Model
{	
	[DataContract]
	public class RoomLightingMaster : EntityUidBase
	{	
		string name;
		decimal? standardIllumination;
		decimal?[] standardPowers; //照明器具形状に対する消費電力(照明器具形状ごとに消費電力が異なる)
		bool isDirectInput;
		bool isClacByPower; //消費電力より算出入力

		public RoomLightingMaster()
		{
			this.Initialize(default(StreamingContext));
		}

		private void Initialize(StreamingContext context)
		{
			// Creates one slot per LightingFormTypes value, all null. Doing this here means
			// deserialized instances also start with an array.
			standardPowers = new decimal?[Enum.GetValues(typeof(LightingFormTypes)).Length];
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

		[DataMember]
		public string Name
		{
			get { return name; }
			set
			{
				Action<string> action = (obj) =>
				{
					this.name = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, action, action));
			}
		}

		[DataMember]
		public decimal? StandardIllumination
		{
			get { return standardIllumination; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.standardIllumination = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.standardIllumination, action, action));
			}
		}

		[DataMember]
		public decimal?[] StandardPowers
		{
			get { return standardPowers; }
			set
			{
				Action<decimal?[]> action = (obj) =>
				{
					this.standardPowers= obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?[]>(value, this.standardPowers, action, action));
			}
		}
			
		[DataMember]
		public bool IsDirectInput
		{
			get { return isDirectInput; }
			set
			{
				Action<bool> action = (obj) =>
				{
					this.isDirectInput = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isDirectInput, action, action));
			}
		}

		[DataMember]
		public bool IsClacByPower
		{
			get { return isClacByPower; }
			set
			{
				Action<bool> action = (obj) =>
				{
					this.isClacByPower = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isClacByPower, action, action));
			}
		}

		public decimal? GetStandardPower(LightingFormTypes lightingFormType)
		{
			// Indexes by the enum's numeric value, so values must lie in 0..count-1. The element
			// is read straight from the array.
			return standardPowers[(int)lightingFormType];
		}

		public void SetStandardPower(LightingFormTypes lightingFormType, decimal? value)
		{
			// Writes the slot in place without DoRecordServer.SetNewValue; only replacing the
			// whole array through StandardPowers goes through it.
			standardPowers[(int)lightingFormType] = value;
		}

		//Project.Lightingを事前に取得。消費電力より算出
		public static RoomLightingMaster GetLightingMaster(Project project, RoomLighting lighting)
		{
			// Power-calculated lightings take the first IsClacByPower entry, and other non-direct
			// ones match by exact Name. Direct input, an unmatched name or a missing power entry
			// all fall back to the first IsDirectInput entry, and the result is null only if that
			// entry is missing too. Unlike GetHumanMaster, no new entry is created.
			RoomLightingMaster master = null;
			if (lighting.IsClacByPower) //消費電力で指定
			{
				master = project.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.IsClacByPower);
			}
			else if (!lighting.IsDirectInput)
			{
				master = project.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.Name == lighting.Name);
			}
			if (master == null)
			{
				master = project.BuildingInfo.RoomLightingMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput);
			}
			return master;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
