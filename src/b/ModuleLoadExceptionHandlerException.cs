using System;

namespace b
{
	/// <summary>
	/// The exception that is thrown when handling the failure of a module load fails in its turn.
	/// </summary>
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public Exception NestedException { get; }

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) :
			base(message, innerException)
		{
			NestedException = nestedException;
		}
	}
}
