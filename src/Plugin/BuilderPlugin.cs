namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin
{
    using System;

    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer;

    /// <summary>
    /// An extension that the builder executes on the graphic document of its focused designer.
    /// It is passed into the builder's AppDomain, so an implementation must be serializable too.
    /// </summary>
    /// <typeparam name="T">Type of the plugin's output</typeparam>
    [Serializable]
    public abstract class BuilderPlugin<T>
    {
        /// <summary>
        /// Executes the plugin.
        /// </summary>
        /// <param name="document">Graphic document of the focused designer</param>
        /// <returns>The plugin's output; a string output is also written to the Message Window</returns>
        public abstract T Execute(GraphicDocument document);
    }
}
