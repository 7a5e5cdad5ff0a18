using System;
using System.Runtime.Serialization;

namespace b
{
	/// <summary>
	/// The exception that is thrown when the module fails to load.
	/// </summary>
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		/// <summary>
		/// Message used when a nested exception occurred while the module failed to load.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception " +
			"that caused the C++ module to fail to load.\n";

		#region Inherited Constructors

		/// <summary>
		/// The deserialization constructor stays protected, as the ISerializable pattern expects
		/// for a type that is not sealed.
		/// </summary>
		protected ModuleLoadException(
			SerializationInfo info,
			StreamingContext context) :
			base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException) :
			base(message, innerException)
		{
		}

		public ModuleLoadException(string message) :
			base(message)
		{
		}

		#endregion

	}
}
