/*
 * Holds the outdoor-unit calculation settings: a flag to calculate by appliance capacity ratio,
 * plus an optional minimum and maximum. Each is serialized as a data member. Every setter passes
 * the new value, the current value and one lambda that writes the backing field to
 * DoRecordServer.SetNewValue, instead of assigning the field itself.
 */
using Belnedex.CommonEntity;
using System;
using System.Runtime.Serialization;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{	
	[DataContract]
	public class AcOutdoorCalcCondition : EntityBase
	{
		bool isOutdoorApplianceCapacityRatio;  //機器容量相当で計算を行う
		decimal? outdoorApplianceCapacityRatioMin; //最小機器容量
		decimal? outdoorApplianceCapacityRatioMax; //最大機器容量

		public AcOutdoorCalcCondition()
		{
			// Initialize runs from the constructor and again from OnDeserializing, because
			// DataContractSerializer creates instances without calling constructors, so setup
			// placed there covers both paths.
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
		public bool IsOutdoorApplianceCapacityRatio
		{
			get { return isOutdoorApplianceCapacityRatio; }
			set
			{
				Action<bool> action = (obj) =>
				{
					this.isOutdoorApplianceCapacityRatio = obj;
				};
				// The field is written only when DoRecordServer invokes this lambda, and the same
				// lambda fills both action slots. Either bound may be null, and the two bounds are
				// set independently.
				DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isOutdoorApplianceCapacityRatio, action, action));
			}
		}

		[DataMember]
		public decimal? OutdoorApplianceCapacityRatioMin
		{
			get { return outdoorApplianceCapacityRatioMin; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.outdoorApplianceCapacityRatioMin = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.outdoorApplianceCapacityRatioMin, action, action));
			}
		}

		[DataMember]
		public decimal? OutdoorApplianceCapacityRatioMax
		{
			get { return outdoorApplianceCapacityRatioMax; }
			set
			{
				Action<decimal?> action = (obj) =>
				{
					this.outdoorApplianceCapacityRatioMax = obj;
				};
				DoRecordServer.SetNewValue(new DoRecordValue<decimal?>(value, this.outdoorApplianceCapacityRatioMax, action, action));
			}
		}
	}	
}
