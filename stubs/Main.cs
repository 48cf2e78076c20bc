// Stand-in for the HIS part of the Graphic Builder: its plugin command, options, messages and project.
namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.Main
{
    using System;
    using System.Windows.Input;

    public static class iOSOBuilderCommands
    {
        public static readonly RoutedUICommand ExecutePlugin = new RoutedUICommand("Execute Plugin", "ExecutePlugin", typeof(iOSOBuilderCommands));
    }

    /// <summary>
    /// Arguments of <see cref="iOSOBuilderCommands.ExecutePlugin"/>: the plugin in, its output out
    /// </summary>
    public class ExecutePluginCommandArgs
    {
        public ExecutePluginCommandArgs(object plugin)
        {
            this.Plugin = plugin;
        }

        public object Plugin { get; private set; }

        public object Result { get; set; }
    }

    public static class iOSOCommandLineOptions
    {
        public const string BuilderConnectorMode = "BuilderConnectorMode";
    }

    /// <summary>
    /// Carries the messages of the builder's Message Window
    /// </summary>
    public interface IiOSOBuilderService
    {
        event EventHandler<MessageBufferEventArgs> MessageArrived;
    }

    /// <summary>
    /// Raises <see cref="MessageArrived"/> for each message posted to it
    /// </summary>
    public class iOSOBuilderService : IiOSOBuilderService
    {
        public event EventHandler<MessageBufferEventArgs> MessageArrived;

        public void PostMessage(string message)
        {
            var arrived = this.MessageArrived;
            if (arrived != null)
            {
                arrived(this, new MessageBufferEventArgs(message));
            }
        }
    }

    public class MessageBufferEventArgs : EventArgs
    {
        public MessageBufferEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The project, station and user that a graphic file is opened in
    /// </summary>
    public class ProjectEntity
    {
        public ProjectEntity(string project, string station, string user, bool isCurrentProject)
        {
        }
    }
}

namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.Main.File
{
    public static class iOSOFileExtensions
    {
        public const string EDF = ".edf";
        public const string WKF = ".wkf";
    }
}
