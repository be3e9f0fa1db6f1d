/*
 * Takes incoming messages, reacts to user info change events, and exposes the serializer used for
 * commands.
 */
using Intel.Alrovel.Common.Command.Serialize;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Common.Command
{
    public interface ICommandManager
    {
        ICommandSerializer CommandSerializer { get; }
        void MessageReceived(Message messageReceived);
        void OnUserInfoChanged(object sender, UserInfo e);
    }
}
