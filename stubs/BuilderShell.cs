// Stand-in for the Graphic Builder's shell: the host program that the connector drives.
namespace Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Builder
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Microsoft.Practices.CompositeUI;
    using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.Main;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common.Commands;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Module.Designer;

    /// <summary>
    /// Starts the builder: its services and its main window
    /// </summary>
    public class BuilderShell
    {
        private readonly WorkItem rootWorkItem = new WorkItem();

        private DesignerContainerService designers;

        private iOSOBuilderService messages;

        /// <summary>
        /// Raised on the builder's thread once the main window exists, before it is shown
        /// </summary>
        public event EventHandler MainWindowCreated;

        public Window MainWindow { get; private set; }

        public WorkItem RootWorkItem
        {
            get { return this.rootWorkItem; }
        }

        private GraphicDocument FocusedDocument
        {
            get { return this.designers.FocusedDesigner.Document; }
        }

        /// <summary>
        /// Runs the builder on the calling thread, which must be STA, until its main window closes
        /// </summary>
        public void Run()
        {
            var surfaces = new Grid();
            this.designers = new DesignerContainerService(surfaces);
            this.messages = new iOSOBuilderService();
            this.rootWorkItem.Services.Add<IDesignerContainerService>(this.designers);
            this.rootWorkItem.Services.Add<IiOSOBuilderService>(this.messages);

            this.MainWindow = new Window { Title = "Graphic Builder", Width = 1024, Height = 768, Content = surfaces };
            Func<bool> always = () => true;
            Func<bool> isOpen = () => this.designers.FocusedDesigner != null;
            Func<bool> isEditable = () => isOpen() && !this.designers.FocusedDesigner.Mode.IsReadOnly;
            this.Bind<OpenCommandArgs>(BuilderCommands.Open, always, args => this.designers.Open(args.FileUri, args.IsReadOnly));
            this.Bind<SaveCommandArgs>(BuilderCommands.Save, isEditable, args => File.WriteAllText(this.FocusedDocument.FileUri.LocalPath, this.FocusedDocument.Text));
            this.Bind<SaveAsCommandArgs>(BuilderCommands.SaveAs, isOpen, this.SaveAs);
            this.Bind<CloseCommandArgs>(BuilderCommands.Close, isOpen, args => this.designers.Close());
            this.Bind<ImportCommandArgs>(BuilderCommands.Import, isEditable, args => this.FocusedDocument.Text = File.ReadAllText(args.FileUri.LocalPath));
            this.Bind<ExportCommandArgs>(BuilderCommands.Export, isOpen, args => File.WriteAllText(args.FileUri.LocalPath, this.FocusedDocument.Text));
            this.Bind<ExecutePluginCommandArgs>(iOSOBuilderCommands.ExecutePlugin, isOpen, this.ExecutePlugin);

            var created = this.MainWindowCreated;
            if (created != null)
            {
                created(this, EventArgs.Empty);
            }

            this.MainWindow.Closed += (sender, e) => this.MainWindow.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            this.MainWindow.Show();
            Dispatcher.Run();
        }

        private void Bind<TArgs>(ICommand command, Func<bool> canExecute, Action<TArgs> execute)
        {
            this.MainWindow.CommandBindings.Add(new CommandBinding(
                command,
                (sender, e) => execute((TArgs)e.Parameter),
                (sender, e) => e.CanExecute = canExecute()));
        }

        /// <summary>
        /// Writes the focused document to the given file, which becomes the document's file
        /// </summary>
        private void SaveAs(SaveAsCommandArgs args)
        {
            File.WriteAllText(args.FileUri.LocalPath, this.FocusedDocument.Text);
            this.FocusedDocument.FileUri = args.FileUri;
        }

        /// <summary>
        /// Executes the plugin on the focused document; a string output is also posted as a message
        /// </summary>
        private void ExecutePlugin(ExecutePluginCommandArgs args)
        {
            MethodInfo execute = args.Plugin.GetType().GetMethod("Execute", new[] { typeof(GraphicDocument) });
            try
            {
                args.Result = execute.Invoke(args.Plugin, new object[] { this.FocusedDocument });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }

            var message = args.Result as string;
            if (message != null)
            {
                this.messages.PostMessage(message);
            }
        }
    }
}
