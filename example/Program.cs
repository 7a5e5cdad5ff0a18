using System;
using System.IO;
using System.Runtime.InteropServices;
using WLangage.Runtime;

// A short tour of the WLangage runtime bridge, run against the stand-in VM (stubs/wdvm) that the build puts beside it.
unsafe
{
	string vm = Path.Combine(AppContext.BaseDirectory, "libwdvm.so");
	string wdl = Path.GetTempFileName(), wdp = Path.GetTempFileName();
	// The VM tests show nRunWDL returning the number a project file holds, so this run should
	// print 3.
	File.WriteAllText(wdp, "3");
	// Every call loads the VM library again and reads one named export from it.
	IntPtr Export(string name) => NativeLibrary.GetExport(NativeLibrary.Load(vm), name);

	// WLangage values: ToString and Equals come from getString and opEgal; other members raise error 200019.
	var nom = new Nom { Valeur = "Dupont" };
	// Equals goes through opEgal, so two Nom values with the same Valeur compare equal.
	Console.WriteLine($"WDObjet: {nom}, equal: {nom.Equals(new Nom { Valeur = "Dupont" })}");
	try { nom.getInt(); } catch (ExternalException e) { Console.WriteLine($"WDObjet.getInt: error {e.ErrorCode}"); }

	// The VM: open a WDL library, run a project, release an object, stop.
	int context = LiaisonInstance.nInitWDL(vm, wdl, 0, 0);
	Console.WriteLine($"VM context {context}, project returned {LiaisonInstance.nRunWDL(vm, wdl, 0, 0, wdp)}");
	// Disposing asks the VM to release this object; the release count read next goes up by one
	// only while the VM runs.
	new Instance(context, (void*)0x10).Dispose();
	// wdvm_liberes is read as an int counter of released objects.
	Console.WriteLine($"Objects released by the VM: {*(int*)Export("wdvm_liberes")}");

	// Values between .NET and WLangage.
	using (Parameters parameters = WLangage.Runtime.Environment.GetGlobalExecutionContext().CreateParameters())
	{
		parameters.AddParameter(12.5m);
		parameters.AddParameter(DateTime.Today);
		Console.WriteLine($"Parameters: {parameters.GetParameter(0)}, {parameters.GetParameter(1):d}");
	}

	// A WLangage procedure as a .NET delegate, and as a .NET event handler.
	var somme = new Somme();
	// Get wraps the linked procedure in an Addition, whose calls land in fWLDelegate.
	somme.CreateLink(Export("wdvm_Somme"));
	Console.WriteLine($"Somme(2, 3.5) = {somme.Get()(2, 3.5)}");
	var handler = new Handler();
	handler.AttachWL(IntPtr.Zero, Export("wdvm_Releve"));
	var source = new Source();
	handler.AddHandlerToEvent(source, "Changed");
	source.Raise();
	// The handler procedure records what it received as a null-terminated byte string at
	// wdvm_releve.
	Console.WriteLine($"Event handled, the procedure received: {new string((sbyte*)Export("wdvm_releve"))}");
	GlobalProcedure.Prepare();
	GlobalProcedure.AddParam("un");
	// The call is only prepared: its single parameter waits in pendingCallParameters.
	Console.WriteLine($"Global procedure call pending with {Module1.pendingCallParameters->m_nNombre} parameter");

	// .NET services for the VM: load an assembly, find a type, create and compute instances.
	CXError error = default;
	STOperationDotNet operation = default;
	// fixed pins the strings, so their char pointers stay valid while the module uses them.
	fixed (char* file = typeof(Instance).Assembly.Location, type = "WLangage.Runtime.Instance", add = "op_Addition")
	{
		var assembly = (CDotNetAssembly*)Module1.LoadAssemblyFrom(null, file, &error);
		Console.WriteLine($"HasDotNetType(Instance): {Module1.HasDotNetType(assembly, type)}");
		operation.m_pszOperateur = add;
		// 1.5 + 2 is found as decimal op_Addition on the first operand's type, giving 3.5.
		var sum = (CDotNetInstance*)Module1.ApplyFirstOperator(null, (IDotNetInstance*)Module1.CreateObjectInstance(1.5m), (IDotNetInstance*)Module1.CreateObjectInstance(2m), &operation);
		int day;
		// Friday is 5 in DayOfWeek, so day ends as 5.
		Module1.GetIntegerValue(null, (IDotNetInstance*)Module1.CreateEnumInstance(5, typeof(DayOfWeek), &operation), &day, &operation);
		Console.WriteLine($"1.5 + 2 = {Module1.GetGCHandleTarget(&sum->m_hObjet)}, Friday = {day}");
	}
	// Once the VM is stopped, disposing an Instance releases nothing.
	LiaisonInstance.TermVM();
}

class Nom : WDClasse
{
	public string Valeur;
	public override string getString() => Valeur;
	/// <summary>
	/// autre must be a Nom; any other WDObjet makes the cast throw.
	/// </summary>
	public override bool opEgal(WDObjet autre) => ((Nom)autre).Valeur == Valeur;
}

delegate double Addition(int a, double b);

class Somme : WLangage.Runtime.Delegate
{
	/// <summary>
	/// An unknown delegate type name throws TypeLoadException.
	/// </summary>
	public Addition Get() => (Addition)GetDelegate(typeof(Addition).AssemblyQualifiedName);

	/// <summary>
	/// Keep this signature equal to Addition's, as the delegate calls this method.
	/// </summary>
	public double fWLDelegate(int a, double b)
	{
		using Parameters parameters = CreateParameters();
		parameters.AddParameter(a);
		parameters.AddParameter(b);
		return (double)Execute(parameters, typeof(double));
	}
}

class Handler : CWDDelegateWL
{
	public override object GetDelegate() => new EventHandler(ExecuteDelegateEvents);
}

class Source
{
	public event EventHandler Changed;
	/// <summary>
	/// With no handler attached, raising does nothing.
	/// </summary>
	public void Raise() => Changed?.Invoke(this, EventArgs.Empty);
}
