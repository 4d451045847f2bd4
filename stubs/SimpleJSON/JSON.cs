// Replacement for SimpleJSON (SimpleJSON.JSON): parses JSON text into a JSONNode tree, handing on to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text; malformed text throws System.Text.Json.JsonException.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }
    }
}
