/*
 * Key and value pair with an IsPublic flag held as a string.
 */
namespace Intel.Alrovel.Server.Model
{
    public class DevicePinProperty
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string IsPublic { get; set; }
    }
}
