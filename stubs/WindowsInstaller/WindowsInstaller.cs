// Stand-in for Microsoft.Deployment.WindowsInstaller (WiX DTF), the Windows Installer API that custom actions are written
// against. Only the members the custom actions call: Session (property indexer, log, Message), Record, ActionResult,
// InstallMessage, MessageIcon, MessageButtons, MessageResult, [CustomAction], and ProductInstallation.ProductVersion.
// Instead of msi.dll the Session keeps its properties in memory, writes its log to a list (and an optional writer) and
// keeps the messages shown; CustomActionRunner (beside this file) plays the part of the installer host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>The result a custom action returns to the installer.</summary>
    public enum ActionResult
    {
        Success,
        UserExit,
        Failure,
        Suspend,
        NotExecuted,
        SkipRemainingActions,
    }

    /// <summary>Kinds of message sent through <see cref="Session.Message"/> (high byte), combined with buttons and icon.</summary>
    [Flags]
    public enum InstallMessage
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        Warning = 0x02000000,
        User = 0x03000000,
        Info = 0x04000000,
        FilesInUse = 0x05000000,
        ResolveSource = 0x06000000,
        OutOfDiskSpace = 0x07000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
        CommonData = 0x0B000000,
    }

    public enum MessageButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    public enum MessageIcon
    {
        None = 0,
        Error = 0x10,
        Question = 0x20,
        Warning = 0x30,
        Information = 0x40,
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }

    /// <summary>Marks a method as a custom action entry point.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        public CustomActionAttribute() { }
        public CustomActionAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A record: field 0 is the format string, fields 1..n the data.</summary>
    public class Record : IDisposable
    {
        private readonly object[] _fields;

        public Record(int fieldCount)
        {
            _fields = new object[fieldCount + 1];
        }

        public Record(params object[] fields)
        {
            _fields = new object[fields.Length + 1];
            Array.Copy(fields, 0, _fields, 1, fields.Length);
        }

        public int FieldCount => _fields.Length - 1;

        public string FormatString
        {
            get => GetString(0);
            set => _fields[0] = value;
        }

        public object this[int field]
        {
            get => field < _fields.Length ? _fields[field] : null;
            set => _fields[field] = value;
        }

        public string GetString(int field) => Convert.ToString(this[field], CultureInfo.InvariantCulture) ?? string.Empty;

        /// <summary>The record formatted as MsiFormatRecord does: [n] replaced by field n; without a format, "1: a 2: b".</summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(FormatString))
            {
                return Regex.Replace(FormatString, @"\[(\d+)\]", m => GetString(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)));
            }

            var text = new StringBuilder();
            for (int i = 1; i <= FieldCount; i++)
            {
                text.Append(i == 1 ? "" : " ").Append(i).Append(": ").Append(GetString(i));
            }
            return text.ToString();
        }

        public void Dispose() { }
    }

    /// <summary>A message the installer was asked to show, and the answer it gave.</summary>
    public sealed class SessionMessage
    {
        public InstallMessage Type { get; internal set; }
        public MessageButtons Buttons { get; internal set; }
        public MessageIcon Icon { get; internal set; }
        public string Text { get; internal set; }
        public MessageResult Result { get; internal set; }

        public override string ToString() => $"{Type} ({Buttons}, {Icon}) -> {Result}: {Text}";
    }

    /// <summary>The running installation as a custom action sees it.</summary>
    public sealed class Session : IDisposable
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>(StringComparer.Ordinal);

        public Session() { }

        /// <summary>The installer's log.</summary>
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>Also writes each log line here when set.</summary>
        public TextWriter LogWriter { get; set; }

        /// <summary>Messages sent to the user interface (errors, questions, progress text).</summary>
        public List<SessionMessage> Messages { get; } = new List<SessionMessage>();

        /// <summary>The answer the user gives to messages with buttons; None (no user interface) by default.</summary>
        public Func<SessionMessage, MessageResult> UserInterface { get; set; }

        /// <summary>The properties currently set (non-empty), by name.</summary>
        public IReadOnlyDictionary<string, string> Properties => _properties;

        /// <summary>A property value; an unset property reads as empty, and setting null or empty removes it.</summary>
        public string this[string property]
        {
            get
            {
                if (string.IsNullOrEmpty(property)) throw new ArgumentNullException(nameof(property));
                return _properties.TryGetValue(property, out string value) ? value : string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(property)) throw new ArgumentNullException(nameof(property));
                if (string.IsNullOrEmpty(value)) _properties.Remove(property);
                else _properties[property] = value;
            }
        }

        public void Log(string msg)
        {
            LogLines.Add(msg);
            LogWriter?.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>Sends a message to the installer: Info goes to the log, the rest to the user interface.</summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            if (record == null) throw new ArgumentNullException(nameof(record));

            var message = new SessionMessage
            {
                Type = (InstallMessage)((int)messageType & unchecked((int)0xFF000000)),
                Buttons = (MessageButtons)((int)messageType & 0x0F),
                Icon = (MessageIcon)((int)messageType & 0xF0),
            };
            // The user interface shows field 2 (the description) of ActionStart as the status text.
            message.Text = message.Type == InstallMessage.ActionStart ? record.GetString(2) : record.ToString();

            if (message.Type == InstallMessage.Info)
            {
                Log(message.Text);
                return MessageResult.None;
            }

            bool asksUser = message.Type == InstallMessage.Error || message.Type == InstallMessage.Warning || message.Type == InstallMessage.User;
            message.Result = asksUser && UserInterface != null ? UserInterface(message) : MessageResult.None;
            Messages.Add(message);
            return message.Result;
        }

        public void Dispose() { }
    }

    /// <summary>An installed product, as Windows Installer records it (the Uninstall key of the product code).</summary>
    public class ProductInstallation
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public ProductInstallation(string productCode)
        {
            ProductCode = productCode ?? throw new ArgumentNullException(nameof(productCode));
        }

        public string ProductCode { get; }

        public bool IsInstalled => ProductVersion != null;

        /// <summary>The installed version (DisplayVersion), or null when the product is not installed.</summary>
        public Version ProductVersion
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UNINSTALL_KEY + ProductCode))
                {
                    return Version.TryParse(key?.GetValue("DisplayVersion") as string, out Version version) ? version : null;
                }
            }
        }
    }
}
