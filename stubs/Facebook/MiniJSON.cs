// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: the same MiniJSON the game vendors, so it hands on to the
// MiniJSON stand-in (stubs/MiniJSON), which reads and writes through System.Text.Json.
namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
