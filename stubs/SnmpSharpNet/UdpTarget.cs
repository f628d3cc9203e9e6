// Replacement for the SnmpSharpNet library (not served by any package registry here): sends SNMP
// v1 and v2c requests over UDP and reads the agent's replies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SnmpSharpNet
{
    public class AgentParameters
    {
        public AgentParameters(OctetString community)
        {
            Community = community;
            Version = SnmpVersion.Ver1;
        }

        internal OctetString Community { get; private set; }
        public SnmpVersion Version { get; set; }
    }

    public class UdpTarget
    {
        private static readonly Random RequestIds = new Random();
        private readonly UdpClient _client;
        private readonly int _timeout;
        private readonly int _retries;

        public UdpTarget(IpAddress peer, int port, int timeout, int retries)
        {
            _client = new UdpClient(peer.Address.AddressFamily);
            _client.Connect(peer.Address, port);
            _client.Client.ReceiveTimeout = timeout;
            _timeout = timeout;
            _retries = retries;
        }

        /// <summary>
        /// Sends the request, again up to the number of retries, and returns the agent's reply.
        /// Throws when no reply comes.
        /// </summary>
        public SnmpPacket Request(Pdu pdu, AgentParameters param)
        {
            if (pdu.RequestId == 0)
            {
                lock (RequestIds)
                {
                    pdu.RequestId = RequestIds.Next(1, int.MaxValue);
                }
            }

            var request = Ber.EncodeMessage(param.Version, param.Community, pdu);
            for (var attempt = 0; attempt <= _retries; attempt++)
            {
                _client.Send(request, request.Length);
                var deadline = DateTime.UtcNow.AddMilliseconds(_timeout);
                try
                {
                    while (DateTime.UtcNow < deadline)
                    {
                        IPEndPoint from = null;
                        var reply = Ber.DecodeMessage(_client.Receive(ref from));
                        if (reply.Pdu.RequestId == pdu.RequestId)
                        {
                            return reply;
                        }
                    }
                }
                catch (SocketException)
                {
                    // Timed out, or the port is closed: this attempt is lost.
                }
            }

            throw new TimeoutException("No response received from SNMP agent.");
        }

        public void Close()
        {
            _client.Close();
        }
    }

    /// <summary>
    /// One-call SNMP get against port 161 of a host.
    /// </summary>
    public class SimpleSnmp
    {
        private readonly IPAddress _address;
        private readonly string _community;

        public SimpleSnmp(string host, string community)
        {
            _community = community;
            try
            {
                _address = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
                _address = null;
            }
        }

        /// <summary>
        /// False when the host could not be turned into an address.
        /// </summary>
        public bool Valid
        {
            get { return _address != null; }
        }

        /// <summary>
        /// The values in reply order, or null when nothing answers or the agent reports an error.
        /// </summary>
        public Dictionary<Oid, AsnType> Get(SnmpVersion version, string[] oids)
        {
            var pdu = new Pdu(PduType.Get);
            foreach (var oid in oids)
            {
                pdu.VbList.Add(oid);
            }

            var target = new UdpTarget(new IpAddress(_address), 161, 2000, 1);
            try
            {
                var reply = target.Request(pdu, new AgentParameters(new OctetString(_community)) { Version = version });
                if (reply.Pdu.ErrorStatus != 0)
                {
                    return null;
                }

                var result = new Dictionary<Oid, AsnType>();
                foreach (var vb in reply.Pdu.VbList)
                {
                    result[vb.Oid] = vb.Value;
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                target.Close();
            }
        }
    }
}
