/*
 * Immutable log entry that carries its own Id, so it can be serialized to JSON, stored, and
 * rebuilt with the same identity.
 */
using System;
using Intel.Alrovel.Common.Logging;
using Newtonsoft.Json;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem.Logging
{
    public class LogEntryEntity : Entity
    {
        public LogLevel Severity { get; }

        public string Source { get; }

        public string Message { get; }

        public DateTime TimeStamp { get; }

        public Guid Module { get; }

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        [JsonConstructor]
        public LogEntryEntity(LogLevel severity, string source, string message, DateTime timeStamp, Guid module, Guid id)
            : this(severity, source, message, timeStamp, module)
        {
            // This runs after the normal constructor has assigned a fresh Id. A stored Id replaces
            // it, and Guid.Empty keeps the fresh one, so a deserialized entity never has an empty
            // Id.
            Id = id == Guid.Empty ? Guid.NewGuid() : id;
        }

        /// <summary>
        /// Normal constructor
        /// </summary>
        public LogEntryEntity(LogLevel severity, string source, string message, DateTime timeStamp, Guid module)
        {
            Severity = severity;
            // Source and Message must be non-null, also for JSON, where a missing property arrives
            // as null and throws here.
            Source = source ?? throw new ArgumentNullException(nameof(source));
            Message = message ?? throw new ArgumentNullException(nameof(message));
            TimeStamp = timeStamp;
            Module = module;
            Id = Guid.NewGuid();
        }
    }
}
