/*
 * Describes a named indoor design condition, with a summer and a winter air temperature and a
 * direct-input flag, stored as a data contract. Every setter passes a DoRecordValue to
 * DoRecordServer.SetNewValue instead of writing the field itself; the record holds the new value,
 * the old value and two callbacks that assign the field. Initialize gives each season a new
 * AirTemperature, both in the constructor and before deserialization, so neither starts out null.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    public class IndoorConditionBase : EntityBase
    {
        private string name = default;
        private AirTemperature summer = default;
        private AirTemperature winter = default;
        private bool isDirectInput = default;

        public IndoorConditionBase()
        {
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
            this.summer = new AirTemperature();
            this.winter = new AirTemperature();
        }

        /// <summary>
        /// Data contract deserialization does not run the constructor, so this hook creates the
        /// season objects that the constructor would have created.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        [DataMember]
        public string Name
        {
            get { return this.name; }
            set
            {
                // The first value is the new one and the second is the current one. Both callbacks
                // write the field, and the field changes only when DoRecordServer runs one of
                // them.
                var doRecord = new DoRecordValue<string>(value, this.name, (obj) => this.name = obj, (obj) => this.name = obj);
                DoRecordServer.SetNewValue(doRecord);
            }
        }

        [DataMember]
        public AirTemperature Summer
        {
            get { return this.summer; }
            set
            {
                var doRecord = new DoRecordValue<AirTemperature>(value, this.summer, (obj) => this.summer = obj, (obj) => this.summer = obj);
                DoRecordServer.SetNewValue(doRecord);
            }
        }

        [DataMember]
        public AirTemperature Winter
        {
            get { return this.winter; }
            set
            {
                var doRecord = new DoRecordValue<AirTemperature>(value, this.winter, (obj) => this.winter = obj, (obj) => this.winter = obj);
                DoRecordServer.SetNewValue(doRecord);
            }
        }

        [DataMember]
        public bool IsDirectInput
        {
            get { return this.isDirectInput; }
            set
            {
                var doRecord = new DoRecordValue<bool>(value, this.isDirectInput, (obj) => this.isDirectInput = obj, (obj) => this.isDirectInput = obj);
                DoRecordServer.SetNewValue(doRecord);
            }
        }

        /// <summary>
        /// Returns the Name, which stays null until it is set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
