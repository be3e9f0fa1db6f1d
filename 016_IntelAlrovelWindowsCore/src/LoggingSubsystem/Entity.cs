namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// Constraint type for what a repository handler can write; it has no members.
    /// </summary>
    public abstract class Entity
    {
        protected Entity()
        {
        }
    }
}
