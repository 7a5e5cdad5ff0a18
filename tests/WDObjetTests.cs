/*
 * Checks that a WDClasse subclass's getString and opEgal overrides back ToString and Equals, and
 * that calling a member it does not override throws.
 */
using System.Runtime.InteropServices;
using WLangage.Runtime;
using Xunit;

public class WDObjetTests
{
	class Nom : WDClasse
	{
		public string Valeur;
		public override string getString() => Valeur;
		public override bool opEgal(WDObjet autre) => ((Nom)autre).Valeur == Valeur;
	}

	class AutreNom : Nom
	{
	}

	[Fact]
	public void DerivedClassGetsToStringAndEqualsFromItsOverrides()
	{
		var nom = new Nom { Valeur = "Dupont" };
		Assert.Equal("Dupont", nom.ToString());
		Assert.True(nom.Equals(new Nom { Valeur = "Dupont" }));
		Assert.False(nom.Equals(new Nom { Valeur = "Durand" }));
		// AutreNom inherits this opEgal with an equal Valeur, so false here means Equals must
		// reject a differing runtime type itself.
		Assert.False(nom.Equals(new AutreNom { Valeur = "Dupont" }));
		Assert.False(nom.Equals(null));
	}

	[Fact]
	public void MemberNotOverriddenThrowsWLangageError200019()
	{
		var e = Assert.Throws<ExternalException>(() => new Nom().getInt());
		Assert.Equal(200019, e.ErrorCode);
	}
}
