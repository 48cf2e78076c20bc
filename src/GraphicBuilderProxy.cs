using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.CompositeUI;
using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin;
using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin.Guard;
using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Properties;
using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.Main;
using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.Main.File;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Builder;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.Commands;
using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer;
using BE = Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.BuilderEnvironment;


namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector
{
    /// <summary>
    /// A helper class to start the graphic builder and provide access to the Graphic Builder API to its users.
    /// 
    /// This class is NOT thread-safe. It must be accessed in the same thread
    /// that it is created.
    /// </summary>
    class GraphicBuilderProxy : MarshalByRefObject
    {
        #region Public API

        public GraphicBuilderProxy()
        {
            Logger.Instance.Trace("Enter GraphicBuilderProxy Constructor");
            Logger.Instance.Trace("Exit GraphicBuilderProxy Constructor");
        }

        /// <summary>
        /// Executes an extension that implements the <see cref="BuilderPlugin"/> interface. The plugin
        /// implementation will have access to the "Graphic Document" which represents the currently selected
        /// graphic file. To make sure that the graphic document is a valid Graphic file, plugin implementation
        /// cannot be null and must implement the <see cref="BuilderPlugin"/> interface.
        /// 
        /// If the specified plugin result type is of <see cref="string"/> result type,
        /// the output will also contain
        /// a message that will be written in the Message Window. This message represents
        /// the summary of errors and warnings encountered by the plugin implementation.
        /// If the result type is not a string, the output will just contain T.
        /// </summary>
        /// <typeparam name="T">A string represents the summary of warnings and errors which are
        /// to be displayed in the Message Window. Generic type parameter.</typeparam>
        /// <param name="plugin">An extension assembly that implements the
        /// <see cref="BuilderPlugin"/> interface. </param>
        /// <returns>Returns the value specified in the output argument of the
        /// implementation of Execute() method in the plugin class. </returns>
        public T ExecutePlugin<T>(BuilderPlugin<T> plugin)
        {
            Logger.Instance.Trace("Enter ExecutePlugin");

            Checks.IsNotNull(
                ArgumentGuard.Check(
                    plugin,
                    "plugin"));

            Exception exception = null;
            T result = default(T);

            // ExecutePlugin does not clear windowTextMessages, so messages from earlier calls are
            // still there.
            if (!isBuilderRunning)
                return result;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        // A plugin needs a focused document to work on. With no designer service
                        // at all, the check is skipped and the command decides.
                        if (DesignerContainerService != null && DesignerContainerService.FocusedDesigner == null)
                            throw new OperationAbortedException(
                                "ExecutePlugin",
                                Resources.CannotExecutePluginErrorMessage);

                        ExecutePluginCommandArgs pluginCommandArgs = new ExecutePluginCommandArgs(plugin);
                        if (iOSOBuilderCommands.ExecutePlugin.CanExecute(pluginCommandArgs, builderShell.MainWindow))
                        {
                            iOSOBuilderCommands.ExecutePlugin.Execute(pluginCommandArgs, builderShell.MainWindow);
                            // The cast throws InvalidCastException if the plugin result is not a
                            // T, and that exception reaches the caller. If the command cannot
                            // execute, default(T) is returned.
                            result = (T)pluginCommandArgs.Result;
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.ExecutePlugin", ex);
                    }
                }));

            // Exceptions are caught on the UI thread and rethrown on the caller's thread.
            // Rethrowing this way resets the stack trace to this point.
            if (exception != null)
                throw exception;

            // Same idle flush, so UI work started by the plugin has finished before the result is
            // handed back.
            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => { })
                );

            Logger.Instance.Trace("Exit ExecutePlugin, returning result");

            return result;
        }

        /// <summary>
        /// Opens the specified graphic file from the currently selected
        /// project and station. The file name should be in absolute form containing
        /// the full path and filename with extension. If the graphic file to be opened
        /// is already opened, the OpenGraphicFile function will just display the current
        /// opened graphic file so that it will be displayed in the Designer Window.
        /// </summary>
        /// <param name="graphicFile">Absolute path of the graphic file to be opened. </param>
        public void OpenGraphicFile(string graphicFile)
        {
            this.OpenGraphicFile(graphicFile, false);
        }

        /// <summary>
        /// Opens the specified graphic file from the currently selected
        /// project and station. The file name should be in absolute form containing
        /// the full path and filename with extension. Any graphic files that are
        /// currently opened are closed first.
        /// </summary>
        /// <param name="graphicFile">Absolute path of the graphic file to be opened. </param>
        /// <param name="openReadOnly">Parameter that indicates if the graphic file will be opened in read-only mode.</param>
        public void OpenGraphicFile(string graphicFile, bool openReadOnly)
        {
            Logger.Instance.Trace(string.Format("Enter OpenGraphicFile, readonly {0}", openReadOnly.ToString()));

            // Messages from an earlier operation are dropped, so GetWindowMessageText reports only
            // this one.
            lock (windowTextMessages) windowTextMessages.Clear();

            Checks.MeetThisCondition(
                Checks.IsValidFileUri(
                    Checks.IsNotNullOrEmpty(
                        ArgumentGuard.Check(
                            graphicFile,
                            "graphicFile"))),
                    s => {
                        string fileExt = Path.GetExtension(s);
                        return allowedOpenFileExts.Contains(fileExt, StringComparer.OrdinalIgnoreCase);
                    },
                Resources.CannotOpenFileExtErrorMessage);

            OpenCommandArgs openCommandArgs = CreateOpenCommandArgs(graphicFile);
            openCommandArgs.IsReadOnly = openReadOnly;

            Exception exception = null;

            // Open is the only operation that starts the builder. Every other operation returns
            // without effect while it is not running.
            RunBuilder();

            // Dispatch the graphic file opening operation to be executed in the builder's main UI thread.
            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        if (DesignerContainerService != null)
                        {
                            // Closes every open designer first, so only the newly opened file
                            // remains. This calls the public CloseGraphicFile on the UI thread
                            // itself, and its Dispatcher.Invoke runs there directly.
                            while (DesignerContainerService.FocusedDesigner != null)
                                CloseGraphicFile();
                        }

                        if (BuilderCommands.Open.CanExecute(openCommandArgs, builderShell.MainWindow))
                            BuilderCommands.Open.Execute(openCommandArgs, builderShell.MainWindow);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception caught when calling BuilderCommands.Open", ex);
                    }
                }));

            if (exception != null)
            {
                throw exception;
            }

            // Waits outside the dispatcher call because the surface loads on the UI thread after
            // Open returns. Waiting inside that call would block the thread that has to raise
            // Loaded.
            if (designerSurfaceLoadedSyncObj != null)
            {
                designerSurfaceLoadedSyncObj.WaitOne();
                designerSurfaceLoadedSyncObj.Close();
                designerSurfaceLoadedSyncObj = null;
            }

            // An empty call at ApplicationIdle returns only after the UI thread has worked through
            // its pending layout and render work, so the file is fully shown before returning.
            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => { })
                );

            Logger.Instance.Trace("Exit OpenGraphicFile");
        }

        /// <summary>
        /// Saves the currently opened graphic file. This function will throw an
        /// exception if there is no opened graphic file.
        /// </summary>
        public void SaveGraphicFile()
        {
            Logger.Instance.Trace("Enter SaveGraphicFile");

            lock (windowTextMessages) windowTextMessages.Clear();

            if (!isBuilderRunning)
                return;

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    // A null argument to SaveCommandArgs is passed through to the Save command as
                    // given.
                    SaveCommandArgs saveCommandArgs = new SaveCommandArgs(null);
                    try
                    {
                        IDesignerContainerService designerContainerService = builderShell.RootWorkItem.Services.Get<IDesignerContainerService>();
                        if (designerContainerService != null)
                        {
                            if (designerContainerService.FocusedDesigner == null)
                            {
                                throw new OperationAbortedException(
                                    "SaveGraphicFile",
                                    Resources.CannotSaveErrorMessage);
                            }

                            // Read-only files are refused here with a specific message rather than
                            // being left to CanExecute.
                            if (designerContainerService.FocusedDesigner.Mode.IsReadOnly)
                            {
                                throw new OperationAbortedException(
                                    "SaveGraphicFile",
                                    Resources.CannotSaveReadOnlyFileErrorMessage);
                            }
                        }

                        if (BuilderCommands.Save.CanExecute(saveCommandArgs, builderShell.MainWindow))
                            BuilderCommands.Save.Execute(saveCommandArgs, builderShell.MainWindow);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.Save", ex);
                    }
                }));

            if (exception != null)
                throw exception;

            Logger.Instance.Trace("Exit SaveGraphicFile");
        }

        /// <summary>
        /// Saves the currently opened graphic file under the specified file name.
        /// Only files with the ".sva" extension are allowed.
        /// </summary>
        /// <param name="outputFile">The absolute path of the file where the graphic file will be saved.</param>
        public void SaveGraphicFileAs(string outputFile)
        {
            Logger.Instance.Trace("Enter SaveGraphicFileAs");

            lock (windowTextMessages) windowTextMessages.Clear();

            if (!isBuilderRunning)
                return;

            // The extension and read-only checks run on the caller's thread before any dispatch.
            // outputFile must be an absolute file path, because new Uri needs one.
            Checks.IsGraphicNotReadOnly(
                Checks.MeetThisCondition(
                    Checks.IsValidFileUri(
                        Checks.IsNotNullOrEmpty(
                            ArgumentGuard.Check(
                                outputFile,
                                "outputFile"))),
                    s =>
                    {
                        string fileExt = Path.GetExtension(s);
                        return allowedSaveAsFileExts.Contains(fileExt, StringComparer.OrdinalIgnoreCase);
                    },
                    Resources.CannotSaveFileAsExtErrorMessage));

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    Uri saveAsPath = new Uri(outputFile);
                    SaveAsCommandArgs saveAsCommandArgs = new SaveAsCommandArgs(saveAsPath);
                    try
                    {
                        if (BuilderCommands.SaveAs.CanExecute(saveAsCommandArgs, builderShell.MainWindow))
                            BuilderCommands.SaveAs.Execute(saveAsCommandArgs, builderShell.MainWindow);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.SaveAs");
                    }
                }));

            if (exception != null)
                throw exception;

            Logger.Instance.Trace("Exit SaveGraphicFileAs");
        }

        /// <summary>
        /// Closes the currently opened graphic file.
        /// </summary>
        public void CloseGraphicFile()
        {
            Logger.Instance.Trace("Enter CloseGraphicFile");

            if (!isBuilderRunning)
                return;

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    // The argument true is passed through to the Close command as given.
                    CloseCommandArgs closeCommandArgs = new CloseCommandArgs(true);
                    try
                    {
                        if (BuilderCommands.Close.CanExecute(closeCommandArgs, builderShell.MainWindow))
                            BuilderCommands.Close.Execute(closeCommandArgs, builderShell.MainWindow);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.Close", ex);
                    }
                }));

            if (exception != null)
                throw exception;

            // Idle flush so the designer is gone before the next call, which matters for the close
            // loops that test FocusedDesigner.
            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => { })
                );

            Logger.Instance.Trace("Exit CloseGraphicFile");
        }

        /// <summary>
        /// Sets the specified station name to the currently opened project in the Builder.
        /// This function is not required to be called before launching the Builder window.
        /// </summary>
        /// <param name="stationName">The name of the station.</param>
        public void SetStation(string stationName)
        {
            Logger.Instance.Trace("Enter SetStation");

            Checks.IsNotNullOrEmpty(
                ArgumentGuard.Check(
                    stationName,
                    "stationName"));

            this.stationName = stationName;

            Logger.Instance.Trace("Exit SetStation");
        }

        /// <summary>
        /// Sets the specified graphic builder username to the currently opened project in the Builder.
        /// This function is not required to be called before launching the Builder window.
        /// </summary>
        /// <param name="username">The username</param>
        public void SetUser(string username)
        {
            Logger.Instance.Trace("Enter SetUser");

            Checks.IsNotNullOrEmpty(
                ArgumentGuard.Check(
                    username,
                    "username"));

            this.username = username;

            Logger.Instance.Trace("Exit SetUser");
        }

        /// <summary>
        /// Sets the currently selected project to the specified project name.
        /// This function is not required to be called before launching the Builder window.
        /// </summary>
        /// <param name="projectName">The name of the project.</param>
        public void SetProject(string projectName)
        {
            Logger.Instance.Trace("Enter SetProject");

            Checks.IsNotNullOrEmpty(
                ArgumentGuard.Check(
                    projectName,
                    "projectName"));

            this.projectName = projectName;

            Logger.Instance.Trace("Exit SetProject");
        }

        /// <summary>
        /// Indicates whether the specified project is the current project.
        /// </summary>
        /// <param name="isCurrentProject">True if specified project is the current project.</param>
        public void SetIsCurrentProject(bool isCurrentProject)
        {
            Logger.Instance.Trace("Enter SetIsCurrentProject");

            this.isCurrentProject = isCurrentProject;

            Logger.Instance.Trace("Exit SetIsCurrentProject");
        }

        /// <summary>
        /// Shows the Graphic Builder window.
        /// </summary>
        public void ShowBuilder()
        {
            Logger.Instance.Trace("Enter ShowBuilder");

            if (!isBuilderRunning)
                return;

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new ThreadStart(delegate
                    {
                        try
                        {
                            EnsureBuilderMainWindowWithinVirtualScreen();

                            builderShell.MainWindow.Show();
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                            Logger.Instance.Trace("An exception was caught when calling builderShell.MainWindow.Show", ex);
                        }
                    }));

            if (exception != null)
            {
                throw exception;
            }

            Logger.Instance.Trace("Exit ShowBuilder");
        }

        /// <summary>
        /// Hides the Graphic Builder window.
        /// </summary>
        public void HideBuilder()
        {
            Logger.Instance.Trace("Enter HideBuilder");

            if (!isBuilderRunning)
                return;

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        builderShell.MainWindow.Hide();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling builderShell.MainWindow.Hide", ex);
                    }
                }));

            if (exception != null)
            {
                throw exception;
            }

            Logger.Instance.Trace("Exit HideBuilder");
        }

        /// <summary>
        /// Closes the builder
        /// </summary>
        public void CloseBuilder()
        {
            Logger.Instance.Trace("Enter CloseBuilder");

            lock (windowTextMessages) windowTextMessages.Clear();

            if (!isBuilderRunning) 
                return;

            Exception exception = null;

            // Set before dispatching so OnMainWindowClosing allows this close. If closing fails,
            // it is reset so that user closes are still refused.
            canClose = true;
            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    try
                    {
                        if (DesignerContainerService != null)
                        {
                            while (DesignerContainerService.FocusedDesigner != null)
                                CloseGraphicFile();
                            // Handlers are removed before the window closes so that no events
                            // arrive on this proxy after shutdown.
                            DesignerContainerService.DesignerContainerCreated -= designerContainerService_DesignerContainerCreated;
                        }

                        if (iosoBuilderService != null)
                        {
                            iosoBuilderService.MessageArrived -= iosoBuilderService_MessageArrived;
                        }

                        builderShell.MainWindow.Close();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when trying to close all graphic files and cloe builder window", ex);
                    }
                }));

            if (exception != null)
            {
                canClose = false; 
                throw exception; 
            }

            // Blocks until the window's Closed event has fired. A Closing handler elsewhere that
            // cancels would leave this waiting forever.
            builderShellThreadSyncObjClose.WaitOne();
            // The old shell's designer service is dropped and user closes are refused again, so
            // RunBuilder can start a new shell on this proxy.
            isBuilderRunning = false;
            designerContainerService = null;
            canClose = false;

            Logger.Instance.Trace("Exit CloseBuilder");
        }

        /// <summary>
        /// Imports the specified file with .edf, .sva or .xaml extension.
        /// The method shows a dialog presented in configuration mode.
        /// </summary>
        /// <param name="importFileName">The specified file to be imported. Only files with
        /// the following extensions are allowed to be imported: ".edf", ".sva", ".xaml".
        /// </param>
        public void Import(string importFileName)
        {
            Logger.Instance.Trace("Enter Import");

            if (!isBuilderRunning)
                return;

            Checks.MeetThisCondition(
                Checks.IsValidFileUri(
                    Checks.IsNotNullOrEmpty(
                        ArgumentGuard.Check(
                            importFileName,
                            "importFileName"))),
                s =>
                {
                    string fileExt = Path.GetExtension(s);
                    return allowedImportFileExts.Contains(fileExt, StringComparer.OrdinalIgnoreCase);
                },
                Resources.CannotImportFileExtErrorMessage);

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    // importFileName must be an absolute path, because new Uri throws on a
                    // relative one, and that exception is rethrown to the caller.
                    Uri importFilePath = new Uri(importFileName);
                    ImportCommandArgs settings = new ImportCommandArgs(importFilePath,
                               System.IO.Path.GetExtension(importFileName),
                               true);

                    try
                    {
                        // Unlike Open and Save, a command that cannot execute is reported as an
                        // error instead of being silently skipped.
                        if (BuilderCommands.Import.CanExecute(settings, builderShell.MainWindow))
                        {
                            BuilderCommands.Import.Execute(settings, builderShell.MainWindow);
                        }
                        else
                        {
                            throw new OperationAbortedException("Import", Resources.CannotExecuteImportErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.Import");
                    }
                }));

            if (exception != null)
                throw exception;

            Logger.Instance.Trace("Exit Import");
        }

        /// <summary>
        /// Exports the specified file with .xaml extension. Export settings dialog
        /// shall not be displayed.
        /// </summary>
        /// <param name="exportFileName">The specified file to be exported. Only files with
        /// the extension ".xaml" are allowed to be exported.
        /// </param>
        public void Export(string exportFileName)
        {
            Logger.Instance.Trace("Enter Export");

            if (!isBuilderRunning)
                return;

            Checks.MeetThisCondition(
                Checks.IsValidFileUri(
                    Checks.IsNotNullOrEmpty(
                        ArgumentGuard.Check(
                            exportFileName,
                            "exportFileName"))),
                s =>
                {
                    string fileExt = Path.GetExtension(s);
                    return allowedExportFileExts.Contains(fileExt, StringComparer.OrdinalIgnoreCase);
                },
                Resources.CannotExportFileExtErrorMessage);

            Exception exception = null;

            builderShell.MainWindow.Dispatcher.Invoke(
                DispatcherPriority.Normal,
                new ThreadStart(delegate
                {
                    Uri exportFilePath = new Uri(exportFileName);

                    ExportCommandArgs settings = new ExportCommandArgs(exportFilePath,
                                                                       System.IO.Path.GetExtension(exportFileName));
                    try
                    {
                        if (BuilderCommands.Export.CanExecute(settings, builderShell.MainWindow))
                        {
                            BuilderCommands.Export.Execute(settings, builderShell.MainWindow);
                        }
                        else
                        {
                            throw new OperationAbortedException("Export", Resources.CannotExecuteExportErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        Logger.Instance.Trace("An exception was caught when calling BuilderCommands.Export");
                    }
                }));

            if (exception != null)
                throw exception;

            Logger.Instance.Trace("Exit Export");
        }

        /// <summary>
        /// Returns the summary of warnings and errors related to the previous operation 
        /// performed by the Graphic Builder Connector.
        /// </summary>
        /// <returns>A string representing the summary of warnings and errors due to previous
        /// operation that generates warnings and errors. </returns>
        public string GetWindowMessageText()
        {
            // All is used only to visit every item. The lambda always returns true, so no item is
            // skipped. The list is emptied after reading, so each message is returned once.
            StringBuilder message = new StringBuilder();

            lock (windowTextMessages)
            {
                windowTextMessages.All(
                    s =>
                    {
                        message.Append(s);
                        return true;
                    });

                windowTextMessages.Clear();
            }

            return message.ToString();
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Fetched lazily, and only once the builder runs. Before that it returns null, which
        /// callers treat as nothing to check. The first fetch also subscribes to
        /// DesignerContainerCreated so OpenGraphicFile can wait for a new designer surface to load.
        /// </summary>
        private IDesignerContainerService DesignerContainerService
        {
            get
            {
                if (isBuilderRunning && designerContainerService == null)
                {
                    designerContainerService = builderShell.RootWorkItem.Services.Get<IDesignerContainerService>();

                    designerContainerService.DesignerContainerCreated += designerContainerService_DesignerContainerCreated;
                }

                return designerContainerService;
            }
        }

        private bool isBuilderRunning;
        private IDesignerContainerService designerContainerService;
        private BuilderShell builderShell;
        private AutoResetEvent designerSurfaceLoadedSyncObj;
        private AutoResetEvent builderShellThreadSyncObj;
        private AutoResetEvent builderShellThreadSyncObjClose;
        private bool canClose;

        private IList<string> windowTextMessages = new List<string>();

        private string projectName;
        private string stationName;
        private string username;
        private bool isCurrentProject;

        /// <summary>
        /// Extension lists are compared case-insensitively. Each one lists the dot-prefixed
        /// extensions that Path.GetExtension returns.
        /// </summary>
        private IList<String> allowedSaveAsFileExts = new List<String> { FileExtensions.SVA };
        private IList<String> allowedOpenFileExts = new List<String> { iOSOFileExtensions.EDF, FileExtensions.SVA, FileExtensions.LPT, iOSOFileExtensions.WKF };
        private IList<String> allowedImportFileExts = new List<String> { iOSOFileExtensions.EDF, FileExtensions.SVA, FileExtensions.XAML };
        private IList<String> allowedExportFileExts = new List<String> { FileExtensions.XAML };

        private double builderMainWindowOriginalTop;
        private double builderMainWindowOriginalLeft;
        private IiOSOBuilderService iosoBuilderService;

        /// <summary>
        /// Starts the editor at most once per proxy lifetime: builds its command line, runs
        /// BuilderShell on a new STA thread and blocks until the main window has rendered and been
        /// hidden. Only then is builderShell.MainWindow usable from other threads through its
        /// Dispatcher.
        /// </summary>
        private void RunBuilder()
        {
            Logger.Instance.Trace("Enter RunBuilder");

            if (!isBuilderRunning)
            {
                try
                {
                    Logger.Instance.Trace("Builder not running.");

                    // The editor runs in this process but reads its options from BE.CommandLine,
                    // so this replaces what it would take from the real command line.
                    var commandLine = new List<string>
                    {
                         System.Windows.Forms.Application.ExecutablePath,
                         "-" + iOSOCommandLineOptions.BuilderConnectorMode
                    };

                    BE.CommandLine = commandLine.ToArray();

                    builderShellThreadSyncObj = new AutoResetEvent(false);
                    builderShellThreadSyncObjClose = new AutoResetEvent(false);
                    builderShell = new BuilderShell();

                    ThreadStart builderShellThread = () =>
                        {
                            builderShell.MainWindowCreated += OnMainWindowCreated;
                            builderShell.Run();
                        };

                    var thread = new System.Threading.Thread(builderShellThread);
                    thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    thread.Start();

                    // Set by MainWindow_ContentRendered, so this returns only after the first
                    // render. If the window never renders, this call blocks forever.
                    builderShellThreadSyncObj.WaitOne();

                    // Messages are collected only if the service exists, otherwise
                    // GetWindowMessageText stays empty.
                    iosoBuilderService = builderShell.RootWorkItem.Services.Get<IiOSOBuilderService>();

                    if (iosoBuilderService != null)
                    {
                        // register for warning and errors
                        iosoBuilderService.MessageArrived += iosoBuilderService_MessageArrived;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Trace("An exception was caught when trying to run builder", e);
                    throw;
                }
            }

            Logger.Instance.Trace("Exit RunBuilder");
        }

        /// <summary>
        /// Must run on the builder's UI thread. If the window is not wholly inside the virtual
        /// screen, it goes back to the position recorded at creation when that fits. Otherwise it
        /// is centred on the primary screen. Example: a 1920x1080 primary screen and a 1000x600
        /// window give Left 460 and Top 240.
        /// </summary>
        private void EnsureBuilderMainWindowWithinVirtualScreen()
        {
            if (builderShell != null && builderShell.MainWindow != null)
            {
                // The window was created with ShowActivated false to stay out of focus while
                // hidden. It is turned on here so that Show brings it to the front.
                builderShell.MainWindow.ShowActivated = true;

                // Force the graphic builder main window to be loaded within the virtual win32 screen
                var virtualScreenBounds = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
                var mainWindow = builderShell.MainWindow;
                var mainWindowBounds = new Rect(mainWindow.Left, mainWindow.Top, mainWindow.Width, mainWindow.Height);

                if (!virtualScreenBounds.Contains(mainWindowBounds))
                {
                    Rect preferredPositionBounds = new Rect(builderMainWindowOriginalLeft, builderMainWindowOriginalTop, mainWindow.Width, mainWindow.Height);
                    if (virtualScreenBounds.Contains(preferredPositionBounds))
                    {
                        mainWindow.Left = builderMainWindowOriginalLeft;
                        mainWindow.Top = builderMainWindowOriginalTop;
                    }
                    else
                    {
                        double primaryScreenRight = SystemParameters.PrimaryScreenWidth;
                        double primaryScreenBottom = SystemParameters.PrimaryScreenHeight;

                        mainWindow.Left = (primaryScreenRight / 2) - (mainWindow.Width / 2);
                        mainWindow.Top = (primaryScreenBottom / 2) - (mainWindow.Height / 2);
                    }
                }
            }
        }

        /// <summary>
        /// Raised on the UI thread while a file opens. When the new surface is not yet loaded, an
        /// event is armed for OpenGraphicFile to wait on. An already loaded surface leaves no
        /// event, so that wait is skipped.
        /// </summary>
        void designerContainerService_DesignerContainerCreated(object sender, DesignerContainerEventArgs e)
        {
            if (e.Container.Designer != null)
            {
                Panel designerSurface = e.Container.Designer.Surface;

                if (designerSurface != null && !designerSurface.IsLoaded)
                {
                    designerSurfaceLoadedSyncObj = new AutoResetEvent(false);
                    designerSurface.Loaded += designerSurface_Loaded;
                }
            }
        }

        /// <summary>
        /// Signals only once per armed event and then unsubscribes, so later Loaded events of the
        /// same surface do nothing.
        /// </summary>
        void designerSurface_Loaded(object sender, RoutedEventArgs e)
        {
            if (designerSurfaceLoadedSyncObj != null)
            {
                designerSurfaceLoadedSyncObj.Set();

                Panel designerSurface = sender as Panel;
                if (designerSurface != null)
                {
                    designerSurface.Loaded -= designerSurface_Loaded;
                }
            }
        }

        /// <summary>
        /// Runs on the builder's UI thread as soon as the main window exists. The window is moved
        /// off the virtual screen here so that its first render, which must happen to release
        /// RunBuilder, is not visible.
        /// </summary>
        void OnMainWindowCreated(object sender, EventArgs parameter)
        {
            builderShell.MainWindow.Closing += OnMainWindowClosing;
            builderShell.MainWindow.Closed += OnMainWindowClosed;
            builderShell.MainWindow.ShowInTaskbar = false;
            builderShell.MainWindow.ShowActivated = false;

            // The position the window would have had is kept so
            // EnsureBuilderMainWindowWithinVirtualScreen can put it back on ShowBuilder.
            builderMainWindowOriginalLeft = builderShell.MainWindow.Left;
            builderMainWindowOriginalTop = builderShell.MainWindow.Top;

            // Force the main window off screen so that we don't see it before ShowBuilder is called.
            builderShell.MainWindow.Top = SystemParameters.VirtualScreenLeft - builderShell.MainWindow.Height;
            // Top is computed from VirtualScreenLeft and Left from VirtualScreenTop. Either way
            // the window ends above and left of that origin by its own size, so it lies outside
            // the screen.
            builderShell.MainWindow.Left = SystemParameters.VirtualScreenTop - builderShell.MainWindow.Width;

            builderShell.MainWindow.ContentRendered += MainWindow_ContentRendered;

            Logger.Instance.Trace("Graphic builder main window is created");
        }

        /// <summary>
        /// Runs once, after the first render: the window is hidden, its taskbar entry is restored
        /// for later showing, and the caller waiting in RunBuilder is released. isBuilderRunning is
        /// set after Set, so the waiting thread may briefly still read false.
        /// </summary>
        void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            builderShell.MainWindow.Hide();
            builderShell.MainWindow.ShowInTaskbar = true;

            // The handler unsubscribes so a later render cannot signal again or hide a window the
            // caller has shown.
            builderShell.MainWindow.ContentRendered -= MainWindow_ContentRendered;

            builderShellThreadSyncObj.Set();

            isBuilderRunning = true;
        }

        /// <summary>
        /// Closing is cancelled unless CloseBuilder set canClose, so a user closing the window only
        /// cancels the close and the UI thread keeps running.
        /// </summary>
        void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The class can control whether to close the builder. If we don't allow for this, clients of this class
            // might close the builder accidentally.
            if (!canClose)
            {
                e.Cancel = true;
                return;
            }

            // The window state is reset to Normal before it closes.
            builderShell.MainWindow.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Releases CloseBuilder, which waits on this event before marking the builder stopped.
        /// </summary>
        void OnMainWindowClosed(object sender, EventArgs args)
        {
            Logger.Instance.Trace("Graphic builder main window is closed");

            builderShellThreadSyncObjClose.Set();
        }

        /// <summary>
        /// Returning null gives this remoted object an infinite lease, so it is not disconnected
        /// while the caller holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// EDF files need project, station and user to be set beforehand, and LPT files need a
        /// project. Other extensions open without them. The path is made absolute before the Uri is
        /// built, since Uri rejects relative paths.
        /// </summary>
        private OpenCommandArgs CreateOpenCommandArgs(string graphicFile)
        {
            string fileExt = Path.GetExtension(graphicFile);

            if (fileExt.Equals(iOSOFileExtensions.EDF, StringComparison.InvariantCultureIgnoreCase) &&
                (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(stationName) || string.IsNullOrEmpty(username)))
            {
                throw new OperationAbortedException(
                    "Open",
                    Resources.CannotOpenEDFFileErrorMessage);
            }
            else if (fileExt.Equals(FileExtensions.LPT, StringComparison.InvariantCultureIgnoreCase) &&
                     string.IsNullOrEmpty(projectName))
            {
                throw new OperationAbortedException(
                    "Open",
                    Resources.CannotOpenLptErrorMessage);
            }

            var projectEntity = new ProjectEntity(projectName, stationName, username, isCurrentProject);
#pragma warning disable 612, 618
            return new OpenCommandArgs(new Uri(Path.GetFullPath(graphicFile)))
            {
                Tag = projectEntity
            };
#pragma warning restore 612, 618
        }

        /// <summary>
        /// Raised by the builder, presumably on its UI thread, while callers read and clear the
        /// same list from their own thread, so every use of the list locks it.
        /// </summary>
        void iosoBuilderService_MessageArrived(object sender, MessageBufferEventArgs args)
        {
            lock (windowTextMessages) windowTextMessages.Add(args.Message);
        }
        #endregion
    }
}
