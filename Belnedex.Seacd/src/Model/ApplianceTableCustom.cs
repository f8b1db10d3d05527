/*
 * Holds one named table customization: a column container for the appliance table, another for the
 * ventilation equipment table, and the format and order in which the ventilation table is output.
 * CompareContent treats two customizations as equivalent when their Uid, both enum settings and
 * the ordered Uids of their output columns match. RecreateColumns rebuilds a destination container
 * from a source container while keeping the destination's per-column output flags. Convart_2_0_281
 * uses it to rebuild user containers that still contain either of two specific column Uids, then
 * carries their output flags over to other columns.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Interop;
using Belnedex.CommonEntity;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 表のカスタマイズクラス
    /// </summary>
    [DataContract]
    public class ApplianceTableCustom : EntityUidBase
    {
        #region メンバー変数
        /// <summary>
        /// Uid reserved for the built-in default customization. IsDefault compares against it, and
        /// the container assigns it to its shared default instance.
        /// </summary>
        public static readonly Guid DefaultCustimUid = Guid.Empty;
        
        #endregion

        #region プロパティ
        /// <summary>
        /// 機器表列のカスタマイズコンテナを取得します。
        /// </summary>
        [DataMember]
        public ApplianceTableColumnContainer AcColumnContainer
        {
            // A new instance starts with an empty container; CompareContent and RecreateCustom
            // rely on both containers being present.
            get;
            private set;
        } = new ApplianceTableColumnContainer();

        /// <summary>
        /// 換気設備表列のカスタマイズコンテナを取得します。
        /// </summary>
        [DataMember]
        public ApplianceTableColumnContainer VColumnContainer
        {
            get;
            private set;
        } = new ApplianceTableColumnContainer();

        /// <summary>
        /// 換気設備表の出力形式を取得します。
        /// </summary>
        [DataMember]
        public ModelConstants.HEXOutputFormatTypes HEXOutputFormatType
        {
            get;
            set;
        }  = ModelConstants.HEXOutputFormatTypes.空調機器表に表示;

        /// <summary>
        /// 換気設備表の出力順序を取得、設定します。
        /// </summary>
        [DataMember]
        public ModelConstants.VFOutputOrderTypes VFOutputOrderType
        {
            get;
            set;
        }  = ModelConstants.VFOutputOrderTypes.室ごとに出力;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public ApplianceTableCustom()
        {
            // Same setup pattern as the column class: the constructor and OnDeserializing both
            // call Initialize.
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
        #endregion
        /// <summary>
        /// デフォルトカスタマイズかどうかを取得します。
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // True only for the customization whose Uid equals DefaultCustimUid, which
                // ApplianceTableCustomContainer gives its shared default.
                return Uid == DefaultCustimUid;
            }
        }

        #region データメンバー
        /// <summary>
        /// カスタマイズ名
        /// </summary>
        [DataMember]
        public String Name { get; set; }
        #endregion

        #region メソッド
        /// <summary>
        /// カスタマイズ名を返します。
        /// </summary>
        public override string ToString()
        {
            // Returns null when Name was never set.
            return Name;
        }

        /// <summary>
        /// データが同じかどうかを取得します。
        /// </summary>
        /// <param name="otherCustom">他方カスタマイズ。</param>
        /// <returns>一致した場合はTrue。</returns>
        public bool CompareContent(ApplianceTableCustom otherCustom)
        {
            // UID
            if (Uid != otherCustom.Uid)
            {
                // The Uid check comes first, so two customizations with identical settings but
                // different Uids are never equal.
                return false;
            }

            // 空調換気出力
            if (HEXOutputFormatType != otherCustom.HEXOutputFormatType)
            {
                return false;
            }

            // 換気設備出力順序
            if (VFOutputOrderType != otherCustom.VFOutputOrderType)
            {
                return false;
            }

            // 機器表カスタマイズ
            var acThisCol = AcColumnContainer.Items.Where(item => item.IsOutput).ToList();
            // Only columns with IsOutput set are compared, in container order, and only by Uid;
            // names, widths and alignment are ignored. Example: output columns [A, B] against [B,
            // A] have equal counts but differ at index 0, so the result is false. A non-output
            // column present on one side only does not matter.
            var acOtherCol = otherCustom.AcColumnContainer.Items.Where(item => item.IsOutput).ToList();
            // Counts are compared before indexing, so the loop below cannot run past the shorter
            // list.
            if (acThisCol.Count != acOtherCol.Count)
            {
                return false;
            }
            for (int i = 0; i < acThisCol.Count; i++)
            {
                if (acThisCol[i].Uid != acOtherCol[i].Uid)
                {
                    return false;
                }
            }

            
            // 換気設備カスタマイズ
            var vThisCol = VColumnContainer.Items.Where(item => item.IsOutput).ToList();
            // Ventilation columns get the same ordered, output-only Uid comparison as the
            // appliance columns.
            var vOtherCol = otherCustom.VColumnContainer.Items.Where(item => item.IsOutput).ToList();
            if (vThisCol.Count != vOtherCol.Count)
            {
                return false;
            }
            for (int i = 0; i < vThisCol.Count; i++)
            {
                if (vThisCol[i].Uid != vOtherCol[i].Uid)
                {
                    return false;
                }
            }

            // Reached only when the Uid, both enum settings and both output-column sequences all
            // match.
            return true;
        }

        /// <summary>
        /// 指定したカスタマイズからカスタマイズを作成する。
        /// </summary>
        /// <param name="sourceCustom">変更前カスタマイズ</param>
        /// <param name="destCustom">変更後カスタマイズ</param>
        public static void RecreateCustom(ApplianceTableCustom sourceCustom, ApplianceTableCustom destCustom)
        {
            // If either argument is null, nothing changes. Otherwise only the two column
            // containers are rebuilt; Name, Uid and the two output settings of destCustom stay as
            // they were.
            if (sourceCustom == null ||
                destCustom == null)
            {
                return;
            }

            // 機器表列
            RecreateColumns(sourceCustom.AcColumnContainer, destCustom.AcColumnContainer);

            // 換気列
            RecreateColumns(sourceCustom.VColumnContainer, destCustom.VColumnContainer);
        }
        /// <summary>
        /// 指定した列から列を作成する。
        /// </summary>
        /// <param name="sourceColumnContainer">変更前コンテナ</param>
        /// <param name="destColumnContainer">変更後コンテナ</param>
        public static void RecreateColumns(ApplianceTableColumnContainer sourceColumnContainer, ApplianceTableColumnContainer destColumnContainer)
        {
            // If either container is null, nothing changes.
            if (sourceColumnContainer == null ||
                destColumnContainer == null)
            {
                return;
            }

            // DeepClone
            var newCloumnContainer = sourceColumnContainer.DeepClone<ApplianceTableColumnContainer>();

            // データのみコピー
            foreach (var item in newCloumnContainer.Items)
            {
                // The items edited here and moved into the destination come from the DeepClone
                // result, not from sourceColumnContainer's own list.
                var destCol = destColumnContainer.Items.TryItem(item.Uid);
                // A column found in the destination by Uid takes the destination's IsOutput; a
                // column that exists only in the source keeps the source's flag. Example: source
                // [A, B(on), C] and destination [B(off), D(on)] yield [A, B(off), C]. D is dropped
                // because only the cloned source items are added back.
                if(destCol != null)
                {
                    item.IsOutput = destCol.IsOutput;
                }
            }

            // クリアして追加(FromRowInfo後の正しい順序で追加される)
            destColumnContainer.Items.Clear();
            // From here the destination's membership and order are the source's. Its own columns
            // survive only through the copied IsOutput flags.
            destColumnContainer.Items.AddRange(newCloumnContainer.Items);
        }

        /// <summary>
        /// カスタマイズを2.0.281以前から2.0.282に変換する。
        /// 崩壊したデータを復元する。
        /// </summary>
        /// <param name="defautCustom">デフォルトカスタマイズ</param>
        /// <param name="userCustom">ユーザーカスタマイズ</param>
        public static void Convart_2_0_281(ApplianceTableCustom defautCustom, ApplianceTableCustom userCustom)
        {
            // If either argument is null, nothing changes.
            if (defautCustom == null ||
                userCustom == null)
            {
                return;
            }

            #region 出力継承
            // Six fixed column Uids. The first two decide whether a container is rebuilt; the
            // other four identify the columns that receive those two columns' output flags
            // afterwards.
            Guid havestGuid = new Guid("667F02F9-F359-4AE7-AE3A-B65BDF8658D1");
            Guid seasonGuid = new Guid("9BD785CF-635A-480D-BCCC-8BC7C2E89C8E");
            Guid powerGuid = new Guid("03C9663D-11D0-4D83-A146-225572C4B0E9");
            Guid tmpGuid = new Guid("4D56C38F-8E63-48A8-82C3-C703CF66824C");
            Guid exTmpGuid = new Guid("0457C118-3ECD-434C-A478-E724F64F5574");
            Guid exHumGuid = new Guid("8DEDB156-2F03-487D-A999-0C4D0CAD7809");

            // These lookups run before RecreateColumns, so the references keep the pre-rebuild
            // column objects and their IsOutput values after the container's items are replaced.
            var acHarvestColumn = userCustom.AcColumnContainer.Items.TryItem(havestGuid);
            var acSeasonColumn = userCustom.AcColumnContainer.Items.TryItem(seasonGuid);

            // 旧データがあるなら
            if (acHarvestColumn != null || acSeasonColumn != null)
            {
                // デフォルトからリクリエート
                RecreateColumns(defautCustom.AcColumnContainer, userCustom.AcColumnContainer);

                // 有効状態を継承
                if (acHarvestColumn != null)
                {
                    // After the rebuild, the column keyed by powerGuid takes acHarvestColumn's
                    // output flag. If the rebuilt container lacks that column, no flag is carried
                    // over.
                    var powerColumn = userCustom.AcColumnContainer.Items.TryItem(powerGuid);
                    if(powerColumn != null)
                    {
                        powerColumn.IsOutput = acHarvestColumn.IsOutput;
                    }
                }
                if (acSeasonColumn != null)
                {
                    // The column looked up here is keyed by tmpGuid, and it receives
                    // acSeasonColumn's output flag.
                    var exHumColumn = userCustom.AcColumnContainer.Items.TryItem(tmpGuid);
                    if (exHumColumn != null)
                    {
                        exHumColumn.IsOutput = acSeasonColumn.IsOutput;
                    }
                }
            }

            // The ventilation container is checked and rebuilt independently of the appliance one,
            // so either, both or neither may be rebuilt.
            var vHarvestColumn = userCustom.VColumnContainer.Items.TryItem(havestGuid);
            var vSeasonColumn = userCustom.VColumnContainer.Items.TryItem(seasonGuid);
            // 旧データがあるなら
            if (vHarvestColumn != null || vSeasonColumn != null)
            {
                // デフォルトからリクリエート
                RecreateColumns(defautCustom.VColumnContainer, userCustom.VColumnContainer);

                // 有効状態を継承
                if (vHarvestColumn != null)
                {
                    // In the ventilation container, vHarvestColumn's flag goes to the exTmpGuid
                    // column and vSeasonColumn's flag goes to the exHumGuid column.
                    var exTmpColumn = userCustom.VColumnContainer.Items.TryItem(exTmpGuid);
                    if (exTmpColumn != null)
                    {
                        exTmpColumn.IsOutput = vHarvestColumn.IsOutput;
                    }
                }
                if (vSeasonColumn != null)
                {
                    var exHumColumn = userCustom.VColumnContainer.Items.TryItem(exHumGuid);
                    if (exHumColumn != null)
                    {
                        exHumColumn.IsOutput = vSeasonColumn.IsOutput;
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
