/*
 * Groups endpoint entries under one owner ID and code. Each constructor creates an empty list, and
 * the two longer ones then add a first entry through the matching AddAddress overload, so an owner
 * built that way starts with one address. Each AddAddress builds an EndpointAddress with this
 * object as its owner and appends it, which keeps the entry's back-reference and the list in step.
 */
using UCSw = lorrevia.com.UCS.Common;
using UCSm = lorrevia.com.UCS.Monitor;
using BRGc = lorrevia.com.Bridge.Common;

namespace lorrevia.com.UCS.Watch
{
    public class EndpointOwner
    {
        private string m_OwnerID;
        public string OwnerID
        {
            get { return m_OwnerID; }
        }

        private string m_OwnerCD;
        public string OwnerCD
        {
            get { return m_OwnerCD; }
        }

        /// <summary>
        /// Created in every constructor before anything is added, so it is never null after
        /// construction.
        /// </summary>
        private System.Collections.Generic.List<EndpointAddress> m_EndpointAddressList;
        /// <summary>
        /// Returns the live list, not a copy, so entries added or removed through it change this
        /// owner directly.
        /// </summary>
        public System.Collections.Generic.List<EndpointAddress> EndpointAddressList
        {
            get { return m_EndpointAddressList; }
        }

        public EndpointOwner(string inOwnerID, string inOwnerCD)
        {
            m_OwnerID = inOwnerID;
            m_OwnerCD = inOwnerCD;
            m_EndpointAddressList = new System.Collections.Generic.List<EndpointAddress>();
        }

        public EndpointOwner(string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, string inForUseEndpoint, bool inUseHTTPUserAgent, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType, UCSw.HttpAutoRedirectTypeCode inHttpAutoRedirectType, int inMaximumAutoRedirections, BRGc.CheckServerPort inCheckServerPort)
        {
            m_OwnerID = inOwnerID;
            m_OwnerCD = inOwnerCD;
            m_EndpointAddressList = new System.Collections.Generic.List<EndpointAddress>();
            // Called after the list is created above, since AddAddress appends to it.
            AddAddress(inNodeID, inForDisplayEndpoint, inForUseEndpoint, inUseHTTPUserAgent, inRecoveryType, inCheckFQDNType, inHttpAutoRedirectType, inMaximumAutoRedirections, inCheckServerPort);
        }

        public void AddAddress(string inNodeID, string inForDisplayEndpoint, string inForUseEndpoint, bool inUseHTTPUserAgent, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType, UCSw.HttpAutoRedirectTypeCode inHttpAutoRedirectType, int inMaximumAutoRedirections, BRGc.CheckServerPort inCheckServerPort)
        {
            // Duplicates are not checked; calling this twice with the same node ID adds two
            // entries.
            m_EndpointAddressList.Add(new EndpointAddress(this, inNodeID, inForDisplayEndpoint, inForUseEndpoint, inUseHTTPUserAgent, inRecoveryType, inCheckFQDNType, inHttpAutoRedirectType, inMaximumAutoRedirections, inCheckServerPort));
        }

        public EndpointOwner(string inOwnerID, string inOwnerCD, string inNodeID, string inForDisplayEndpoint, UCSm.TCPPortInfo inTCPPortInfo, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType)
        {
            m_OwnerID = inOwnerID;
            m_OwnerCD = inOwnerCD;
            m_EndpointAddressList = new System.Collections.Generic.List<EndpointAddress>();
            // Same order as the other constructor: the list must exist before this overload
            // appends the TCP-port entry.
            AddAddress(inNodeID, inForDisplayEndpoint, inTCPPortInfo, inRecoveryType, inCheckFQDNType);
        }

        public void AddAddress(string inNodeID, string inForDisplayEndpoint, UCSm.TCPPortInfo inTCPPortInfo, UCSw.DNSRecoveryTypeCode inRecoveryType, BRGc.CheckMethod.CheckFQDNTypeCode inCheckFQDNType)
        {
            m_EndpointAddressList.Add(new EndpointAddress(this, inNodeID, inForDisplayEndpoint, inTCPPortInfo, inRecoveryType, inCheckFQDNType));
        }
    }
}
