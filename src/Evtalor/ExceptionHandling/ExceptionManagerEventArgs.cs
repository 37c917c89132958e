using System;
using System.Text;

namespace Evtalor.ExceptionHandling
{
    public delegate void ExceptionManagerEventHandler(object sender, ExceptionManagerEventArgs e);

    public interface IExtendedExceptionDetails
    {
        void AddToStringBuilder(StringBuilder sb);
    }

    /// <summary>
    ///     Provides data ahout an Event that is related to <see cref="ExceptionManager">exceptions</see>.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class ExceptionManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Handled starts false, so a listener must set it explicitly or the exception is rethrown.
        /// </summary>
        internal ExceptionManagerEventArgs(ExceptionManager manager)
        {
            Manager = manager;
            Handled = false;
        }

        public ExceptionManager Manager { get; }

        /// <summary>
        /// Any listener may set or clear this; the value left after the last listener decides the
        /// outcome.
        /// </summary>
        public bool Handled { get; set; }
    }
}
