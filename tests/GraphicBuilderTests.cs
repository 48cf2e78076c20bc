/*
 * Tests two behaviours: closing a freshly created builder writes no trace text mentioning
 * AppDomain, and an OperationAbortedException keeps its operation and message through a binary
 * serialize/deserialize round trip.
 */
namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Tests
{
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using Xunit;

    public class GraphicBuilderTests
    {
        [Fact]
        public void CloseBuilderOnANewConnectorDoesNotSetUpTheBuildersAppDomain()
        {
            IGraphicBuilder builder = GraphicBuilderFactory.CreateGraphicBuilder();
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            // Trace.Listeners is process-wide, so the finally block removes the listener even if
            // CloseBuilder throws, keeping it out of other tests.
            Trace.Listeners.Add(listener);
            try
            {
                builder.CloseBuilder();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Passes on empty trace output too.
            Assert.DoesNotContain("AppDomain", log.ToString());
        }

        [Fact]
        public void OperationAbortedExceptionKeepsItsOperationAcrossAppDomains()
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, new OperationAbortedException("Open", "refused"));
            // Rewind after writing, or Deserialize starts at the stream's end.
            stream.Position = 0;

            var copy = (OperationAbortedException)formatter.Deserialize(stream);

            Assert.Equal("Open", copy.Operation);
            Assert.Equal("refused", copy.Message);
        }
    }
}
