using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.Command
{
    public abstract class BaseCommandReceiver
    {
        public static ICommandSerializer CommandSerializer { get; set; }

        public abstract void ProcessCommand(Message messageReceived);
        public virtual event EventHandler<CommandBase> CommandReceived;

        /// <summary>
        /// This private method exists only to use the event so the compiler stops warning that it
        /// is unused.
        /// </summary>
        private void AvoidCompileErrorForEventNotUsed()
        {
            // this is required to prevent code analysis error CS0067 - The event is never used
            CommandReceived?.Invoke(this, null);
        }
    }
}
