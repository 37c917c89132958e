using Evtalor.Common;
using System;
using System.Collections.Generic;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Represents the arguments supplied to us on the command line
    /// </summary>
    public class WebAppCommandLineArguments
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">The url of the health server</param>
        /// <param name="loggingConfigured">Indicates whether the logging has been configured via the command-line arguments</param>
        /// <param name="otherArgs">List of other command line arguments without values</param>
        /// <param name="otherArgsWithValues">Dictionary of other command line arguments with their values - only included if a value is present, these args will always be in the otherArgs list</param>
        private WebAppCommandLineArguments(string url,
                                           bool loggingConfigured,
                                           IList<string> otherArgs,
                                           IDictionary<string, string> otherArgsWithValues)
        {
            HealthServerUrl = url;
            LoggingConfigured = loggingConfigured;
            OtherArgs = otherArgs;
            OtherArgsWithValues = otherArgsWithValues;
        }

        /// <summary>
        /// Builds a new instance based on the supplied arguments
        /// </summary>
        /// <param name="args">The command line arguments to be processed</param>
        /// <param name="defaultUrl">The default url</param>
        public static WebAppCommandLineArguments Build(string[] args, string defaultUrl = null)
        {
            string url = defaultUrl;
            bool receivedLoggingConfigArg = false;
            List<string> newOtherArgs = new List<string>();
            Dictionary<string, string> newOtherArgsWithValues = new Dictionary<string, string>();

            if (args != null && args.Length > 0)
            {
                foreach (string arg in args)
                {
                    if (arg.StartsWith("/"))
                    {
                        // We have something that could be a legitimate url param or a spurious arg
                        string normalisedArg = null;
                        string value = null;
                        int indexOfEquals = arg.IndexOf("=");

                        if (indexOfEquals != -1)
                        {
                            // The arg includes a named value
                            normalisedArg = NormaliseArg(arg.Substring(0, indexOfEquals));
                            value = arg.Substring(indexOfEquals + 1);
                        }
                        else
                        {
                            // The arg is just standalone, although it may still have a value
                            normalisedArg = NormaliseArg(arg);
                        }

                        if (normalisedArg == "/url")
                        {
                            url = value ?? defaultUrl;
                        }
                        else if (LoggingConfiguration.IsArgumentRecognised(normalisedArg))
                        {
                            receivedLoggingConfigArg = true;
                        }
                        else
                        {
                            newOtherArgs.Add(normalisedArg);
                            newOtherArgsWithValues[normalisedArg] = value; // Will include only those args that actually have a value
                        }
                    }
                    else
                    {
                        // We have something that's just a standard command line argument
                        newOtherArgs.Add(arg);
                    }
                }
            }

            return new WebAppCommandLineArguments(url, receivedLoggingConfigArg, newOtherArgs, newOtherArgsWithValues);
        }

        /// <summary>
        /// Gets the health server URL
        /// </summary>
        public string HealthServerUrl { get; }

        /// <summary>
        /// Gets a boolean indicating whether the logging has been configured via the command-line arguments
        /// </summary>
        public bool LoggingConfigured { get; }

        /// <summary>
        /// Gets other command line arguments without values
        /// </summary>
        public IList<string> OtherArgs { get; }

        /// <summary>
        /// Gets other command line arguments with their values - only included if a value is present, these args will always be in the otherArgs list
        /// </summary>
        public IDictionary<string, string> OtherArgsWithValues { get; }

        #region Methods

        /// <summary>
        /// Attempts to get the value of the named command-line argument
        /// </summary>
        /// <param name="arg">The name of the argument, with or without the leading slash</param>
        /// <param name="returnNextIfNoValue">True to return the next argument from the list if the current argument doesn't have a value, e.g. /arg value2, False to just return the argument's own value</param>
        public string GetValue(string arg,
                               bool returnNextIfNoValue = false)
        {
            string result = null;
            string normalisedArg = NormaliseArg(arg);

            if (!OtherArgsWithValues.TryGetValue(normalisedArg, out result)
                || result == null)
            {
                if (returnNextIfNoValue)
                {
                    int index = OtherArgs.IndexOf(normalisedArg);

                    if (index >= 0 && index <= (OtherArgs.Count - 2))
                    {
                        result = OtherArgs[index + 1];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Attempts to find the named argument in the command-line argument list
        /// </summary>
        /// <param name="arg">The name of the argument, with or without the leading slash</param>
        public bool HasArg(string arg)
        {
            string normalisedArg = NormaliseArg(arg);

            return OtherArgs.Contains(normalisedArg);
        }

        /// <summary>
        /// Gets a boolean argument that may be specified as a solo argument (= true), or in value-passive form e.g. "/flag true" or "/flag=false" etc.
        /// </summary>
        /// <param name="arg">The name of the argument, with or without the leading slash</param>
        public bool GetBooleanArg(string arg)
        {
            string value = GetValue(arg);

            if (value != null)
            {
                return value.DeserialiseToBoolean(false);
            }
            else
            {
                string nextValue = GetValue(arg, true);

                return nextValue != null ? nextValue.DeserialiseToBoolean(true) : HasArg(arg);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Normalises an arg by lowering its case and adding a leading slash
        /// </summary>
        /// <param name="arg">The name of the argument, with or without the leading slash</param>
        private static string NormaliseArg(string arg)
        {
            if (arg.StartsWith("/"))
            {
                return arg.ToLowerInvariant();
            }
            else
            {
                return "/" + arg.ToLowerInvariant();
            }
        }
        #endregion
    }
}
