global using Kernel = Daldevel.RemoteDesktopManager.Kernel;
