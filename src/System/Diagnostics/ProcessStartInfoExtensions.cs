using System.Text;
using System.Threading.Tasks;
using Evtalor.Common;

namespace System.Diagnostics;

public static class ProcessStartInfoExtensions
{
    /// <summary>
    ///  Runs a process to completion, optionally echoing the output of the process to the console.
    /// </summary>
    /// <param name="startInfo">
    ///  The information to use to create the process.
    /// </param>
    /// <param name="reportToConsole">
    ///  An optional value that if <see langword="true"/> will echo all output from the process to the console.
    /// </param>
    public static void RunProcessToCompletion(this ProcessStartInfo startInfo, bool reportToConsole = false,
        OperationBase? reportTo = null)
    {
        // NOTE:
        // This must have been copied from numerous Microsoft documents and many developer seem to have
        // just copied it into their own code-base. I wrote my own version from scratch and had to resolve
        // a problem relating to trying to read the [StandardError] stream after redirecting the [Output]
        // stream, but it must be noted that this is a known problem documented by Microsoft.
        //
        // Process.ErrorDataReceived Event Remarks:
        //  https://learn.microsoft.com/en-us/dotnet/api/system.diagnostics.process.errordatareceived?view=netframework-4.7.2

        if (reportToConsole)
            Console.WriteLine();

        using Process process = Process.Start(startInfo);
        StringBuilder output = new();

        // NOTE: Lambda expression used to avoid troubles with Code Cleanup removing 'unnecessary' event handler.
        process.OutputDataReceived += (sender, e) =>
        {
            if (e.Data != null)
            {
                output.AppendLine(e.Data);

                // Report to console BEFORE the process ends.
                if (reportToConsole)
                {
                    var line = e.Data.TrimEnd().EnsureEndsWith(Environment.NewLine);
                    Console.Write(line);
                }
            }
        };

        process.BeginOutputReadLine();
        // NOTE: Avoid process.BeginErrorReadLine().
        Task<string>? errorTask = startInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync() : null;
        process.WaitForExit();

        if (reportTo != null && output.Length > 0)
        {
            reportTo.Verbose($"Output from the external process:{Environment.NewLine}{output}");
        }

        int exitCode = process.ExitCode;
        if (exitCode != 0)
        {
            var message = errorTask?.Result ?? process.StandardError.ReadToEnd();
            if (!message.IsNullOrWhiteSpace())
            {
                throw new ApplicationException("The external process failed to complete: " + message);
            }

            throw new ApplicationException($"The external process failed to complete: exit code = {exitCode} (no extended error information)");
        }
    }
}
