/*
 * Base class for WLangage values that declares every assignment, getter and operator as a virtual
 * method over a fixed set of argument kinds. Each of these base versions passes error code 200019
 * to Module1.ThrowNativeError and then returns a default, so only overrides supply real behaviour.
 * Equals and ToString route .NET equality and text conversion into opEgal and getString, and
 * eGetTypeWL gives the type code that Marshalling treats as a class value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WLangage.Runtime
{
	/// <summary>
	/// Contient tous les objets (chaine, entiers, fenetres,...)
	/// </summary>
	public class WDObjet
	{
		/// <summary>
		/// Returns 37 with no error, the code Marshalling.GetValeur sends to a registered class
		/// factory; WDClasse keeps the same value.
		/// </summary>
		unsafe public virtual ushort eGetTypeWL()
		{
			return 37;
		}

		/// <summary>
		/// WDClasse overrides this to return null without an error, but the base passes error
		/// 200019 to ThrowNativeError; the null after it is what a caller sees only if that call
		/// returns.
		/// </summary>
		public virtual WDObjet pclGetClone()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// A null argument gives false; otherwise the runtime types must match exactly, so a
		/// WDClasse compared with a plain WDObjet is false before opEgal is consulted.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object pclObject)
		{
			if (pclObject == null)
			{
				return false;
			}
			Type type = GetType();
			Type type2 = pclObject.GetType();
			if (type != type2)
			{
				return false;
			}
			// The cast cannot fail since both types are equal; on a base instance opEgal(WDObjet)
			// itself reaches the native error.
			return opEgal((WDObjet)pclObject);
		}

		/// <summary>
		/// Routes .NET text conversion, including string concatenation and interpolation, into
		/// getString, so a type that does not override getString reaches the native error here.
		/// </summary>
		public override string ToString()
		{
			return getString();
		}

		/// <summary>
		/// The setValeur overloads let one assignment accept a date, a native character pointer,
		/// double, bool, string, long, int or another WDObjet.
		/// </summary>
		public virtual void setValeur(DateTime A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// Passing null to setValeur is ambiguous between this char* overload, string and WDObjet,
		/// so callers must cast to pick one.
		/// </summary>
		unsafe public virtual void setValeur(char* A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		public virtual void setValeur(double A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// U1 marshalling makes the bool one byte when called through interop; direct managed calls
		/// are unaffected.
		/// </summary>
		public virtual void setValeur([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		public virtual void setValeur(string A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// A uint argument resolves to this long overload, since uint has no implicit conversion to
		/// int and long is preferred over double.
		/// </summary>
		public virtual void setValeur(long A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// Byte, short and char arguments resolve to this int overload, the best of the numeric
		/// candidates.
		/// </summary>
		public virtual void setValeur(int A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// Overriding this WDObjet overload does not cover the others; each overload a subclass
		/// leaves alone still reaches the base error.
		/// </summary>
		public virtual void setValeur(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
		}

		/// <summary>
		/// Each base getter passes error 200019 to ThrowNativeError; the null, zero or false after
		/// it is returned only if that call comes back.
		/// </summary>
		public virtual string getString()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// getInt and getLong are separate virtuals, so a subclass overriding only getLong still
		/// fails on getInt.
		/// </summary>
		public virtual int getInt()
		{
			Module1.ThrowNativeError(200019u);
			return 0;
		}

		public virtual long getLong()
		{
			Module1.ThrowNativeError(200019u);
			return 0L;
		}

		public virtual double getDouble()
		{
			Module1.ThrowNativeError(200019u);
			return 0.0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool getBoolean()
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// Binary arithmetic operators each come in string, double, bool, long, int and WDObjet
		/// overloads; opPlus(null) is ambiguous between string and WDObjet and does not compile.
		/// </summary>
		public virtual WDObjet opPlus(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// A float argument has only a double candidate, so opPlus(1.5f) lands here.
		/// </summary>
		public virtual WDObjet opPlus(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opPlus([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opPlus(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opPlus(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opPlus(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// opMoins mirrors the opPlus overload set, string included, so a string subtraction
		/// compiles and fails only at run time in the base.
		/// </summary>
		public virtual WDObjet opMoins(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoins(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoins([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoins(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoins(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoins(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// A decimal argument matches no opMult overload, since decimal has no implicit conversion
		/// to double, long or int; such calls do not compile.
		/// </summary>
		public virtual WDObjet opMult(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMult(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMult([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMult(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMult(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMult(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// opDiv(0) binds to the int overload at compile time; in the base it reaches the native
		/// error whatever the divisor, zero included.
		/// </summary>
		public virtual WDObjet opDiv(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDiv([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDiv(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDiv(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDiv(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDiv(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// Comparison operators return bool rather than WDObjet; because false follows the error
		/// call, a caller that gets past it sees every base comparison as false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSup(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// opSupEgal is its own virtual, not built from opSup and opEgal, so a subclass overriding
		/// only those two still fails here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opSupEgal(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// opInf has no default built from opSup either: x.opInf(3) on a subclass overriding only
		/// opSup(int) still reaches the base error.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInf(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// Each opInfEgal overload is independent of opInf and opEgal and must be overridden for
		/// every argument kind a subclass accepts.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opInfEgal(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// Of these overloads Equals uses only opEgal(WDObjet), so overriding that one is enough
		/// for .NET equality between objects of one type.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgal(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// opDiff is separate from opEgal and does not negate it; a subclass must override both to
		/// give consistent answers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opDiff(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// The unary operators opInc, opDec and opMoinsUnaire take no argument, so a subclass needs
		/// just one override per operator.
		/// </summary>
		public virtual WDObjet opInc()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opDec()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMoinsUnaire()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// opMod accepts the same argument kinds as opDiv, bool and string included, and its base
		/// versions fail the same way at run time.
		/// </summary>
		public virtual WDObjet opMod(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMod([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMod(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMod(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMod(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		public virtual WDObjet opMod(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}

		/// <summary>
		/// A string literal binds to the string overload, while a char such as 'a' binds to the int
		/// overload, since char has no implicit conversion to string.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opCommencePar(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// opEgalSouple and opEgalTresSouple are virtuals distinct from opEgal and from each other,
		/// so a subclass that only overrides opEgal still reaches the base error through them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalSouple(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple(double A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple([MarshalAs(UnmanagedType.U1)]bool A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple(string A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple(long A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple(int A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool opEgalTresSouple(WDObjet A_0)
		{
			Module1.ThrowNativeError(200019u);
			return false;
		}

		/// <summary>
		/// The pointer return makes this callable only from unsafe code; the base has no CAny slot
		/// and returns null only if the error call comes back.
		/// </summary>
		unsafe public virtual CAny* _pclGetInternalValue()
		{
			Module1.ThrowNativeError(200019u);
			return null;
		}
	}
}
