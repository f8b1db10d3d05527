/*
 * Stores one master entry for another internal heat source: a name, a standard power and a
 * direct-input flag. Only Name and StandardPower are serialized. Each setter passes the new value,
 * the old field value and an assigning action to DoRecordServer instead of writing the field
 * directly. GetOtherInnerHeatMaster resolves a room's heat entry against the project's container,
 * by the direct-input flag or by name, and falls back to the container's direct-input entry.
 */
using Belnedex.CommonEntity;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Belnedex.Seacd.Logic;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
	[DataContract]
	public class RoomOtherInnerHeatMaster : EntityUidBase
	{
		string name;
		decimal? standardPower;
		bool isDirectInput;

		public RoomOtherInnerHeatMaster()
		{
			this.Initialize(default(StreamingContext));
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
				// The same action serves as both redo and undo; DoRecordServer applies it with the
				// new value or the old one.
				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, action, action));
			}
		}

		[DataMember]
		public decimal? StandardPower
		{
			get { return standardPower; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.standardPower = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.standardPower, action, action));
			}
		}

		/// <summary>
		/// IsDirectInput has no DataMember, so it is not serialized and comes back false after
		/// deserialization.
		/// </summary>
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

		//Project.OtherInnerHeatを事前に取得。見つからない場合は直接入力（RoomOtherInnerHeat.IsDirectInput）
		public static RoomOtherInnerHeatMaster GetOtherInnerHeatMaster(Project project, RoomOtherInnerHeat otherInnerHeat)
		{
			RoomOtherInnerHeatMaster master = null;

			// A room flagged as direct input skips name matching entirely, so its stored Name
			// plays no part in the lookup.
			if (otherInnerHeat.IsDirectInput)
			{
				master = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput);
			}
			else
			{
				// Matching is exact string equality on Name, and when several entries share a name
				// the first one in container order wins.
				master = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.Name == otherInnerHeat.Name);
				if (master == null)
				{
					// Returns null if no entry in the container has IsDirectInput set, as happens
					// when every entry came from deserialization, since that flag is not
					// serialized.
					master = project.BuildingInfo.RoomOtherInnerHeatMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput);
				}
			}
			return master;
		}

		public override string ToString()
		{
			// The displayed text is the same Name string that GetOtherInnerHeatMaster matches on.
			return Name;
		}
	}
}
