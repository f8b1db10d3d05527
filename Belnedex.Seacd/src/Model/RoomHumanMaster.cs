/*
 * Describes one occupant master entry with name, work, example, temperature, ValueSH and ValueLH,
 * plus a direct-input flag. Serialized setters go through DoRecordServer.SetNewValue, while
 * Temperature is assigned directly and, lacking DataMember, is not serialized. GetHumanMaster maps
 * a RoomHuman back to an entry in MasterData.Current's container, or builds a detached one when
 * its name matches nothing.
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
	public class RoomHumanMaster : EntityUidBase
	{
		string name;
		string work;
		string example;
		decimal? temperature;
		decimal? valueSH;
		decimal? valueLH;
		bool isDirectInput;

		public RoomHumanMaster()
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
				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.name, action, action));
			}
		}

		[DataMember]
		public string Work
		{
			get { return work; }
			set
			{
				Action<string> action = (obj) =>
				{
					this.work = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.work, action, action));
			}
		}

		[DataMember]
		public string Example
		{
			get { return example; }
			set
			{
				Action<string> action = (obj) =>
				{
					this.example = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<string>(value, this.example, action, action));
			}
		}

		/// <summary>
		/// Has no DataMember attribute and no DoRecordServer call, so the field is assigned
		/// immediately and left out of serialization; after deserializing it stays null.
		/// </summary>
		public decimal? Temperature
		{
			get { return temperature; }
			set
			{
				this.temperature = value;
			}
		}

		[DataMember]
		public decimal? ValueSH
		{
			get { return valueSH; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.valueSH = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueSH, action, action));
			}
		}

		[DataMember]
		public decimal? ValueLH
		{
			get { return valueLH; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.valueLH = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.valueLH, action, action));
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

		public static RoomHumanMaster GetHumanMaster(RoomHuman human)
		{
			// human must not be null. Direct-input humans resolve to the first flagged entry,
			// which is null if the container has none; others match by exact Name. An unmatched
			// name yields a new entry that is not added to the container and carries only Name,
			// ValueSH and ValueLH, so its Work, and hence ToString, is null.
			RoomHumanMaster master = null;

			if (human.IsDirectInput)
			{
				master = MasterData.Current.RoomHumanMasterContainer.Items.FirstOrDefault(item => item.IsDirectInput);
			}
			else
			{
				master = MasterData.Current.RoomHumanMasterContainer.Items.FirstOrDefault(item => item.Name == human.Name);
				if (master == null)
				{
					master = new RoomHumanMaster();
					master.Name = human.Name;
					master.ValueSH = human.ValueSH;
					master.ValueLH = human.ValueLH;
				}
			}
			return master;
		}
		public override string ToString()
		{
			return Work;
		}
	}
}
