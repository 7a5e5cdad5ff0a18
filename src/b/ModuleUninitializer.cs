using System;

namespace b
{
	/// <summary>
	/// Runs the module's unload handlers when the process exits.
	/// </summary>
	internal class ModuleUninitializer
	{
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		internal void AddHandler(EventHandler handler)
		{
			AppDomain.CurrentDomain.ProcessExit += handler;
		}
	}
}
