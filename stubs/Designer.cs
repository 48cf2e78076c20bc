// Stand-in for the Graphic Builder's designer module: the designers that hold open graphic files.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer
{
    using System;
    using System.IO;
    using System.Windows.Controls;

    /// <summary>
    /// Holds the builder's designers
    /// </summary>
    public interface IDesignerContainerService
    {
        /// <summary>
        /// Raised when a designer is created, before its surface goes into the window
        /// </summary>
        event EventHandler<DesignerContainerEventArgs> DesignerContainerCreated;

        /// <summary>
        /// Gets the focused designer, or null when no graphic file is open
        /// </summary>
        Designer FocusedDesigner { get; }
    }

    /// <summary>
    /// Keeps the focused designer, whose surface is shown in the builder's window
    /// </summary>
    public class DesignerContainerService : IDesignerContainerService
    {
        private readonly Panel surfaces;

        public DesignerContainerService(Panel surfaces)
        {
            this.surfaces = surfaces;
        }

        public event EventHandler<DesignerContainerEventArgs> DesignerContainerCreated;

        public Designer FocusedDesigner { get; private set; }

        /// <summary>
        /// Reads the graphic file into a new designer, announces it, shows its surface and focuses it
        /// </summary>
        public void Open(Uri fileUri, bool isReadOnly)
        {
            var designer = new Designer(new GraphicDocument(fileUri, File.ReadAllText(fileUri.LocalPath)), new DesignerMode(isReadOnly), new Grid());

            var created = this.DesignerContainerCreated;
            if (created != null)
            {
                created(this, new DesignerContainerEventArgs(new DesignerContainer(designer)));
            }

            this.surfaces.Children.Add(designer.Surface);
            this.FocusedDesigner = designer;
        }

        /// <summary>
        /// Removes the focused designer and its surface
        /// </summary>
        public void Close()
        {
            this.surfaces.Children.Remove(this.FocusedDesigner.Surface);
            this.FocusedDesigner = null;
        }
    }

    public class DesignerContainerEventArgs : EventArgs
    {
        public DesignerContainerEventArgs(DesignerContainer container)
        {
            this.Container = container;
        }

        public DesignerContainer Container { get; private set; }
    }

    public class DesignerContainer
    {
        public DesignerContainer(Designer designer)
        {
            this.Designer = designer;
        }

        public Designer Designer { get; private set; }
    }

    /// <summary>
    /// A designer: one open graphic file and the surface that shows it
    /// </summary>
    public class Designer
    {
        public Designer(GraphicDocument document, DesignerMode mode, Panel surface)
        {
            this.Document = document;
            this.Mode = mode;
            this.Surface = surface;
        }

        public GraphicDocument Document { get; private set; }

        public DesignerMode Mode { get; private set; }

        public Panel Surface { get; private set; }
    }

    public class DesignerMode
    {
        public DesignerMode(bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }
    }

    /// <summary>
    /// A graphic file: where it is and its text
    /// </summary>
    public class GraphicDocument
    {
        public GraphicDocument(Uri fileUri, string text)
        {
            this.FileUri = fileUri;
            this.Text = text;
        }

        public Uri FileUri { get; set; }

        public string Text { get; set; }
    }
}
