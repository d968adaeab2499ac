/*
 * Extension method that treats a JToken as empty when it is null, a JSON null, an array or object
 * with no children, or an empty string; any other token, such as a number or false, is not empty.
 */
using Newtonsoft.Json.Linq;
using System;

namespace CynoTix._Shared.Helpers
{
    public static class JsonHelper
    {
        public static bool IsNullOrEmpty(this JToken token)
        {
            return
                token == null ||
                (token.Type == JTokenType.Array && !token.HasValues) ||
                (token.Type == JTokenType.Object && !token.HasValues) ||
                (token.Type == JTokenType.String && token.ToString() == String.Empty) ||
                (token.Type == JTokenType.Null);
        }
    }
}
