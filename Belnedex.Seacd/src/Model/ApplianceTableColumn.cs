/*
 * Defines one customizable column of an appliance table: its output flag, name parts, horizontal
 * alignment and separate widths for A1 and A2 paper. Every setter hands the change to
 * DoRecordServer instead of writing the field, so edits are recorded as undoable steps.
 * FromRowInfo and UpdateDefault both assign through those setters. The inherited Uid identifies
 * the column: FromRowInfo reads it from the spec_uid cell, and SpecItemKey uses it to find the
 * matching spec item. GetWidth picks a width by paper size, and ToString joins the name parts for
 * display.
 */
using System;
using System.Runtime.Serialization;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 表の列を表すクラス
    /// </summary>
    [DataContract]
    public class ApplianceTableColumn : EntityUidBase
    {
        #region メンバー変数
        private bool isOutput;
        private String name;
        private String subName;
        private String unitName;
        private ModelConstants.HorizontalAlignments horizontalAlignment;
        private decimal widthA1;
        private decimal widthA2;
        #endregion

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ApplianceTableColumn()
        {
            // Initialize is empty for now. OnDeserializing calls it too, so any setup added there
            // runs both for new instances and for deserialized ones, whose constructors a data
            // contract serializer does not run.
            this.Initialize(new StreamingContext());
        }

        private void Initialize(StreamingContext context)
        {
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.Initialize(context);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }
        #region データメンバー
        /// <summary>
        /// 出力するかどうかを取得、設定します。
        /// </summary>
        [DataMember]
        public bool IsOutput
        {
            get { return isOutput; }
            set
            {
                // The field is not written here. The same lambda is given as both callbacks of the
                // DoRecordValue, together with the new and current values, so the field changes
                // only when DoRecordServer invokes it with the value being applied. Every other
                // setter in this class follows the same pattern.
                Action<bool> actionUndo = obj => { isOutput = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, isOutput, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// 名称を取得、設定します。
        /// </summary>
        [DataMember]
        public String Name
        {
            get { return name; }
            set
            {
                Action<string> actionUndo = obj => { name = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, name, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// サブ名称を取得、設定します。
        /// </summary>
        [DataMember]
        public String SubName
        {
            get { return subName; }
            set
            {
                Action<string> actionUndo = obj => { subName = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, subName, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// 単位名称を取得、設定します。
        /// </summary>
        [DataMember]
        public string UnitName
        {
            get { return unitName; }
            set
            {
                Action<string> actionUndo = obj => { unitName = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<string>(value, unitName, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// 水平方向の揃えを取得、設定します。
        /// </summary>
        [DataMember]
        public ModelConstants.HorizontalAlignments HorizontalAlignment
        {
            get { return horizontalAlignment; }
            set
            {
                Action<ModelConstants.HorizontalAlignments> actionUndo = obj => { horizontalAlignment = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.HorizontalAlignments>(value, horizontalAlignment, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// A１の幅を取得、設定します。
        /// </summary>
        [DataMember]
        public decimal WidthA1
        {
            get { return widthA1; }
            set
            {
                Action<decimal> actionUndo = obj => { widthA1 = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal>(value, widthA1, actionUndo, actionUndo));
            }
        }

        /// <summary>
        /// A２の幅を取得、設定します。
        /// </summary>
        [DataMember]
        public decimal WidthA2
        {
            get { return widthA2; }
            set
            {
                Action<decimal> actionUndo = obj => { widthA2 = obj; };
                DoRecordServer.SetNewValue(new DoRecordValue<decimal>(value, widthA2, actionUndo, actionUndo));
            }
        }
        /// <summary>
        /// 仕様項目キーを取得します。
        /// </summary>
        public ApplianceSpecItemKeys SpecItemKey
        {
            get
            {
                // Passes this column's Uid to TryItem on the current ApplianceSpecItemCollection,
                // so a column whose Uid came from spec_uid maps back to its spec item's Key.
                var item = ApplianceSpecItemCollection.Current.TryItem(Uid);
                return item.Key;
            }
        }
        #endregion
        #region メソッド

        /// <summary>
        /// 紙サイズから、指定した紙サイズの幅を取得する。
        /// </summary>
        /// <param name="paperSizeType">紙サイズの種類。</param>
        /// <returns></returns>
        public decimal GetWidth(ModelConstants.PaperSizeTypes paperSizeType)
        {
            // Only A1 selects WidthA1; every other paper size falls through to WidthA2.
            if (paperSizeType == ModelConstants.PaperSizeTypes.A1)
            {
                return WidthA1;
            }
            return WidthA2;
        }

        /// <summary>
        /// アップデートデータで表列を更新する。
        /// </summary>
        /// <param name="defaultItem">基準表列</param>
        public void UpdateDefault(ApplianceTableColumn defaultItem)
        {                      
            // Each assignment goes through the recording setters, so the update becomes undoable
            // steps. IsOutput is not copied, so the user's choice of which columns to output
            // survives the update.
            Name = defaultItem.Name;
            SubName = defaultItem.SubName;
            UnitName = defaultItem.UnitName;
            HorizontalAlignment = defaultItem.HorizontalAlignment;
            WidthA1 = defaultItem.WidthA1;
            WidthA2 = defaultItem.WidthA2;
        }

        public override string ToString()
        {     
            // Appends SubName and UnitName, each preceded by a space, only when not null, then
            // strips every "|". Example: Name "A|B", SubName null, UnitName "m" gives "A|B m" and
            // then "AB m". A null Name concatenates as empty, so the result then starts with a
            // space.
            string tOut   = this.Name;
            tOut += SubName != null ? " " + SubName : "";
            tOut += UnitName != null ? " " + UnitName : "";
            tOut = tOut.Replace("|", "");
            return tOut;
        }
        #endregion
        #region データコンテナから読み込み
        /// <summary>
        /// 列情報から読み込み。
        /// </summary>
        /// <param name="reader">行情報</param>
        /// <returns></returns>
        public static ApplianceTableColumn FromRowInfo(ExcelDBTools.RowInfo reader, object args)
        {
            // Values are set through the public properties, so loading a row also passes through
            // DoRecordServer like a user edit.
            ApplianceTableColumn item = new ApplianceTableColumn();
            // new Guid(string) throws when the spec_uid cell is not a GUID string, so such a row
            // stops the load of this column.
            item.Uid = new Guid(reader.ToStringValue("spec_uid"));
            item.IsOutput = reader.ToBoolValue("is_output");
            item.Name = reader.ToStringValue("name");
            item.SubName = reader.ToStringValue("sub_name");
            item.UnitName = reader.ToStringValue("unit_name");
            // ToEnumValue parses the horizontal_alignment cell. width_a1 and width_a2 fill the two
            // widths that GetWidth chooses between.
            item.HorizontalAlignment = reader.ToEnumValue<ModelConstants.HorizontalAlignments>("horizontal_alignment");
            item.WidthA1 = reader.ToDecimalValue("width_a1");
            item.WidthA2 = reader.ToDecimalValue("width_a2");
            return item;
        }
        #endregion
    }
}
