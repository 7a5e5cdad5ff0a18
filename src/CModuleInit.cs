using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Initialization bookkeeping class.
/// </summary>
internal class CModuleInit : IDisposable
{
	#pragma warning disable 169
	/// <summary>
	/// This instance is created during type initialization, so the first use of any CModuleInit
	/// member runs Module1.gInitModule once.
	/// </summary>
	public static CModuleInit gpclModuleInit = new CModuleInit();
	#pragma warning restore 169

	/// <summary>
	/// The explicit static constructor ties that initialization to the first access, which is what
	/// the empty CheckInit relies on.
	/// </summary>
	static CModuleInit() { }

	public CModuleInit()
	{
		Module1.gInitModule();
	}

	/// <summary>
	/// Ensure that the caller is linked to this module.
	/// </summary>
	public static void CheckInit()
	{
	}

	private void gTerm()
	{
		Module1.gTermModule();
	}
	
	/// <summary>
	/// There is no finalizer, so Module1.gTermModule runs only through an explicit Dispose.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			gTerm();
		}
	}
}
