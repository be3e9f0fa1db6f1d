namespace Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Commands
{
    using System;
    using System.Collections.ObjectModel;

    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Command.Serialize;
    using Intel.Alrovel.Windows.Core.PeerToPeer.Module.RemoteViewModule.Constants;

    /// <summary>
    /// The remote view get frame response.
    /// </summary>
    public class RemoteViewGetFrameResponse : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteViewGetFrameResponse"/> class.
        /// </summary>
        /// <param name="commandSerializer">
        /// The command serializer.
        /// </param>
        public RemoteViewGetFrameResponse(ICommandSerializer commandSerializer)
            : base(commandSerializer)
        {
            // Starts with an empty collection; with no tiles the payload is just the frame type
            // and id.
            this.Tiles = new Collection<Tile>();
        }

        /// <summary>
        /// Gets or sets the frame type.
        /// </summary>
        public PresentationFrameType FrameType { get; set; }

        /// <summary>
        /// Gets or sets the unique presentation id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the tiles.
        /// </summary>
        public Collection<Tile> Tiles { get; set; }

        /// <summary>
        /// The to message.
        /// </summary>
        /// <returns>
        /// The <see cref="Message"/>.
        /// </returns>
        public override Message ToMessage()
        {
            // Unlike the other commands, the payload comes from the hand-packed binary layout of
            // GetData rather than the shared serializer, so the receiver must read exactly that
            // layout.
            Message message = new Message
            {
                Priority = MessagePriority.Normal,
                Data = this.GetData(),
                DataType = DataType.RemoteViewGetFrameResponse,
                SourceModuleId = RemoteViewMessageConstants.RemoteViewModuleId,
                TargetId = MessageConstants.TargetBroadcastId,
                TargetModuleId = RemoteViewMessageConstants.RemoteViewModuleId
            };
            return message;
        }

        /// <summary>
        /// The print object.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string PrintObject()
        {
            // Tiles is read with a null-conditional, so a null collection prints an empty count
            // here, while GetData would throw on it.
            string baseDisplay = this.GetType().Name + Environment.NewLine
                                 + $"Presentation Id: {this.Id}. "
                                 + $"Frame type: {this.FrameType}.  "
                                 + $"Tile count: {this.Tiles?.Count} ";

            return baseDisplay;
        }

        /// <summary>
        /// Layout: int frame type, presentation id bytes, then per tile an int data length, four
        /// ushorts (left, top, width, height) and the data bytes. Integers use BitConverter's
        /// machine byte order. Example: one tile of 100 bytes with a 16-byte id gives 4 + 16 + 4 +
        /// 100 + 8 = 132 bytes.
        /// </summary>
        private byte[] GetData()
        {
            Console.WriteLine("Building data block ... ");

            // The size must be computed before packing because the array is allocated once; every
            // field written below has to be counted here or Array.Copy runs past the end.
            int dataSize = 4 // frame type int
                           + MessageConstants.SizeOfGuid; // Id guid

            foreach (Tile tile in this.Tiles)
            {
                // Per-tile cost is 12 bytes of header plus the data; the order of terms here does
                // not matter, only the total.
                dataSize += 4 // tile byte length
                            + tile.Data.Length // tile data
                            + 2 // tile left ushort
                            + 2 // tile top ushort
                            + 2 // tile width ushort
                            + 2; // tile height ushort
            }

            Console.WriteLine($"Data size {dataSize}");

            byte[] returnValue = new byte[dataSize];

            int byteIndex = 0;

            // Frame Type 
            Array.Copy(BitConverter.GetBytes((int)this.FrameType), 0, returnValue, byteIndex, 4);
            // Each write advances byteIndex by exactly the byte count counted above, keeping the
            // cursor in step with the size calculation.
            byteIndex += 4;

            // Id
            Array.Copy(this.Id.ToByteArray(), 0, returnValue, byteIndex, MessageConstants.SizeOfGuid);
            byteIndex += MessageConstants.SizeOfGuid;

            // Tiles
            foreach (Tile tile in this.Tiles)
            {
                Console.WriteLine($"Adding tile data... Length: {tile.Data.Length}");
                // The length prefix comes first so a reader knows how many data bytes follow the
                // four ushorts.
                Array.Copy(BitConverter.GetBytes(tile.Data.Length), 0, returnValue, byteIndex, 4);
                byteIndex += 4;

                Console.WriteLine($"Adding tile data... Left: {tile.Left}");
                // Position and size are narrowed to ushort, so values outside 0 to 65535 wrap
                // silently instead of failing.
                Array.Copy(BitConverter.GetBytes((ushort)tile.Left), 0, returnValue, byteIndex, 2);
                byteIndex += 2;

                Console.WriteLine($"Adding tile data... Top: {tile.Top}");
                Array.Copy(BitConverter.GetBytes((ushort)tile.Top), 0, returnValue, byteIndex, 2);
                byteIndex += 2;

                Console.WriteLine($"Adding tile data... Width: {tile.Width}");
                Array.Copy(BitConverter.GetBytes((ushort)tile.Width), 0, returnValue, byteIndex, 2);
                byteIndex += 2;

                Console.WriteLine($"Adding tile data... Height: {tile.Height}");
                Array.Copy(BitConverter.GetBytes((ushort)tile.Height), 0, returnValue, byteIndex, 2);
                byteIndex += 2;

                Console.WriteLine("Adding all bytes for tile data");
                // Data is written last in each tile record, after its header, matching the
                // reader's expected order.
                Array.Copy(tile.Data, 0, returnValue, byteIndex, tile.Data.Length);
                byteIndex += tile.Data.Length;
            }

            // Every byte is written once, so byteIndex ends equal to dataSize.
            return returnValue;
        }
    }
}
