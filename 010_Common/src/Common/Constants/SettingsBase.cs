using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Common.DependencyServices;
using Common.Utilities;
using Newtonsoft.Json;

namespace Common.Constants
{
    /// <summary>
    /// Settings kept in the app settings store (<see cref="IAppSettings"/>). <see cref="Save"/>
    /// writes every public property of the subclass (instance and static, with any setter) that
    /// isn't marked [IgnoreDataMember], as JSON under "&lt;Prefix&gt;.&lt;property name&gt;";
    /// <see cref="Load"/> reads them back. A property never saved keeps its value.
    /// </summary>
    public abstract class SettingsBase
    {
        private readonly Type _settingsType;

        /// <summary>
        /// Keeps the settings of one instance apart (e.g. per project and user); the type's name
        /// unless the subclass sets it.
        /// </summary>
        protected string Prefix { get; set; }

        protected SettingsBase(Type settingsType)
        {
            _settingsType = settingsType ?? GetType();
            Prefix = _settingsType.Name;
        }

        private static IAppSettings Store => DependencyServiceFactory.AppSettings;

        private PropertyInfo[] GetStoredProperties()
        {
            return _settingsType
                .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(p => p.GetIndexParameters().Length == 0
                    && p.CanRead && p.GetSetMethod(true) != null
                    && p.DeclaringType != typeof(SettingsBase)
                    && p.GetCustomAttribute<IgnoreDataMemberAttribute>() == null)
                .ToArray();
        }

        private string GetKey(PropertyInfo property) => Prefix + Separators.Key + property.Name;

        private object Target(PropertyInfo property) => property.GetGetMethod(true).IsStatic ? null : this;

        public void Save()
        {
            var store = Store;
            foreach (var property in GetStoredProperties())
            {
                try
                {
                    store.SetString(GetKey(property), JsonConvert.SerializeObject(property.GetValue(Target(property))));
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e, "Saving setting " + GetKey(property));
                }
            }
        }

        public void Load()
        {
            var store = Store;
            foreach (var property in GetStoredProperties())
            {
                var json = store.GetString(GetKey(property), "");
                if (string.IsNullOrEmpty(json))
                    continue;
                try
                {
                    property.SetValue(Target(property), JsonConvert.DeserializeObject(json, property.PropertyType));
                }
                catch (Exception e)
                {
                    CrashReporting.ReportError(e, "Loading setting " + GetKey(property));
                }
            }
        }
    }
}
