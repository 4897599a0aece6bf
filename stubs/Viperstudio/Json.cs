/*
 * Stand-in for Com.Viperstudio.Utils.Json, handing on to the MiniJSON stand-in: Deserialize reads
 * the whole text and gives what MiniJSON.Json.Deserialize gives.
 */
using System.IO;

namespace Com.Viperstudio.Utils
{
    public static class Json
    {
        public static object Deserialize(TextReader reader) { return MiniJSON.Json.Deserialize(reader.ReadToEnd()); }
    }
}
