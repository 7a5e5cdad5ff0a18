namespace b
{
	/// <summary>
	/// Progress of a module start-up or shut-down step.
	/// </summary>
	internal enum Progress
	{
		None,
		Started,
		Finished
	}
}
