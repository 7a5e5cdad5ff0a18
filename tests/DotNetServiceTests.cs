/*
 * Calls the module's .NET services directly, the way the VM would. The tests load assemblies by
 * name, from a file or by scanning a folder, and look up types. They build objects from VM stack
 * cells, wrap enums, exceptions and plain objects as native instances, and apply operators,
 * comparisons and integer conversion to those instances. Native records are mostly created zeroed
 * on the stack, and results are read back through their handles. Failing services return null or 0
 * and leave a message in the error record they were given.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using WLangage.Runtime;
using Xunit;

/// <summary>
/// Both constructors take a string second, so which one runs depends only on the first argument.
/// </summary>
public class Compte
{
	public int Numero;
	public string Nom;
	public Compte(DateTime ouverture, string nom) { Nom = nom; }
	public Compte(int numero, string nom) { Numero = numero; Nom = nom; }
}

/// <summary>
/// + is defined only for Metres on the left and double on the right, which lets the operator
/// lookups be told apart.
/// </summary>
public struct Metres
{
	public double Valeur;
	public static Metres operator +(Metres a, double b) => new Metres { Valeur = a.Valeur + b };
}

public unsafe class DotNetServiceTests
{
	/// <summary>
	/// Reads the .NET object back out of an instance's object handle.
	/// </summary>
	static object Target(CDotNetInstance* instance) => Module1.GetGCHandleTarget(&instance->m_hObjet);

	/// <summary>
	/// Turns a native error message back into a .NET string.
	/// </summary>
	static string Error(CTString* message) => Module1.PtrToString(message->m_psz);

	[Fact]
	public void LoadAssemblyByNameFromAPathAndFromAFile()
	{
		CXError error = default;
		string path = typeof(Instance).Assembly.Location;
		fixed (char* name = "WLangage.Runtime", file = path, missing = "/nonexistent/absent.dll")
		{
			var byName = (CDotNetAssembly*)Module1.LoadAssembly(null, name, &error);
			// Loading by simple name gives back the runtime assembly that is already loaded.
			Assert.Same(typeof(Instance).Assembly, Module1.GetAssemblyHandle(&byName->m_hAssembly));
			var from = (CDotNetAssembly*)Module1.LoadAssemblyFrom(null, file, &error);
			Assert.Equal(path, Module1.GetAssemblyHandle(&from->m_hAssembly).Location);
			var fromFile = (CDotNetAssembly*)Module1.LoadAssemblyFile(null, file, &error);
			Assert.Equal(path, Module1.GetAssemblyHandle(&fromFile->m_hAssembly).Location);
			Module1.ReleaseDotNetAssembly(byName);

			// A missing file gives null, and the error message names the file.
			Assert.True(Module1.LoadAssemblyFrom(null, missing, &error) == null);
			Assert.Contains("absent.dll", Error(&error.m_sMessage));
		}
	}

	[Fact]
	public void FindAssembliesKeepsTheAssembliesOfAFolder()
	{
		string dir = Directory.CreateTempSubdirectory().FullName;
		File.Copy(typeof(Instance).Assembly.Location, Path.Combine(dir, "WLangage.Runtime.dll"));
		File.Copy(typeof(Assert).Assembly.Location, Path.Combine(dir, "xunit.assert.dll"));
		// A file named .dll that is not an assembly, so the scan must skip it.
		File.WriteAllText(Path.Combine(dir, "notes.dll"), "not an assembly");
		CDotNetFinder finder = default;
		fixed (char* pszDir = dir)
		{
			// The scan returns 1 and keeps the two real assemblies but not notes.dll.
			Assert.Equal(1, Module1.FindAssemblies(&finder, pszDir));
		}
		// The finder's path array is read through the buffer-table layout; both are 16 bytes.
		var paths = (CTableauDeBuffer*)&finder.m_tabChemins;
		string[] found = Enumerable.Range(0, paths->m_nNombre).Select(i => Path.GetFileName(new string((char*)paths->m_ppBuffers[i]))).OrderBy(n => n).ToArray();
		Assert.Equal(new[] { "WLangage.Runtime.dll", "xunit.assert.dll" }, found);

		// Releasing the path array leaves its count at 0.
		Module1.ReleasePathArray(&finder.m_tabChemins);
		Assert.Equal(0, paths->m_nNombre);
	}

	[Fact]
	public void FindATypeOfALoadedAssembly()
	{
		CXError error = default;
		fixed (char* file = typeof(Compte).Assembly.Location, name = typeof(Compte).FullName, unknown = "Nope.NoType")
		{
			var assembly = (CDotNetAssembly*)Module1.LoadAssemblyFrom(null, file, &error);
			// HasDotNetType answers 1 for a known full name and 0 otherwise.
			Assert.Equal(1, Module1.HasDotNetType(assembly, name));
			Assert.Equal(0, Module1.HasDotNetType(assembly, unknown));
			CDotNetType* type = Module1.CreateDotNetType(assembly, name);
			Assert.Equal(typeof(Compte), Module1.GetTypeTarget(&type->m_hType));
			// For an unknown name CreateDotNetType returns null instead of a type record.
			Assert.True(Module1.CreateDotNetType(assembly, unknown) == null);
		}
	}

	[Fact]
	public void InvokeConstructorWithTheVMStackValues()
	{
		// The type record is allocated at its 64-byte size and initialised for Compte.
		CDotNetType* type = Module1.InitDotNetType((CDotNetType*)Module1.@new(64uL), typeof(Compte));
		// Two stack cells form the level the constructor reads its arguments from, first cell
		// first.
		CAny* stack = stackalloc CAny[2];
		CSLevel level = new CSLevel { m_pValeurs = stack };
		STOperationDotNet operation = default;
		Module1.SetNativeValue(&stack[0], 7, null);
		Module1.SetNativeValue(&stack[1], "Dupont", null);
		// An int and a string select Compte(int, string): Numero 7, Nom "Dupont".
		var compte = Assert.IsType<Compte>(Module1.InvokeConstructor(type, &level, 2, &operation));
		Assert.Equal((7, "Dupont"), (compte.Numero, compte.Nom));

		// "sept" fits neither the int nor the DateTime parameter, so no constructor matches.
		Module1.SetNativeValue(&stack[0], "sept", null);
		Assert.Null(Module1.InvokeConstructor(type, &level, 2, &operation));
		// On failure InvokeConstructor returns null and its error message names the type.
		Assert.Contains("Compte", Error(&operation.m_sErreur));
	}

	[Fact]
	public void EnumAndExceptionInstancesHoldTheirValue()
	{
		STOperationDotNet operation = default;
		// The enum instance built from the integer 2 holds DayOfWeek.Tuesday.
		Assert.Equal(DayOfWeek.Tuesday, Target(Module1.CreateEnumInstance(2, typeof(DayOfWeek), &operation)));
		var exception = new InvalidOperationException("échec");
		// An exception instance keeps the very same exception object.
		Assert.Same(exception, Target((CDotNetInstance*)Module1.CreateExceptionInstance(exception)));
	}

	[Fact]
	public void DestroyFreesTheHandlesAnObjectHolds()
	{
		CDotNetConstructor constructor = default;
		// Each pair fills a handle slot in a zeroed record, then destroys the record.
		Module1.SetConstructorInfo(Module1.AllocConstructorHandle(&constructor.m_hConstructeur), typeof(Compte).GetConstructors()[0]);
		Module1.DestroyDotNetConstructor(&constructor);
		CDotNetField field = default;
		Module1.SetFieldInfo(Module1.AllocFieldHandle(&field.m_hChamp), typeof(Compte).GetField("Nom"));
		Module1.DestroyDotNetField(&field);
		CDotNetMethod method = default;
		Module1.SetMethodInfo(Module1.AllocMethodHandle(&method.m_hMethode), typeof(Compte).GetMethod("ToString"));
		Module1.DestroyDotNetMethod(&method);
		CDotNetModule module = default;
		Module1.SetModuleTarget(Module1.AllocModuleHandle(&module.m_hModule), typeof(Compte).Module);
		Module1.DestroyDotNetModule(&module);
		CDotNetParameter parameter = default;
		Module1.SetParameterInfo(Module1.AllocParameterHandle(&parameter.m_hParametre), typeof(Compte).GetConstructors()[0].GetParameters()[0]);
		Module1.DestroyDotNetParameter(&parameter);
		CDotNetProperty property = default;
		Module1.SetPropertyInfo(Module1.AllocPropertyHandle(&property.m_hPropriete), typeof(string).GetProperty("Length"));
		Module1.DestroyDotNetProperty(&property);
		// After each Destroy, the first eight bytes of the record, its handle slot, read 0 again.
		Assert.Equal(new long[6], new[] { *(long*)&constructor, *(long*)&field, *(long*)&method, *(long*)&module, *(long*)&parameter, *(long*)&property });
	}

	/// <summary>
	/// The operator name points into a pinned string, so the call must run inside fixed. The error
	/// is read whatever the outcome, and a null result maps to null.
	/// </summary>
	static object Apply(string op, Func<IntPtr, IntPtr> apply, out string error)
	{
		STOperationDotNet operation = default;
		fixed (char* name = op)
		{
			operation.m_pszOperateur = name;
			var result = (CDotNetInstance*)apply((IntPtr)(&operation));
			error = Error(&operation.m_sErreur);
			return result == null ? null : Target(result);
		}
	}

	[Fact]
	public void CompareTwoInstances()
	{
		STOperationDotNet operation = default;
		var monday = (IDotNetInstance*)Module1.CreateEnumInstance(1, typeof(DayOfWeek), &operation);
		var friday = (IDotNetInstance*)Module1.CreateEnumInstance(5, typeof(DayOfWeek), &operation);
		// Comparison follows the enum values: Monday 1 against Friday 5 is negative, the reverse
		// positive.
		Assert.True(Module1.CompareInstances(null, monday, friday) < 0);
		Assert.Equal(0, Module1.CompareInstances(null, friday, friday));
		Assert.True(Module1.CompareInstances(null, friday, monday) > 0);
	}

	[Fact]
	public void ApplyADotNetOperator()
	{
		var a = (IDotNetInstance*)Module1.CreateObjectInstance(2.5m);
		var b = (IDotNetInstance*)Module1.CreateObjectInstance(4m);
		// 2.5 + 4 gives 6.5; the unary negation uses only a and gives -2.5.
		Assert.Equal(6.5m, Apply("op_Addition", op => (IntPtr)Module1.ApplyFirstOperator(null, a, b, (STOperationDotNet*)op), out _));
		Assert.Equal(-2.5m, Apply("op_UnaryNegation", op => (IntPtr)Module1.ApplyUnaryOperator(null, a, (STOperationDotNet*)op), out _));
		// decimal has no op_LeftShift, so the result is null and the error names the operator.
		Assert.Null(Apply("op_LeftShift", op => (IntPtr)Module1.ApplyFirstOperator(null, a, b, (STOperationDotNet*)op), out string error));
		Assert.Contains("op_LeftShift", error);
	}

	[Fact]
	public void BinaryOperatorsLookForTheMethodWhereTheirRuleSays()
	{
		var metres = (IDotNetInstance*)Module1.CreateObjectInstance(new Metres { Valeur = 1 });
		var number = (IDotNetInstance*)Module1.CreateObjectInstance(2.0);
		// The first lookup finds Metres + double: 1 + 2.0 gives Valeur 3.0.
		Assert.Equal(3.0, ((Metres)Apply("op_Addition", op => (IntPtr)Module1.ApplyFirstOperator(null, metres, number, (STOperationDotNet*)op), out _)).Valeur);
		// The second lookup finds no addition for these operands and returns null.
		Assert.Null(Apply("op_Addition", op => (IntPtr)Module1.ApplySecondOperator(null, metres, number, (STOperationDotNet*)op), out _));
		// The third lookup finds the operator again and also gives 3.0.
		Assert.Equal(3.0, ((Metres)Apply("op_Addition", op => (IntPtr)Module1.ApplyThirdOperator(null, metres, number, (STOperationDotNet*)op), out _)).Valeur);
	}

	[Fact]
	public void IntegerValueOfAnInstance()
	{
		STOperationDotNet operation = default;
		int value;
		var tuesday = (IDotNetInstance*)Module1.CreateEnumInstance(2, typeof(DayOfWeek), &operation);
		// Tuesday converts with result 1 and value 2.
		Assert.Equal(1, Module1.GetIntegerValue(null, tuesday, &value, &operation));
		Assert.Equal(2, value);
		// The string "deux" has no integer value: the call returns 0 and sets a non-empty error.
		Assert.Equal(0, Module1.GetIntegerValue(null, (IDotNetInstance*)Module1.CreateObjectInstance("deux"), &value, &operation));
		Assert.NotEqual("", Error(&operation.m_sErreur));
	}
}
