/*
 * Builds each configuration model once, in the static constructor, and exposes them as static
 * properties. GetConfig<T> creates a model and fills every writable property from an appSettings
 * key made of the class name minus "Config", a dot and the property name. The untyped GetConfig
 * converts each raw string by property type, with GetColor handling colors. A value-type property
 * left null throws, which fails type initialization.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Web;
using BellaTro.Infrastructure.AppUtils.ConfigModels;
using System.Drawing;
using System.Globalization;
using NLog;

namespace BellaTro.Infrastructure.AppUtils
{
    public class AppWideConfig
    {
        public static AnalysisConfig AnalysisConfig { get; private set; }
        public static AppGeneralConfig AppGeneralConfig { get; private set; }
        public static ColorConfig ColorConfig { get; private set; }
        public static FormatConfig FormatConfig { get; private set; }
        public static MarkerConfig MarkerConfig { get; private set; }
        public static ReportConfig ReportConfig { get; private set; }
        public static EmailConfig EmailConfig { get; private set; }

        static AppWideConfig()
        {
            LoadConfigObjects();
        }

        private static void LoadConfigObjects()
        {
            AnalysisConfig = GetConfig<AnalysisConfig>();
            ColorConfig = GetConfig<ColorConfig>();
            FormatConfig = GetConfig<FormatConfig>();
            MarkerConfig = GetConfig<MarkerConfig>();
            ReportConfig = GetConfig<ReportConfig>();
            EmailConfig = GetConfig<EmailConfig>();
            AppGeneralConfig = GetConfig<AppGeneralConfig>();
        }

        /// <summary>
        /// Reads the first six characters as RR, GG and BB hex pairs, with alpha fixed at 255:
        /// "FF8000" gives (255, 128, 0). A leading '#' or a string shorter than six characters
        /// throws, and GetConfig catches that and returns null.
        /// </summary>
        public static Color GetColor(string hexColorCode)
        {
            return Color.FromArgb(int.Parse(hexColorCode.Substring(0, 2), NumberStyles.HexNumber),
                int.Parse(hexColorCode.Substring(2, 2), NumberStyles.HexNumber),
                int.Parse(hexColorCode.Substring(4, 2), NumberStyles.HexNumber));
        }

        /// <summary>
        /// Handles only string, int, char (first character), IList&lt;string&gt;, Color and bool,
        /// and any other type returns null without logging. The list is split on '|', so "a|b|"
        /// yields "a", "b" and an empty item. A missing key reads as null: string passes the null
        /// through, while the other types throw, log and return null.
        /// </summary>
        public static object GetConfig(Type type, string name)
        {
            try
            {
                if (type == typeof(string))
                    return ConfigurationManager.AppSettings[name];

                if (type == typeof(int))
                    return int.Parse(ConfigurationManager.AppSettings[name]);

                if (type == typeof(char))
                    return ConfigurationManager.AppSettings[name][0];

                if (type == typeof(IList<string>))
                    return ConfigurationManager.AppSettings[name].Split('|');

                if (type == typeof(Color))
                    return GetColor(ConfigurationManager.AppSettings[name]);

                if (type == typeof(bool))
                    return bool.Parse(ConfigurationManager.AppSettings[name]);
            }
            catch(Exception)
            {
                LogManager.GetCurrentClassLogger().Error("Key {0} couldn't be converted to {1}.", name, type);
                return null;
            }

            return null;
        }

        public static T GetConfig<T>() where T : new()
        {
            T configObject = new T();
            var properties = typeof(T).GetProperties();

            // CanWrite skips computed getters such as AppGeneralConfig.AssemblyDirectory.
            foreach (var p in properties.Where(x => x.CanWrite))
            {
                // Example: AppGeneralConfig.FilesDir reads the key "AppGeneral.FilesDir"; Replace
                // removes every "Config" in the class name, not only a trailing one.
                var value = GetConfig(p.PropertyType, typeof(T).Name.Replace("Config", "") + "." + p.Name);
                // A null from a failed or unknown-type lookup throws for int, bool, char and Color
                // properties, which then fails the static constructor.
                if (value == null && p.PropertyType.IsValueType)
                    throw new ConfigurationErrorsException("Setting for " + typeof(T).Name + "." + p.Name + " is missing or invalid.");
                p.SetValue(configObject, value);
            }

            return configObject;
        }
    }
}
