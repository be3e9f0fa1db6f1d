/*
 * Wraps a single long token string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class Token
    {
        public string LongToken { get; set; }
    }
}
