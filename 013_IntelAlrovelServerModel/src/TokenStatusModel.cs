/*
 * Wraps a single TokenStatus value.
 */
namespace Intel.Alrovel.Server.Model
{
    public class TokenStatusModel
    {
        public TokenStatus TokenStatus { get; set; }
    }
}
