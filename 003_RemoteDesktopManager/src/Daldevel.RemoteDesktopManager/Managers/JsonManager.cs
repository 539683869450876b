using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Saves objects to JSON and loads them back.
    /// </summary>
    public static class JsonManager
    {
        #region Fields
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
        #endregion

        #region Methods
        public static T LoadObjectFromString<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string SaveObjectToString(object value)
        {
            return SaveObjectToString(value, Formatting.None);
        }

        public static string SaveObjectToString(object value, Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting, Settings);
        }
        #endregion
    }
}
