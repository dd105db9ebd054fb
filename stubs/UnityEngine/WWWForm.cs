// Stand-in for UnityEngine.WWWForm: fields sent as an urlencoded POST body.
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    /// <summary>
    /// Collects name-value pairs, storing null values as empty, and sends them as urlencoded
    /// HttpContent.
    /// </summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        internal HttpContent CreateContent()
        {
            return new FormUrlEncodedContent(fields.ToArray());
        }
    }
}
