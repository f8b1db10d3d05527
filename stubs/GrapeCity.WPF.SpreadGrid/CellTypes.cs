// Stand-in for the cell types of GrapeCity.Windows.SpreadGrid (SPREAD for WPF): the settings a cell's editor would use, kept as given.
using System.Collections;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Windows.SpreadGrid.Editors;

namespace GrapeCity.Windows.SpreadGrid
{
    public enum CellButtonVisibility
    {
        NotShown,
        ShowForCurrentCell,
        Visible,
    }

    public abstract class CellType
    {
        /// <summary>Takes in settings changed after the type was given to cells; the settings are read where they are used, so nothing is left to do.</summary>
        public void UpdateProperties()
        {
        }
    }

    public class TextCellType : CellType
    {
    }

    public class ButtonCellType : CellType
    {
        public ICommand Command { get; set; }
    }

    public class CheckBoxCellType : CellType
    {
        public bool IsThreeState { get; set; }
    }

    public class ImageCellType : CellType
    {
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    /// <summary>What a combo box cell keeps as its value: the item's text or the item itself.</summary>
    public enum ComboBoxValueType
    {
        Value,
        ItemData,
    }

    public class ComboBoxCellType : CellType
    {
        public IEnumerable ItemsSource { get; set; }
        public ComboBoxValueType ValueType { get; set; } = ComboBoxValueType.Value;
        public string ContentPath { get; set; }
        public bool IsEditable { get; set; }
        public bool IsReadOnly { get; set; }
        public double DropDownWidth { get; set; } = double.NaN;
        public int MaxDropDownItems { get; set; } = 8;
    }

    public class NumberCellType : CellType
    {
        public NumberFieldSet FieldSet { get; set; }
        public NumberDisplayFieldSet DisplayFieldSet { get; set; }
        public decimal MinValue { get; set; } = decimal.MinValue;
        public decimal MaxValue { get; set; } = decimal.MaxValue;
        public bool AllowSpin { get; set; } = true;
        public bool AllowDropDownOpen { get; set; } = true;
        public CellButtonVisibility SpinButtonVisibility { get; set; } = CellButtonVisibility.NotShown;
    }
}
