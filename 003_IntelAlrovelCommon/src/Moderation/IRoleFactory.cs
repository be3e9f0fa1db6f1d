/*
 * Maps a core moderation role id to its Role object.
 */
namespace Intel.Alrovel.Common.Moderation
{
    public interface IRoleFactory
    {
        Role Get(Core.ModerationRole roleId);

    }
}
