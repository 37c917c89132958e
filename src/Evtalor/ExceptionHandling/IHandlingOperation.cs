/*
 * Describes an operation by its name and its stack trace as text.
 */
namespace Evtalor.ExceptionHandling
{
    public interface IHandlingOperation
    {
	    string Name { get; }
	    string StackTrace { get; }
    }
}
