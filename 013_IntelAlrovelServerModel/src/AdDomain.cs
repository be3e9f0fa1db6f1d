namespace Intel.Alrovel.Server.Model
{
    /// <summary>
    /// Active directory domain
    /// </summary>
    public class AdDomain
    {
        /// <summary>
        /// Name of AD domain
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Distinguished name of AD domain 
        /// </summary>
        public string DistinguishedName { get; set; }

        /// <summary>
        /// Converts class data into friendly string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Name or DistinguishedName concatenates as empty text, so this never throws.
            return "Name: " + Name + ", DistinguishedName: " + DistinguishedName;
        }
    }
}
