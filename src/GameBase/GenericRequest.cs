/*
 * Packs a call id, a method name and an argument array into a JSON object with LitJson, then
 * renames the objectParams key to params in the resulting text.
 */
using UnityEngine;
using System.Reflection;
using LitJson;

namespace GameBase
{
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class GenericRequest
    {
        public string id = string.Empty;

        public string method = string.Empty;

        public object[] objectParams;

        public static string ToJson(string id, string method, object[] objectParams)
        {
            GenericRequest newRequest = new GenericRequest();
            newRequest.id = id;
            newRequest.method = method;
            newRequest.objectParams = objectParams;

            // LitJson writes the public fields under their own names, which is why the rename
            // below is needed.
            string request = JsonMapper.ToJson(newRequest);
            return request.Replace("objectParams", "params");
        }
    }
}
