// Stand-in for MiniJSON (the small JSON helper shipped with Unity plugins): Serialize hands on to
// Newtonsoft.Json.
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
