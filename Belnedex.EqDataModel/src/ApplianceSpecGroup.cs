/*
 * Pairs an appliance spec key with a group key, each stored through DoRecordServer so a change can
 * be undone. FromRowInfo fills both from a spreadsheet row's spec_key and group_key columns; the
 * constructor and deserialization hooks have no state to prepare.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
    [DataContract]
    public class ApplianceSpecGroup : EntityBase
    {
        private string specKey;
        private string groupKey;

        /// <summary>
        /// 仕様キー
        /// </summary>
        [DataMember]
        public string SpecKey
        {
            get
            {
                return specKey;
            }
            set
            {
                // The field is assigned only by this action, which SetNewValue receives together
                // with the current value so it can restore it.
                Action<string> undoAction = (obj) => { specKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, specKey, undoAction, undoAction));
            }
        }

        /// <summary>
        /// グループキー
        /// </summary>
        [DataMember]
        public string GroupKey
        {
            get
            {
                return groupKey;
            }
            set
            {
                Action<string> undoAction = (obj) => { groupKey = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, groupKey, undoAction, undoAction));
            }
        }


        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize(context);
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        public ApplianceSpecGroup()
        {
            Initialize(default);
        }


        #region FromRowInfo

        internal static ApplianceSpecGroup FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            ApplianceSpecGroup entity = new ApplianceSpecGroup();
            // Because this goes through the properties, each field is set as its own recorded
            // change: spec key first, then group key.
            entity.SpecKey = ExcelDBTools.ToStringValue( reader,"spec_key");
            entity.GroupKey = ExcelDBTools.ToStringValue(reader, "group_key");

            return entity;
        }


        #endregion
    }

}
