/*
 * Supplies a room's people figures from the owning Room instead of storing them: Density and Count
 * read Room.Ventilation on each access and are null while Room is unset. Room has no DataMember,
 * so after a project is restored it must be assigned again before these values appear. The
 * constructor and OnDeserializing both run the Initialize hook.
 */
using Belnedex.CommonEntity;
using Belnedex.DoRecord;
using System.Runtime.Serialization;
using Belnedex.Seacd.Logic;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 室での人の情報
    /// </summary>
    [DataContract]
    public class RoomHuman : RoomHumanBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoomHuman()
        {
            Initialize(new StreamingContext());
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

        #region メソッド

        /// <summary>
        /// プロパティ：所属室
        /// </summary>
        internal Room Room { private get; set; }

        /// <summary>
        /// プロパティ：単位集計密度
        /// </summary>
        public override decimal? Density
        {
            get
            {
                // A detached instance reports null rather than throwing; once Room is set,
                // Ventilation is read without a null check.
                if (this.Room == null)
                {
                    return null;
                }
                return this.Room.Ventilation.PeopleDensity;
            }
        }

        /// <summary>
        /// プロパティ：同時使用率を加味前の人数
        /// </summary>
        public override decimal? Count
        {
            get
            {
                if (this.Room == null)
                {
                    return null;
                }
                // Nothing is cached, so a change to the room's ventilation count shows here at
                // once.
                return this.Room.Ventilation.PeopleCount;
            }
        }

        /// <summary>
        /// 計算中情報を破棄する。
        /// </summary>
        public void ClearCache()
        {
        }

        #endregion
    }
}
