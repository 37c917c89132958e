/*
 * Turns SqlException and OleDbException failures into a logged diagnostic block and an
 * OpenConnectionResultFlag. Each Handle writes the exception's error code, its source and every
 * contained error into a message framed by lines of # characters. It reports that message through
 * OperationBase.Error and returns a flag chosen from the first recognised error number, or Failure
 * when none is recognised. OleDbErrorExtensions.IsErrorCode recognises an OleDb error by its
 * SQLState text; the SQL handler calls IsErrorCode on each SqlError.
 */
using System;

namespace System.Data.SqlClient
{
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.Common;
    using System.Text;

    /// <summary>
    /// Extension methods for <see cref="SqlException"/>.
    /// </summary>
    public static class SqlExceptionExtensions
    {
        /// <summary>
        /// SQL Server error numbers compared against each SqlError; a match sets DatabaseNotFound
        /// or AuthenticationError below.
        /// </summary>
        private const int SQL_ERROR_CANNOT_OPEN_DATABASE = 4060;
        private const int SQL_ERROR_LOGIN_FAILED = 18456;

        public static OpenConnectionResultFlag Handle(this SqlException exception, OperationBase reportTo)
        {
            OpenConnectionResultFlag result = OpenConnectionResultFlag.Failure;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();

            // The banner's length also sets the length of the closing line of # characters, so the
            // block is framed evenly.
            string underline = "################################### Extended SqlException Data #################################";
            sb.AppendLine(underline);
            // X8 prints ErrorCode as eight hex digits in two's complement, so -1 appears as
            // 0xFFFFFFFF.
            sb.AppendLine(string.Format("Error Code: 0x{0:X8}", exception.ErrorCode));
            sb.AppendLine("Source: " + exception.Source);

            if (exception.Errors != null)
            {
                sb.AppendLine(string.Format("Errors: {0}", exception.Errors.Count));

                foreach (SqlError error in exception.Errors)
                {
                    // Number is printed in hex, so login failure 18456 appears as 0x00004818.
                    sb.AppendLine(string.Format("  Error: Source = {0}, Number = 0x{1:X8}, Server = {2}", error.Source, error.Number, error.Server));
                    sb.AppendLine("         Message = " + error.Message);

                    // Only the first recognised error sets the result; later errors are still
                    // logged but cannot change it, while unrecognised errors leave later ones free
                    // to match.
                    if (result == OpenConnectionResultFlag.Failure)
                    {
                        if (error.IsErrorCode(SQL_ERROR_CANNOT_OPEN_DATABASE))
                        {
                            result = OpenConnectionResultFlag.DatabaseNotFound;
                        }
                        else if (error.IsErrorCode(SQL_ERROR_LOGIN_FAILED))
                        {
                            result = OpenConnectionResultFlag.AuthenticationError;
                        }
                    }
                }
            }

            string end = new string('#', underline.Length);
            sb.Append(end);

            string message = sb.ToString();

            // The message is reported before returning, so every call logs, even when the result
            // stays Failure.
            reportTo.Error(message);

            return result;
        }
    }
}

namespace System.Data.OleDb
{
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.Common;
    using System.Text;

    /// <summary>
    /// Extension methods for <see cref="OleDbError"/>.
    /// </summary>
    public static class OleDbErrorExtensions
    {
        /// <summary>
        /// A null error or a null or blank SQLState never matches; numeric text is parsed with
        /// int.TryParse, which accepts surrounding whitespace and leading zeros, so "03024" matches
        /// 3024.
        /// </summary>
        internal static bool IsErrorCode(this OleDbError error, int code)
        {
            bool matched = false;

            if (error != null && !string.IsNullOrWhiteSpace(error.SQLState))
            {
                if (int.TryParse(error.SQLState, out int value))
                {
                    matched = (value == code);
                }
                else
                {
                    matched = (error.SQLState == Convert.ToString(code));
                }
            }

            return matched;
        }
    }

    /// <summary>
    /// Extension methods for <see cref="OleDbException"/>.
    /// </summary>
    public static class OleDbExceptionExtensions
    {
        // Error 3343: "Unrecognized Database Format".
        private const int MSJETDB_ERROR_UNRECOGNIZED_DATABASE_FORMAT = 3343;

        // Error 3024: "Could not find file".
        private const int MSJETDB_ERROR_COULD_NOT_FIND_FILE = 3024;

        // Error 3031: "Not a valid password".
        private const int MSJETDB_ERROR_NOT_A_VALID_PASSWORD = 3031;

        /// <summary>
        /// Mapped to HighConcurrency by Handle below.
        /// </summary>
        private const int MSJETDB_ERROR_INVALID_STATE = 3734;

        /// <summary>
        /// Same flow as the SqlException handler, but the Jet error numbers are matched against
        /// each error's SQLState.
        /// </summary>
        public static OpenConnectionResultFlag Handle(this OleDbException exception, OperationBase reportTo)
        {
            OpenConnectionResultFlag result = OpenConnectionResultFlag.Failure;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();

            string underline = "###################### Extended OleDbException Data #####################";
            sb.AppendLine(underline);
            sb.AppendLine(string.Format("Error Code: 0x{0:X8}", exception.ErrorCode));
            sb.AppendLine("Source: " + exception.Source);

            if (exception.Errors != null)
            {
                sb.AppendLine(string.Format("Errors: {0}", exception.Errors.Count));

                foreach (OleDbError error in exception.Errors)
                {
                    // Unlike the SQL handler, NativeError is printed in decimal.
                    sb.AppendLine(string.Format("  Error: Source = {0}, NativeError = {1}, SQL State = {2}", error.Source, error.NativeError, error.SQLState));
                    sb.AppendLine("         Message = " + error.Message);

                    // The codes are tested in this order for each error until one matches; e.g.
                    // errors with SQLState 3031 and then 3024 yield AuthenticationError.
                    if (result == OpenConnectionResultFlag.Failure)
                    {
                        if (error.IsErrorCode(MSJETDB_ERROR_UNRECOGNIZED_DATABASE_FORMAT))
                        {
                            result = OpenConnectionResultFlag.UnrecognisedDatabaseFormat;
                        }
                        else if (error.IsErrorCode(MSJETDB_ERROR_COULD_NOT_FIND_FILE))
                        {
                            result = OpenConnectionResultFlag.DatabaseNotFound;
                        }
                        else if (error.IsErrorCode(MSJETDB_ERROR_NOT_A_VALID_PASSWORD))
                        {
                            result = OpenConnectionResultFlag.AuthenticationError;
                        }
                        else if (error.IsErrorCode(MSJETDB_ERROR_INVALID_STATE))
                        {
                            result = OpenConnectionResultFlag.HighConcurrency;
                        }
                    }
                }
            }

            // Closing line of # characters matches the banner's length.
            string end = new string('#', underline.Length);
            sb.Append(end);

            string message = sb.ToString();

            reportTo.Error(message);

            return result;
        }
    }
}
