using System;

namespace Intel.Alrovel.Windows.Core.Moderation
{
    /// <summary>
    /// Result of a role operation: a success flag plus a status detail.
    /// </summary>
    public class RoleResult
    {
        public bool Success { get; set; }

        public RoleResultStatus Status { get; set; }

        public override string ToString()
        {
            string toString = $"{nameof(RoleResult)}:" +
                $"{Environment.NewLine}{nameof(Success)}: {Success}" +
                $"{Environment.NewLine}{nameof(Status)}: {Status}" +
                "";
            return toString;
        }
    }
}
