using System;
using NetFwTypeLib;

namespace SetUp
{
    /// <summary>
    /// Windows Firewall rules for the installed programs, through the firewall's COM objects.
    /// Needs administrator rights.
    /// </summary>
    public static class FireWall4App
    {
        private const int NET_FW_IP_PROTOCOL_TCP = 6;
        private const int NET_FW_IP_PROTOCOL_UDP = 17;

        /// <summary>
        /// Removes one rule of that name (the UDP and the TCP rule share a name, so callers remove twice).
        /// </summary>
        public static void DeleteRule(string name)
        {
            GetPolicy2().Rules.Remove(name);
        }

        /// <summary>
        /// Removes the program from the authorized applications of the domain and the standard profile.
        /// </summary>
        public static void NetFwDelApps(string exePath)
        {
            INetFwMgr manager = (INetFwMgr)CreateComObject("HNetCfg.FwMgr");
            foreach (NET_FW_PROFILE_TYPE_ profileType in new[] { NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_DOMAIN, NET_FW_PROFILE_TYPE_.NET_FW_PROFILE_STANDARD })
            {
                try
                {
                    manager.LocalPolicy.GetProfileByType(profileType).AuthorizedApplications.Remove(exePath);
                }
                catch
                {
                }
            }
        }

        public static void CreateUDPInRule(string appPath, string name, string localPorts = null, string remotePorts = null, string localAddresses = null, string remoteAddresses = null)
        {
            CreateInRule(appPath, name, NET_FW_IP_PROTOCOL_UDP, localPorts, remotePorts, localAddresses, remoteAddresses);
        }

        public static void CreateTCPInRule(string appPath, string name, string localPorts = null, string remotePorts = null, string localAddresses = null, string remoteAddresses = null)
        {
            CreateInRule(appPath, name, NET_FW_IP_PROTOCOL_TCP, localPorts, remotePorts, localAddresses, remoteAddresses);
        }

        /// <summary>
        /// Adds an enabled inbound allow rule for the program. A null port or address list keeps the
        /// firewall's default (any).
        /// </summary>
        private static void CreateInRule(string appPath, string name, int protocol, string localPorts, string remotePorts, string localAddresses, string remoteAddresses)
        {
            INetFwRule rule = (INetFwRule)CreateComObject("HNetCfg.FwRule");
            rule.Name = name;
            rule.ApplicationName = appPath;
            // The protocol must be set before any port list.
            rule.Protocol = protocol;
            if (localPorts != null) { rule.LocalPorts = localPorts; }
            if (remotePorts != null) { rule.RemotePorts = remotePorts; }
            if (localAddresses != null) { rule.LocalAddresses = localAddresses; }
            if (remoteAddresses != null) { rule.RemoteAddresses = remoteAddresses; }
            rule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            rule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            rule.Enabled = true;
            GetPolicy2().Rules.Add(rule);
        }

        private static INetFwPolicy2 GetPolicy2()
        {
            return (INetFwPolicy2)CreateComObject("HNetCfg.FwPolicy2");
        }

        private static object CreateComObject(string progId)
        {
            return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
        }
    }
}
