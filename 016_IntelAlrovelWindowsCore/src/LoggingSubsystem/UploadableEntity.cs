/*
 * Base for entities that decide for themselves whether they are uploaded; CacheRepo drops any
 * entity that says no.
 */
using System;

namespace Intel.Alrovel.Windows.Core.LoggingSubsystem
{
    public abstract class UploadableEntity : Entity
    {
        public abstract bool ShouldUpload();

        protected UploadableEntity()
        {
        }

        protected UploadableEntity(Guid id) : base(id)
        {
        }
    }
}
