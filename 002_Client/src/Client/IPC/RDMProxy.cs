using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.IPC
{
	public class RDMProxy : RemoteDesktopManager.RPC.IRDMProxy
	{
		/// <summary>
		/// Shared between calls: Open(string[]) and CloseConnections set it, and DoRun reads and
		/// clears it. The parameterless Open runs with whatever value is still stored here.
		/// </summary>
		private static string[] runParameters;

		private static IMainForm MainForm => UIManager.FrmMain;

		public static void Execute(Action action)
		{
			ThreadManager.Invoke(action);
		}

		public void CloseConnections(string[] parameters)
		{
			LogManager.LogDebug($"{nameof(this.CloseConnections)}(string[] parameters)", DebugLevel.Function);
			for (int i = 0; i < parameters.Length; i++)
			{
				LogManager.LogDebug(string.Format("parameters[{0}] : {1}", i, parameters[i]), DebugLevel.Function);
			}

			runParameters = parameters;
			Execute(DoRun);
		}

		public void Open()
		{
			Execute(DoRun);
		}

		public void Open(string[] parameters)
		{
			LogManager.LogDebug($"{nameof(this.Open)}(string[] parameters)", DebugLevel.Function);
			for (int i = 0; i < parameters.Length; i++)
			{
				LogManager.LogDebug(string.Format("parameters[{0}] : {1}", i, parameters[i]), DebugLevel.Function);
			}

			runParameters = parameters;
			Execute(DoRun);
		}

		public string[] OpenedConnectionsID()
		{
			string[] openedConnections = new string[0];
			ThreadManager.Invoke(() =>
			{
				openedConnections = OpenedConnectionManager.OpenedConnections.Select(p => p.ConnectionID.ToString()).ToArray();
			});

			return openedConnections;
		}

		public void RefreshConnections()
		{
			ThreadManager.Invoke(UIManager.RefreshView);
		}

		public void RefreshDataSources()
		{
			ThreadManager.Invoke(() =>
			{
				var pwd = OptionManager.Options.ApplicationPassword;
				OptionManager.LoadOptions();
				if (OptionManager.Options.ApplicationPasswordEncrypt)
				{
					LockService.Lock();
				}
				else
				{
					MainForm.RefreshDataSources();
				}
			});
		}

		public void RefreshRepositories()
		{
			ThreadManager.Invoke(() =>
			{
				RepositoryManager.Refresh(true);
				MainForm.RefreshRepositories();
			});
		}

		private static void DoRun()
		{
			try
			{
				if (runParameters != null)
				{
					LogManager.LogDebug("DoRun parameters received: " + runParameters.Length, DebugLevel.Debug);
				}

				// If the main form does not exist yet, this returns before runParameters is
				// cleared, so the arguments stay stored for a later DoRun.
				if (MainForm == null)
				{
					return;
				}

				if (!ArrayUtils.IsNullOrEmpty(runParameters))
				{
					if (runParameters.Length == 1 && runParameters[0].StartsWith("rdm://", StringComparison.OrdinalIgnoreCase))
					{
						ProtocolHandlerManager.Process(runParameters[0]);
					}
					else
					{
						ConsoleManager.Reset();
						ConsoleManager.Run(runParameters);
					}
					AutoOpenManager.Process();
				}

				runParameters = null;
			}
			catch (Exception e)
			{
				LogManager.LogDebug(e);
			}
		}
	}
}
