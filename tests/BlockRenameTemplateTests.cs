using AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock;
using Xunit;

namespace AlnoNor.Tests
{
    public class BlockRenameTemplateTests
    {
        static string Rename(string from, string to, string name)
        {
            Assert.True(BlockRenameTemplate.Create(from, to, false, out var template, out var error), error);
            if (!template.Match(name, false, out error, out var captured)) return null;
            Assert.True(template.GetNewName(captured, false, out var result, out error), error);
            return result;
        }

        [Fact]
        public void TokensCaptureAndReorderParts()
        {
            Assert.Equal("Gate12", Rename("Door<0>", "Gate<1>", "Door12"));
            Assert.Equal("42_abc", Rename("<*>_<0>", "<2>_<1>", "abc_42"));
            Assert.Equal("B-x", Rename("<Z> <z>", "<1>-<2>", "B x"));
        }

        [Fact]
        public void NamesThatDoNotFitAreNotMatched()
        {
            Assert.Null(Rename("Door<0>", "Gate<1>", "Door1a"));
            Assert.Null(Rename("Door<0>", "Gate<1>", "Window12"));
            Assert.True(BlockRenameTemplate.Create("A<0>", "B<1>", false, out var template, out _));
            Assert.False(template.Match("A<1>", false, out var error, out _));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BadPatternsAreRefused()
        {
            Assert.False(BlockRenameTemplate.Create("A<0>", "B<3>", false, out _, out var error));
            Assert.Contains("<2>", error);
            Assert.False(BlockRenameTemplate.Create("A<0", "B", false, out _, out _));
            Assert.False(BlockRenameTemplate.Create("A<q>", "B", false, out _, out error));
            Assert.Contains("q", error);
            Assert.False(BlockRenameTemplate.Create("", "B", false, out _, out _));
        }
    }
}
