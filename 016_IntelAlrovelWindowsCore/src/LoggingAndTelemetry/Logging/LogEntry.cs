using System;
using Intel.Alrovel.Common.Logging;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
	/// <summary>
	/// Container for its severity, message, full message, source, exception, and timestamp.
	/// </summary>
	public class LogEntry
	{
		/// <summary>
		/// The severity of the entry.
		/// </summary>
		public LogLevel Severity { get; set; }
		/// <summary>
		/// The message of the entry.
		/// </summary>
		public String Message { get; set; }
		/// <summary>
		/// The full message of the entry.
		/// </summary>
		public String FullMessage { get; set; }
		/// <summary>
		/// The source of the entry.
		/// </summary>
		public String Source { get; set; }
		/// <summary>
		/// The exception of the entry.
		/// </summary>
		public Exception Exception { get; set; }
		/// <summary>
		/// The timestamp of the entry.
		/// </summary>
		public DateTime Timestamp { get; set; }
	}
}
