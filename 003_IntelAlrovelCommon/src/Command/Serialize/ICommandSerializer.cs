/*
 * Converts commands of any type to bytes and back; each implementation picks the format.
 */
namespace Intel.Alrovel.Common.Command.Serialize
{
    public interface ICommandSerializer
    {
        T Deserialize<T>(byte[] data);
        byte[] Serialize<T>(T command);
    }
}
