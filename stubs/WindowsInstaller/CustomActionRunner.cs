// Stand-in for the Windows Installer host's part in running a custom action: finds a [CustomAction] method by class and
// method name in the Evtalor assembly, gives it a Session with the NAME=VALUE properties asked for, runs it, and prints
// the session log, the messages shown, the properties after and the result. Used by stubs/WindowsInstaller/Runner.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Microsoft.Deployment.WindowsInstaller
{
    public static class CustomActionRunner
    {
        public const string Usage = "usage: Runner <full class name> <method> [NAME=VALUE ...] [--answer=Yes|No|OK|Cancel|...]";

        /// <summary>Runs the custom action named in args and prints the outcome; returns the result as an exit code (Success = 0).</summary>
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length < 2)
            {
                output.WriteLine(Usage);
                return 64;
            }

            var session = new Session();
            foreach (string arg in args.Skip(2))
            {
                int equals = arg.IndexOf('=');
                if (arg.StartsWith("--answer=", StringComparison.Ordinal))
                {
                    var answer = (MessageResult)Enum.Parse(typeof(MessageResult), arg.Substring(9), ignoreCase: true);
                    session.UserInterface = m => m.Buttons == MessageButtons.OK ? MessageResult.OK : answer;
                }
                else if (equals > 0)
                {
                    session[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                }
                else
                {
                    output.WriteLine("Not a NAME=VALUE property: " + arg);
                    output.WriteLine(Usage);
                    return 64;
                }
            }

            ActionResult result;
            try
            {
                result = Invoke(args[0], args[1], session);
            }
            catch (ArgumentException ex)
            {
                output.WriteLine(ex.Message);
                return 64;
            }

            output.WriteLine("== Log");
            session.LogLines.ForEach(output.WriteLine);
            output.WriteLine("== Messages");
            session.Messages.ForEach(m => output.WriteLine(m.ToString()));
            output.WriteLine("== Properties");
            foreach (var property in session.Properties.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                output.WriteLine(property.Key + "=" + property.Value);
            }
            output.WriteLine("== Result: " + result);
            return (int)result;
        }

        /// <summary>Runs a custom action as the installer does: an exception escaping the action fails it.</summary>
        public static ActionResult Invoke(string className, string methodName, Session session)
        {
            Type type = typeof(Session).Assembly.GetType(className, throwOnError: false);
            if (type == null)
            {
                throw new ArgumentException($"No class '{className}' in {typeof(Session).Assembly.GetName().Name}");
            }

            MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(Session) }, null);
            if (method == null || method.ReturnType != typeof(ActionResult) || method.GetCustomAttribute<CustomActionAttribute>() == null)
            {
                throw new ArgumentException($"'{className}.{methodName}' is not a custom action (public static ActionResult {methodName}(Session) with [CustomAction])");
            }

            try
            {
                return (ActionResult)method.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException ex)
            {
                session.Log($"Custom action {className}.{methodName} threw an exception: {ex.InnerException}");
                return ActionResult.Failure;
            }
        }
    }
}
