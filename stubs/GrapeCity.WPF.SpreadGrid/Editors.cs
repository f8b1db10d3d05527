// Stand-in for GrapeCity.Windows.SpreadGrid.Editors (SPREAD for WPF): the number formats of number cells and the combo box editor.
using System.Windows.Controls;

namespace GrapeCity.Windows.SpreadGrid.Editors
{
    /// <summary>The pattern a number is typed in, e.g. "###0.0,,,-,".</summary>
    public class NumberFieldSet
    {
        public NumberFieldSet(string pattern)
        {
            this.Pattern = pattern;
        }

        public string Pattern { get; }
    }

    /// <summary>The pattern a number is shown in, e.g. "#,##0.0,,,-,".</summary>
    public class NumberDisplayFieldSet
    {
        public NumberDisplayFieldSet(string pattern)
        {
            this.Pattern = pattern;
        }

        public string Pattern { get; }
    }

    /// <summary>The editor of a combo box cell.</summary>
    public class ComboBoxEditElement : ComboBox
    {
    }
}
