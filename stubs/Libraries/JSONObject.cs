// Stand-in for Boomlagoon JSON's JSONObject: a parsed JSON object read through System.Text.Json.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        private JsonElement root;

        public JSONObject()
        {
        }

        public static JSONObject Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JSONObject { root = document.RootElement.Clone() };
            }
        }

        public string GetString(string key)
        {
            return root.GetProperty(key).GetString();
        }
    }
}
