/*
 * Describes a moderator by id, name and email, with a paired flag and a moderator token.
 */
namespace Intel.Alrovel.Server.Model
{
    public class Moderator
    {
        public string ModeratorId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool IsPaired { get; set; }

        public string ModeratorToken { get; set; }
    }
}
