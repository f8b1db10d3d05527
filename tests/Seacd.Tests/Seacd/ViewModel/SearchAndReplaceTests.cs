/*
 * Tests the appliance-name search and replace of an internal view model by calling its public
 * static methods through reflection. Each test builds an ApplianceInfo whose spec holds only a
 * name, then checks the boolean results, the rewritten name and the counts.
 */
using System;
using System.Reflection;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;
using Xunit;

namespace Seacd.Tests.Seacd.ViewModel
{
    /// <summary>
    /// Search and replace of appliance names: the grids' Replace/ReplaceAll (e.g. the AC selection
    /// grid) call SearchAndReplaceViewModel.ReplaceModelName on each row's ApplianceInfo, and the
    /// count message comes from GetReplacementCount. The view model is internal, so it is reached
    /// by name.
    /// </summary>
    public class SearchAndReplaceTests
    {
        /// <summary>
        /// The true argument makes a wrong type name throw instead of leaving Vm null.
        /// </summary>
        private static readonly Type Vm = typeof(Belnedex.Seacd.ViewModel.ViewModelBase).Assembly
            .GetType("Belnedex.Seacd.ViewModel.SearchAndReplaceViewModel", true);

        /// <summary>
        /// Invokes a public static method by name with a null target; the result comes back boxed,
        /// so callers cast it or compare it as object.
        /// </summary>
        private static object Call(string name, params object[] args)
        {
            return Vm.GetMethod(name, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        private static ApplianceInfo Appliance(string name)
        {
            // Loaded before the spec is built, so the spec item data is in place when the name is
            // set.
            ApplianceSpecItemCollection.LoadDataCurrent();
            var info = new ApplianceInfo { Spec = new ApplianceSpec() };
            info.Spec.SetValue(ApplianceSpecItemKeys.Name, name);
            return info;
        }

        [Fact]
        public void Replace_rewrites_every_occurrence_in_a_matching_name_and_leaves_the_others()
        {
            var info = Appliance("FAN-A1/A1");
            Assert.True((bool)Call("SearchModelName", info, "A1", false));
            // With the third argument true the whole name must equal the search text, so
            // "FAN-A1/A1" does not match.
            Assert.False((bool)Call("SearchModelName", info, "A1", true));

            Assert.True((bool)Call("ReplaceModelName", info, "A1", "B2", false));
            Assert.Equal("FAN-B2/B2", info.Spec.GetStringValue(ApplianceSpecItemKeys.Name));

            // No A1 is left after the first replacement, so this returns false and the name stays
            // as it was.
            Assert.False((bool)Call("ReplaceModelName", info, "A1", "C3", false));
            Assert.Equal("FAN-B2/B2", info.Spec.GetStringValue(ApplianceSpecItemKeys.Name));
            Assert.False((bool)Call("SearchModelName", null, "B2", false));
        }

        [Fact]
        public void Count_is_whole_names_for_a_perfect_match_and_occurrences_otherwise()
        {
            var names = new[] { "A1", "A1-A1", "B" };
            // With a perfect match only a name equal to "A1" counts. Otherwise occurrences add up:
            // 1 in "A1", 2 in "A1-A1" and 0 in "B", making 3.
            Assert.Equal(1, Call("GetReplacementCount", names, "A1", true));
            Assert.Equal(3, Call("GetReplacementCount", names, "A1", false));
        }
    }
}
