namespace Independentsoft.Exchange
{
    /// <summary>
    /// Marker for the classes that may stand in this place of a request; each writes its own XML
    /// through ToString().
    /// </summary>
    public interface TimeChangePattern
    {
    }
}
