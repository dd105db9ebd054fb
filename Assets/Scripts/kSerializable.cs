/*
 * Converts message objects to and from text, one object per line. Each line holds "name:: value"
 * fields joined by "; ", and lines are joined by ";; ". Both directions share static scratch
 * state. Serialize calls each object's SetFields, whose Set calls append to tempOutput.
 * DeserializeCount splits the input into lines, then DeserializeFillData loads each line into
 * container and calls GetFields, whose Get calls read from it. DeserializeCount must therefore run
 * before DeserializeFillData, and the two must not be interleaved with other calls of either kind.
 * For example, id 7 and score 3 serialize to "id:: 7; score:: 3".
 */
using System;
using System.Collections.Generic;

// This is a simple serialization/deserialization implementation.
// Data casting is done by the object using strings
namespace Norvitia
{

    public class kSerializable
    {
        private const string FieldSeparator = ";";
        /// <summary>
        /// The line separator is two field separators. That is why input is split into lines first
        /// and only then into fields.
        /// </summary>
        private const string LineSeparator = ";;";
        /// <summary>
        /// These separators stay empty until the first field or line has been written, so output
        /// has no leading separator.
        /// </summary>
        private static string nextFieldSeparator = string.Empty;
        private static string nextLineSeparator = string.Empty;
        private static string tempOutput = string.Empty;
        private static Container container;
        private static string[] lines;
        private class Container
        {
            public List<object> fieldValues;
            public List<string> fieldNames;
        }

        protected virtual void SetFields() { }

        protected virtual void GetFields() { }

        public static int DeserializeCount(string str)
        {
            // Input shorter than two characters yields 0 lines and leaves lines unchanged.
            if (string.IsNullOrEmpty(str) || str.Length < 2)
                return 0;
            // Empty entries are dropped. Each remaining line may start with the space from ";; ",
            // and this is removed later when names and values are trimmed.
            lines = str.Split(new string[] { LineSeparator }, StringSplitOptions.RemoveEmptyEntries);
            return lines.Length;
        }

        public static void DeserializeFillData(kSerializable[] outData)
        {
            // outData must hold a pre-created object for every line that DeserializeCount found,
            // with index a matching line a.
            if (outData == null || outData.Length == 0)
                throw new System.Exception("DeserializeFillData: No data received");
            for (int a = 0; a < lines.Length; a++)
            {
                container = new Container();
                container.fieldNames = new List<string>();
                container.fieldValues = new List<object>();

                // A value that itself contains ';' is split into extra pieces here, and the
                // continuation branch below puts them back together.
                string[] fields = lines[a].Split(new string[] { FieldSeparator }, StringSplitOptions.RemoveEmptyEntries);
                for (int c = 0; c < fields.Length; c++)
                {
                    if (outData[a] == null)
                        throw new System.Exception("DeserializeFillData: Every index in outData[] must be created before passing it as a parameter");
                    // The limit of 2 keeps any later "::" inside the value rather than splitting
                    // it again.
                    string[] pairs = fields[c].Split(new string[] { "::" }, 2, StringSplitOptions.None);
                    // For example, "note:: a;b" splits into "note:: a" and "b". Because "b" has no
                    // "::", it is appended to the previous value, giving "a;b".
                    if (pairs.Length == 1 && c > 0) // the rest of a string value that holds the field separator
                    {
                        // The list stores objects, so += converts the stored value to text before
                        // concatenating.
                        container.fieldValues[container.fieldValues.Count - 1] += FieldSeparator + fields[c].TrimEnd();
                        continue;
                    }
                    if (string.IsNullOrEmpty(pairs[0]))
                        throw new System.Exception("DeserializeFillData: Name field is empty. Index: " + a + ", " + c);
                    if (string.IsNullOrEmpty(pairs[1]))
                        pairs[1] = string.Empty;

                    container.fieldNames.Add(pairs[0].Trim());
                    container.fieldValues.Add(pairs[1].Trim());
                }
                // GetFields runs while container holds only this line's fields. Clearing container
                // afterwards makes any later Get call return its default.
                outData[a].GetFields();
                container = null;
            }
            // Clearing lines means every fill needs a fresh call to DeserializeCount.
            lines = null;
        }

