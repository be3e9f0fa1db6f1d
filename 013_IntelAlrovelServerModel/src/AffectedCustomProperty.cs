/*
 * Records a custom property name and whether it was found; PropertiesMigrationStatus lists these.
 */
namespace Intel.Alrovel.Server.Model
{
    public class AffectedCustomProperty
    {
        public string Name { get; set; } 

        public bool Found { get; set; } 
    }
}
