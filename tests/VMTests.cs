/*
 * Drives the VM's life cycle: repeated starts, termination and restart, failures on missing
 * library and project files, and when disposing an Instance releases its VM object. The first byte
 * of Module1.vmLink shows whether the VM is running.
 */
using System.IO;
using WLangage.Runtime;
using Xunit;

public unsafe class VMTests
{
	[Fact]
	public void StartStopAndRestartTheVM()
	{
		int first = Vm.Start();
		// Each start yields a new, positive context.
		int second = Vm.Start();
		Assert.True(first > 0);
		Assert.NotEqual(first, second);
		Assert.True(WLangage.Runtime.Environment.GetGlobalExecutionContext() != null);
		// The link byte is 0 while the VM runs, and TermVM sets it back to 1.
		Assert.Equal(0, *(byte*)Module1.vmLink);

		LiaisonInstance.TermVM();
		Assert.Equal(1, *(byte*)Module1.vmLink);
		Assert.True(Vm.Start() > 0);
		Assert.Equal(0, *(byte*)Module1.vmLink);
	}

	[Fact]
	public void MissingWdlLibraryFailsNamingIt()
	{
		var e = Assert.Throws<FileNotFoundException>(() => LiaisonInstance.nInitWDL(Vm.Module, "/nonexistent/projet.wdl", 0, 0));
		Assert.Contains("/nonexistent/projet.wdl", e.Message);
	}

	[Fact]
	public void RunProjectReturnsWhatTheVMReturns()
	{
		Assert.Equal(7, LiaisonInstance.nRunWDL(Vm.Module, Vm.Wdl, 0, 0, Vm.WriteTemp(".wdp", "7")));
		// A missing project file makes the run return -2.
		Assert.Equal(-2, LiaisonInstance.nRunWDL(Vm.Module, Vm.Wdl, 0, 0, "/nonexistent/projet.wdp"));
	}

	[Fact]
	public void DisposingAnInstanceReleasesItsObjectOnlyWhileTheVMRuns()
	{
		int context = Vm.Start();
		int released = Vm.Released;
		var instance = new Instance(context, (void*)0x1234);
		instance.Dispose();
		// A second Dispose releases nothing more.
		instance.Dispose();
		Assert.Equal(released + 1, Vm.Released);

		LiaisonInstance.TermVM();
		// Once the VM has stopped, disposing an instance releases nothing.
		new Instance(context, (void*)0x1234).Dispose();
		Assert.Equal(released + 1, Vm.Released);
	}
}
