/*
 * Declares an empty public class with no members or behaviour.
 */
namespace WLangage.Runtime
{
	public class InternalConstructor
	{
	}
}
