/*
 * Turns a guest link into the hub connection details needed to join: host, port, certificate,
 * certificate algorithm and an optional PIN. It also keeps process-wide counters of successful
 * parses.
 */
using Intel.Alrovel.Common.Core;
using Intel.Alrovel.Windows.Core.Uri;
using System.Linq;

namespace Intel.Alrovel.Windows.Core.Context.Client
{
    public class GuestAccessModel
    {
        public string HubIp { get; private set; }

        public string HubPort { get; private set; }

        public string HubCert { get; private set; }

        public string HubCertAlgorithm { get; private set; }

        public string Pin { get; private set; }

        /// <summary>
        /// Static, so shared by every caller: set on the first successful parse and never cleared
        /// here. ParsedCount below rises by one on each success.
        /// </summary>
        public static bool HasBeenParsed { get; set; }

        public static int ParsedCount { get; set; }

        /// <summary>
        /// Parse the Guest Uri according to the following scheme:
        /// alrovel://HubHostName:HubPort[/?PIN][&HUBCERT][&HubCertAlgorithm]
        /// </summary>
        /// <param name="alrovelUri"> Guest Uri </param>
        /// <param name="guestAccessModel">It is not null in case of parsed Uri has all values needed in order to connect to the Hub</param>
        public static bool TryParse(AlrovelUri alrovelUri, out GuestAccessModel guestAccessModel)
        {
            // Parameter names are matched case-insensitively. A blank value is ignored, so a blank
            // HUBCERTALGORITHM keeps the Sha256 default. Success needs a host other than
            // localhost, a non-default port and a certificate; the PIN is optional. Example: host
            // hub01, port 4000 and HUBCERT=abc give HubIp hub01, HubPort 4000, HubCert abc,
            // HubCertAlgorithm Sha256. The same link with host localhost fails because HubIp stays
            // null.
            guestAccessModel = null;
            try
            {
                // A link with no query parameters fails even with a valid host and port, since the
                // certificate can only come from a parameter.
                if (alrovelUri?.Parameters == null || alrovelUri.Parameters.Count <= 0) return false;

                string pin = null;
                var hubIp = new KeyValuePair("HUBIP", null);
                var hubPort = new KeyValuePair("HUBPORT", null);
                var hubCert = new KeyValuePair("HUBCERT", null);
                var hubCertAlgorithm = new KeyValuePair("hubCertAlgorithm", "Sha256");
                
                //
                // Key parameters part
                // 
                for (var i = 0; i < alrovelUri.Parameters.Count; i++)
                {
                    switch (alrovelUri.Parameters.GetKey(i).ToUpper())
                    {
                        case "HUBCERT":
                            if (!string.IsNullOrWhiteSpace(alrovelUri.Parameters[i])) hubCert.Value = alrovelUri.Parameters[i]; break;
                        case "HUBCERTALGORITHM":
                            if (!string.IsNullOrWhiteSpace(alrovelUri.Parameters[i])) hubCertAlgorithm.Value = alrovelUri.Parameters[i]; break;
                        case "PIN":
                            if (!string.IsNullOrWhiteSpace(alrovelUri.Parameters[i]))
                            {
                                pin = alrovelUri.Parameters[i];
                            }
                            break;
                    }
                }

                //
                // Others key parameters part
                //
                if (alrovelUri.Host?.ToUpper() != "LOCALHOST")
                {
                    hubIp.Value = alrovelUri.Host;
                }
                if (!alrovelUri.IsDefaultPort)
                {
                    hubPort.Value = alrovelUri.Port.ToString();
                }
                
                var allKeys = new System.Collections.ObjectModel.Collection<KeyValuePair> {hubIp, hubPort, hubCert, hubCertAlgorithm};

                if (allKeys.All(x => !string.IsNullOrWhiteSpace(x.Value)))
                {
                    guestAccessModel = new GuestAccessModel { HubIp = hubIp.Value, HubPort = hubPort.Value, HubCert = hubCert.Value, Pin = pin, HubCertAlgorithm = hubCertAlgorithm.Value };
                    HasBeenParsed = true;
                    ParsedCount++;
                    return true;
                }
            }
            catch
            {
                // Any exception ends as false with a null model.
                guestAccessModel = null;
            }

            return false;
        }
    }
}
