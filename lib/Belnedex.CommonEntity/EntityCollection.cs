using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Belnedex.CommonEntity
{
    /// <summary>
    /// エンティティの一覧 (変更を記録しない)。
    /// </summary>
    public class EntityCollection<T> : Collection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }
    }
}
