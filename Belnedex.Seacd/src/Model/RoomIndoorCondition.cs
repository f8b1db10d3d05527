/*
 * Adds three things to RoomIndoorConditionBase: a back-reference to the owning Room, which has no
 * DataMember and is not read in this class, an empty ClearCache, and the Initialize hook.
 */
using Belnedex.CommonEntity;
using System.Runtime.Serialization;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室の室内風量・外気量の情報
    /// </summary>
    [DataContract]
    public class RoomIndoorCondition : RoomIndoorConditionBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoomIndoorCondition()
        {
            // Initialize is shared with OnDeserializing because data-contract deserialization
            // skips constructors; steps added there run for new and restored objects alike.
            Initialize(new StreamingContext());
        }

        #endregion

        #region メソッド

        /// <summary>
        /// プロパティ：所属室
        /// </summary>
        internal Room Room { private get; set; }

        /// <summary>
        /// 計算中情報を破棄する。
        /// </summary>
        public void ClearCache()
        {
        }

        #endregion

        #region デシリアライズによるプロジェクト復元処理

        /// <summary>
        /// 従前Versionとの互換性を維持する際は、必要に応じて本メソッドに処理を追加する。
        /// </summary>
        /// <param name="context"></param>
        private void Initialize(StreamingContext context)
        {
        }

        /// <summary>
        /// プロジェクト復元処理の開始時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing()]
        private void OnDeserializing(StreamingContext context)
        {
            // This runs before member values are read from the stream, so anything set in
            // Initialize can be overwritten by saved data.
            Initialize(context);
        }

        /// <summary>
        /// プロジェクト復元の終了時に実施する設定。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
        }

        #endregion
    }
}
