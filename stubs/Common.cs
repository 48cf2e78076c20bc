// Stand-in for the Graphic Builder's common library: logging, folders, command line, file extensions.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Writes the builder's log to System.Diagnostics.Trace
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        /// <summary>
        /// Gets the logger
        /// </summary>
        public static Logger Instance
        {
            get { return instance; }
        }

        public void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }

        public void Trace(string message, Exception exception)
        {
            System.Diagnostics.Trace.WriteLine(message + Environment.NewLine + exception);
        }

        public void Info(string message, Exception exception)
        {
            System.Diagnostics.Trace.TraceInformation(message + Environment.NewLine + exception);
        }

        public void Error(string message, Exception exception)
        {
            System.Diagnostics.Trace.TraceError(message + Environment.NewLine + exception);
        }
    }

    /// <summary>
    /// Where the builder runs from
    /// </summary>
    public static class BuilderHelper
    {
        /// <summary>
        /// Gets the builder's folder
        /// </summary>
        public static string ExecutionDirectory
        {
            get { return Path.GetDirectoryName(typeof(BuilderHelper).Assembly.Location); }
        }
    }

    /// <summary>
    /// The builder's environment
    /// </summary>
    public static class BuilderEnvironment
    {
        /// <summary>
        /// Gets or sets the command line that the builder reads its options from
        /// </summary>
        public static string[] CommandLine { get; set; }
    }

    /// <summary>
    /// Extensions of the files that the builder reads and writes
    /// </summary>
    public static class FileExtensions
    {
        public const string SVA = ".sva";
        public const string LPT = ".lpt";
        public const string XAML = ".xaml";
    }
}
