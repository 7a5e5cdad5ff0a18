/*
 * Checks three things: a VM procedure reached through a named export can act as a .NET delegate,
 * it can act as an event handler, and a global procedure call gathers its parameters in order.
 * ProcedureWL turns each delegate call into a Parameters list, runs it and converts the result,
 * and Link binds a new one to an export of the test VM. Each test starts the VM first, since the
 * calls go through it.
 */
using System;
using System.Linq;
using WLangage.Runtime;
using Xunit;

public delegate double Somme(int a, double b);
public delegate string Concatene(string a, string b);

public unsafe class CallTests
{
	class ProcedureWL : WLangage.Runtime.Delegate
	{
		public double fWLDelegate(int a, double b) => (double)Call(typeof(double), a, b);
		public string fWLDelegate(string a, string b) => (string)Call(typeof(string), a, b);
		public object Get(string sTypeDelegate) => GetDelegate(sTypeDelegate);

		object Call(Type type, params object[] args)
		{
			using Parameters parameters = CreateParameters();
			foreach (object arg in args)
			{
				parameters.AddParameter(arg);
			}
			// Execute converts the VM's return value to the type asked for, so the double and the
			// string overloads share this one path.
			return Execute(parameters, type);
		}
	}

	class HandlerWL : CWDDelegateWL
	{
		public override object GetDelegate() => new EventHandler(ExecuteDelegateEvents);
	}

	class Source
	{
		public event EventHandler Changed;
		public void Raise() => Changed?.Invoke(this, EventArgs.Empty);
	}

	static ProcedureWL Link(string procedure)
	{
		var wl = new ProcedureWL();
		wl.CreateLink(Vm.Export(procedure));
		return wl;
	}

	[Fact]
	public void WLangageProcedureRunsAsADotNetDelegate()
	{
		Vm.Start();
		var sum = (Somme)Link("wdvm_Somme").Get(typeof(Somme).AssemblyQualifiedName);
		Assert.Equal(5.5, sum(2, 3.5));
		Assert.Equal(-1.0, sum(-4, 3));
		var concat = (Concatene)Link("wdvm_Concatene").Get(typeof(Concatene).AssemblyQualifiedName);
		Assert.Equal("abcdé", concat("ab", "cdé"));
		// A delegate type name that cannot be resolved fails with TypeLoadException.
		Assert.Throws<TypeLoadException>(() => Link("wdvm_Somme").Get("Nope.NoDelegate"));
	}

	[Fact]
	public void WLangageProcedureHandlesADotNetEvent()
	{
		Vm.Start();
		*(byte*)Vm.Export("wdvm_releve") = 0;
		var handler = new HandlerWL();
		handler.AttachWL(IntPtr.Zero, Vm.Export("wdvm_Releve"));
		var source = new Source();
		handler.AddHandlerToEvent(source, "Changed");
		// Attaching to an event the source does not have is expected not to throw; only Changed is
		// wired.
		handler.AddHandlerToEvent(source, "Missing");
		source.Raise();
		source.Raise();
		// Each raise records "2:72,72;": two parameters, the sender and the EventArgs, both with
		// type code 72, which ToNativeValue gives to registered objects.
		Assert.Equal("2:72,72;2:72,72;", new string((sbyte*)Vm.Export("wdvm_releve")));
		// After the event calls return, the pending parameter list is left empty.
		Assert.Equal(0, Module1.pendingCallParameters->m_nNombre);
		for (int i = 0; i < 600; i++)
		{
			source.Raise();
		}
		// After 600 more raises the record stops growing at 4095 characters.
		Assert.Equal(4095, new string((sbyte*)Vm.Export("wdvm_releve")).Length);
	}

	[Fact]
	public void GlobalProcedureCallCollectsItsParametersInOrder()
	{
		Vm.Start();
		GlobalProcedure.Prepare();
		GlobalProcedure.AddParam(1);
		GlobalProcedure.AddParam("deux");
		GlobalProcedure.AddParam(3.5m);
		Assert.Equal(3, Module1.pendingCallParameters->m_nNombre);
		Assert.Equal(new object[] { 1, "deux", 3.5m }, new[] { 0, 1, 2 }.Select(i => Marshalling.GetParametre(Module1.pendingCallParameters, i, null)));
		// A second Prepare empties the list built by the first one.
		GlobalProcedure.Prepare();
		Assert.Equal(0, Module1.pendingCallParameters->m_nNombre);
	}
}
