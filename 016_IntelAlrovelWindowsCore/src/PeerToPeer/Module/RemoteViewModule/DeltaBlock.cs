/*
 * Describes one rectangle of image bytes plus an encoded flag and group index, and turns it into a
 * Tile with the rectangle's position, size and Data.
 */
using Intel.Alrovel.Common.Command;

namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule
{
    internal class DeltaBlock
    {
        public DeltaBlock()
        {
            // Defaults give a zero-size rectangle, a non-null empty array and GroupIndex -1.
            Rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            Data = new byte[0];
            GroupIndex = -1;
        }

        public System.Drawing.Rectangle Rect { get; set; }

        public bool IsEncoded { get; set; }

        public int GroupIndex { get; set; }

        public byte[] Data { get; set; }

        public Tile ConvertToTile()
        {
            Tile tile = new Tile();
            tile.Data = Data;
            tile.Height = Rect.Height;
            tile.Left = Rect.Left;
            tile.Top = Rect.Top;
            tile.Width = Rect.Width;

            return tile;
        }
    }
}
