using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelneDor.Backend
{
    /// <summary>
    /// Keeps the service's settings as one JSON object in BelneDor.settings.json beside the service, so the JsonSettings
    /// groups are stored by their JSON names and come back on the next start. A setting missing from the file takes
    /// its DefaultSettingValue, read as JSON (or as is for a string); without one it is null.
    /// </summary>
    public class JsonSettingsProvider : SettingsProvider
    {
        public static string SettingsFile
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BelneDor.settings.json"); }
        }

        public override string ApplicationName { get; set; } = "BelneDor";

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            JObject stored = File.Exists(SettingsFile) ? JObject.Parse(File.ReadAllText(SettingsFile)) : new JObject();
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                string defaultValue = property.DefaultValue as string;
                if (stored.TryGetValue(property.Name, out JToken token))
                {
                    value.PropertyValue = token.ToObject(property.PropertyType);
                }
                else if (property.PropertyType == typeof(string) || string.IsNullOrEmpty(defaultValue))
                {
                    value.PropertyValue = defaultValue;
                }
                else
                {
                    value.PropertyValue = JsonConvert.DeserializeObject(defaultValue, property.PropertyType);
                }
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            JObject stored = new JObject();
            foreach (SettingsPropertyValue value in collection)
            {
                stored[value.Name] = value.PropertyValue == null ? JValue.CreateNull() : JToken.FromObject(value.PropertyValue);
            }
            File.WriteAllText(SettingsFile, stored.ToString());
        }
    }
}
