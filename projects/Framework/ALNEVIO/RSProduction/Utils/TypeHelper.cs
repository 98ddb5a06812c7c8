/*
 * Static reflection and version helpers. Every version method splits one cached string taken from
 * the executing assembly's full name on dots, while the build date comes from Build.Timestamp
 * instead. The property helpers read and write members by name. SetProperty and both
 * CopyProperties overloads go through a per-type dictionary of public properties that is filled on
 * first use, while the other helpers call Type.GetProperty directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;

namespace ALNEVIO.RSProduction.Utils
{
    public static class TypeHelper
    {
        private static string fullversion = "";
        private static string VersionString {
            get {
                // An assembly full name has the form "Name, Version=a.b.c.d, Culture=...". The
                // second comma-separated piece is " Version=a.b.c.d", and the text after its '='
                // is the bare version. The assembly is the one holding TypeHelper, not the
                // caller's.
                if (string.IsNullOrWhiteSpace(fullversion))
                    fullversion = Assembly.GetExecutingAssembly().FullName.Split(',')[1].Split('=')[1];

                return fullversion;
            }

        }

        //1.2.4.2
        public static string GetFullVersion() {
            return VersionString;
        }

        public static string GetFullNickname() {
            // GetMinorVersionNickname returns an empty string, so the result is
            // GetVersionNickname() alone, with no trailing space.
            if (string.IsNullOrWhiteSpace(GetMinorVersionNickname()))
                return GetVersionNickname();
            else
                return GetVersionNickname() + " " + GetMinorVersionNickname();
        }

        public static string GetVersionNickname() {
            return "Sodium";
        }

        public static string GetMinorVersionNickname() {
            return "";
        }
        
        //1.2.4
        public static string GetAssemblyVersion() {
            // A version string with only two parts gets "0" as its third part, so "1.2" becomes
            // "1.2.0".
            return GetMajorVersion()+"."+GetMinorVersion();
        }

        //1.2
        public static string GetMajorVersion() {
            var versions = VersionString.Split('.');
            // With fewer than two dot-separated parts the result falls back to "1.0", so a
            // single-part version such as "5" reports 1.0.
            if (versions.Count() > 1)
                return versions[0] + "." + versions[1];
            return "1.0";
        }

        //4
        public static string GetMinorVersion() {
            var versions = VersionString.Split('.');
            if (versions.Count() > 2)
                return versions[2];
            return "0";
        }

        //2
        public static string GetBuildNumber() {
            var versions = VersionString.Split('.');
            // The fourth part is absent when the version has three parts or fewer, and "0" is
            // returned then.
            if (versions.Count() > 3)
                return versions[3];
            return "0";
        }

        //2014-03-05 21:50
        public static DateTime GetBuildDate() {
            // DateTime.Parse uses the current culture, so the timestamp text must be parseable in
            // it or a FormatException is thrown.
            return DateTime.Parse(Build.Timestamp);
        }

        #region Proxy based null hack of retarded code
        //may still fail horribly because of proxies turning out null :)
        public static bool MethodExists(object obj, string methodName) {
            // Any public method with that name counts, whatever its overload or parameters.
            return obj.GetType().GetMethods().Any(x => x.Name == methodName);
        }
        #endregion
        /// <summary>
        /// checks if a given property exists
        /// </summary>
        public static bool PropertyExists(object obj, string propertyName) {
            return (GetPropertyInfo(obj, propertyName) != null);
        }

        /// <summary>
        /// Changed into PropertyExists - but might be used elsewhere
        /// </summary>
        public static bool PropertyExist(this object obj, string propertyName) {
            return PropertyExists(obj, propertyName);
        }

        /// <summary>
        /// Traverses the properties of the given object using a path in the form of Property1.Property2.Property3 etc...
        /// </summary>
        /// <param name="obj">The root obj.</param>
        /// <param name="path">Path to a property.</param>
        /// <returns></returns>
        public static object GetPropertyValueFromPath(object obj, string path) {
            // Only the first segment is read before recursing on the rest. For "A.B.C", A is read
            // from obj, then "B.C" is resolved against its value, then "C" against that value.
            var parts = path.Split(".".ToCharArray());
            if (parts.Length > 1) {
                var remainder = path.Substring(parts[0].Length + 1);
                return GetPropertyValueFromPath(GetProperty(obj, parts[0]), remainder);
            }
            else {
                return GetProperty(obj, path);
            }
        }

        /// <summary>
        /// This cache is shared by all callers and keyed by the exact input string, so each
        /// distinct input is cleaned only once.
        /// </summary>
        public static Dictionary<String, string> TranslationCache { get; set; } = new Dictionary<string, string>();
        public static string RemoveIllegalChars(this String p) {
            // Spaces, colons, hyphens, slashes, plus signs, backslashes, parentheses and question
            // marks are stripped, and every other character, dots included, is kept. For example,
            // "a-b (c)?" becomes "abc".
            if (!TranslationCache.ContainsKey(p)) {
                var resultin = new StringBuilder(p);
                resultin = resultin.Replace(" ", "");
                resultin = resultin.Replace(":", "");
                resultin = resultin.Replace("-", "");
                resultin = resultin.Replace("/", "");
                resultin = resultin.Replace("+", "");
                resultin = resultin.Replace("\\", "");
                resultin = resultin.Replace("(", "");
                resultin = resultin.Replace(")", "");
                resultin = resultin.Replace("-", "");
                resultin = resultin.Replace("?", "");
                string result = resultin.ToString();
                TranslationCache.Add(p, result);
            }
            return TranslationCache[p];
        }

        public static object CreateDefaultInstance(Type type) {
            try {
                // Strings have no parameterless constructor, so they get "". Other types need a
                // public parameterless constructor (value types always work), and any failure
                // comes out as a plain Exception with a fixed message.
                if (type == typeof(string))
                    return "";
                else
                    return Activator.CreateInstance(type);
            }
            catch {
                throw new Exception("Unable to create default instance.");
            }
        }

        public static IEnumerable<PropertyInfo> GetPropertiesOfType(this object obj, Type propertyType, bool includeParent) {
            List<PropertyInfo> pInfoList = new List<PropertyInfo>();
            try {
                var props = obj.GetType().GetProperties();
                foreach (var prop in props) {
                    // A derived property type counts only when includeParent is set and its direct
                    // base type equals propertyType. Grandchild types and interfaces never match.
                    if (prop.PropertyType == propertyType || (includeParent && prop.PropertyType.BaseType == propertyType)) {
                        pInfoList.Add(prop);
                    }
                }
            }
            catch (Exception) {
                //Noop
            }
            return pInfoList;
        }

        public static IEnumerable<PropertyInfo> GetPropertiesWithAttribute(this object obj, Type attributeType, bool includeParent) {
            List<PropertyInfo> pInfoList = new List<PropertyInfo>();
            try {
                var props = obj.GetType().GetProperties();
                foreach (var prop in props) {
                    // includeParent is passed as GetCustomAttributes' inherit flag. A property is
                    // kept when it has at least one attribute of attributeType or of a subclass of
                    // it.
                    if (prop.GetCustomAttributes(attributeType, includeParent).Any()) {
                        pInfoList.Add(prop);
                    }
                }
            }
            catch (Exception) {
                //Noop
            }
            return pInfoList;
        }

        public static bool IsWriteable(object obj, String propName) {
            PropertyInfo pInfo = obj.GetType().GetProperty(propName);
            if (pInfo == null) {
                return false;
            }
            // GetSetMethod() with no argument returns only a public setter, so a property with a
            // private setter reports false even though CanWrite is true.
            return pInfo.CanWrite
            && pInfo.GetSetMethod() != null;
        }

        public static void SetPublicField(object obj, String propName, object value) {
            var fieldInfo = obj.GetType().GetField(propName, BindingFlags.Public | BindingFlags.Instance);
            if (fieldInfo != null) {
                fieldInfo.SetValue(obj, value);
            }

        }


        public static void SetField(this object obj, String propName, object value) {
            // Only non-public instance fields are searched, so public fields are left to
            // SetPublicField, and an unknown name changes nothing.
            FieldInfo fi = obj.GetType().GetField(propName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi != null) {
                fi.SetValue(obj, value);
            }
        }

        public static object GetField(object obj, String propName) {
            FieldInfo fi = obj.GetType().GetField(propName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi != null) {
                return fi.GetValue(obj);
            }
            // Null means either that no such field exists or that the field holds null.
            return null;
        }


        public static object CopyProperties(this object source, object destination) {
            var props = GetPropertyInfos(source);
            var destProps = GetPropertyInfos(destination);

            foreach (var prop in props) {
                // A destination property is written only when its name and exact type match, it is
                // writable and the source property is readable. All other properties on either
                // side are left alone.
                var destProp = destProps.FirstOrDefault(p => p.Name == prop.Name && p.PropertyType == prop.PropertyType && prop.CanRead && p.CanWrite);
                if (destProp != null) {
                    destProp.SetValue(destination, prop.GetValue(source, null), null);
                }
            }
            return destination;
        }

        /// <summary>
        /// As CopyProperties, but only the properties that the given type has are read from the source.
        /// </summary>
        public static object CopyProperties(Type type, object source, object destination) {
            // Source properties come from type, not from the source's runtime type, so
            // subtype-only properties are not copied. source must be an instance of type for
            // GetValue to work.
            var destProps = GetPropertyInfos(destination);
            foreach (var prop in type.GetProperties()) {
                var destProp = destProps.FirstOrDefault(p => p.Name == prop.Name && p.PropertyType == prop.PropertyType && prop.CanRead && p.CanWrite);
                if (destProp != null) {
                    destProp.SetValue(destination, prop.GetValue(source, null), null);
                }
            }
            return destination;
        }

        /// <summary>
        /// Takes a propName and sets the value of the fitting property of the object, if that property is writeable
        /// </summary>
        /// <returns></returns>
        public static void SetProperty(this object obj, String propName, object value) {
            // The name must be a public property of obj's runtime type. Otherwise the cached
            // dictionary's indexer throws KeyNotFoundException instead of skipping.
            PropertyInfo pInfo = InternalGetPropertyInfo(obj, propName);
            // Read-only properties are skipped without an error.
            if (pInfo.CanWrite) {
                pInfo.SetValue(obj, value, null);
            }

        }

        private static PropertyInfo InternalGetPropertyInfo(object obj, String propName) {
            var type = obj.GetType();
            if (!propertyInfoCache.ContainsKey(type))
                UpdatePropertyInfoCache(type);
            return propertyInfoCache[type][propName];
        }


        public static PropertyInfo GetPropertyInfo(object obj, String propName) {
            // This bypasses the cache and returns null, instead of throwing, for a null object, an
            // empty name or an unknown property.
            return (obj == null || String.IsNullOrEmpty(propName)) ? null : obj.GetType().GetProperty(propName);
        }

        /// <summary>
        /// Caches the properties of each type to increase speed.
        /// </summary>
        private static Dictionary<Type, Dictionary<String, PropertyInfo>> propertyInfoCache = new Dictionary<Type, Dictionary<String, PropertyInfo>>();
        /// <summary>
        /// Callers test ContainsKey first because Dictionary.Add throws when the type is already
        /// cached.
        /// </summary>
        private static void UpdatePropertyInfoCache(Type type) {
            var properties = type.GetProperties();
            var propDict = new Dictionary<String, PropertyInfo>();
            foreach (var prop in properties) {
                propDict.Add(prop.Name, prop);
            }
            propertyInfoCache.Add(type, propDict);
        }

        private static IEnumerable<PropertyInfo> GetPropertyInfos(object obj) {
            Type type = obj.GetType();
            if (!propertyInfoCache.ContainsKey(type))
                UpdatePropertyInfoCache(type);
            return propertyInfoCache[type].Values;
        }

        public static T GetProperty<T>(this object obj, String propName) {
            PropertyInfo pInfo = obj.GetType().GetProperty(propName);
            if (pInfo != null) {
                // The cast must match the stored value's runtime type: an int property read as
                // long throws InvalidCastException.
                return (T)pInfo.GetValue(obj, null);
            }
            else {
                return default(T);
            }
        }
        public static dynamic GetProperty(this object obj, String propName) {
            return GetProperty<object>(obj, propName);
        }

        public static IEnumerable<T> GetPropertyValues<T>(object obj) {
            return GetPropertyValues<T>(obj, false);
        }

        public static IEnumerable<T> GetPropertyValues<T>(object obj, bool includeParent) {
            var finalList = new List<T>();
            // Only properties selected by GetPropertiesOfType are read, so they are typed exactly
            // as T, or, with includeParent, have T as their direct base type.
            var props = GetPropertiesOfType(obj, typeof(T), includeParent);
            foreach (var valObj in props) {
                var val = (T)valObj.GetValue(obj, null);
                finalList.Add(val);

            }
            return finalList;
        }

        public static T Clone<T>(T source) where T : new() {
            // Only value-type and string properties are copied, so reference-typed properties keep
            // whatever the parameterless constructor set. Read-only properties also keep it,
            // because SetProperty skips them.
            T retval = new T();
            var properties = typeof(T).GetProperties();
            foreach (var prop in properties) {
                if (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string)) {
                    SetProperty(retval, prop.Name, GetProperty<object>(source, prop.Name));
                }
            }
            return retval;
        }

        public static string GetAssemblyDateString() {
            DateTime buildTime = GetBuildDate();
            // The year minus 2000, then month and day, each padded to two digits, form a
            // yyMMdd-style block. For example, hour 9 and minute 5 make the time part "09:05".
            string part1 = (buildTime.Year - 2000).ToString().PadLeft(2, '0') + buildTime.Month.ToString().PadLeft(2, '0') + buildTime.Day.ToString().PadLeft(2, '0');
            string part2 = buildTime.Hour.ToString().PadLeft(2, '0') + ":" + buildTime.Minute.ToString().PadLeft(2, '0');
            return part1 + " " + part2;
        }
    }
}
