// Small stand-in for the Apache NMS ActiveMQ client, speaking STOMP 1.2; written for this project.
using System;

namespace Apache.NMS.ActiveMQ
{
    public class ConnectionFactory : IConnectionFactory
    {
        private readonly Uri _brokerUri;

        // Only host and port are used; the query (wireFormat...) is ignored.
        public ConnectionFactory(Uri brokerUri)
        {
            _brokerUri = brokerUri;
        }

        public IConnection CreateConnection(string userName, string password)
        {
            return new Connection(_brokerUri.Host, _brokerUri.Port, userName, password);
        }
    }
}
