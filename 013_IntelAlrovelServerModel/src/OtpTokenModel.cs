/*
 * Holds an Otp string for an organization along with an expiry time stored as a long.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class OtpTokenModel
    {
        public string Otp { get; set; }

        public string OrgId { get; set; }

        public Int64 ExpireDatetimeUtc { get; set; }
    }
}
