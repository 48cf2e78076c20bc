/*
 * Checks the guard's argument checks. Each test pairs a value with a name through
 * ArgumentGuard.Check, hands it to one Checks method, and asserts either the exception thrown,
 * with the argument's name or the given message, or that the argument comes back.
 */
namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Tests
{
    using System;
    using System.IO;
    using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin.Guard;
    using Xunit;

    public class ChecksTests
    {
        [Fact]
        public void NullAndEmptyAreRefusedUnderTheArgumentsName()
        {
            Assert.Equal("plugin", Assert.Throws<ArgumentNullException>(() => Checks.IsNotNull(ArgumentGuard.Check<object>(null, "plugin"))).ParamName);
            Assert.Throws<ArgumentNullException>(() => Checks.IsNotNullOrEmpty(ArgumentGuard.Check<string>(null, "graphicFile")));
            // Assert.Throws wants the exact type, so this also shows that an empty string gives a
            // plain ArgumentException, not the ArgumentNullException that null gives.
            var empty = Assert.Throws<ArgumentException>(() => Checks.IsNotNullOrEmpty(ArgumentGuard.Check(string.Empty, "graphicFile")));
            Assert.Equal("graphicFile", empty.ParamName);
        }

        /// <summary>
        /// The first value is an absolute http Uri, so it is refused for not being a file; the
        /// second is malformed text.
        /// </summary>
        [Theory]
        [InlineData("http://host/a.sva")]
        [InlineData("http://[")]
        public void IsValidFileUriRefusesWhatIsNoFile(string path)
        {
            Assert.Throws<ArgumentException>(() => Checks.IsValidFileUri(ArgumentGuard.Check(path, "graphicFile")));
        }

        /// <summary>
        /// "/tmp/a.sva" passes whether it parses as a relative path or as an absolute file Uri.
        /// </summary>
        [Theory]
        [InlineData("a.sva")]
        [InlineData("/tmp/a.sva")]
        public void IsValidFileUriPassesRelativeAndAbsoluteFilePaths(string path)
        {
            Assert.Equal(path, Checks.IsValidFileUri(ArgumentGuard.Check(path, "graphicFile")).Value);
        }

        [Fact]
        public void MeetThisConditionRefusesWithTheGivenMessage()
        {
            var argument = ArgumentGuard.Check("a.txt", "graphicFile");
            var refused = Assert.Throws<ArgumentException>(() => Checks.MeetThisCondition(argument, s => s.EndsWith(".sva"), "only .sva"));
            // StartsWith, because ArgumentException.Message adds the parameter name after the
            // given text.
            Assert.StartsWith("only .sva", refused.Message);
            // Assert.Same shows that a passing check returns the very same argument object, which
            // is what lets checks nest.
            Assert.Same(argument, Checks.MeetThisCondition(argument, s => s.EndsWith(".txt"), "only .txt"));
        }

        [Fact]
        public void IsGraphicNotReadOnlyRefusesOnlyAnExistingReadOnlyFile()
        {
            // A fresh Guid name gives a path with no file yet, so this first call covers the
            // missing-file case, which must pass.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sva");
            Checks.IsGraphicNotReadOnly(ArgumentGuard.Check(path, "outputFile"));
            File.WriteAllText(path, "graphic");
            try
            {
                Checks.IsGraphicNotReadOnly(ArgumentGuard.Check(path, "outputFile"));
                new FileInfo(path).IsReadOnly = true;
                Assert.Throws<ArgumentException>(() => Checks.IsGraphicNotReadOnly(ArgumentGuard.Check(path, "outputFile")));
            }
            finally
            {
                // The read-only flag is cleared first, because File.Delete throws on a read-only
                // file.
                new FileInfo(path).IsReadOnly = false;
                File.Delete(path);
            }
        }
    }
}
