// Stand-in for CommonLibrary's JSON helpers (IJsonSerializable, JsonBuilder) and its SafeStorageFolder enum,
// written from the calls the GroundSchool library makes; values are written by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace CommonLibrary
{
    public interface IJsonSerializable
    {
        string ToJson();
    }

    /// <summary>Where a path lives; paths given to the stand-in are already full, so all folders are plain paths.</summary>
    public enum SafeStorageFolder
    {
        None,
        TemporaryData
    }

    /// <summary>Fluent JSON writer: separators between members are written by the builder; WriteComma writes a pending one.</summary>
    public class JsonBuilder
    {
        private bool separatorPending;

        public StringBuilder Raw { get; } = new StringBuilder();

        public JsonBuilder WriteObject(Action<JsonBuilder> body) => WriteMember(null, () =>
        {
            Raw.Append('{');
            separatorPending = false;
            body(this);
            Raw.Append('}');
        });

        public JsonBuilder WriteObject(string name, Action<JsonBuilder> body) => WriteMember(name, () => WriteObject(body));

        /// <summary>Writes "name":value; the flag some callers pass changes nothing here.</summary>
        public JsonBuilder WriteProperty<T>(string name, T value, bool flag = false) => WriteMember(name, () => Raw.Append(JsonConvert.SerializeObject(value)));

        public JsonBuilder WriteArray<T>(string name, IEnumerable<T> values) =>
            WriteMember(name, () => Raw.Append('[').Append(string.Join(",", values.Select(v => JsonConvert.SerializeObject(v)))).Append(']'));

        public JsonBuilder WriteComma()
        {
            if (separatorPending)
            {
                Raw.Append(',');
                separatorPending = false;
            }
            return this;
        }

        private JsonBuilder WriteMember(string name, Action writeValue)
        {
            WriteComma();
            if (name != null)
            {
                Raw.Append(JsonConvert.ToString(name)).Append(':');
            }
            writeValue();
            separatorPending = true;
            return this;
        }

        public override string ToString() => Raw.ToString();
    }
}
