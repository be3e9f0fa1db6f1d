namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule
{
    /// <summary>
    /// A changed rectangle of a presentation frame and its image bytes.
    /// </summary>
    public class Tile
    {
        public byte[] Data { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
