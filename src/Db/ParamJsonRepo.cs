/*
 * Keeps the parsed settings file in memory. Load must run first; after that, GetValue can read any
 * top-level key and SysParam holds the SysParam section. Enums are read by name through the shared
 * options.
 */
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 配置文件（JSON）读取，枚举按名称书写
    /// </summary>
    public static class ParamJsonRepo
    {
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() }
        };
        private static JsonObject _settings = new JsonObject();

        /// <summary>
        /// 读入配置文件，并把其中 SysParam 节的值赋给 SysParam
        /// </summary>
        public static void Load(string path)
        {
            _settings = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            foreach (var property in typeof(SysParam).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // If the section is missing, or a property is missing from it, the property keeps
                // its current value.
                var node = _settings["SysParam"]?[property.Name];
                if (node != null)
                {
                    property.SetValue(null, node.Deserialize(property.PropertyType, _options));
                }
            }
        }

        public static T GetValue<T>(string key)
        {
            // Before Load, every key is missing from the empty object.
            return _settings[key].Deserialize<T>(_options);
        }
    }
}
