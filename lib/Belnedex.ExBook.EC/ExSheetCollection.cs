/*
 * Gives index, name, copy and remove access to the visible sheets of an ExBook by passing each
 * call to the book. Positions therefore come from the book's list, which is rebuilt whenever its
 * count is off.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belnedex.ExBook.EC
{
    /// <summary>
    /// ブックのシートの並び。
    /// </summary>
    public class ExSheetCollection : IEnumerable<ExSheet>
    {
        private readonly ExBook book;

        internal ExSheetCollection(ExBook book)
        {
            this.book = book;
        }

        public ExSheet this[int index]
        {
            get { return this.book.SheetList[index]; }
        }

        /// <summary>名前のシート（無ければ KeyNotFoundException）</summary>
        public ExSheet this[string name]
        {
            get
            {
                // Text reads each sheet's name from the book and refreshes its cached name; the
                // first exact match is returned.
                var sheet = this.book.SheetList.FirstOrDefault(item => item.Text == name);
                if (sheet == null)
                {
                    throw new KeyNotFoundException("シート「" + name + "」がありません。");
                }
                return sheet;
            }
        }

        /// <summary>source を複写して最後に置きます。</summary>
        public ExSheet Copy(ExSheet source, string name)
        {
            return this.book.CopySheet(source, name, null);
        }

        /// <summary>source を複写して before の前に置きます。</summary>
        public ExSheet Copy(ExSheet source, string name, ExSheet before)
        {
            return this.book.CopySheet(source, name, before);
        }

        public void Remove(ExSheet sheet)
        {
            this.book.RemoveSheet(sheet);
        }

        public IEnumerator<ExSheet> GetEnumerator()
        {
            // The list is copied, so removing or copying sheets while enumerating does not disturb
            // the loop.
            return this.book.SheetList.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