        public static string Serialize(kSerializable theObject)
        {
            if (theObject == null)
                return string.Empty;
            return Serialize(new kSerializable[] { theObject });
        }

        public static string Serialize(kSerializable[] objects)
        {
            if (objects == null || (objects != null && objects.Length == 0))
                return string.Empty;
            string output = string.Empty;
            nextFieldSeparator = string.Empty;
            nextLineSeparator = string.Empty;
            for (int j = 0; j < objects.Length; j++)
            {
                if (objects[j] == null)
                    continue;
                // SetFields appends to the static tempOutput. For two Up_GetIds this builds "uid::
                // a; id:: 1;; uid:: b; id:: 2".
                objects[j].SetFields();
                output += nextLineSeparator + tempOutput;
                nextLineSeparator = LineSeparator + " ";
                // Resetting these here means the next object's first field gets no leading "; ".
                tempOutput = string.Empty;
                nextFieldSeparator = string.Empty;
            }
            return output;
        }

        protected void SetString(string name, string strValue)
        {
            // Null is written as an empty value, so it reads back as "" rather than null.
            if (string.IsNullOrEmpty(strValue))
                strValue = string.Empty;

            // The space after "::" is removed by Trim during deserialization.
            tempOutput += nextFieldSeparator + name + "::" + " " + strValue;
            nextFieldSeparator = FieldSeparator + " ";
        }

        protected void SetInt(string name, int intValue)
        {
            tempOutput += nextFieldSeparator + name + "::" + " " + intValue.ToString();
            nextFieldSeparator = FieldSeparator + " ";
        }

        protected void SetFloat(string name, float floatValue)
        {
            // The format always gives at least one decimal and at most six, so 2 becomes "2.0" and
            // 0.1234567 becomes "0.123457".
            tempOutput += nextFieldSeparator + name + "::" + " " + floatValue.ToString("0.0#####");
            nextFieldSeparator = FieldSeparator + " ";
        }

        protected string GetString(string name)
        {
            if (container == null || container.fieldNames == null || container.fieldValues == null)
                return string.Empty;
            for (int j = 0; j < container.fieldNames.Count; j++)
            {
                // Names are matched ignoring case and surrounding spaces, and the first matching
                // field wins.
                if (name.ToLower().Trim().Equals(container.fieldNames[j].ToLower().Trim()))
                {
                    if (container.fieldValues[j] != null)
                        return container.fieldValues[j].ToString();
                    else
                        return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A missing name returns 0. A name that is present but whose value is not an integer,
        /// including an empty value, throws.
        /// </summary>
        protected int GetInt(string name)
        {
            if (container == null || container.fieldNames == null || container.fieldValues == null)
                return 0;
            for (int j = 0; j < container.fieldNames.Count; j++)
            {
                if (name.ToLower().Trim().Equals(container.fieldNames[j].ToLower().Trim()) && container.fieldValues[j] != null)
                {
                    int val = 0;
                    if (int.TryParse(container.fieldValues[j].ToString(), out val))
                        return val;
                    throw new System.Exception("DeserializeFillData -> GetInt(): Invalid int type. Name: " + container.fieldNames[j]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Works the same way as GetInt: a missing name returns 0, and an unparsable value throws.
        /// </summary>
        protected float GetFloat(string name)
        {
            if (container == null || container.fieldNames == null || container.fieldValues == null)
                return 0;
            for (int j = 0; j < container.fieldNames.Count; j++)
            {
                if (name.ToLower().Trim().Equals(container.fieldNames[j].ToLower().Trim()) && container.fieldValues[j] != null)
                {
                    float val = 0;
                    if (float.TryParse(container.fieldValues[j].ToString(), out val))
                        return val;
                    throw new System.Exception("DeserializeFillData -> GetInt(): Invalid int type. Name: " + container.fieldNames[j]);
                }
            }
            return 0;
        }
    }
}
