using System;
using Intel.Alrovel.Common.Core;

namespace Intel.Alrovel.Windows.Core.Preview.Client
{
    /// <summary>
    /// Pairs a previewing state with the target client's user info. TargetClient starts as an empty
    /// UserInfo, not null.
    /// </summary>
    public class PreviewingStateModel
    {
        public PreviewingState PreviewingState { get; set; }
        public UserInfo TargetClient { get; set; } = new UserInfo();

        public override string ToString()
        {
            string toString = $"{nameof(PreviewingStateModel)}:" +
                $"{Environment.NewLine}{nameof(PreviewingState)}: {PreviewingState}" +
                $"{Environment.NewLine}{nameof(TargetClient)}: {TargetClient}" +
                "";
            return toString;
        }

    }
}
