/*
 * Names a moderator by name and email along with an action string.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class ModeratorAction
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Action { get; set; }
    }
}
