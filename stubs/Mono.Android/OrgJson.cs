// Stand-in for org.json of Mono.Android (Org.Json), on Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly JObject json = new JObject();

        /// <summary>Sets name to value; a null value removes the name.</summary>
        public JSONObject Put(string name, object value)
        {
            if (value == null) json.Remove(name); else json[name] = JToken.FromObject(value);
            return this;
        }

        public override string ToString() => json.ToString(Formatting.None);
    }

    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }
}
