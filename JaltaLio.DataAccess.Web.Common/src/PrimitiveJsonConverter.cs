using System;
using System.Globalization;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// Reads the scalar answers of the web API into numbers and booleans: a null or empty value
    /// gives the type's default (null for a nullable type), and a number sent as text, or a
    /// number where a boolean is asked for, is converted with the invariant culture.
    /// </summary>
    public class PrimitiveJsonConverter : JsonConverter {
        /// <summary>
        /// On for the web API's own routes (relative URLs); off for an absolute URL such as a
        /// pre-signed storage address, whose answer is not the API's JSON.
        /// </summary>
        public static bool ProcessWithCustomConverter(string url) {
            return !Uri.IsWellFormedUriString(url, UriKind.Absolute);
        }

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) {
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return (type.IsPrimitive && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr)) || type == typeof(decimal);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var type = Nullable.GetUnderlyingType(objectType);
            if (reader.Value == null || (reader.Value is string text && text.Trim().Length == 0)) {
                return type != null ? null : Activator.CreateInstance(objectType);
            }
            return Convert.ChangeType(reader.Value, type ?? objectType, CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }
}
