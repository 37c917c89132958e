/*
 * Abstract base type for the JSON values a Member can hold.
 */
namespace Independentsoft.Json.Parser
{
    public abstract class JsonValue
    {
        protected JsonValue()
        {
        }
    }
}
