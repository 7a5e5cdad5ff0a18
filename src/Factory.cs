/*
 * Callback shape that builds and returns an object for the given Instance.
 */
namespace WLangage.Runtime
{
	public delegate object Factory(Instance instance);
}
