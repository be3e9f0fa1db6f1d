/*
 * Moderator email, name and numeric action, with action defaulting to -1 when unset.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class ModeratorCsv
    {
        public string Email { get; set; }
        public string Name { get; set; }

        public int Action { get; set; } = -1;

    }
}
