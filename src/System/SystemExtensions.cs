/*
 * Assorted helpers. `WriteQuoted` writes a quoted value with embedded quotes doubled.
 * `ToTripleState` maps a nullable bool. `GetVersion` and `GetExecutableType` inspect a file under
 * a child logging operation and pass any exception to `HandleException`, returning null or
 * `Unknown` on failure. `IsSharingViolation` checks the Win32 code packed into an exception's
 * HResult.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace System;

public static class SystemExtensions
{
    /// <summary>
    /// Compared against the low 16 bits of an HResult in `IsSharingViolation`.
    /// </summary>
    private const int ERROR_SHARING_VIOLATION = 0x20;

    /// <summary>
    /// Writes the given value to the string builder, wrapping it in double-quotes.
    /// </summary>
    public static void WriteQuoted(this StringBuilder sb, string value)
    {
        // A null value writes nothing at all; an empty string writes a pair of quotes.
        if (value != null)
        {
            sb.Append("\"");
            // Doubling quotes keeps the value readable as one field, for example a"b is written as
            // "a""b".
            string escaped = value.Replace("\"", "\"\"");
            sb.Append(escaped);
            sb.Append("\"");
        }
    }

    public static TripleState ToTripleState(this bool? value)
    {
        if (value == null)
        {
            // Null maps to `Unknown`, so the three states stay distinct.
            return TripleState.Unknown;
        }

        return (bool)value ? TripleState.True : TripleState.False;
    }

    public static Version GetVersion(this FileInfo info, OperationBase parentOperation = null)
    {
        Guard.NotNull(nameof(info), info);
        Version result = null;

        using RuntimeSupportOperation operation = ApplicationLog.OperationFactory
            .Build<RuntimeSupportOperation>("SystemExtensions", "GetExecutableVersion")
            .WithParentOperation(parentOperation);

        try
        {
            // `FileVersion` comes from the file's version resource and can be null or blank when
            // there is none.
            string versionString = FileVersionInfo.GetVersionInfo(info.FullName).FileVersion;

            if (versionString.IsNullOrWhiteSpace())
            {
                operation.Warning("Failed to read the version number from file '" + info.FullName + "'");
            }
            else if (Version.TryParse(versionString, out result))
            {
                operation.RawData($"File '{info.FullName}' is v{result}");
            }
            else
            {
                operation.Warning("Failed to parse version number '" + versionString + "' on file '" + info.FullName + "'");
            }
        }
        catch (Exception ex)
        {
            // Failures such as a missing file are logged rather than thrown, and null is returned.
            operation.HandleException(ex, "An unexpected exception occurred determining the version of file '" + info.FullName + "'");
        }

        return result;
    }

    public static ExecutableType GetExecutableType(this FileInfo info, OperationBase parentOperation = null)
    {
        Guard.NotNull(nameof(info), info);

        ExecutableType result = ExecutableType.Unknown;

        using RuntimeSupportOperation operation = ApplicationLog.OperationFactory
            .Build<RuntimeSupportOperation>("SystemExtensions", "GetExecutableType")
            .WithParentOperation(parentOperation);

        try
        {
            // The file is opened read-only; a file that lacks the MZ signature stays `Unknown`.
            using (FileStream stream = File.Open(info.FullName, FileMode.Open, FileAccess.Read))
            {
                using BinaryReader reader = new BinaryReader(stream);

                if (reader.ReadUInt16() == 23117) // Check the MZ signature: 'MZ' as UInt16 = 23117
                {
                    // https://learn.microsoft.com/en-us/windows/win32/api/winnt/ns-winnt-image_file_header

                    // Read the PE Header offset
                    stream.Position = 0x3C; // The PE Header offset is at position 0x3C
                    uint peHeaderOffset = reader.ReadUInt32();

                    // Move to the "Machine" field in the COFF File Header
                    stream.Position = peHeaderOffset + 4; // Skip 4 bytes ('PE\0\0')
                    ushort machineType = reader.ReadUInt16();

                    // Any other machine value, for example an ARM type, maps to `Unknown` and
                    // produces the warning below.
                    result = machineType switch
                    {
                        0x14C => ExecutableType.Exe32Bit,  // x86
                        0x8664 => ExecutableType.Exe64Bit, // x86/64
                        0x200 => ExecutableType.Exe64Bit,  // ia64 (Itanium)
                        _ => ExecutableType.Unknown
                    };
                }
            }

            // The outcome is logged after the stream is closed; unrecognised files produce only a
            // warning, not an exception.
            if (result != ExecutableType.Unknown)
            {
                operation.Debug("The executable type of '" + info.FullName + "' is " + result.ToEnglishName());
            }
            else
            {
                operation.Warning("Could not determine the executable type of '" + info.FullName + "'");
            }
        }
        catch (Exception ex)
        {
            operation.HandleException(ex, "An unexpected exception occurred determining the type of executable '" + info.FullName + "'");
        }

        return result;
    }


    public static bool IsSharingViolation(this IOException exception)
    {
        // For example, an HResult of 0x80070020 keeps 0x20 in its low 16 bits and matches.
        return (exception.HResult & 0xFFFF).Equals(ERROR_SHARING_VIOLATION);
    }
}
