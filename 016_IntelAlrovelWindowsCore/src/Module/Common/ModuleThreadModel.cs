/*
 * A plain data holder that groups a module proxy with a moderation mode, user info and a message;
 * it has no behavior.
 */
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Module.Common
{
    internal class ModuleThreadModel
    {
        public IModuleProxyBase ModuleProxyBase { get; set; }

        public ModerationMode ModerationMode { get; set; }

        public UserInfo UserInfo { get; set; }

        public Message Message { get; set; }
    }
}
