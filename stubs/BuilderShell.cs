// Stand-in for the Graphic Builder's shell: the host program that the connector drives.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Builder
{
    using System;
    using System.Windows;

    using Microsoft.Practices.CompositeUI;

    /// <summary>
    /// Starts the builder: its services and its main window
    /// </summary>
    public class BuilderShell
    {
        private readonly WorkItem rootWorkItem = new WorkItem();

        /// <summary>
        /// Raised on the builder's thread once the main window exists, before it is shown
        /// </summary>
        public event EventHandler MainWindowCreated;

        public Window MainWindow { get; private set; }

        public WorkItem RootWorkItem
        {
            get { return this.rootWorkItem; }
        }

        /// <summary>
        /// Runs the builder on the calling thread, which must be STA, until its main window closes
        /// </summary>
        public void Run()
        {
        }
    }
}
