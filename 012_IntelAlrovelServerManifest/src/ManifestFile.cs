/*
 * One packaged file: its source and target path, plus its content as bytes and a URL.
 */
namespace Intel.Alrovel.Server.Manifest
{
    using System;

    [Serializable]
    public class ManifestFile
    {
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public byte[] FileBytes { get; set; }
        public string FileUrl { get; set; }
    }
}
