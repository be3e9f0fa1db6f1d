/*
 * Groups manifest files by target platform: Windows, OS X, Android, Chrome and iOS, each in its
 * own collection.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;
    using System.Collections.ObjectModel;

    [Serializable]
    public class ManifestOsSet
    {
        /// <summary>
        /// All five lists start empty rather than null, so a platform with no files serializes as
        /// an empty list.
        /// </summary>
        public ManifestOsSet()
        {
            Windows = new Collection<ManifestFile>();
            OsX = new Collection<ManifestFile>();
            Android = new Collection<ManifestFile>();
            Chrome = new Collection<ManifestFile>();
            Ios = new Collection<ManifestFile>();
        }

        public Collection<ManifestFile> Windows { get; set; }
        public Collection<ManifestFile> OsX { get; set; }
        public Collection<ManifestFile> Android { get; set; }
        public Collection<ManifestFile> Chrome { get; set; }
        public Collection<ManifestFile> Ios { get; set; }

    }
}
