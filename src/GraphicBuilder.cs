namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Policy;
    using System.Xml;
    using System.Xml.XPath;

    using Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin;
    using Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Common;

    /// <summary>
    /// This class is entry point
    /// </summary>
    [Serializable]
    internal class GraphicBuilder : IGraphicBuilder
    {
        /// <summary>
        /// Application configuration file name
        /// </summary>
        private const string gbConfigurationFile = "Welbetor.IA.iPCS.Platform.View.Graphic.Builder.Builder.exe.config";

        /// <summary>
        /// GraphicBuilderProxy which is the replica of builder
        /// </summary>
        private GraphicBuilderProxy graphicBuilderProxy;

        /// <summary>
        /// AppDomain which is created for Graphic Builder
        /// </summary>
        private AppDomain appDomain;

        /// <summary>
        /// AppDomainSetup object which use to create AppDomain
        /// </summary>
        private AppDomainSetup domainSetup;

        /// <summary>
        /// Flag to indicate whether the AppDomain has been created or not
        /// </summary>
        private bool appDomainIsCreated;

        /// <summary>
        /// This is XPath expression to search runtime/assembly bindings
        /// </summary>
        private readonly string expression = @"configuration/runtime/x:assemblyBinding/x:probing/@privatePath";

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicBuilder"/> class
        /// </summary>
        public GraphicBuilder()
        {
            // Construction does no work; the AppDomain and proxy are created lazily by the first
            // call that needs them, so creating this object never reads the configuration file.
            Logger.Instance.Trace("Enter GraphicBuilder Constructor");
            Logger.Instance.Trace("Exit GraphicBuilder Constructor");
        }

        /// <summary>
        /// Create AppDomain for Graphic Builder and instantiate Proxy object
        /// </summary>
        private void SetupAppDomain()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // ApplicationBase is this assembly's folder, while ConfigurationFile is resolved from
            // BuilderHelper.ExecutionDirectory; the two folders can differ, and probing in the new
            // domain starts from ApplicationBase.
            this.domainSetup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                ConfigurationFile = Path.GetFullPath(Path.Combine(BuilderHelper.ExecutionDirectory, gbConfigurationFile)),
                PrivateBinPath = this.GetAdditionalProbingPath(),
                
            };
            try
            {
                // Failures here and in CreateInstanceAndUnwrap are logged, the created domain is
                // unloaded and the failure rethrown, leaving appDomainIsCreated false, so the next
                // call tries the whole setup again.
                this.appDomain = AppDomain.CreateDomain("Graphic Builder AppDomain", null, this.domainSetup, new PermissionSet(PermissionState.Unrestricted), new StrongName[0]);
                Logger.Instance.Trace("Created Graphic Builder AppDomain");

                // The handler is removed before it is added, so a setup after CloseBuilder or a
                // failed setup leaves the current domain with one subscription.
                AppDomain.CurrentDomain.AssemblyResolve -= this.OnAssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += this.OnAssemblyResolve;

                // The proxy type is loaded in the new domain by this assembly's full name;
                // unwrapping it here may need this assembly resolved by full name in the current
                // domain, which OnAssemblyResolve supplies.
                this.graphicBuilderProxy = this.appDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(GraphicBuilderProxy).FullName, true, BindingFlags.Default, null, null, null, null, null) as GraphicBuilderProxy;

                Logger.Instance.Trace("Proxy is set up and ready to go.");
            }
            catch (Exception e)
            {
                Logger.Instance.Error("Failed to set up proxy", e);
                if (this.appDomain != null)
                {
                    AppDomain.Unload(this.appDomain);
                    this.appDomain = null;
                }

                throw;
            }
            
            sw.Stop();
            Trace.WriteLine(string.Format("Time Spent: {0} ms", sw.ElapsedMilliseconds));
            // Set only after the proxy is created, so the flag means both appDomain and
            // graphicBuilderProxy have been assigned.
            this.appDomainIsCreated = true;
        }

        /// <summary>
        /// Get probing path setting from configuration file
        /// </summary>
        /// <returns>Probing path string</returns>
        private string GetAdditionalProbingPath()
        {
            // On any failure the empty string is returned, so setup goes on with no extra private
            // probing path instead of failing.
            string probingPath = string.Empty;
            System.IO.FileStream fileStream = null;

            try
            {
                // Read from this assembly's folder, not from BuilderHelper.ExecutionDirectory used
                // for ConfigurationFile, so the two can name different files.
                string configurationFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                                            + "\\" + gbConfigurationFile;
                fileStream = new System.IO.FileStream(configurationFile, System.IO.FileMode.Open, FileAccess.Read);
                // DTDs are ignored and no resolver is set, so reading the file never fetches
                // external entities.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XPathDocument xpath = new XPathDocument(XmlReader.Create(fileStream, readerSettings));
                XPathNavigator pathNavigator = xpath.CreateNavigator();
                XPathExpression pathExpression = pathNavigator.Compile(this.expression);
                
                // default namespace nothing is supported, so this shall not be used.
                XmlNamespaceManager nsmanager = new XmlNamespaceManager(pathNavigator.NameTable);
                // assemblyBinding and probing live in this namespace in .NET config files; without
                // the prefix mapping the XPath would match no nodes and the path would stay empty.
                nsmanager.AddNamespace("x", "urn:schemas-microsoft-com:asm.v1");
                pathExpression.SetContext(nsmanager);

                // Select only those types of result which can be represented by the XPathResultType enumeration
                if (pathExpression.ReturnType == XPathResultType.NodeSet)
                {
                    // Only the first privatePath attribute found is used; later probing elements
                    // are ignored.
                    XPathNodeIterator nodeChildIterator = pathNavigator.Select(pathExpression);

                    // moves to the next node
                    if (nodeChildIterator.MoveNext())
                    {
                        // current child Node item
                        probingPath = nodeChildIterator.Current.Value;
                    }
                }
            }
            catch (System.Exception loadException)
            {
                // Logged at Info rather than Error because a missing or unreadable file only means
                // no extra probing path.
                Logger.Instance.Info("fail to read probing path detail from config file", loadException);
            }
            finally
            {
                // Closed here since the stream is not in a using block and an exception may leave
                // it open.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return probingPath;
        }

        /// <summary>
        /// Occurs when the resolution of an assembly fails.
        /// </summary>
        /// <param name="sender">Fail Appdomain</param>
        /// <param name="args">OnAssemblyResolve EventArgs</param>
        /// <returns>Return the GraphicBuilder assembly</returns>
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Logger.Instance.Trace(string.Format("{0} resolution failed!", args.Name));

            // Only a request for exactly this assembly's full name is answered; null lets the
            // runtime report the failure for any other name.
            if (Assembly.GetExecutingAssembly().FullName != args.Name)
            {
                return null;
            }

            return Assembly.GetExecutingAssembly();
        }
        
        /// <summary>
        /// Close graphic file.
        /// </summary>
        public void CloseGraphicFile()
        {
            // Every command starts with this check, so whichever command runs first creates the
            // AppDomain and proxy.
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.CloseGraphicFile();
        }

        /// <summary>
        /// Does the callback with callback delegate args
        /// </summary>
        /// <param name="callBackDelegate">Call back delegate</param>
        public void DoCallBack(CrossAppDomainDelegate callBackDelegate)
        {
            Logger.Instance.Trace("Enter DoCallBack");

            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.appDomain.DoCallBack(callBackDelegate);

            Logger.Instance.Trace("Exit DoCallBack");
        }

        /// <summary>
        /// Executes the plugin in the builder.
        /// </summary>
        /// <typeparam name="T">Transfer value type</typeparam>
        /// <param name="plugin">Plugin executed</param>
        /// <returns>value returned from plugin executed</returns>
        public T ExecutePlugin<T>(BuilderPlugin<T> plugin)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            return this.graphicBuilderProxy.ExecutePlugin(plugin);
        }

        /// <summary>
        /// Hides the builder.
        /// </summary>
        public void HideBuilder()
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.HideBuilder();
        }

        /// <summary>
        /// Open graphic file.
        /// </summary>
        /// <param name="graphicFile">Graphic file name</param>
        public void OpenGraphicFile(string graphicFile)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.OpenGraphicFile(graphicFile);
        }

        /// <summary>
        /// Same as the one-argument overload, also passing whether the file is opened read-only.
        /// </summary>
        public void OpenGraphicFile(string graphicFile, bool openReadOnly)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.OpenGraphicFile(graphicFile, openReadOnly);
        }

        /// <summary>
        /// Saves opened graphic file.
        /// </summary>
        public void SaveGraphicFile()
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SaveGraphicFile();
        }

        /// <summary>
        /// save current graphic file to another file.
        /// </summary>
        /// <param name="outputFile">Output file name</param>
        public void SaveGraphicFileAs(string outputFile)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SaveGraphicFileAs(outputFile);
        }

        /// <summary>
        /// Shows the builder
        /// </summary>
        public void ShowBuilder()
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.ShowBuilder();
        }

        /// <summary>
        /// Sets the station
        /// </summary>
        public void SetStation(string stationName)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SetStation(stationName);
        }

        /// <summary>
        /// Sets the project
        /// </summary>
        public void SetProject(string projectName)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SetProject(projectName);
        }

        /// <summary>
        /// Sets the user
        /// </summary>
        public void SetUser(string username)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SetUser(username);
        }

        /// <summary>
        /// Sets whether the project is the current project
        /// </summary>
        public void SetIsCurrentProject(bool isCurrentProject)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.SetIsCurrentProject(isCurrentProject);
        }

		/// <summary>
        /// Close builder.
        /// </summary>
        public void CloseBuilder()
        {
            // When nothing has been created there is nothing to close, so the call does nothing
            // and does not create a domain.
            if (this.appDomainIsCreated)
            {
                this.graphicBuilderProxy.CloseBuilder();

                if (this.appDomain != null)
                {
                    // The domain is unloaded with the closed builder in it, and the next command
                    // builds a fresh domain and proxy.
                    AppDomain.Unload(this.appDomain);
                    this.appDomain = null;
                    this.appDomainIsCreated = false;
                }
            }
        }

        /// <summary>
        /// Imports the given file into the builder
        /// </summary>
        /// <param name="importFileName">Name of the import file (with full path)</param>
        public void Import(string importFileName)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.Import(importFileName);
        }

        /// <summary>
        /// Exports from the builder to the given file
        /// </summary>
        /// <param name="exportFileName">export file name</param>
        public void Export(string exportFileName)
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            this.graphicBuilderProxy.Export(exportFileName);
        }

        /// <summary>
        /// Get window message text from the builder
        /// </summary>
        /// <returns>Window message text</returns>
        public string GetWindowMessageText()
        {
            if (!this.appDomainIsCreated)
            {
                this.SetupAppDomain();
            }

            return this.graphicBuilderProxy.GetWindowMessageText();
        }
    }
}
