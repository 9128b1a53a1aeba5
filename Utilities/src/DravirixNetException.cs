namespace Utilities {
	using System;
	using System.Runtime.Serialization;

	[Serializable]
	public class DravirixNetException : Exception {
		/// <summary>
		/// Wraps a lower-level failure, keeping it as InnerException so its own stack trace stays
		/// available.
		/// </summary>
		public DravirixNetException(string message, Exception innerException) : base(message, innerException) {
		}

		public DravirixNetException(string message)
			: base(message) {
		}

		/// <summary>
		/// Deserialization constructor, which lets a serializer rebuild this exception from stored
		/// data.
		/// </summary>
		protected DravirixNetException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
	}
}
