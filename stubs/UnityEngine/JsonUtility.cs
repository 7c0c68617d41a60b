// Stand-in for the engine's JsonUtility: hands on to Newtonsoft.Json, which fills public fields.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
