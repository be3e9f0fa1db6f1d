/*
 * Operating system codes with explicit values, so the numbers stay fixed.
 */
namespace Intel.Alrovel.Common.Context
{
    public enum Os
    {
        Undefined = 0,
        Windows = 1,
        Mac = 2,
        Ios = 3,
        Android = 4,
        Chrome = 5,
        Linux = 6
    }
}
