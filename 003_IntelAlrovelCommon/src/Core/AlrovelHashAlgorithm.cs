namespace Intel.Alrovel.Common.Core
{
    /// <summary>
    /// Hash choices 0, 1 and 2, each with an upper-case alias of the same value.
    /// </summary>
    public enum AlrovelHashAlgorithm
    {
        Sha256,
        SHA256 = Sha256,
        Sha384,
        SHA384 = Sha384,
        Sha512,
        SHA512 = Sha512
    }
}
