using System;

namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>
    /// Opens and closes ports in Windows Firewall through its COM policy object (HNetCfg.FwPolicy2); rules are named after
    /// the port, so ClosePort finds what OpenPort added.
    /// </summary>
    public sealed class WindowsFirewall : IDisposable
    {
        private const int NET_FW_IP_PROTOCOL_TCP = 6;
        private const int NET_FW_IP_PROTOCOL_UDP = 17;
        private const int NET_FW_RULE_DIR_IN = 1;
        private const int NET_FW_RULE_DIR_OUT = 2;
        private const int NET_FW_ACTION_ALLOW = 1;
        private const int NET_FW_PROFILE2_ALL = 0x7FFFFFFF;

        private dynamic _policy;

        public WindowsFirewall()
        {
            Type policyType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", throwOnError: true);
            _policy = Activator.CreateInstance(policyType);
        }

        /// <summary>Allows inbound connections to the port (and outbound from it when asked); true when the rules are in place.</summary>
        public bool OpenPort(int port, string name, string description, bool allowOutbound, bool useUdp)
        {
            ClosePort(port, useUdp);

            AddRule(port, name, description, NET_FW_RULE_DIR_IN, useUdp);
            if (allowOutbound)
            {
                AddRule(port, name, description, NET_FW_RULE_DIR_OUT, useUdp);
            }

            return true;
        }

        /// <summary>Removes the rules that OpenPort added for the port; true when none is left.</summary>
        public bool ClosePort(int port, bool useUdp)
        {
            string ruleName = RuleName(port, useUdp);
            foreach (int direction in new[] { NET_FW_RULE_DIR_IN, NET_FW_RULE_DIR_OUT })
            {
                _policy.Rules.Remove(ruleName + (direction == NET_FW_RULE_DIR_OUT ? " (out)" : string.Empty));
            }

            foreach (dynamic rule in _policy.Rules)
            {
                if (((string)rule.Name).StartsWith(ruleName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        private void AddRule(int port, string name, string description, int direction, bool useUdp)
        {
            dynamic rule = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule", throwOnError: true));
            rule.Name = RuleName(port, useUdp) + (direction == NET_FW_RULE_DIR_OUT ? " (out)" : string.Empty);
            rule.Description = description;
            rule.Grouping = name;
            rule.Protocol = useUdp ? NET_FW_IP_PROTOCOL_UDP : NET_FW_IP_PROTOCOL_TCP;
            rule.LocalPorts = port.ToString();
            rule.Direction = direction;
            rule.Action = NET_FW_ACTION_ALLOW;
            rule.Profiles = NET_FW_PROFILE2_ALL;
            rule.Enabled = true;
            _policy.Rules.Add(rule);
        }

        private static string RuleName(int port, bool useUdp) => $"Evtalor port {port} ({(useUdp ? "UDP" : "TCP")})";

        public void Dispose()
        {
            _policy = null;
        }
    }
}
