// Stand-in for System.Management.Automation (PowerShell remoting), as 015 uses it to reach the Exchange Management Shell:
// PowerShell, PSCommand, PSObject, PSPropertyInfo, SwitchParameter, PSCredential, RuntimeException, and in .Runspaces
// WSManConnectionInfo, AuthenticationMechanism, RunspaceFactory and Runspace. Opening a runspace on this computer's
// /powershell endpoint connects to ExchangeShell (beside this file), which runs the transport agent cmdlets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public class RuntimeException : SystemException
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string message) : base(message) { }
    }

    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message) : base(message) { }
    }

    public sealed class PSCredential
    {
        public PSCredential(string userName, Security.SecureString password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public Security.SecureString Password { get; }
    }

    public struct SwitchParameter
    {
        public SwitchParameter(bool isPresent) { IsPresent = isPresent; }
        public bool IsPresent { get; }
        public override string ToString() => IsPresent ? "$true" : "$false";
    }

    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    /// <summary>The properties of a <see cref="PSObject"/>; an unknown name gives null.</summary>
    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        private readonly List<T> _members = new List<T>();

        public T this[string name] => _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));

        public void Add(T member) => _members.Add(member);

        public IEnumerator<T> GetEnumerator() => _members.GetEnumerator();

        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => _members.GetEnumerator();
    }

    public class PSObject
    {
        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; } = new PSMemberInfoCollection<PSPropertyInfo>();
    }

    /// <summary>A pipeline of commands with their parameters.</summary>
    public sealed class PSCommand
    {
        internal sealed class Command
        {
            public string Name;
            public List<KeyValuePair<string, object>> Parameters = new List<KeyValuePair<string, object>>();
        }

        internal List<Command> Commands { get; } = new List<Command>();

        public PSCommand AddCommand(string command)
        {
            Commands.Add(new Command { Name = command });
            return this;
        }

        public PSCommand AddParameter(string parameterName, object value)
        {
            if (Commands.Count == 0) throw new InvalidOperationException("A command is required to add a parameter");
            Commands[Commands.Count - 1].Parameters.Add(new KeyValuePair<string, object>(parameterName, value));
            return this;
        }
    }

    public sealed class PowerShell : IDisposable
    {
        private PowerShell() { }

        public static PowerShell Create() => new PowerShell();

        public Runspace Runspace { get; set; }

        public PSCommand Commands { get; set; } = new PSCommand();

        /// <summary>Runs the commands in the runspace; a terminating error of a cmdlet is thrown as a RuntimeException.</summary>
        public Collection<PSObject> Invoke()
        {
            // A PowerShell object with no runspace set throws here, unlike the real class, which
            // runs its commands in a new local runspace of its own.
            if (Runspace == null || Runspace.State != RunspaceState.Opened)
            {
                throw new InvalidOperationException("The runspace is not open");
            }

            var results = new Collection<PSObject>();
            // Each command runs on its own, and their outputs are joined in order. In real
            // PowerShell, commands added one after another form a pipeline, where each command
            // takes the previous one's output as input.
            foreach (var command in Commands.Commands)
            {
                foreach (var result in Runspace.Shell.Run(command.Name, command.Parameters))
                {
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// Dispose does nothing in this stub, while the real class frees the resources of its
        /// pipeline.
        /// </summary>
        public void Dispose() { }
    }
}

namespace System.Management.Automation.Runspaces
{
    public enum AuthenticationMechanism
    {
        Default = 0,
        Basic = 1,
        Negotiate = 2,
        NegotiateWithImplicitCredential = 3,
        Credssp = 4,
        Digest = 5,
        Kerberos = 6,
    }

    public enum RunspaceState
    {
        BeforeOpen = 0,
        Opening = 1,
        Opened = 2,
        Closed = 3,
        Closing = 4,
        Broken = 5,
    }

    public abstract class RunspaceConnectionInfo
    {
        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }

    public sealed class WSManConnectionInfo : RunspaceConnectionInfo
    {
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
            ConnectionUri = uri ?? throw new ArgumentNullException(nameof(uri));
            ShellUri = shellUri;
            Credential = credential;
        }

        public Uri ConnectionUri { get; }
        public string ShellUri { get; }
        public PSCredential Credential { get; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConnectionInfo connectionInfo) => new Runspace(connectionInfo);
    }

    public sealed class Runspace : IDisposable
    {
        internal Runspace(RunspaceConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo ?? throw new ArgumentNullException(nameof(connectionInfo));
        }

        public RunspaceConnectionInfo ConnectionInfo { get; }

        internal RunspaceState State { get; private set; } = RunspaceState.BeforeOpen;

        internal ExchangeShell Shell { get; private set; }

        /// <summary>Connects to the management shell named by the connection's URI (only this computer's Exchange).</summary>
        public void Open()
        {
            var info = ConnectionInfo as WSManConnectionInfo;
            Shell = ExchangeShell.Connect(info?.ConnectionUri, info?.ShellUri);
            State = RunspaceState.Opened;
        }

        public void Dispose()
        {
            State = RunspaceState.Closed;
            Shell = null;
        }
    }
}
