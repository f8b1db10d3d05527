using System;

namespace Belnedex.WpfControls
{
    /// <summary>
    /// 表の列として表示するプロパティの見出しと幅
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GridViewColumnAttribute : Attribute
    {
        public GridViewColumnAttribute(string header, double width)
        {
            Header = header;
            Width = width;
        }

        /// <summary>列の見出し</summary>
        public string Header { get; }

        /// <summary>列の幅</summary>
        public double Width { get; }
    }
}
