/*
 * Checks that values survive the trip into native cells and back. Parameters lists are built with
 * no context and filled with values of many kinds, which must come back equal and of the same
 * type. Return cells are written by hand and converted to a requested type, and SetValue and
 * GetValue are checked too. A VM object cell is turned into a .NET object through a class factory
 * and passed back, and disposing it releases the VM object.
 */
using System;
using System.Collections.Generic;
using WLangage.Runtime;
using Xunit;

public unsafe class MarshallingTests
{
	/// <summary>
	/// The Instance is kept in a private field named m_Instance, the field ToNativeValue reads by
	/// reflection.
	/// </summary>
	class Client
	{
		private Instance m_Instance;
		public Client(Instance instance) { m_Instance = instance; }
		public Instance Instance => m_Instance;
	}

	[Fact]
	public void ValuesPassedToWLangageComeBackEqualAndOfTheirType()
	{
		object[] values = { true, 42, 42L, 2.5, 12.34m, new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), "héllo", 'é', new List<int> { 1 } };
		using Parameters parameters = new Parameters(null);
		foreach (object value in values)
		{
			parameters.AddParameter(value);
		}
		for (int i = 0; i < values.Length; i++)
		{
			Assert.Equal(values[i], parameters.GetParameter(i));
			// Each value keeps its exact type as well as its value, so 42 stays int and 42L stays
			// long.
			Assert.IsType(values[i].GetType(), parameters.GetParameter(i));
		}
		// The return cell is filled directly, then read back as the requested type.
		Module1.SetNativeValue(parameters.m_Parametres->m_pRetour, 2.5, null);
		Assert.Equal(2.5, parameters.GetReturnValue(typeof(double)));
	}

	[Fact]
	public void NullEmptyStringAndConversionComeBackRight()
	{
		using Parameters parameters = new Parameters(null);
		parameters.AddParameter(null);
		parameters.AddParameter("");
		Assert.Null(parameters.GetParameter(0));
		Assert.Equal("", parameters.GetParameter(1));
		// decimal.MaxValue overflows on the way in, and the list still holds only its first two
		// values.
		Assert.Throws<OverflowException>(() => parameters.AddParameter(decimal.MaxValue));
		Assert.Equal(2, parameters.m_Parametres->m_nNombre);
		Module1.SetNativeValue(parameters.m_Parametres->m_pRetour, 5, null);
		// An int 5 in the return cell comes back converted to the long 5L.
		Assert.Equal(5L, parameters.GetReturnValue(typeof(long)));
		// This explicit Dispose is followed by the one from using, so disposing twice must be
		// harmless.
		parameters.Dispose();
	}

	[Fact]
	public void SetValueHoldsItsValueAndGetValueConvertsTheReturnValue()
	{
		using SetValue set = new SetValue(null, "abc");
		Assert.Equal(1, set.m_Parametres->m_nNombre);
		Assert.Equal("abc", Marshalling.GetParametre(set.m_Parametres, 0, null));

		using GetValue get = new GetValue(null);
		Module1.SetNativeValue(get.m_Parametres->m_pRetour, 7, null);
		// GetValue converts the stored 7 to the double 7.0.
		Assert.Equal(7.0, get.ConvertTo(typeof(double)));
	}

	[Fact]
	public void WLangageObjectComesBackThroughTheFactoryOfItsClass()
	{
		int context = Vm.Start();
		Marshalling.DeclareClasse(1001, instance => new Client(instance));
		using Parameters parameters = WLangage.Runtime.Environment.GetGlobalExecutionContext().CreateParameters();
		CAny* value = parameters.m_Parametres->m_pRetour;
		// The cell is filled by hand as a VM object, code 37, of class 1001, so the factory
		// declared for 1001 builds the Client.
		value->m_eType = 37;
		value->m_nValeur = 0x1234;
		value->m_nClasse = 1001;
		value->m_nContexte = context;

		Client client = Assert.IsType<Client>(parameters.GetReturnValue(typeof(Client)));
		Assert.Equal(0x1234, (long)client.Instance.GetHandleObjetWL());
		// Passing the Client back writes code 37 and the same object handle it came with.
		parameters.AddParameter(client);
		Assert.Equal(37, parameters.m_Parametres->m_pValeurs[0].m_eType);
		Assert.Equal(0x1234, parameters.m_Parametres->m_pValeurs[0].m_nValeur);

		int released = Vm.Released;
		// Disposing the wrapped instance releases its VM object exactly once.
		client.Instance.Dispose();
		Assert.Equal(released + 1, Vm.Released);
	}
}
