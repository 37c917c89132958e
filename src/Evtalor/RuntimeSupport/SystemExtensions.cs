/*
 * Extension helpers for quoting text, mapping a nullable bool, inspecting files and describing
 * exceptions. The two file readers each open their own log operation, attach it to any parent
 * operation passed in, and return null or Unknown rather than throwing when the file cannot be
 * read or understood.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Text;
  using Evtalor.Common;
  using Evtalor.Common.Singleton;
  using Evtalor.ExceptionHandling;
  using Evtalor.RuntimeSupport.Enumerations;
  using Evtalor.RuntimeSupport.Exceptions;

  public static class SystemExtensions
  {
    private const int ERROR_SHARING_VIOLATION = 32;

    /// <summary>
    /// A null value writes nothing, not even the quotes, while an empty string writes two quote
    /// marks; embedded quotes are doubled, so a"b becomes "a""b".
    /// </summary>
    public static void WriteQuoted(this StringBuilder sb, string value)
    {
      if (value == null)
      {
        return;
      }
      sb.Append("\"");
      sb.Append(value.Replace("\"", "\"\""));
      sb.Append("\"");
    }

    public static TripleState ToTripleState(this bool? value)
    {
      if (value.HasValue)
      {
        if (!value.Value)
        {
          return TripleState.False;
        }
        return TripleState.True;
      }
      return TripleState.Unknown;
    }

    public static Version GetVersion(this FileInfo info, OperationBase parentOperation = null)
    {
      Guard.NotNull(nameof(info), info);
      Version result = null;
      using (RuntimeSupportOperation runtimeSupportOperation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("SystemExtensions", "GetExecutableVersion"))
      {
        runtimeSupportOperation.WithParentOperation(parentOperation);
        try
        {
          string fileVersion = FileVersionInfo.GetVersionInfo(info.FullName).FileVersion;
          if (!string.IsNullOrWhiteSpace(fileVersion))
          {
            if (Version.TryParse(fileVersion, out result))
            {
              runtimeSupportOperation.RawData($"File '{info.FullName}' is v{result}");
            }
            else
            {
              runtimeSupportOperation.Warning("Failed to parse version number '" + fileVersion + "' on file '" + info.FullName + "'");
            }
          }
          else
          {
            runtimeSupportOperation.Warning("Failed to read the version number from file '" + info.FullName + "'");
          }
          return result;
        }
        catch (Exception ex)
        {
          runtimeSupportOperation.HandleException(ex, "An unexpected exception occurred determining the version of file '" + info.FullName + "'");
          return result;
        }
      }
    }

    /// <summary>
    /// Returns Unknown when the first value does not match, when the later value matches none of
    /// the three, or when any read throws, for example on a file too short for the positions being
    /// read.
    /// </summary>
    public static ExecutableType GetExecutableType(this FileInfo info, OperationBase parentOperation = null)
    {
      Guard.NotNull(nameof(info), info);
      ExecutableType result = ExecutableType.Unknown;
      using (RuntimeSupportOperation runtimeSupportOperation = ApplicationLog.OperationFactory.Build<RuntimeSupportOperation>("SystemExtensions", "GetExecutableType"))
      {
        runtimeSupportOperation.WithParentOperation(parentOperation);
        try
        {
          using (FileStream input = File.Open(info.FullName, FileMode.Open, FileAccess.Read))
          {
            using (BinaryReader binaryReader = new BinaryReader(input))
            {
              // Reads a 16-bit value at the start of the file. Only on a match does it read a
              // 32-bit offset stored at byte 60, move 4 bytes past that offset and read the 16-bit
              // value that selects the result.
              if (binaryReader.ReadUInt16() == 23117)
              {
                input.Position = 60L;
                uint offset = binaryReader.ReadUInt32();
                input.Position = offset + 4;
                ushort num = binaryReader.ReadUInt16();
                if (num == 332)
                {
                  result = ExecutableType.Exe32Bit;
                }
                else if (num == 34404)
                {
                  result = ExecutableType.Exe64Bit;
                }
                else if (num == 512)
                {
                  result = ExecutableType.Exe64Bit;
                }
              }
            }
          }
          if (result != ExecutableType.Unknown)
          {
            runtimeSupportOperation.Debug("The executable type of '" + info.FullName + "' is " + result.ToEnglishName());
          }
          else
          {
            runtimeSupportOperation.Warning("Could not determine the executable type of '" + info.FullName + "'");
          }
          return result;
        }
        catch (Exception ex)
        {
          runtimeSupportOperation.HandleException(ex, "An unexpected exception occurred determining the type of executable '" + info.FullName + "'");
          return result;
        }
      }
    }

    /// <summary>
    /// Writes the exception through WriteTo. When asked, it then appends the application details
    /// and the OS details, each after a line break, but only for whichever singleton implements
    /// IExtendedExceptionDetails.
    /// </summary>
    public static string ToString(this Exception ex, bool includeApplicationAndOSDetails)
    {
      StringBuilder output = new StringBuilder();
      ex.WriteTo(output);
      if (includeApplicationAndOSDetails)
      {
        if (ApplicationDetails.Instance is IExtendedExceptionDetails extendedExceptionDetails)
        {
          output.AppendLine();
          extendedExceptionDetails.AddToStringBuilder(output);
        }
        if (OSDetails.Instance is IExtendedExceptionDetails extendedExceptionDetails2)
        {
          output.AppendLine();
          extendedExceptionDetails2.AddToStringBuilder(output);
        }
      }
      return output.ToString();
    }

    /// <summary>
    /// Compares only the low 16 bits of HResult, so 0x80070020 masks to 0x20, which is 32, and the
    /// method returns true.
    /// </summary>
    public static bool IsSharingViolation(this IOException exception)
    {
      return (exception.HResult & 0xFFFF).Equals(ERROR_SHARING_VIOLATION);
    }
  }
}
