using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    /// <summary>
    /// Constraint type for what a repository handler can write.
    /// </summary>
    public abstract class Entity
    {
        /// <summary>
        /// Names the entity's cache file; entities with the same Id are the same entity.
        /// </summary>
        public Guid Id { get; protected set; }

        protected Entity() : this(Guid.NewGuid())
        {
        }

        protected Entity(Guid id)
        {
            Id = id;
        }

        public override bool Equals(object obj) => obj is Entity other && other.GetType() == GetType() && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
