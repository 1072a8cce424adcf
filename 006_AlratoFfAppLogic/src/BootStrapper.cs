/*
 * Starts the desktop application and also acts as its view factory. Run first checks for one-shot
 * command-line commands (register, backup, restore, network restore) and stops if one ran;
 * otherwise it finds the database, initializes libraries and data on a BackgroundWorker while a
 * splash form shows progress, loads plugins and runs the shell form. When the shell's message loop
 * ends, it may start a second copy of the executable with -restoreNetwork or -backup, which that
 * copy handles through HandleCommandArguments. Views are built by mapping interface or abstract
 * types to concrete types from the implementation assemblies and invoking a constructor chosen by
 * parameter count. HandleException is the shared error sink attached to several global error
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alrato.Common;
using Alrato.Common.Exceptions;
using Alrato.Ff.App.Api;
using Alrato.Ff.App.Logic.Exceptions;
using Alrato.Ff.App.Logic.PluginModel;
using Alrato.Ff.App.Logic.Shared;
using Alrato.Ff.Core;
using Alrato.Ff.Core.Entities;
using Alrato.Ff.Core.Exceptions;
using Alrato.Ff.Core.Reporting;
using Alrato.Ff.Localization;
using Alrato.Ff.Reports;
using Alrato.Data;
using Alrato.Data.Exceptions;
using Alrato.Data.Query;
using Alrato.Ff.Firebird;
using Alrato.Ff.Sql;
using Alrato.LiveUpdate;

namespace Alrato.Ff.App.Logic
{
	public class BootStrapper: IBootStrapper
	{
		public delegate void ShowErrorHandler(ExceptionEventArgs e);

		/// <summary>
		/// Raw command-line arguments. They are scanned for switches, and when no switch is handled
		/// the first one is taken as the database path.
		/// </summary>
		private readonly string[] arguments;
		/// <summary>
		/// Runs bwInitialization_DoWork off the UI thread. Its progress texts reach the splash form
		/// through the ProgressChanged handler that Run attaches.
		/// </summary>
		private readonly BackgroundWorker bwInitialization = new BackgroundWorker();
		private readonly Assembly[] implementationAssemblies;
		/// <summary>
		/// When true as the shell's message loop ends, Run starts a new process of this executable
		/// with a -backup argument.
		/// </summary>
		private bool backupDatabase;
		/// <summary>
		/// Three states: null while initialization is still running, then true or false as set by
		/// bwInitialization_RunWorkerCompleted. Run polls it to know when to continue.
		/// </summary>
		private bool? initFailed;
		private IShellView shell;
		private readonly PluginBridge pluginBridge = null;

		public BootStrapper(string[] arguments, Assembly[] implementationAssemblies )
		{
			this.pluginBridge = new PluginBridge( this );
			this.arguments = arguments;
			this.implementationAssemblies = implementationAssemblies;

			this.bwInitialization.WorkerReportsProgress = true;
			this.bwInitialization.DoWork += this.bwInitialization_DoWork;
			this.bwInitialization.RunWorkerCompleted += this.bwInitialization_RunWorkerCompleted;

			// Report compile errors go through the same HandleException as every other error, so
			// users see one consistent error display.
			ReportRenderSite.ReportCompileError += this.HandleException;
		}

		public IShellView Shell
		{
			get { return this.shell; }
		}

		public PluginBridge PluginBridge
		{
			get { return this.pluginBridge; }
		}

		public bool BackupDatabase
		{
			get { return this.backupDatabase; }
			set { this.backupDatabase = value; }
		}

		public string[] Arguments
		{
			get { return this.arguments; }
		}

		/// <summary>
		/// Throws ViewNotFoundException rather than returning null, so callers can use or cast the
		/// result directly.
		/// </summary>
		public IView CreateView( Type viewType, params object[] parameters )
		{
			IView view = this.ResolveView( viewType, this, parameters );
			if( view == null )
				throw new ViewNotFoundException( viewType );
			return view;
		}

		public TView CreateView<TView>( params object[] parameters ) where TView : class, IView
		{
			return (TView)this.CreateView( typeof( TView ), parameters );
		}

		/// <summary>
		/// Resolves IControlFormView with typeof(TView) as its first constructor argument, so the
		/// window implementation builds the inner control itself. Casting through object lets the
		/// compiler accept the conversion to the type parameter; a control that is not a TView
		/// fails with InvalidCastException.
		/// </summary>
		public IControlFormView CreateViewInWindow<TView>( out TView view, params object[] parameters ) where TView : class, IControlView
		{
			IControlFormView window = this.CreateView<IControlFormView>( typeof( TView ), parameters );

			if( this.Shell != null )
				window.Text = this.Shell.Text;

			view = (TView)(object)window.Control;
			return window;
		}

		/// <summary>
		/// The controller type is passed on as a view parameter. wizardController is null when the
		/// view's controller is not a TController, because of the as-cast.
		/// </summary>
		public IControlFormView CreateWizardWindow<TController>( out IWizardView wizardView, out TController wizardController, params object[] parameters ) where TController: WizardController
		{
			IControlFormView window = this.CreateViewInWindow( out wizardView, typeof( TController ), parameters );
			wizardController = wizardView.Controller as TController;
			return window;
		}

		public event EventHandler Initialize;

		/// <summary>
		/// Yields every type of every implementation assembly, in assembly order, each time it is
		/// enumerated. ResolveType scans it from the start on each call, so the first match in this
		/// order wins.
		/// </summary>
		private IEnumerable<Type> ImplementationTypes
		{
			get
			{
				foreach( Assembly implAssembly in this.implementationAssemblies )
					foreach( Type definedType in implAssembly.GetTypes() )
						yield return definedType;
			}
		}

		/// <summary>
		/// A constructor whose parameter count equals parameters.Length is remembered, and a later
		/// one of the same count replaces it. A constructor with one extra leading parameter of
		/// exactly type IBootStrapper stops the search and wins. So with arguments {x} and
		/// constructors (X) and (IBootStrapper, X), the IBootStrapper one is chosen whichever order
		/// they come in.
		/// </summary>
		private IView ResolveView( Type viewType, IBootStrapper bs, object[] parameters )
		{
			ConstructorInfo constructor = null;
			Type subViewType = this.ResolveType( viewType );
			if( subViewType != null )
			{
				foreach( ConstructorInfo ctor in subViewType.GetConstructors() )
				{
					ParameterInfo[] paramz = ctor.GetParameters();
					if( paramz.Length == parameters.Length )
						constructor = ctor;
					else if( paramz.Length == 1 + parameters.Length )
						if( paramz[0].ParameterType == typeof( IBootStrapper ) )
						{
							constructor = ctor;
							break;
						}
				}

				if( constructor != null )
				{
					object[] parametersToUse;
					// Counting again tells which kind of constructor was picked; only the
					// IBootStrapper kind gets bs prepended to the argument array.
					if( constructor.GetParameters().Length == parameters.Length )
						parametersToUse = parameters;
					else
					{
						parametersToUse = new object[parameters.Length + 1];
						parametersToUse[0] = bs;
						Array.Copy( parameters, 0, parametersToUse, 1, parameters.Length );
					}
					// The result is null if the created object does not implement IView.
					return constructor.Invoke( parametersToUse ) as IView;
				}
				else if( parameters.Length > 0 )
				{
					object param = parameters[parameters.Length - 1];
					if( param is object[] && ( (object[])param ).Length == 0 )
					{
						object[] newParameters = new object[parameters.Length - 1];
						Array.Copy( parameters, 0, newParameters, 0, parameters.Length - 1 );
						return this.ResolveView( viewType, bs, newParameters );
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Concrete types come back unchanged. For an interface or abstract type, the method
		/// returns the first implementation type that fits it, or null when none does.
		/// </summary>
		private Type ResolveType( Type type )
		{
			if( type.IsInterface || type.IsAbstract )
			{
				if( type.IsGenericType )
				{
					// An open definition such as I<> maps to an open implementation type that
					// declares I<> among its interfaces or base classes.
					if( type.IsGenericTypeDefinition )
					{
						foreach( Type subType in this.ImplementationTypes )
						{
							if( subType.IsGenericTypeDefinition && ImplementsGenericDefinition( type, subType ) )
								return subType;
						}
						return null;
					}
					else
					{
						// A closed type such as I<A>, where A is abstract, resolves A and I<>
						// separately and then closes the implementation over the resolved
						// arguments. If any part fails to resolve, the result is null.
						Type[] genericArguments = this.ResolveGenericArguments( type.GetGenericArguments() );
						Type typeDef = this.ResolveType( type.GetGenericTypeDefinition() );
						if( typeDef != null && genericArguments != null )
							return typeDef.MakeGenericType( genericArguments );
						return null;
					}
				}
				else
				{
					// Non-generic case: the first implementation type assignable to the requested
					// type is used.
					foreach( Type subType in this.ImplementationTypes )
						if( type.IsAssignableFrom( subType ) )
							return subType;
					return null;
				}
			}
			else
				return type;
		}


		/// <summary>
		/// The candidate must have the same number of generic parameters as the definition. It must
		/// also declare, through its interfaces or anywhere in its base-class chain, a generic type
		/// whose definition is exactly the requested open type.
		/// </summary>
		private static bool ImplementsGenericDefinition( Type type, Type t )
		{
			Type[] candidateArguments = t.GetGenericArguments();
			Type[] definitionArguments = type.GetGenericArguments();
			if( candidateArguments.Length != definitionArguments.Length )
				return false;
			foreach( Type implemented in t.GetInterfaces() )
				if( implemented.IsGenericType && implemented.GetGenericTypeDefinition() == type )
					return true;
			for( Type baseType = t.BaseType; baseType != null; baseType = baseType.BaseType )
				if( baseType.IsGenericType && baseType.GetGenericTypeDefinition() == type )
					return true;
			return false;
		}

		/// <summary>
		/// Concrete arguments pass through ResolveType unchanged. A single unresolvable argument
		/// makes the whole result null.
		/// </summary>
		private Type[] ResolveGenericArguments( Type[] abstractTypes )
		{
			Type[] subTypes = new Type[abstractTypes.Length];
			for( int i = 0; i < abstractTypes.Length; i++ )
			{
				Type subType = this.ResolveType( abstractTypes[i] );
				if( subType == null )
					return null;
				subTypes[i] = subType;
			}
			return subTypes;
		}

		/// <summary>
		/// An exception thrown in DoWork arrives here as e.Error. Setting initFailed on every path
		/// is what ends the polling loop in Run.
		/// </summary>
		private void bwInitialization_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			if( e.Error != null )
			{
				// A database from a newer application version gets its own question, offering to
				// start AutoUpgrade.exe from the application folder. Initialization counts as
				// failed whatever the answer, and the generic error display is skipped.
				if( e.Error is DatabaseIsNewerThanApplicationException )
				{
					if( MessageBox.Show( Properties.Resources.DatabaseIsOpenedInNewerVersion, Properties.Resources.UpgradeQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
						Process.Start( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "AutoUpgrade.exe" ) );
					this.initFailed = true;
					return;
				}
				this.HandleException( null, new ExceptionEventArgs( e.Error ) );
				this.initFailed = true;
			}
			else
				this.initFailed = false;
		}

		/// <summary>
		/// Runs on the worker thread, so Initialize subscribers also run there. Order matters: enum
		/// aliases and Initializer.Run come before the domain is loaded, and logging in comes last.
		/// The status callback passed to GetDomain forwards each status text to the splash form.
		/// </summary>
		private void bwInitialization_DoWork( object sender, DoWorkEventArgs e )
		{
			this.bwInitialization.ReportProgress( 0, Properties.Resources.InitializeApplication );
			QueryNavigatorManager.AllowAutoRefresh = true;

			SetEnumAliases();

			Initializer.Run();

			if( this.Initialize != null )
				this.Initialize( this, EventArgs.Empty );

			DataContext.GetDomain( delegate( string status )
								   {
									   this.bwInitialization.ReportProgress( 0, status );
								   } );

			this.bwInitialization.ReportProgress( 0, Properties.Resources.InitOpenApplication );
			DataContext.LogIn( "Administrator", "password" );
		}

		/// <summary>
		/// The path comes from the first command-line argument if there is one, otherwise from the
		/// target of the shortcut at DatabaseLinkPath, if that .lnk file exists. Returns false only
		/// when the selection dialog closes without a database being chosen, which makes Run stop.
		/// </summary>
		private bool ResolveDatabasePath()
		{
			string dbPath;
			ShellShortcut link = null;
			if( this.arguments.Length >= 1 )
				dbPath = this.arguments[0];
			else
			{
				string linkPath = DatabaseLinkPath;
				link = new ShellShortcut( linkPath );
				dbPath = File.Exists( linkPath ) ? link.Path : null;
			}

			bool noPath = string.IsNullOrEmpty( dbPath );
			bool exists = false;
			if( !noPath )
			{
				// Run has already set the current directory to the application folder, so a
				// relative path here resolves against it.
				dbPath = Path.GetFullPath( dbPath );
				exists = File.Exists( dbPath );
			}

			if( !exists )
			{
				// A warning is shown only when a path was given but its file is missing. With no
				// path at all, the selection dialog opens directly.
				if( !noPath )
					MessageBox.Show( string.Format( Strings.DatabaseWasNotFoundWhenRunningApplication, Path.GetFullPath( dbPath ) ), Strings.DatabaseWasNotFoundWhennRunningApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );

				dbPath = null;
				ISelectDatabaseView selectView;
				IControlFormView window = this.CreateViewInWindow( out selectView );
				window.StartPosition = FormStartPosition.CenterScreen;
				Version version = DataConnectionBase.CurrentVersion;
				window.Text = string.Format( Properties.Resources.ApplicationTitlePattern, Properties.Resources.ApplicationName, version.Major, version.Minor, version.Build );
				// The shortcut is rewritten only when it was the path source, that is, when no
				// command-line argument was given. A database passed on the command line therefore
				// does not become the default.
				selectView.Controller.DatabaseLocated += delegate( object sender, DatabaseLocatedEventArgs e )
										   {
											   dbPath = e.DatabasePath;
											   if( link != null )
											   {
												   link.Path = dbPath;
												   link.Save();
											   }
										   };
				window.ShowDialog();
				if( dbPath == null )
					return false;
			}

			// The database's parent folder is created if it is missing, before
			// DataContext.Initialize receives the path.
			string directory = Path.GetDirectoryName( dbPath );
			if( !Directory.Exists( directory ) )
				Directory.CreateDirectory( directory );
			DataContext.Initialize( dbPath );
			return true;
		}

		/// <summary>
		/// A shortcut file in the user's Personal folder, named after the DefaultDatabasePath
		/// resource plus ".lnk".
		/// </summary>
		public static string DatabaseLinkPath
		{
			get { return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), Properties.Resources.DefaultDatabasePath + ".lnk" ); }
		}

		/// <summary>
		/// Registers localized display texts for enum values with the data layer settings. It runs
		/// once per start, on the worker thread, before Initializer.Run.
		/// </summary>
		private static void SetEnumAliases()
		{
			// DocumentStatus
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.DocumentStatus.Draft, Properties.Resources.DocumentStatus_NotSent );
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.DocumentStatus.Sent, Properties.Resources.DocumentStatus_Sent );
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.DocumentStatus.Cancelled, Properties.Resources.DocumentStatus_Cancelled );

			// AccountEntryStatus
			Alrato.Data.Settings.SetEnumAlias( AccountEntryStatus.Open, Properties.Resources.AccountEntryStatus_Open );
			Alrato.Data.Settings.SetEnumAlias( AccountEntryStatus.Closed, Properties.Resources.AccountEntryStatus_Closed );
			Alrato.Data.Settings.SetEnumAlias( AccountEntryStatus.Draft, Properties.Resources.AccountEntryStatus_Draft );
			Alrato.Data.Settings.SetEnumAlias( AccountEntryStatus.Cancelled, Properties.Resources.AccountEntryStatus_Cancelled );

			// VatMode
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.VatMode.Gross, Properties.Resources.VatMode_Gross );
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.VatMode.Net, Properties.Resources.VatMode_Net );
			Alrato.Data.Settings.SetEnumAlias( Alrato.Ff.Core.Entities.VatMode.NoVat, Properties.Resources.VatMode_NoVat );

			// RoundingMode
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.None, Strings.RoundingModeNone );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.Full, Strings.RoundingModeFull );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.Half, Strings.RoundingModeHalf );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.FloorFull, Strings.RoundingModeFloorFull );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.FloorHalf, Strings.RoundingModeFloorHalf );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.CeilingFull, Strings.RoundingModeCeilingFull );
			Alrato.Data.Settings.SetEnumAlias( RoundingMode.CeilingHalf, Strings.RoundingModeCeilingHalf );

			// LogoAlignment
			Alrato.Data.Settings.SetEnumAlias( LogoAlignment.Hide, Properties.Resources.LogoAlignment_Hidden );
			Alrato.Data.Settings.SetEnumAlias( LogoAlignment.Left, Properties.Resources.LogoAlignment_Left );
			Alrato.Data.Settings.SetEnumAlias( LogoAlignment.Center, Properties.Resources.LogoAlignment_Center );
			Alrato.Data.Settings.SetEnumAlias( LogoAlignment.Right, Properties.Resources.LogoAlignment_Right );

			// QuotesStatus
			Alrato.Data.Settings.SetEnumAlias( QuotesStatus.Cancelled, Strings.QuoteStatusCancelled );
			Alrato.Data.Settings.SetEnumAlias( QuotesStatus.Draft, Strings.QuoteStatusDraft );
			Alrato.Data.Settings.SetEnumAlias( QuotesStatus.Lost, Strings.QuoteStatusLost );
			Alrato.Data.Settings.SetEnumAlias( QuotesStatus.Open, Strings.QuoteStatusOpen );
			Alrato.Data.Settings.SetEnumAlias( QuotesStatus.Won, Strings.QuoteStatusWon );
		}

		/// <summary>
		/// Both global exception handlers are attached before anything else, so failures in command
		/// handling and startup reach HandleException too.
		/// </summary>
		public void Run()
		{
			ControllerBase.IsActive = true;

			AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
			Application.ThreadException += this.Application_ThreadException;
			// True means a command-line command ran. The process then ends without showing any UI.
			if( this.HandleCommandArguments() )
				return;

			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

			// This must run on the UI thread, because InitializeLibraries records the current
			// thread as the UI thread.
			this.InitializeLibraries();

			//prepare environment
			if( !this.ResolveDatabasePath() )
				return;

			//show splash screen
			ISplashFormView splashForm = this.CreateView<ISplashFormView>();
			// The handler is attached before RunWorkerAsync so that the first progress report is
			// not missed.
			this.bwInitialization.ProgressChanged += delegate( object sender, ProgressChangedEventArgs e )
							{
								splashForm.ReportState( (string)e.UserState );
							};

			//run initialization thread...
			this.bwInitialization.RunWorkerAsync( this );

			//... and wait for it to finish
			splashForm.Show();
			// Pumps messages while waiting, so the splash form stays responsive and the completion
			// event can be delivered.
			while( this.initFailed == null )
				Application.DoEvents();
			if( this.initFailed.Value )
				return;

			// Plugins load only after initialization succeeded and before the shell exists.
			this.InitializePlugins( splashForm.ReportState );

			this.shell = this.CreateView<IShellView>();
			// On the shell's first Shown, plugins get their OnInitialized call, then the splash
			// form closes and ShellShown is raised.
			this.shell.Shown += delegate( object e, EventArgs i )
							   {
								   pluginBridge.OnInitialized( splashForm.ReportState );

								   splashForm.CloseForm();
								   if( this.ShellShown != null )
									   this.ShellShown( this, EventArgs.Empty );
							   };

			try
			{
				Application.Run( (Form)this.shell );
			}
			catch( Exception ex )
			{
				this.HandleException( null, new ExceptionEventArgs( ex, Properties.Resources.ApplicationErrorAndTermination ) );
			}

			// These steps run only after the message loop has ended. The started process's command
			// handler waits 500 ms before it begins its work.
			FirebirdDataConnection firebird = DataContext.DataConnection as FirebirdDataConnection;
			if( firebird != null && firebird.IsNetworkFile )
			{
				string args = string.Format( "-restoreNetwork \"{0}\" \"{1}\"", EscapeArgument( firebird.LocalDatabasePath ), EscapeArgument( firebird.NetworkPath ) );
				Process.Start( Application.ExecutablePath, args );
			}


			if( this.backupDatabase )
				Process.Start( Application.ExecutablePath, string.Format( "-backup \"{0}\"", EscapeArgument( DataContext.DatabasePath ) ) );
		}

		/// <summary>
		/// Puts a backslash before every double quote, so the value stays one argument inside the
		/// surrounding quotes. For example a"b becomes a\"b. Null is returned as null.
		/// </summary>
		private static string EscapeArgument( string value )
		{
			return value == null ? value : value.Replace( "\"", "\\\"" );
		}

		private void InitializePlugins( Action<string> reportState )
		{
			//must be in english only!!!
			IAction action = this.pluginBridge.Actions.RegisterNew( WellknownActionIds.ExportMenu );
			action.Caption = "Export";
			action.ActionType = ActionType.Folder;
			action.SupportedContext = Alrato.Ff.App.Api.ApplicationContext.All;

			action = this.pluginBridge.Actions.RegisterNew( WellknownActionIds.ImportMenu );
			action.Caption = "Import";
			action.ActionType = ActionType.Folder;
			action.SupportedContext = Alrato.Ff.App.Api.ApplicationContext.All;

			action = this.pluginBridge.Actions.RegisterNew( WellknownActionIds.ActionsMenu );
			action.Caption = "Actions";
			action.ActionType = ActionType.Folder;
			action.SupportedContext = Alrato.Ff.App.Api.ApplicationContext.All;

			string pluginFolder = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Plugins" );
			if( !Directory.Exists( pluginFolder ) )
				return;

			// The resolve handler is attached only while plugin assemblies are loading.
			AppDomain.CurrentDomain.AssemblyResolve += OnResolvePlugins;

			foreach( string pluginFile in Directory.GetFiles( pluginFolder, "*.dll" ) )
			{
				try
				{
					Assembly pluginAssembly = Assembly.LoadFrom( pluginFile );
					object[] attributes = pluginAssembly.GetCustomAttributes( typeof( RegisterPluginAttribute ), false );
					// Only plugin types that have a public parameterless constructor and implement
					// IPlugin are created; any other registered type is skipped without a message.
					foreach( RegisterPluginAttribute registerPlugin in attributes )
					{
						ConstructorInfo constructor = registerPlugin.PluginType.GetConstructor( new Type[0] );
						if( constructor != null && typeof( IPlugin ).IsAssignableFrom( registerPlugin.PluginType ) )
						{
							IPlugin plugin = (IPlugin)constructor.Invoke( new object[0] );
							pluginBridge.RegisterPlugin( plugin, reportState );
						}
					}
				}
				catch( Exception ex )
				{
					this.HandleException( this, new ExceptionEventArgs( ex, string.Format( Properties.Resources.FailedToLoadPluginException, pluginFile ) ) );
				}
			}

			AppDomain.CurrentDomain.AssemblyResolve -= OnResolvePlugins;
		}

		/// <summary>
		/// When a plugin asks for the API assembly, this returns the already loaded assembly whose
		/// simple name matches. Version and other name parts are not compared. Every other request
		/// gets null.
		/// </summary>
		private static Assembly OnResolvePlugins( object sender, ResolveEventArgs args )
		{
			AssemblyNameInfo ani = new AssemblyNameInfo( args.Name );

			if( ani.Name == "Alrato.Ff.App.Api" )
				foreach( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
				{
					AssemblyNameInfo ani1 = new AssemblyNameInfo( assembly.FullName );
					if( ani1.Name == ani.Name )
						return assembly;
				}

			return null;
		}

		public event EventHandler ShellShown;

		/// <summary>
		/// Compares each argument lowercased and trimmed, so "-Backup" also matches. The first
		/// switch that has enough following values is run and its result returned; a switch missing
		/// its values is skipped. For example "-backup C:\db.ffen" calls
		/// HandleBackupCommand("C:\db.ffen").
		/// </summary>
		private bool HandleCommandArguments()
		{
			for( int i = 0; i < this.arguments.Length; i++ )
			{
				string arg = this.arguments[i].ToLower().Trim();
				if( arg == "-register" && i + 1 < this.arguments.Length )
					return HandleRegisterCommand( this.arguments[i + 1] );
				if( arg == "-restorenetwork" && i + 2 < this.arguments.Length )
					return this.FirebirdHandleRestoreNetworkCommand( this.arguments[i + 1], this.arguments[i + 2] );
				if( arg == "-backup" && i + 1 < this.arguments.Length )
					return HandleBackupCommand( this.arguments[i + 1] );
				if( arg == "-restore" && i + 1 < this.arguments.Length )
					return this.FirebirdHandleRestoreCommand( this.arguments[i + 1] );
			}
			return false;
		}

		/// <summary>
		/// registers specified file as default database.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>false if file does not exists</returns>
		private static bool HandleRegisterCommand( string fileName )
		{
			// The shortcut stores fileName exactly as given. A missing file makes this return
			// false, and Run then goes on with normal startup.
			if( File.Exists( fileName ) )
			{
				ShellShortcut sc = new ShellShortcut( DatabaseLinkPath );
				sc.Path = fileName;
				// The shortcut's folder may not exist yet on a first run.
				Directory.CreateDirectory( Path.GetDirectoryName( DatabaseLinkPath ) );
				sc.Save();

				MessageBox.Show( string.Format( Properties.Resources.DatabaseRegisteredAsDefaultDb, fileName ), Properties.Resources.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Always returns true so the process ends after the attempt. Errors are shown through
		/// HandleException.
		/// </summary>
		private bool FirebirdHandleRestoreNetworkCommand( string source, string network )
		{
			try
			{
				Thread.Sleep( 500 );
				FirebirdDataConnection.RestoreNetworkFile( source, network );
			}
			catch( Exception ex )
			{
				this.HandleException( null, new ExceptionEventArgs( ex, Properties.Resources.CouldNotMoveDbToNetwork ) );
			}

			return true;
		}

		/// <summary>
		/// Restores the backup with gbak next to the executable into a database file in the
		/// backup's folder. Always returns true, and errors are reported, not thrown.
		/// </summary>
		private bool FirebirdHandleRestoreCommand( string backupFile )
		{
			try
			{
				Thread.Sleep( 500 );
				string gbak = Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "gbak.exe" );
				string dir = Path.GetDirectoryName( backupFile );
				// The name is the backup's name with a .ffen extension, and underscores are added
				// until the name is free. For example b.fbk gives b.ffen, then b_.ffen if that
				// exists, then b__.ffen.
				string dbFile = Path.Combine( dir, Path.GetFileNameWithoutExtension( backupFile ) + ".ffen" );
				while( File.Exists( dbFile ) )
					dbFile = Path.Combine( Path.GetDirectoryName( dbFile ), Path.GetFileNameWithoutExtension( dbFile ) + "_.ffen" );

				ProcessStartInfo psi = new ProcessStartInfo( gbak, string.Format( "-c -v -user SYSDBA -password \"masterkey\" \"{0}\" \"{1}\"", EscapeArgument( backupFile ), EscapeArgument( dbFile ) ) );
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				Process process = Process.Start( psi );
				process.WaitForExit();
				// A non-zero gbak exit code is turned into an exception, which the catch below
				// reports.
				if( process.ExitCode != 0 )
					throw new Exception( string.Format( Properties.Resources.BackupToolError, process.ExitCode ) );
				File.Move( dbFile, dbFile );
			}
			catch( Exception ex )
			{
				this.HandleException( null, new ExceptionEventArgs( ex, string.Format( Properties.Resources.CouldNotRestoreBackup, backupFile ) ) );
			}
			return true;
		}

		/// <summary>
		/// Backs up the database with gbak into the configured backup folder, then removes surplus
		/// old backups. Always returns true.
		/// </summary>
		private bool HandleBackupCommand( string db )
		{
			try
			{
				Thread.Sleep( 500 );
				string gbak = Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "gbak.exe" );
				string dir = UserSettings.Default.BackupDirectory;
				// A relative BackupDirectory is taken relative to the database's folder. For
				// example "Backups" with C:\Data\f.ffen gives C:\Data\Backups.
				if( !Path.IsPathRooted( dir ) )
					dir = Path.Combine( Path.GetDirectoryName( db ), dir );

				Directory.CreateDirectory( dir );
				string backupFile = Path.Combine( dir, string.Format( Properties.Resources.BackupFileFormat, Path.GetFileNameWithoutExtension( db ), DateTime.Now ) );

				ProcessStartInfo psi = new ProcessStartInfo( gbak, string.Format( "-v -t -user SYSDBA -password \"masterkey\" \"{0}\" \"{1}\"", EscapeArgument( db ), EscapeArgument( backupFile ) ) );
				psi.WindowStyle = ProcessWindowStyle.Hidden;
				Process process = Process.Start( psi );
				process.WaitForExit();
				if( process.ExitCode != 0 )
					throw new Exception( string.Format( Properties.Resources.BackupToolError, process.ExitCode ) );

				//cleanup old backups
				try
				{
					string[] backups = Directory.GetFiles( dir, Properties.Resources.BackupFileExtension );
					if( backups.Length > UserSettings.Default.BackupVersionsToKeep )
					{
						// Sorts newest first by creation time, then deletes from index
						// BackupVersionsToKeep onward. With 3 to keep and 5 files, the 2 oldest
						// are deleted.
						Array.Sort( backups, delegate( string x, string y )
											 {
												 return File.GetCreationTime( y ).CompareTo( File.GetCreationTime( x ) );
											 } );

						for( int i = UserSettings.Default.BackupVersionsToKeep; i < backups.Length; i++ )
							File.Delete( backups[i] );
					}
				}
				catch
				{
				}
			}
			catch( Exception ex )
			{
				this.HandleException( null, new ExceptionEventArgs( ex, string.Format( Properties.Resources.CouldNotBackupDb, db ) ) );
			}
			return true;
		}

		private void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
		{
			this.HandleException( null, new ExceptionEventArgs( (Exception)e.ExceptionObject ) );
		}

		private void Application_ThreadException( object sender, ThreadExceptionEventArgs e )
		{
			this.HandleException( null, new ExceptionEventArgs( e.Exception ) );
		}

		/// <summary>
		/// Records the calling thread as the UI thread and sends library general errors to
		/// HandleException.
		/// </summary>
		private void InitializeLibraries()
		{
			Alrato.WinForms.Settings.GeneralError += this.HandleException;
			Alrato.WinForms.Settings.UIThread = Thread.CurrentThread;
		}

		/// <summary>
		/// Known exception types each map to a localized message, most with a warning icon. Other
		/// exceptions go to the data connection, which may supply the message and ask for exit. If
		/// there is no connection or it does not handle the exception, the detailed exception view
		/// is shown instead.
		/// </summary>
		public void HandleException( object sender, ExceptionEventArgs e )
		{
			bool exit = false;
			Exception ex = e.Exception;
			// Exceptions from reflection calls, such as constructor.Invoke in ResolveView, come
			// wrapped in TargetInvocationException, so the chain is unwrapped to find the real
			// error.
			while( ex is TargetInvocationException ) // unwrap invocation exceptions
				ex = ex.InnerException;

			MessageBoxIcon icon = MessageBoxIcon.Error;
			string msg = null;
			if( ex is CantConnectToFsException )
				msg = Properties.Resources.CannotConnectToGalsarixSoftware;
			else if( ex is InvalidCredentialsException )
			{
				msg = Properties.Resources.InvalidCredentials;
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is EmailAddressNotValidException )
			{
				EmailAddressNotValidException ee = (EmailAddressNotValidException)ex;
				msg = string.Format( Properties.Resources.InvalidEmailAddress, ee.Email );
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is OrganisationNumberAlreadyExistsException )
			{
				OrganisationNumberAlreadyExistsException ee = (OrganisationNumberAlreadyExistsException)ex;
				msg = string.Format( Properties.Resources.OrganisationNumberAlreadyExistsException, ee.OrganisationNumber, ee.CompanyName, ee.Email );
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is LicenseIsDeniedException )
			{
				LicenseIsDeniedException ee = (LicenseIsDeniedException)ex;
				if( ee.Trial )
					msg = Properties.Resources.TrialIsOnlyAvailableOnce;
				else if( ee.AlreadyRequested )
					msg = Properties.Resources.LicenseAlreadyRequested;
				else
					msg = Properties.Resources.LicenseAccessDenied;
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is LicenseTemplateNotFoundException )
			{
				msg = Properties.Resources.LicenseTemplateNotAvailable;
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is EmailIsAlreadyRegisteredException )
			{
				EmailIsAlreadyRegisteredException ee = (EmailIsAlreadyRegisteredException)ex;
				msg = string.Format( Properties.Resources.EmailAlreadyRegistered, ee.Email );
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is EmailIsNotRegisteredException )
			{
				EmailIsNotRegisteredException ee = (EmailIsNotRegisteredException)ex;
				msg = string.Format( Properties.Resources.EmailNotRegistered, ee.Email );
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is Alrato.Ff.Core.Exceptions.UserMessageException || ex is Alrato.Common.Exceptions.UserMessageException )
			{
				msg = ex.Message;
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is AlreadyCheckingForUpgradesException )
			{
				msg = Properties.Resources.AlreadyCheckingForUpgrades;
				icon = MessageBoxIcon.Warning;
			}
			else if( ex is InvalidPrinterException )
			{
				msg = Properties.Resources.InvalidPrinterExceptionMessage;
				icon = MessageBoxIcon.Warning;
			}
			else if( DataContext.DataConnection == null || !DataContext.DataConnection.HandleException( e.Exception, out exit, out msg ) )
			{
				IUnhandledExceptionView exceptionView;
				IControlFormView window = this.CreateViewInWindow( out exceptionView, this );
				exceptionView.Controller.LoadException( e );

				window.StartPosition = FormStartPosition.CenterScreen;
				// Before the shell exists the view is modal. After that it is a non-modal window
				// owned by the shell, and the method returns at once.
				if( this.Shell == null )
					window.ShowDialog();
				else
					window.Show( this.Shell );
				return;
			}

			if( this.shell != null && this.shell.Visible )
			{
				// Calls from a non-UI thread are sent to the shell's thread through
				// ShowErrorMessage, so the message box has the shell as its owner.
				if( this.shell.InvokeRequired )
					this.shell.Invoke( new HandleExceptionHandler( this.ShowErrorMessage ), msg, icon );
				else
					MessageBox.Show( this.shell, msg, string.Format( Properties.Resources.AnErrorOccured, this.shell.Text ), MessageBoxButtons.OK, icon );
			}
			else
				MessageBox.Show( msg, string.Format( Properties.Resources.AnErrorOccured, Properties.Resources.ApplicationName ), MessageBoxButtons.OK, icon );

			// The controller's AskForExit flag is cleared before Application.Exit is called.
			if( exit )
			{
				if( this.shell != null )
					this.shell.Controller.AskForExit = false;
				Application.Exit();
			}
		}

		private delegate void HandleExceptionHandler( string msg, MessageBoxIcon icon );

		/// <summary>
		/// Target of the Invoke call in HandleException. It expects shell to be non-null.
		/// </summary>
		public void ShowErrorMessage( string msg, MessageBoxIcon icon )
		{
			MessageBox.Show( this.shell, msg, string.Format( Properties.Resources.AnErrorOccured, this.shell.Text ), MessageBoxButtons.OK, icon );
		}

		/// <summary>
		/// Opens the URL with the shell's default handler. Any failure is ignored.
		/// </summary>
		public static void TryOpenWeb( string url )
		{
			try
			{
				Process browser = new Process();
				browser.StartInfo.FileName = url;
				browser.StartInfo.UseShellExecute = true;
				browser.Start();
			}
			catch
			{
			}
		}

	}
}
