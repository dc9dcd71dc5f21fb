/*
 * Pairs a string with an integer and serialises them as one JSON object with intValue and
 * stringValue keys; the parameterless constructor starts from an empty string and zero.
 */
using CommonLibrary;

namespace GroundSchool.Core
{
    public class StringAndInteger : IJsonSerializable
    {
        public string StringValue;
        public int IntegerValue;

        public StringAndInteger()
        {
            StringValue = string.Empty;
            IntegerValue = 0;
        }

        public StringAndInteger(string stringValue, int integerValue)
        {
            StringValue = stringValue;
            IntegerValue = integerValue;
        }

        public string ToJson()
        {
            var jb = new JsonBuilder();
            // Writes the integer property first, then the string.
            jb.WriteObject(jsb =>
            {
                jsb
                    .WriteProperty("intValue", IntegerValue)
                    .WriteProperty("stringValue", StringValue)
                    ;
            });
            return jb.ToString();
        }
    }
}
