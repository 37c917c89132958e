/*
 * Pairs a name with a JsonValue and prints them as a JSON object entry.
 */
namespace Independentsoft.Json.Parser
{
    public class Member
    {
        private string name;
        private JsonValue value;

        public Member()
        {

        }

        public Member(string name, JsonValue value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public JsonValue Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override string ToString()
        {
            // This writes the quoted name, a colon, then the value's own text, with no escaping of
            // name. A null value throws here.
            return "\"" + name + "\":" + value.ToString();
        }

    }
}
