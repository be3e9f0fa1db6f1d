/*
 * Processes desktop frame responses in two stages. ProcessCommand only feeds each message into a
 * message breaker listener. Real work starts when that listener raises CompleteMessage: the
 * message it supplies is parsed into a DesktopFrameResponseCommand and handed to the preview
 * requester. The listener must be supplied at construction, which is where the completion handler
 * is attached.
 */
using System;
using System.IO.Compression;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Common.Logging;
using Intel.Alrovel.MessageBreaker;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Client;
using Message = Intel.Alrovel.Common.Command.Message;
using Size = System.Windows.Size;

namespace Intel.Alrovel.Windows.Core.Command.Client.CommandReceiver
{
    class DesktopFrameResponseCommandReceiver : BaseCommandReceiver
    {
        public IMessageBreakerListener MessageBreakerListener { get; set; }

        public DesktopFrameResponseCommandReceiver(IMessageBreakerListener messageBreakerListener)
        {
            // A null listener is rejected at once, because the next line subscribes to its event.
            MessageBreakerListener = messageBreakerListener ??
                                     throw new ArgumentNullException(nameof(messageBreakerListener));
            MessageBreakerListener.CompleteMessage += MessageBreakerListenerOnCompleteMessage;
        }

        public override void ProcessCommand(Message messageReceived)
        {
            // Nothing is parsed here; parsing happens only in the CompleteMessage handler.
            MessageBreakerListener.IncomingNewMessage(messageReceived);
        }

        private void MessageBreakerListenerOnCompleteMessage(object sender, Message messageReceived)
        {
            try
            {
                DesktopFrameResponseCommand desktopFrameResponseCommand = null;
                // A parse failure is logged by the inner catch and execution continues, so
                // ProcessPreviewResponse is then called with null.
                try
                {
                    desktopFrameResponseCommand = DesktopFrameResponseCommand.FormByteArray(messageReceived.Data, CommandSerializer);
                }
                catch (Exception ex)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(GetType().Name,
                        "At MessageBreakerListenerOnCompleteMessage, unable to parse DesktopFrameResponseCommand FormByteArray.", ex);
                }

                ClientCoreRuntimeContext.Instance.ClientCorePreviewRequester.ProcessPreviewResponse(desktopFrameResponseCommand);
            }
            catch (Exception e)
            {
                // LogManager is read with a null-conditional here, so a missing log manager does
                // not throw from inside the catch block.
                ClientCoreRuntimeContext.Instance.LogManager?.LogException(this.GetType().Name, "At MessageBreakerListenerOnCompleteMessage",e);
            }
        }

        
    }
}
