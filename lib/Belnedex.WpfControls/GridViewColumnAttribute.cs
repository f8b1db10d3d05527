using System;

namespace Belnedex.WpfControls
{
    /// <summary>
    /// Describes the grid column that shows a property: its header text and its width.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class GridViewColumnAttribute : Attribute
    {
        public GridViewColumnAttribute(string header, double width)
        {
            Header = header;
            Width = width;
        }

        public string Header { get; }

        public double Width { get; }
    }
}
