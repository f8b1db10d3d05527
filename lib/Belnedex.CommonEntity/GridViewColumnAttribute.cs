using System;

namespace Belnedex.CommonEntity.GC
{
    /// <summary>
    /// 一覧表示の列: プロパティに付け、その列の見出しと幅を示す。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class GridViewColumnAttribute : Attribute
    {
        public GridViewColumnAttribute(string header, double width)
        {
            this.Header = header;
            this.Width = width;
        }

        /// <summary>列の見出し</summary>
        public string Header { get; private set; }

        /// <summary>列の幅</summary>
        public double Width { get; private set; }
    }
}
