/*
 * Decodes an incoming desktop frame request and passes both the decoded command and the raw
 * message to the hub preview manager, which does the rest of the handling.
 */
using System;
using Intel.Alrovel.Common.Command;
using Intel.Alrovel.Windows.Core.Command.Core.Commands;
using Intel.Alrovel.Windows.Core.Context.Hub;
using System.Collections.Generic;
using Intel.Alrovel.Windows.Core.PeerToPeer.Command.CommandReceiver;

namespace Intel.Alrovel.Windows.Core.Command.Hub.CommandReceiver
{
   /// <summary>
   /// Command receiver for DesktopFrameRequestCommands.
   /// </summary>
   public class DesktopFrameRequestCommandReceiver : BaseCommandReceiver
   {

      readonly Dictionary<Guid,Guid> _telemetryPreviews = new Dictionary<Guid, Guid>();

      /// <summary>
      /// Handle the DesktopFrameRequestCommand.
      /// </summary>
      /// <param name="messageReceived">The message received.</param>
      public override void ProcessCommand( Message messageReceived )
      {
         DesktopFrameRequestCommand desktopFrameRequestCommand = CommandSerializer.Deserialize<DesktopFrameRequestCommand>( messageReceived.Data );
         // The raw message goes along with the decoded command, so the preview manager gets the
         // message's routing fields and not just the deserialized payload.
         HubCoreRuntimeContext.Instance.HubCorePreviewManager.ProcessPreviewRequestCommand( messageReceived, desktopFrameRequestCommand );
      }
   }
}
