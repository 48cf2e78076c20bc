namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector
{
    using System;

    using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin;

    /// <summary>
    /// The graphic builder connector, as HIS sees it.
    /// Instances are created by <see cref="GraphicBuilderFactory"/>.
    /// </summary>
    public interface IGraphicBuilder
    {
        /// <summary>
        /// Sets the project
        /// </summary>
        /// <param name="projectName">Project name</param>
        void SetProject(string projectName);

        /// <summary>
        /// Sets the station
        /// </summary>
        /// <param name="stationName">Station name</param>
        void SetStation(string stationName);

        /// <summary>
        /// Sets the user
        /// </summary>
        /// <param name="username">User name</param>
        void SetUser(string username);

        /// <summary>
        /// Sets whether the project is the current project
        /// </summary>
        /// <param name="isCurrentProject">True if the project is the current project</param>
        void SetIsCurrentProject(bool isCurrentProject);

        /// <summary>
        /// Open graphic file.
        /// </summary>
        /// <param name="graphicFile">Graphic file name</param>
        void OpenGraphicFile(string graphicFile);

        /// <summary>
        /// Open graphic file, read-only if asked.
        /// </summary>
        /// <param name="graphicFile">Graphic file name</param>
        /// <param name="openReadOnly">True to open the file read-only</param>
        void OpenGraphicFile(string graphicFile, bool openReadOnly);

        /// <summary>
        /// Saves opened graphic file.
        /// </summary>
        void SaveGraphicFile();

        /// <summary>
        /// save current graphic file to another file.
        /// </summary>
        /// <param name="outputFile">Output file name</param>
        void SaveGraphicFileAs(string outputFile);

        /// <summary>
        /// Close graphic file.
        /// </summary>
        void CloseGraphicFile();

        /// <summary>
        /// Imports the given file into the builder
        /// </summary>
        /// <param name="importFileName">Name of the import file (with full path)</param>
        void Import(string importFileName);

        /// <summary>
        /// Exports from the builder to the given file
        /// </summary>
        /// <param name="exportFileName">export file name</param>
        void Export(string exportFileName);

        /// <summary>
        /// Executes the plugin in the builder.
        /// </summary>
        /// <typeparam name="T">Transfer value type</typeparam>
        /// <param name="plugin">Plugin executed</param>
        /// <returns>value returned from plugin executed</returns>
        T ExecutePlugin<T>(BuilderPlugin<T> plugin);

        /// <summary>
        /// Does the callback with callback delegate args in the builder's AppDomain
        /// </summary>
        /// <param name="callBackDelegate">Call back delegate</param>
        void DoCallBack(CrossAppDomainDelegate callBackDelegate);

        /// <summary>
        /// Get window message text from the builder
        /// </summary>
        /// <returns>Window message text</returns>
        string GetWindowMessageText();

        /// <summary>
        /// Shows the builder
        /// </summary>
        void ShowBuilder();

        /// <summary>
        /// Hides the builder.
        /// </summary>
        void HideBuilder();

        /// <summary>
        /// Close builder.
        /// </summary>
        void CloseBuilder();
    }
}
