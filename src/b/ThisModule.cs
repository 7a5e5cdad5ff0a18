namespace b
{
	/// <summary>
	/// Marks this module: its type gives the module's handle.
	/// </summary>
	internal class ThisModule
	{
	}
}
