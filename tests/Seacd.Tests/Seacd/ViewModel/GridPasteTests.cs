using Belnedex.Seacd.ViewModel;
using Xunit;

namespace Seacd.Tests.Seacd.ViewModel
{
    /// <summary>
    /// Pasting text into an edit grid: AbstractGrid.SetItemValue casts the pasted text to the
    /// column's property type with GridValueTools.CastValue, and writes the cell only when
    /// GridValueTools.ValueEquals finds the value changed.
    /// </summary>
    public class GridPasteTests
    {
        private enum Kind { A, B }

        [Fact]
        public void Pasted_text_is_cast_to_the_column_type_and_unreadable_text_becomes_null()
        {
            Assert.Equal(1234.5m, GridValueTools.CastValue("1,234.5", typeof(decimal?)));
            Assert.Null(GridValueTools.CastValue("abc", typeof(decimal)));
            Assert.Equal(true, GridValueTools.CastValue("True", typeof(bool?)));
            Assert.Null(GridValueTools.CastValue("yes", typeof(bool)));
            Assert.Equal(Kind.B, GridValueTools.CastValue("B", typeof(Kind)));
            Assert.Null(GridValueTools.CastValue("C", typeof(Kind)));
            Assert.Equal(12, GridValueTools.CastValue("12", typeof(int)));
            Assert.Null(GridValueTools.CastValue(null, typeof(string)));
        }

        [Fact]
        public void Empty_forms_are_equal_so_pasting_empty_over_empty_is_no_change()
        {
            Assert.True(GridValueTools.ValueEquals(null, ""));
            Assert.False(GridValueTools.ValueEquals(null, "x"));
            Assert.True(GridValueTools.ValueEquals(1.5m, 1.5m));
            // Boxed values of different types never compare equal.
            Assert.False(GridValueTools.ValueEquals(1, 1m));
        }
    }
}
