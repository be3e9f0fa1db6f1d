/*
 * Carries a server property key and a value for it.
 */
namespace Intel.Alrovel.Server.Model
{
    public class ServerPropertyUpdateModel
    {
        public string Key { get; set; }

        public string Value { get; set; }

    }
}
