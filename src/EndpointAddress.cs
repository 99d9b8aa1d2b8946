/*
 * Holds the settings for one endpoint, linked back to the EndpointOwner that created it. One
 * constructor takes a use string, a user-agent flag, redirect settings and a CheckServerPort; the
 * other takes a single display string and a TCPPortInfo and fills the redirect settings itself.
 * NodeID, the two endpoint strings, UseHTTPUserAgent and TCPPortInfo can be changed later, while
 * the owner and the recovery, FQDN-check, redirect and server-port values are fixed once
 * constructed.
 */
using UCSw = lorrevia.com.UCS.Common;
using UCSm = lorrevia.com.UCS.Monitor;
using BRGc = lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
    public class EndpointAddress
    {
        /// <summary>
        /// Back-reference to the owning EndpointOwner; only the constructors assign it, and
        /// EndpointOwner.AddAddress passes itself here.
        /// </summary>
        private EndpointOwner m_EndpointOwner;
        public EndpointOwner EndpointOwner
        {
            get { return m_EndpointOwner; }
        }

        private string m_NodeID;
        public string NodeID
        {
            get { return m_NodeID; }
            set { m_NodeID = value; }
        }

        private string m_ForDisplayEndpoint;
        public string ForDisplayEndpoint
        {
            get { return m_ForDisplayEndpoint; }
            set { m_ForDisplayEndpoint = value; }
        }

        /// <summary>
        /// Set only by the first constructor; after the second it stays null unless assigned.
        /// </summary>
        private string m_ForUseEndpoint;
        public string ForUseEndpoint
        {
            get { return m_ForUseEndpoint; }
            set { m_ForUseEndpoint = value; }
        }

        /// <summary>
        /// Only the first constructor sets this; the second leaves it false.
        /// </summary>
        public bool UseHTTPUserAgent { get; set; }

        /// <summary>
        /// Only the second constructor sets this; after the first it stays null unless assigned.
        /// </summary>
        public UCSm.TCPPortInfo TCPPortInfo { get; set; }

        public UCSw.DNSRecoveryTypeCode RecoveryType { get; private set; }

        public BRGc.CheckMethod.CheckFQDNTypeCode CheckFQDNType { get; private set; }

        public UCSw.HttpAutoRedirectTypeCode HttpAutoRedirectType { get; private set; }

        public int MaximumAutoRedirections { get; private set; }

        public BRGc.CheckServerPort CheckServerPort { get; private set; }

        /// <summary>
        /// EndpointAddress
        /// </summary>
        /// <param name="inEndpointOwner">EndpointOwner</param>
        /// <param name="inNodeID">InstanceID</param>
        /// <param name="inForDisplayEndpoint">表示用文字列</param>
        /// <param name="inForUseEndpoint">使用文字列</param>
        /// <param name="inUseHTTPUserAgent">ユーザエージェント</param>
        /// <param name="inRecoveryType">DNSRecoveryType</param>
        /// <param name="inCheckFQDNType">CheckFQDNType</param>
        /// <param name="inHttpAutoRedirectType">HttpAutoRedirectType</param>
        /// <param name="inMaximumAutoRedirections">MaximumAutoRedirections</param>
        /// <param name="inCheckServerPort">CheckServerPort</param>
        public EndpointAddress(EndpointOwner inEndpointOwner, string inNodeID, string inForDisplayEndpoint, string inForUseEndpoint, bool inUseHTTPUserAgent, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType, UCSw.HttpAutoRedirectTypeCode inHttpAutoRedirectType, int inMaximumAutoRedirections, BRGc.CheckServerPort inCheckServerPort)
        {
            // Stores every argument as given, with no checks, so null strings or a null
            // CheckServerPort pass through unchanged.
            m_EndpointOwner = inEndpointOwner;
            m_NodeID = inNodeID;
            m_ForDisplayEndpoint = inForDisplayEndpoint;
            m_ForUseEndpoint = inForUseEndpoint;
            UseHTTPUserAgent = inUseHTTPUserAgent;
            RecoveryType = inRecoveryType;
            CheckFQDNType = inCheckFQDNType;
            HttpAutoRedirectType = inHttpAutoRedirectType;
            MaximumAutoRedirections = inMaximumAutoRedirections;
            CheckServerPort = inCheckServerPort;
        }

        /// <summary>
        /// EndpointAddress
        /// </summary>
        /// <param name="inEndpointOwner">EndpointOwner</param>
        /// <param name="inNodeID">InstanceID</param>
        /// <param name="inForDisplayEndpoint">表示用文字列／使用文字列</param>
        /// <param name="inTCPPortInfo">TCPPortInfo</param>
        /// <param name="inRecoveryType">DNSRecoveryType</param>
        /// <param name="inCheckFQDNType">CheckFQDNType</param>
        public EndpointAddress(EndpointOwner inEndpointOwner, string inNodeID, string inForDisplayEndpoint, UCSm.TCPPortInfo inTCPPortInfo, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType)
        {
            // Uses inForDisplayEndpoint only as the display string; ForUseEndpoint stays null and
            // UseHTTPUserAgent false, since neither is assigned here.
            m_EndpointOwner = inEndpointOwner;
            m_NodeID = inNodeID;
            m_ForDisplayEndpoint = inForDisplayEndpoint;
            TCPPortInfo = inTCPPortInfo;
            RecoveryType = inRecoveryType;
            CheckFQDNType = inCheckFQDNType;
            // The redirect settings and CheckServerPort are not parameters of this constructor, so
            // it fixes them to Follow, -1 and null.
            HttpAutoRedirectType = UCSw.HttpAutoRedirectTypeCode.Follow;
            MaximumAutoRedirections = -1;
            CheckServerPort = null;
        }
    }
}
