using System;
using System.Collections.Generic;

namespace Belnedex.Seacd.Logic
{
    /// <summary> コレクションのユーティリティクラス </summary>
    public static class CollectionUtilities
    {
        /// <summary> コレクションを解放する </summary>
        /// <param name="collection"> 解放するコレクション </param>
        public static void DisposeCollection<TItem>(IEnumerable<TItem> collection)
            where TItem : IDisposable
        {
            // Disposes in enumeration order; if one item throws, the items after it are not
            // disposed.
            foreach (var item in collection)
            {
                item.Dispose();
            }
        }
    }
}
