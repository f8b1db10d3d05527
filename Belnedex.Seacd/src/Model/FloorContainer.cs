/*
 * Holds the project's floors as a serializable entity container, and lets callers drop the
 * calculation cache of every floor in one call.
 */
using System.Runtime.Serialization;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{
    /// <summary>
    /// 階の一覧
    /// </summary>
    [DataContract]
    public class FloorContainer : CommonEntity.EntityContainer<DoRecordUidList<Floor>, Floor>
    {
        /// <summary>
        /// 計算用のキャッシュを消します。
        /// </summary>
        public void ClearCache()
        {
            foreach (Floor item in this.Items)
            {
                item.ClearCache();
            }
        }
    }
}
