/*
 * Carries a captured desktop frame back to the requester, together with a preview status and the
 * two user ids. Unlike the neighbouring commands it does not use the serializer: ToMessage packs a
 * fixed 34-byte binary header followed by the raw frame bytes. The static FormByteArray reverses
 * that layout, so the two methods must change together. The header holds a two-byte status, then
 * the requester Guid, then the target Guid, with each Guid taking 16 bytes.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Command.Serialize;

namespace Intel.Alrovel.Windows.Core.Command.Core.Commands
{
    public class DesktopFrameResponseCommand : CommandBase
    {
        /// <summary>
        /// Status takes two bytes in the header; the writer casts it to ushort and the reader to
        /// Int16, which share the same 16 bits.
        /// </summary>
        const int PreviewResponseStatusByteSize = sizeof(Int16);

        const int GuidToBytesSize = 16;
        
        /// <summary>
        /// 2 + 16 * 2 = 34 bytes come before the frame, so the frame always starts at byte 34 of
        /// the payload.
        /// </summary>
        const int CompleteHeaderSize = PreviewResponseStatusByteSize
                                       + GuidToBytesSize * 2;
        
        public DesktopFrameResponseCommand(ICommandSerializer commandSerializer) : base(commandSerializer)
        {
        }

        public PreviewResponseStatus PreviewResponseStatus { get; set; }

        public byte[] Frame { get; set; }

        public Guid RequesterUserId { get; set; }
        
        public Guid TargetUserId { get; set; }
        
        public override Message ToMessage()
        {
            Message message = new Message();

            // This command is sent at Low priority, while the other commands in this folder use
            // Normal.
            message.Priority = MessagePriority.Low;
            message.SourceId = MessageConstants.CoreId;
            // If packing throws, ToByteArray returns null and the message carries no data.
            message.Data = ToByteArray(Frame);
            message.DataType = (int)CommandName.DesktopFrameResponse;
            message.SourceModuleId = MessageConstants.CoreId;
            message.TargetId = MessageConstants.TargetBroadcastId;
            message.TargetModuleId = MessageConstants.CoreId;

            return message;
        }

        public override string PrintObject()
        {
            string str = this.GetType().Name + ":" + 
                $"{Environment.NewLine}{nameof(PreviewResponseStatus)}: {PreviewResponseStatus}"+
                $"{Environment.NewLine}Has {nameof(Frame)}: {(Frame != null && Frame.Length != 0)}" +
                $"{Environment.NewLine}{nameof(RequesterUserId)}: {RequesterUserId}" +
                $"{Environment.NewLine}{nameof(TargetUserId)}: {TargetUserId}";
            return str;
        }

        public static DesktopFrameResponseCommand FormByteArray(byte[] messageData, ICommandSerializer commandSerializer)
        {
            DesktopFrameResponseCommand command = new DesktopFrameResponseCommand(commandSerializer);

            int offset = 0;
            // Everything after the header is frame: a 1034-byte payload yields a 1000-byte frame,
            // while a payload under 34 bytes makes this negative and the allocation below throws.
            var frameByteSize = messageData.Length - CompleteHeaderSize;
            
            // BitConverter reads in the machine's byte order, matching the BitConverter.GetBytes
            // call in ToByteArray.
            var responseStatus = (PreviewResponseStatus)BitConverter.ToInt16(messageData, offset);
            offset += PreviewResponseStatusByteSize;
            
            byte[] requestGuidBytes = new byte[GuidToBytesSize];
            Array.Copy(messageData, offset, requestGuidBytes, 0, GuidToBytesSize);
            offset += GuidToBytesSize;
            
            byte[] targetGuidBytes = new byte[GuidToBytesSize];
            Array.Copy(messageData, offset, targetGuidBytes, 0, GuidToBytesSize);
            offset += GuidToBytesSize;

            byte[] frame = new byte[frameByteSize];
            Array.Copy(messageData, offset, frame, 0, frameByteSize);

            command.Frame = frame;
            command.RequesterUserId = new Guid(requestGuidBytes);
            command.TargetUserId = new Guid(targetGuidBytes);
            command.PreviewResponseStatus = responseStatus;

            return command;
        }

        private byte[] ToByteArray(byte[] frame)
        {
            try
            {
                // A null frame is treated as empty, so the result is a 34-byte buffer holding only
                // the header.
                if (frame == null) frame = new byte[0];
                byte[] data = new byte[frame.Length + CompleteHeaderSize];

                Array.Copy(
                    sourceArray: BitConverter.GetBytes((ushort)PreviewResponseStatus),
                    sourceIndex: 0,
                    destinationArray: data,
                    destinationIndex: 0,
                    length: PreviewResponseStatusByteSize);

                // The requester Guid fills bytes 2 to 17, directly after the status.
                Array.Copy(
                    sourceArray: RequesterUserId.ToByteArray(),
                    sourceIndex: 0,
                    destinationArray: data,
                    destinationIndex: 2,
                    length: GuidToBytesSize);

                // The target Guid fills bytes 18 to 33, the offset GuidToBytesSize + 2.
                Array.Copy(
                    sourceArray: TargetUserId.ToByteArray(),
                    sourceIndex: 0,
                    destinationArray: data,
                    destinationIndex: GuidToBytesSize + 2,
                    length: GuidToBytesSize);

                frame.CopyTo(data, CompleteHeaderSize);

                return data;
            }
            catch
            {
                return null;
            }
        }
        
    }
}
