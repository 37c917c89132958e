// Stand-in for the Exchange Management Shell that 015 reaches through remote PowerShell (http://<this computer>/powershell):
// Get-, Install-, Enable-, Disable- and Uninstall-TransportAgent over Exchange's agent table, kept as Exchange keeps it in
// <MsiInstallPath>\TransportRoles\Shared\agents.config (fetagents.config for -TransportService FrontEnd). Exchange is
// found, with its version and MsiInstallPath, in the registry keys 015 checks (SOFTWARE\Microsoft\ExchangeServer\v15 or
// \v14, value Setup\MsiInstallPath); without them the connection fails as it would with no Exchange on the computer.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace System.Management.Automation.Runspaces
{
    internal sealed class ExchangeShell
    {
        private const string EXCHANGE_SHELL_URI = "http://schemas.microsoft.com/powershell/Microsoft.Exchange";

        private readonly int _majorVersion;
        private readonly string _installPath;

        private ExchangeShell(int majorVersion, string installPath)
        {
            _majorVersion = majorVersion;
            _installPath = installPath;
        }

        internal static ExchangeShell Connect(Uri uri, string shellUri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));

            // Only a host naming this computer, or a loopback address, is accepted here, unlike
            // the real Exchange Management Shell, which can also be reached at another Exchange
            // server's /powershell endpoint.
            bool local = string.Equals(uri.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase) || uri.IsLoopback;
            if (!local || !string.Equals(uri.AbsolutePath.TrimEnd('/'), "/powershell", StringComparison.OrdinalIgnoreCase))
            {
                throw new RuntimeException($"Connecting to remote server {uri.Host} failed: no management shell at '{uri}'");
            }
            if (!string.Equals(shellUri, EXCHANGE_SHELL_URI, StringComparison.OrdinalIgnoreCase))
            {
                throw new RuntimeException($"Connecting to remote server {uri.Host} failed: the shell '{shellUri}' is not available");
            }

            foreach (int version in new[] { 15, 14 })
            {
                using (RegistryKey setup = Registry.LocalMachine.OpenSubKey($@"Software\Microsoft\ExchangeServer\v{version}\Setup"))
                {
                    if (setup?.GetValue("MsiInstallPath") is string path && path.Length > 0)
                    {
                        return new ExchangeShell(version, path);
                    }
                }
            }

            throw new RuntimeException($"Connecting to remote server {uri.Host} failed: Exchange Server is not installed");
        }

        internal IEnumerable<PSObject> Run(string command, List<KeyValuePair<string, object>> parameters)
        {
            var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in parameters)
            {
                args[parameter.Key] = parameter.Value;
            }

            switch (command.ToLowerInvariant())
            {
                case "get-transportagent":
                    Check(command, args, "Identity", "TransportService");
                    return Load(args).Select((a, i) => ToPSObject(a, i))
                        .Where(a => !args.ContainsKey("Identity") || string.Equals((string)a.Properties["Identity"].Value, Text(args, "Identity"), StringComparison.OrdinalIgnoreCase))
                        .ToList();

                case "install-transportagent":
                    Check(command, args, "Name", "TransportAgentFactory", "AssemblyPath", "TransportService");
                    return new[] { Install(args) };

                case "enable-transportagent":
                case "disable-transportagent":
                    Check(command, args, "Identity", "TransportService");
                    Change(args, agents => Find(agents, args).SetAttributeValue("enabled", command.StartsWith("enable", StringComparison.OrdinalIgnoreCase) ? "true" : "false"));
                    return new PSObject[0];

                case "uninstall-transportagent":
                    Check(command, args, "Identity", "TransportService");
                    Change(args, agents => Find(agents, args).Remove());
                    return new PSObject[0];

                default:
                    throw new CommandNotFoundException($"The term '{command}' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
        }

        private PSObject Install(Dictionary<string, object> args)
        {
            string name = Required(args, "Name"), factory = Required(args, "TransportAgentFactory"), assembly = Required(args, "AssemblyPath");
            if (!File.Exists(assembly))
            {
                throw new RuntimeException($"The assembly path \"{assembly}\" is invalid: the file doesn't exist.");
            }

            PSObject installed = null;
            Change(args, agents =>
            {
                if (agents.Elements("agent").Any(a => string.Equals((string)a.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new RuntimeException($"Transport agent \"{name}\" already exists.");
                }
                // A new agent is added after the others (lowest priority) and disabled.
                var agent = new XElement("agent", new XAttribute("name", name), new XAttribute("classFactory", factory),
                    new XAttribute("assemblyPath", assembly), new XAttribute("enabled", "false"));
                agents.Add(agent);
                installed = ToPSObject(agent, agents.Elements("agent").Count() - 1);
            });
            return installed;
        }

        private static XElement Find(XElement agents, Dictionary<string, object> args)
        {
            string identity = Required(args, "Identity");
            return agents.Elements("agent").FirstOrDefault(a => string.Equals((string)a.Attribute("name"), identity, StringComparison.OrdinalIgnoreCase))
                ?? throw new RuntimeException($"Transport agent \"{identity}\" isn't found.");
        }

        private static PSObject ToPSObject(XElement agent, int index)
        {
            var obj = new PSObject();
            obj.Properties.Add(new PSPropertyInfo("Identity", (string)agent.Attribute("name")));
            obj.Properties.Add(new PSPropertyInfo("Enabled", (bool?)agent.Attribute("enabled") ?? false));
            obj.Properties.Add(new PSPropertyInfo("Priority", index + 1));
            obj.Properties.Add(new PSPropertyInfo("TransportAgentFactory", (string)agent.Attribute("classFactory")));
            obj.Properties.Add(new PSPropertyInfo("AssemblyPath", (string)agent.Attribute("assemblyPath")));
            return obj;
        }

        private string TableFile(Dictionary<string, object> args)
        {
            string service = args.ContainsKey("TransportService") ? Text(args, "TransportService") : "Hub";
            if (_majorVersion < 15 && args.ContainsKey("TransportService"))
            {
                throw new ParameterBindingException("A parameter cannot be found that matches parameter name 'TransportService'.");
            }
            // Only Hub and FrontEnd are accepted here, while the real Exchange 2013 and later
            // cmdlets also take other transport services such as MailboxSubmission and
            // MailboxDelivery.
            if (!service.Equals("Hub", StringComparison.OrdinalIgnoreCase) && !service.Equals("FrontEnd", StringComparison.OrdinalIgnoreCase))
            {
                throw new ParameterBindingException($"Cannot bind parameter 'TransportService': '{service}' is not Hub or FrontEnd.");
            }
            return Path.Combine(_installPath, "TransportRoles", "Shared", service.Equals("Hub", StringComparison.OrdinalIgnoreCase) ? "agents.config" : "fetagents.config");
        }

        private List<XElement> Load(Dictionary<string, object> args)
        {
            string file = TableFile(args);
            return File.Exists(file) ? XDocument.Load(file).Root.Element("mexRuntime").Element("agentList").Elements("agent").ToList() : new List<XElement>();
        }

        private void Change(Dictionary<string, object> args, Action<XElement> change)
        {
            string file = TableFile(args);
            var document = File.Exists(file)
                ? XDocument.Load(file)
                : new XDocument(new XElement("configuration", new XElement("mexRuntime", new XElement("agentList"))));
            change(document.Root.Element("mexRuntime").Element("agentList"));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            document.Save(file);
        }

        private static void Check(string command, Dictionary<string, object> args, params string[] known)
        {
            foreach (string name in args.Keys)
            {
                // Every parameter outside the known list, except Confirm, is refused. PowerShell
                // common parameters such as Verbose or ErrorAction, which real cmdlets accept,
                // therefore fail here with a binding error.
                if (!known.Contains(name, StringComparer.OrdinalIgnoreCase) && !name.Equals("Confirm", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ParameterBindingException($"A parameter cannot be found that matches parameter name '{name}' ({command}).");
                }
            }
        }

        private static string Required(Dictionary<string, object> args, string name)
        {
            string value = args.ContainsKey(name) ? Text(args, name) : null;
            return string.IsNullOrEmpty(value) ? throw new ParameterBindingException($"Missing an argument for parameter '{name}'.") : value;
        }

        private static string Text(Dictionary<string, object> args, string name) => Convert.ToString(args[name], Globalization.CultureInfo.InvariantCulture);
    }
}
