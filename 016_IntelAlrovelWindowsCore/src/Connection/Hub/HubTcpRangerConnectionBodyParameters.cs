/*
 * Immutable holder for a TCP port, a certificate hash string and a certificate algorithm name. The
 * constructor rejects null strings but accepts any port value.
 */
using System;

namespace Intel.Alrovel.Windows.Core.Connection.Hub
{
    public class HubTcpRangerConnectionBodyParameters
    {
        public int TcpPort { get; }
        public string AlrovelCertHashString { get; }
        public string CertificateAlgorithm { get; }

        public HubTcpRangerConnectionBodyParameters(
            int tcpPort,
            string alrovelCertHashString,
            string certificateAlgorithm)
        {
            TcpPort = tcpPort;
            AlrovelCertHashString = alrovelCertHashString ?? throw new ArgumentNullException(nameof(alrovelCertHashString));
            CertificateAlgorithm = certificateAlgorithm ?? throw new ArgumentNullException(nameof(certificateAlgorithm));
        }
    }
}
