/*
 * Checks how PropertyPath builds slash-separated paths from a root and an enum id or a string,
 * splits a path at its first slash into root and child, and compares paths by exact,
 * case-sensitive text, including null conversion.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Foundation
{
    public class PropertyPathTests
    {
        private enum Id
        {
            PresetTime_s,
        }

        [Fact]
        public void CombinesIdsIntoOneSlashSeparatedPath()
        {
            Assert.Equal("Segment_0/PresetTime_s", PropertyPath.Create("Segment_0", Id.PresetTime_s).ToString());
            // A leading slash on the child is not doubled, so "/PresetTime_s" gives the same path
            // as the enum id.
            Assert.Equal(PropertyPath.Create("Segment_0", Id.PresetTime_s), PropertyPath.Create("Segment_0", "/PresetTime_s"));
            // An empty root yields only the child, with no leading slash.
            Assert.Equal("PresetTime_s", (string)PropertyPath.Create("", Id.PresetTime_s));
            Assert.Equal("a/b/c", (string)new PropertyPath("a", "b").Combine("c"));
        }

        [Fact]
        public void SplitsRootAndChild()
        {
            // The root is the text before the first slash and the child is everything after it, so
            // "1234/Value" stays in one piece.
            var path = new PropertyPath("PropertyInventory/1234/Value");
            Assert.Equal("PropertyInventory", path.RootPath);
            Assert.Equal("1234/Value", path.ChildPath);
            Assert.True(path.HasChild);
            // A path with no slash has an empty, not null, child.
            Assert.Equal(string.Empty, new PropertyPath("Name").ChildPath);
        }

        [Fact]
        public void ComparesByText()
        {
            PropertyPath path = "Input_1/Gain";
            Assert.True(path == new PropertyPath("Input_1/Gain"));
            Assert.False(path == new PropertyPath("input_1/gain"));
            Assert.True(path != null);
            // Converting a null string gives a null PropertyPath rather than a path with empty
            // text.
            Assert.Null((PropertyPath)(string)null);
        }
    }
}
