// Stand-in for the event data of GrapeCity.Windows.SpreadGrid.GcSpreadGrid (SPREAD for WPF).
using System;
using System.Windows;

namespace GrapeCity.Windows.SpreadGrid
{
    /// <summary>How a cell edit ended. Commit and Committed name the same end.</summary>
    public enum SpreadEditAction
    {
        Cancel,
        Commit,
        Committed = Commit,
    }

    public class EditElementShowingEventArgs : EventArgs
    {
        internal EditElementShowingEventArgs(CellPosition cellPosition, FrameworkElement editElement)
        {
            this.CellPosition = cellPosition;
            this.EditElement = editElement;
        }

        public CellPosition CellPosition { get; }
        public FrameworkElement EditElement { get; }
    }

    public class SpreadCellEditEndingEventArgs : EventArgs
    {
        internal SpreadCellEditEndingEventArgs(CellPosition cellPosition, SpreadEditAction editAction)
        {
            this.CellPosition = cellPosition;
            this.EditAction = editAction;
        }

        public CellPosition CellPosition { get; }
        public SpreadEditAction EditAction { get; }
        public bool Cancel { get; set; }
    }

    public class SpreadCellEditEndedEventArgs : EventArgs
    {
        internal SpreadCellEditEndedEventArgs(CellPosition cellPosition, SpreadEditAction editAction)
        {
            this.CellPosition = cellPosition;
            this.EditAction = editAction;
        }

        public CellPosition CellPosition { get; }
        public SpreadEditAction EditAction { get; }
    }

    public class SpreadCellEnterEventArgs : EventArgs
    {
        internal SpreadCellEnterEventArgs(CellPosition cellPosition)
        {
            this.CellPosition = cellPosition;
        }

        public CellPosition CellPosition { get; }
    }

    /// <summary>Raised before a paste into <see cref="CellRange"/>; a handler that sets Handled stops the paste.</summary>
    public class ClipboardPastingEventArgs : EventArgs
    {
        internal ClipboardPastingEventArgs(CellRange cellRange)
        {
            this.CellRange = cellRange;
        }

        public CellRange CellRange { get; }
        public bool Handled { get; set; }
    }

    public class ClipboardPastedEventArgs : EventArgs
    {
        internal ClipboardPastedEventArgs(CellRange cellRange)
        {
            this.CellRange = cellRange;
        }

        public CellRange CellRange { get; }
    }

    /// <summary>A drag of cells by the mouse; nothing is dragged here.</summary>
    public class DragEventArgs : EventArgs
    {
    }

    public class SpreadScrollChangedEventArgs : EventArgs
    {
    }

    public class ResizeEventArgs : EventArgs
    {
    }

    /// <summary>What lies under a point of the grid.</summary>
    public class HitTestInfo
    {
        internal HitTestInfo(SpreadArea area)
        {
            this.Area = area;
        }

        public SpreadArea Area { get; }
    }

    public class CellHitTestInfo : HitTestInfo
    {
        internal CellHitTestInfo(SpreadArea area, int rowIndex, int columnIndex)
            : base(area)
        {
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }
}
