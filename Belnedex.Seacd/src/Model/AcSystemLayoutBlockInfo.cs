/*
 * Holds the serializable layout state for one system's AC sheet: which system, paper size, current
 * page, the block position in x and y, the block counts, and a moving flag. Each stored value has
 * a backing field that is written only by a lambda passed to DoRecordServer.SetNewValue, so every
 * property change goes through that server. The non-serialized WorkPage is the one property kept
 * as an ordinary auto-property.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using Belnedex.DrawingObjects;
using System;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// AC表設定情報ブロック
    /// </summary>
    [DataContract]
    public class AcSystemLayoutBlockInfo : EntityBase
    {// まとめ用変数
        /// <summary>
        /// Backing fields for the DataMember properties below; the setters never assign them
        /// directly.
        /// </summary>
        private Guid systemUid;
        private ModelConstants.PaperSizeTypes paperSizeType;
        private int pageIndex;
        private int blockXIndex;
        private int blockYIndex;
        private int blockXCount;
        private int blockYCount;
        private bool isMoving;
        #region コンストラクター

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        public AcSystemLayoutBlockInfo()
        {
            // The constructor and OnDeserializing share Initialize, so a new object and one being
            // deserialized start from the same state. Initialize currently sets nothing, so every
            // field keeps its type's default.
            this.Initialize(default(StreamingContext));
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ中に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before stored members are applied, so any defaults added to Initialize can
            // still be overwritten by the serialized values.
            this.Initialize(context);
        }

        /// <summary>
        /// XmlSerializerでのデシリアライズ後に実行。
        /// </summary>
        /// <param name="context">StreamingContextが渡されます。</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// 系統UIDを取得または設定します。
        /// </summary>
        [DataMember]
        public Guid SystemUid
        {
            get { return this.systemUid; }
            set
            {
                Action<Guid> setter = v => this.systemUid = v;
                // Passes the new value, the current value, and the same assigning lambda twice to
                // DoRecordServer. Whether and when systemUid changes is up to that call, not this
                // setter.
                DoRecordServer.SetNewValue(new DoRecordValue<Guid>(value, this.systemUid, setter, setter));
            }
        }

        /// <summary>
        /// 用紙サイズタイプを取得または設定します。
        /// </summary>
        [DataMember]
        public ModelConstants.PaperSizeTypes PaperSizeType
        {
            get { return this.paperSizeType; }
            set
            {
                Action<ModelConstants.PaperSizeTypes> setter = v => this.paperSizeType = v;
                DoRecordServer.SetNewValue(new DoRecordValue<ModelConstants.PaperSizeTypes>(value, this.paperSizeType, setter, setter));
            }
        }

        /// <summary>
        /// 現在作業中のページのインデックスを取得または設定します。
        /// </summary>
        [DataMember]
        public int PageIndex
        {
            get { return this.pageIndex; }
            set
            {
                Action<int> setter = v => this.pageIndex = v;
                // Stored as given; nothing here checks the page against any page count.
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.pageIndex, setter, setter));
            }
        }

        /// <summary>
        /// x方向のブロックのインデックスを取得または設定します。
        /// </summary>
        [DataMember]
        public int BlockXIndex
        {
            get { return this.blockXIndex; }
            set
            {
                Action<int> setter = v => this.blockXIndex = v;
                // An index is not checked against BlockXCount, so a value outside 0 to count-1 is
                // kept unchanged.
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.blockXIndex, setter, setter));
            }
        }

        /// <summary>
        /// y方向のブロックのインデックスを取得または設定します。
        /// </summary>
        [DataMember]
        public int BlockYIndex
        {
            get { return this.blockYIndex; }
            set
            {
                Action<int> setter = v => this.blockYIndex = v;
                // Like BlockXIndex, it is not checked against BlockYCount.
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.blockYIndex, setter, setter));
            }
        }

        /// <summary>
        /// x方向のブロックの数を取得または設定します。
        /// </summary>
        [DataMember]
        public int BlockXCount
        {
            get { return this.blockXCount; }
            set
            {
                Action<int> setter = v => this.blockXCount = v;
                // A count of zero or less is accepted; nothing here validates it.
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.blockXCount, setter, setter));
            }
        }

        /// <summary>
        /// y方向のブロックの数を取得または設定します。
        /// </summary>
        [DataMember]
        public int BlockYCount
        {
            get { return this.blockYCount; }
            set
            {
                Action<int> setter = v => this.blockYCount = v;
                DoRecordServer.SetNewValue(new DoRecordValue<int>(value, this.blockYCount, setter, setter));
            }
        }

        /// <summary>
        /// 移動中であるかを取得または設定します。
        /// </summary>
        [DataMember]
        public bool IsMoving
        {
            get { return this.isMoving; }
            set
            {
                Action<bool> setter = v => this.isMoving = v;
                // Goes through DoRecordServer like the layout values, even though it is a state
                // flag.
                DoRecordServer.SetNewValue(new DoRecordValue<bool>(value, this.isMoving, setter, setter));
            }
        }
        /// <summary>
        /// 編集対象ページを取得または設定します。
        /// </summary>
        public SdoPage WorkPage
        {
            // Has no DataMember attribute, so data-contract serialization leaves it out, and it
            // bypasses DoRecordServer, unlike every other property here.
            get; set;
        }

        #endregion
    }
}
