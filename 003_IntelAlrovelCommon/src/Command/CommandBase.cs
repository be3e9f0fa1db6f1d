/*
 * Abstract base for commands: each subclass turns itself into a Message and prints itself, and
 * ToString returns that printout.
 */
using Intel.Alrovel.Common.Command.Serialize;
using System;

namespace Intel.Alrovel.Common.Command
{
    [Serializable]
    public abstract class CommandBase
    {
        protected CommandBase(ICommandSerializer commandSerializer)
        {
            CommandSerializer = commandSerializer;
        }

        public abstract Message ToMessage();

        public abstract string PrintObject();
        
        /// <summary>
        /// Kept out of JSON and XML output, so serializing a command does not try to write its own
        /// serializer.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public ICommandSerializer CommandSerializer { get; set; }

        public override string ToString()
        {
            return PrintObject();
        }
    }
}
