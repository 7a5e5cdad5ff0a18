using System;
using System.IO;
using System.Runtime.InteropServices;
using WLangage.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The stand-in VM that the build puts beside the tests, and a WDL library for it to open.
/// </summary>
static unsafe class Vm
{
	public static readonly string Module = Path.Combine(AppContext.BaseDirectory, "libwdvm.so");
	public static readonly string Wdl = WriteTemp(".wdl", "WDL");

	public static int Start() => LiaisonInstance.nInitWDL(Module, Wdl, 0, 0);

	public static IntPtr Export(string name) => NativeLibrary.GetExport(NativeLibrary.Load(Module), name);

	/// <summary>
	/// Dereferences the exported int on each access, so every read sees its current value.
	/// </summary>
	public static int Released => *(int*)Export("wdvm_liberes");

	public static string WriteTemp(string extension, string text)
	{
		// A fresh Guid name keeps each call from overwriting another's file.
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
		File.WriteAllText(path, text);
		return path;
	}
}
