using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    [DataContract]
    [Obsolete("Ver1.0専用")]
    public class VGroup : EntityUidBase
    {
        /// <summary>
        /// グループ名
        /// </summary>
        [DataMember]
        public string Name { get => _name; set => DoRecordServer.SetNewValue(new DoRecordValue<string>(value, _name, v => _name = v)); }
        private string _name;

        /// <summary>
        /// 階であればtrue(ファイル間引き用）
        /// </summary>
        public bool IsFloorGroup
        {
            get
            {
                // This is always false when no project is current. Otherwise it is true only while
                // the current project's floor container holds this group's Uid, so the result can
                // change as floors are added or removed.
                return Project.IsCurrent && Project.Current.FloorContainer.Items.Contains(Uid);
            }
        }

        public VGroup()
        {
            Initialize();
        }
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        private void Initialize()
        {
        }

        /// <summary>
        /// プロパティの変更後に更新するメソッド
        /// </summary>
        public void Update()
        {
        }
    }
}
