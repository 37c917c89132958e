/*
 * Internal colour and entry-kind values; zero means Red and Invalid.
 */
namespace Independentsoft.IO.StructuredStorage
{
internal enum Color
{
Red = 0,
Black = 1
}

internal enum DirectoryEntryType
{
Invalid = 0,
Storage = 1,
Stream = 2,
LockBytes = 3,
Property = 4,
Root = 5
}
}
