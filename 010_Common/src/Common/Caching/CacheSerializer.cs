using Newtonsoft.Json;

namespace Common.Caching
{
    /// <summary>
    /// Turns cached objects into the text stored in their rows and back.
    /// </summary>
    public static class CacheSerializer
    {
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            // A member whose getter throws is left out instead of failing the whole row.
            Error = (sender, args) =>
            {
                if (args.ErrorContext.Member != null)
                    args.ErrorContext.Handled = true;
            }
        };

        public static string Serialize<T>(T value)
        {
            if (value == null)
                return null;
            return JsonConvert.SerializeObject(value, typeof(T), s_settings);
        }

        public static T Deserialize<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
                return default(T);
            return JsonConvert.DeserializeObject<T>(text, s_settings);
        }
    }
}
