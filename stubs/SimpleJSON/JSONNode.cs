// Replacement for SimpleJSON (SimpleJSON.JSONNode): a node of a parsed JSON tree over System.Text.Json.Nodes,
// with the indexers and conversions TangoManager reads.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>
    /// A missing key or index gives an empty node (never null), so chained lookups do not throw: its
    /// string is null, its Count 0 and AsBool false. A JSON null reads the same way.
    /// </summary>
    public class JSONNode
    {
        private static readonly JsonSerializerOptions Text = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public virtual JSONNode this[string aKey]
        {
            get
            {
                JsonObject obj = node as JsonObject;
                JsonNode child;
                if (obj != null && obj.TryGetPropertyValue(aKey, out child))
                    return new JSONNode(child);
                return new JSONNode(null);
            }
        }

        public virtual JSONNode this[int aIndex]
        {
            get
            {
                JsonArray array = node as JsonArray;
                if (array != null && aIndex >= 0 && aIndex < array.Count)
                    return new JSONNode(array[aIndex]);
                return new JSONNode(null);
            }
        }

        /// <summary>Elements of an array, members of an object, else 0.</summary>
        public virtual int Count
        {
            get
            {
                if (node is JsonArray) return ((JsonArray)node).Count;
                if (node is JsonObject) return ((JsonObject)node).Count;
                return 0;
            }
        }

        /// <summary>A JSON true, or a string reading "true" in any case.</summary>
        public virtual bool AsBool
        {
            get
            {
                JsonValue value = node as JsonValue;
                if (value == null) return false;
                bool b;
                if (value.GetValueKind() == JsonValueKind.True) return true;
                if (value.GetValueKind() == JsonValueKind.String && bool.TryParse(value.GetValue<string>(), out b)) return b;
                return false;
            }
        }

        /// <summary>The text of a string; a number, bool, object or array as its JSON text; null when missing or null.</summary>
        public static implicit operator string(JSONNode d)
        {
            if (d == null || d.node == null) return null;
            JsonValue value = d.node as JsonValue;
            if (value != null && value.GetValueKind() == JsonValueKind.String) return value.GetValue<string>();
            return d.node.ToJsonString(Text);
        }

        /// <summary>The node as JSON text (a string comes quoted); "null" when missing.</summary>
        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString(Text);
        }
    }
}
