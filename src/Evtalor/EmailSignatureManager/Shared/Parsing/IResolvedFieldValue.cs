/*
 * Result of one field lookup: its name, whether it matched, its value, and whether encoding is
 * skipped.
 */
namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    public interface IResolvedFieldValue
    {
        string Name { get; }

        bool WasMatched { get; }

        string Value { get; }

        bool DisableEncoding { get; }
    }
}
