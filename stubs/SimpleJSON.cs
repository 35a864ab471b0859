// Replacement for the SimpleJSON library: only the members that src/ calls, with the parsing handed
// to System.Text.Json. A key or index that is not there reads as an empty node.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return new JSONNode(JsonSerializer.Deserialize<JsonElement>(json));
        }
    }

    public class JSONNode
    {
        readonly JsonElement element;

        public JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[string key]
        {
            get { return new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement value) ? value : default); }
        }

        public JSONNode this[int index]
        {
            get { return new JSONNode(element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? element[index] : default); }
        }

        public int Count
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.Array: return element.GetArrayLength();
                    case JsonValueKind.Object: return element.EnumerateObject().Count();
                    default: return 0;
                }
            }
        }

        string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number: return element.GetRawText();
                    // Booleans and null read as null in this stub, while SimpleJSON's own nodes
                    // give their text.
                    default: return null;
                }
            }
        }

        double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0d; }
        }

        public float AsFloat { get { return (float) AsDouble; } }
        public int AsInt { get { return (int) AsDouble; } }

        public static implicit operator string(JSONNode node)
        {
            return node.Value;
        }
    }
}
