/*
 * Carries the timer interval and PIN that HubTcpRangerPinRequester passes to PinReceived handlers.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
  public class PinChangedArgs
  {
    public PinChangedArgs(TimeSpan span, string pin)
    {
      Span = span;
      Pin = pin;
    }

    public TimeSpan Span { get; }
    public string Pin { get; }

  }
}
