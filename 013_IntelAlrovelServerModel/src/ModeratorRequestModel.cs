/*
 * Carries a moderator's email and name.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ModeratorRequestModel
    {
        public string Email { get; set; }

        public string Name { get; set; }
    }
}
