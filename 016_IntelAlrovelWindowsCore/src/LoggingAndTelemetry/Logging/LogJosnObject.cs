/*
 * The root object that is serialized as the JSON body of one logging upload batch.
 */
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.LoggingAndTelemetry.Logging
{
    public class LogJosnObject
    {
        public List<LogJson> Logs { get; set; }
    }
}
