// Stand-in for the Graphic Builder's commands and their arguments.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// The builder's file commands, bound by its main window
    /// </summary>
    public static class BuilderCommands
    {
        public static readonly RoutedUICommand Open = new RoutedUICommand("Open", "Open", typeof(BuilderCommands));
        public static readonly RoutedUICommand Save = new RoutedUICommand("Save", "Save", typeof(BuilderCommands));
        public static readonly RoutedUICommand SaveAs = new RoutedUICommand("Save As", "SaveAs", typeof(BuilderCommands));
        public static readonly RoutedUICommand Close = new RoutedUICommand("Close", "Close", typeof(BuilderCommands));
        public static readonly RoutedUICommand Import = new RoutedUICommand("Import", "Import", typeof(BuilderCommands));
        public static readonly RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(BuilderCommands));
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.Open"/>
    /// </summary>
    public class OpenCommandArgs
    {
        public OpenCommandArgs(Uri fileUri)
        {
            this.FileUri = fileUri;
        }

        public Uri FileUri { get; private set; }

        public bool IsReadOnly { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.Save"/>
    /// </summary>
    public class SaveCommandArgs
    {
        public SaveCommandArgs(Uri fileUri)
        {
        }
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.SaveAs"/>
    /// </summary>
    public class SaveAsCommandArgs
    {
        public SaveAsCommandArgs(Uri fileUri)
        {
            this.FileUri = fileUri;
        }

        public Uri FileUri { get; private set; }
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.Close"/>
    /// </summary>
    public class CloseCommandArgs
    {
        public CloseCommandArgs(bool force)
        {
        }
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.Import"/>
    /// </summary>
    public class ImportCommandArgs
    {
        public ImportCommandArgs(Uri fileUri, string extension, bool configurationMode)
        {
            this.FileUri = fileUri;
        }

        public Uri FileUri { get; private set; }
    }

    /// <summary>
    /// Arguments of <see cref="BuilderCommands.Export"/>
    /// </summary>
    public class ExportCommandArgs
    {
        public ExportCommandArgs(Uri fileUri, string extension)
        {
            this.FileUri = fileUri;
        }

        public Uri FileUri { get; private set; }
    }
}
