namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector
{
    /// <summary>
    /// This class is factory for the graphic builder connector.
    /// HIS works on this interface rather than graphic builder class.
    /// </summary>
    public class GraphicBuilderFactory
    {
        /// <summary>
        /// Create instance of graphic builder
        /// </summary>
        /// <returns>Instance of graphic builder</returns>
        public static IGraphicBuilder CreateGraphicBuilder()
        {
            // Each call returns a separate instance with its own lazily created AppDomain.
            return new GraphicBuilder();
        }
    }
}
