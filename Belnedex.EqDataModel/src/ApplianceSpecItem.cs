/*
 * Describes one appliance spec item: its enum key, the Uid under which ApplianceSpec stores its
 * value, and its display name, group, unit, value type and allowed input texts. Each property
 * setter goes through DoRecordServer.SetNewValue with an action that can restore the old value.
 * InputTextList is InputTexts split by TextDelimiter and cached in a field. The InputTexts and
 * TextDelimiter setters clear that cache when SetNewValue returns true, so the next read splits
 * again. FromRowInfo builds an item from one spreadsheet row.
 */
using Belnedex.DoRecord;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.EqDataModel
{
    [DataContract]
    public class ApplianceSpecItem : EntityKeyBase<ApplianceSpecItemKeys>
    {
        /// <summary>
        /// Used when TextDelimiter is given null or empty text, and as the starting delimiter
        /// before any setter runs.
        /// </summary>
        private const string defaultTextDelimiter = "|";

        /// <summary>
        /// Guid.Empty until set; ApplianceSpec uses this value as the key of its value dictionary.
        /// </summary>
        private Guid uid = Guid.Empty;
        private string groupName;
        private string name;
        private string unitName;
        private string valueType;
        private string inputTexts;
        /// <summary>
        /// Cache of the split InputTexts; null means it is rebuilt on the next InputTextList read.
        /// </summary>
        private List<string> inputTextList;
        private string textDelimiter;
        private bool isReadOnly;
     

        /// <summary>
        /// UID
        /// </summary>
        [DataMember]
        public Guid Uid
        {
            get
            {
                return uid;
            }
            set
            {
                Action<Guid> undoAction = (obj) => { uid = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, uid, undoAction, undoAction));
            }
        }

        /// <summary>
        /// グループ名
        /// </summary>
        [DataMember]
        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                Action<string> undoAction = (obj) => { groupName = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, groupName, undoAction, undoAction));
            }
        }

        /// <summary>
        /// 名前
        /// </summary>
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                Action<string> undoAction = (obj) => { name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, name, undoAction, undoAction));
            }
        }

        /// <summary>
        /// 単位名
        /// </summary>
        [DataMember]
        public string UnitName
        {
            get
            {
                return unitName;
            }
            set
            {
                Action<string> undoAction = (obj) => { unitName = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, unitName, undoAction, undoAction));
            }
        }


        /// <summary>
        /// 値タイプ
        /// </summary>
        [DataMember]
        public string ValueType
        {
            get
            {
                return valueType;
            }
            set
            {
                Action<string> undoAction = (obj) => { valueType = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, valueType, undoAction, undoAction));
            }
        }

        /// <summary>
        /// 入力値リスト
        /// </summary>
        [DataMember]
        public string InputTexts
        {
            get
            {
                return inputTexts;
            }
            set
            {
                Action<string> undoAction = (obj) => { inputTexts = obj; };
                // The cached list is cleared only when SetNewValue returns true.
                if (DoRecordServer.SetNewValue(new DoRecordValue<string>(value, inputTexts, undoAction, undoAction)))
                {
                    inputTextList = null;
                }
            }
        }

        /// <summary>
        /// 入力値リスト
        /// </summary>
        public IReadOnlyList<string> InputTextList
        {
            get
            {
                // Example: InputTexts "A|B|" with delimiter "|" gives ["A","B",""], since empty
                // entries are kept. Blank InputTexts builds nothing, and the cached field is
                // returned as it stands.
                if (!string.IsNullOrWhiteSpace(InputTexts) && inputTextList == null)
                {
                    inputTextList = new List<string>(InputTexts.Split(new string[] { TextDelimiter }, StringSplitOptions.None));  // 区切り文字の数+1の配列長で切り取る
                }
                return inputTextList;
            }
        }

        /// <summary>
        /// テキストデリミタ
        /// </summary>
        [DataMember]
        public string TextDelimiter
        {
            get
            {
                return textDelimiter;
            }
            set
            {
                // Null or empty text is replaced by "|" before recording, so this setter never
                // stores an empty delimiter; a whitespace delimiter such as " " is kept.
                string val = value;
                if (value == null || value.Length == 0 )
                {
                    val = defaultTextDelimiter;
                }
                Action<string> undoAction = (obj) => { textDelimiter = obj; };
                if (DoRecordServer.SetNewValue(new DoRecordValue<string>(val, textDelimiter, undoAction, undoAction)))
                {
                    // A new delimiter changes how InputTexts splits, so the cached list is cleared
                    // for the next InputTextList read.
                    this.inputTextList = null;
                }
            }
        }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        [DataMember]
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                Action<bool> undoAction = (obj) => { isReadOnly = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isReadOnly, undoAction, undoAction));
            }
        }

        private void Initialize(StreamingContext context)
        {
            // Assigned directly rather than through DoRecordServer, so building or deserializing
            // an item records no change for the default.
            this.textDelimiter = ApplianceSpecItem.defaultTextDelimiter;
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

        public ApplianceSpecItem()
        {
            Initialize(default);
        }


        #region FromRowInfo

        internal static ApplianceSpecItem FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // The uid cell must hold Guid text, or the Guid constructor throws. An empty
            // text_delimiter cell becomes "|" through the setter.
            ApplianceSpecItem entity = new ApplianceSpecItem();
            entity.Key = ExcelDBTools.ToEnumValue<ApplianceSpecItemKeys>( reader, "key");
            entity.Uid = new Guid(ExcelDBTools.ToStringValue( reader, "uid"));
            entity.Name = ExcelDBTools.ToStringValue(reader, "name");
            entity.GroupName = ExcelDBTools.ToStringValue(reader, "group_name");
            entity.UnitName = ExcelDBTools.ToStringValue(reader, "unit_name");
            entity.ValueType = ExcelDBTools.ToStringValue(reader, "value_type");
            entity.InputTexts = ExcelDBTools.ToStringValue(reader, "input_texts");
            entity.TextDelimiter = ExcelDBTools.ToStringValue(reader, "text_delimiter");
            entity.IsReadOnly = ExcelDBTools.ToBoolValue(reader, "is_read_only");
            return entity;
        }


        #endregion
    }

}
