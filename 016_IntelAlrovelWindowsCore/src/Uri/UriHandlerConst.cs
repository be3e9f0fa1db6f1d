namespace Intel.Alrovel.Windows.Core.Uri
{
    /// <summary>
    /// The uri handler commands class.
    /// </summary>
    public class UriHandlerCommandsConst
    {
        /// <summary>
        /// Uri's Connect command <para />
        /// Sample Connect Uri for the Client: intelunite-client:connect?MEETINGID={guid}&amp;ORGID={guid}&amp;ORGNAME={escaped-string}&amp;SERVERURL={url}&amp;TOKEN={string}<para />
        /// Sample Connect Uri for the Hub: intelunite-client:connect?MACHINENAME={string}&amp;PIN={string}
        /// </summary>
        public const string Connect = "CONNECT";

        /// <summary>
        /// Uri's Disconnect command <para />
        /// Sample Disconnect Uri: intelunite-client:disconnect
        /// </summary>
        public const string Disconnect = "DISCONNECT";

        /// <summary>
        /// Uri's Register command <para />
        /// Sample Register Uri: intelunite-client:register?ORGID={guid}&amp;SERVERURL={url}&amp;TOKEN={string}
        /// </summary>
        public const string Register = "REGISTER";

        /// <summary>
        /// Uri's Moderator command <para />
        /// Sample Moderator Uri: intelunite-client:moderator?MEETINGID={guid}&amp;ORGID={guid}&amp;ORGNAME={escaped-string}&amp;SERVERURL={url}&amp;TOKEN={string}
        /// </summary>
        public const string Moderator = "MODERATOR";

        /// <summary>
        /// Uri's Pair command <para />
        /// Sample Pair Uri: intelunite-client:pair?HUBPORT={int}&amp;HUBSHA256={string}
        /// </summary>
        public const string Pair = "PAIR";

        /// <summary>
        /// Uri's Set Moderation Token command <para />
        /// Sample Set Moderation Token Uri: intelunite-client:setmoderationtoken?MEETINGID={guid}&amp;ORGID={guid}&amp;SERVERURL={url}&amp;TOKEN={string}
        /// </summary>
        public const string SetModerationToken = "SETMODERATIONTOKEN";

        /// <summary>
        /// Uri's GoToForeground command <para />
        /// Sample GoToForeground Uri: intelunite-client:gotoforeground?SENDERMODULEID={guid-string}&amp;RECEIVERMODULEID={guid-string}
        /// </summary>
        public const string GoToForeground = "GOTOFOREGROUND";
    }

    /// <summary>
    /// Possible url param names
    /// </summary>
    public class UriHandlerParametersConst
    {
        /// <summary>
        /// Uri's pin query parameter
        /// </summary>
        public const string UriParameterPin = "PIN";

        /// <summary>
        /// Uri's meeting Id query parameter
        /// </summary>
        public const string UriParameterMeetingId = "MEETINGID";

        /// <summary>
        /// Uri's server url query parameter
        /// </summary>
        public const string UriParameterServerUrl = "SERVERURL";

        /// <summary>
        /// Uri's organization Id query parameter
        /// </summary>
        public const string UriParameterOrgId = "ORGID";

        /// <summary>
        /// Uri's token query parameter
        /// </summary>
        public const string UriParameterToken = "TOKEN";

        /// <summary>
        /// Uri's organization Name query parameter
        /// </summary>
        public const string UriParameterOrgName = "ORGNAME";

        /// <summary>
        /// Uri's hub port query parameter
        /// </summary>
        public const string UriParameterHubPort = "HUBPORT";

        /// <summary>
        /// Uri's hub Ip query parameter
        /// </summary>
        public const string UriParameterHubIp = "HUBIP";

        /// <summary>
        /// Uri's hub cert query parameter
        /// </summary>
        public const string UriParameterHubCert = "HUBCERT";

        /// <summary>
        /// Uri's hub cert algorithm query parameter
        /// </summary>
        public const string UriParameterHubCertAlgorithm = "hubCertAlgorithm";

        /// <summary>
        /// Uri's OTP query parameter
        /// </summary>
        public const string UriParameterOtp = "OTP";

        /// <summary>
        /// Uri's Email address query parameter
        /// </summary>
        public const string UriParameterEmail = "EMAIL";

        /// <summary>
        /// Uri's Machine Name query parameter
        /// </summary>
        public const string UriParameterMachineName = "MACHINENAME";
    }
}
