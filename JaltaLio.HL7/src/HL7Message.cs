/*
 * Maps HL7 text to and from object graphs whose public properties carry HL7DataAttribute (segment,
 * field, subfield, subsubfield) and, optionally, HL7FormatAttribute. Serialize starts from an MSH
 * header built from the delimiter properties, then walks the attributed properties recursively and
 * writes each value into its position through insertText, which appends missing segments and
 * inserts missing delimiters. Parse walks the same properties and reads each position with
 * findText. Both directions narrow a start/end index pair level by level, from segment to field,
 * repetition, subfield and subsubfield, and skip delimiters preceded by the escape text.
 * GetSegmentReplacements walks the graph a third time and returns tag-to-text pairs such as
 * "<PID-3>".
 */
using System;
using System.Linq;
using System.Collections;
using System.Reflection;

using System.Collections.Generic;

namespace JaltaLio.HL7
{
    //Base class for all HL7 messages
    //Should be inherited by each message class
    public abstract class HL7Message
    {
        /// <summary>
        /// Standard HL7 encoding characters. The segment delimiter is a carriage return plus line
        /// feed.
        /// </summary>
        public const string DefaultSegmentDelimiter = "\r\n";
        public const string DefaultFieldDelimiter = "|";
        public const string DefaultSubFieldDelimiter = "^";
        public const string DefaultRepeatingFieldDelimiter = "~";
        public const string DefaultEscapeFieldDelimiter = "\\";
        public const string DefaultSubSubFieldDelimiter = "&";

        /// <summary>
        /// The setters are private and only the constructor assigns these, so every instance works
        /// with the default delimiters.
        /// </summary>
        public string SegmentDelimiter { get; private set; }
        public string FieldDelimiter { get; private set; }
        public string SubFieldDelimiter { get; private set; }
        public string RepeatingFieldDelimiter { get; private set; }
        public string EscapeFieldDelimiter { get; private set; }
        public string SubSubFieldDelimiter { get; private set; }

        public HL7Message()
        {
            SegmentDelimiter = DefaultSegmentDelimiter;
            FieldDelimiter = DefaultFieldDelimiter;
            SubFieldDelimiter = DefaultSubFieldDelimiter;
            RepeatingFieldDelimiter = DefaultRepeatingFieldDelimiter;
            EscapeFieldDelimiter = DefaultEscapeFieldDelimiter;
            SubSubFieldDelimiter = DefaultSubSubFieldDelimiter;
        }

        //Serializer to create an HL7 message
        //Uses the properties of the message and funnels them to the serializeProperties function
        public string Serialize()
        {
            // Yields "MSH|^~\&" followed by the segment delimiter. Because serializeAttribute
            // shifts MSH field numbers, MSH-2 maps to these four encoding characters. In this
            // header the "&" follows the escape "\", so findText treats that subsubfield delimiter
            // as escaped.
            string HL7Message = "MSH" + FieldDelimiter + SubFieldDelimiter + RepeatingFieldDelimiter + EscapeFieldDelimiter + SubSubFieldDelimiter + SegmentDelimiter;

            HL7Message = serializeProperties(HL7Message, this);

            return HL7Message;
        }

        //Recursive function used from the Serialize main method
        //Loops through a the properties of an object and funnels the HL7DataAttribute's found
        //towards the serializeProperty method
        private string serializeProperties(string text, object obj, int segmentOccurence = -1, int repetition = -1)
        {
            string hl7Message = text;

            if (obj != null)
            {
                // Only public instance properties that carry HL7DataAttribute are written, in the
                // order reflection returns them. Each write takes the message text so far and
                // returns the new text.
                foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(p => p.GetCustomAttribute<HL7DataAttribute>() != null))
                {
                    hl7Message = serializeProperty(hl7Message, obj, property, segmentOccurence, repetition);
                }
            }

            return hl7Message;
        }
        //Recursive function used from the serializeproperties and serializeProperty methods
        //If the property is a list funnels an items of it to the serializeProperty method
        //If the properties is an object funnels its properties (which are in turn another object/model) back to the serializeProperties method
        //If the properties is another object it funnels it to the serializepropValue to get the property's value
        private string serializeProperty(string text, object obj, PropertyInfo property, int segmentOccurence, int repetition)
        {
            string hl7Message = text;
            Type propertyType =  property.PropertyType;
            // Any IList property is treated as a group: each item becomes either a segment
            // occurrence or a field repetition.
            if (propertyType.GetInterfaces().Contains(typeof(IList)))
            {
                Type itemType = propertyType.GetGenericArguments().First();
                HL7DataAttribute attribute = property.GetCustomAttribute<HL7DataAttribute>();
                IList list = (IList)property.GetValue(obj);
                if (list != null)
                {
                    int index = 0;
                    int index2 = -1;
                    string text2 = "";
                    // A list whose attribute has no segment builds its items from empty text, and
                    // the result is appended at the end of the message (index stays -1).
                    if (attribute.Segment == null)
                    {
                        index = -1;
                        index2 = -1;
                    }
                    else
                    {
                        // Occurrence numbers are one-based, so a missing occurrence (-1) means the
                        // first one.
                        if (segmentOccurence < 1)
                        {
                            segmentOccurence = 1;
                        }
                        // With field -1, findText stops at segment level. It returns the content
                        // after this occurrence's "SEG|" up to the segment delimiter and leaves
                        // index and index2 at its bounds. If the occurrence is absent, both bounds
                        // become -1 and the result is null, so text2 is just the segment name and
                        // field delimiter.
                        text2 = attribute.Segment + FieldDelimiter + findText(text, attribute.Segment, -1, -1, -1, segmentOccurence, -1, ref index, ref index2);
                        // text2 now holds only this one segment, so repetitions written into it
                        // address occurrence 1.
                        segmentOccurence = 1;

                        if (index != -1)
                        {
                            // Steps back over the "SEG|" prefix, so the later replacement also
                            // covers the header that text2 starts with. The 4 fits a
                            // three-character segment name plus a one-character field delimiter;
                            // for example, content starting at 14 gives 10.
                            index = index - 4;
                        }
                    }

                    // repetion counts items whose type name matches the first item's type name,
                    // because only that name ever enters the types list. For example, items of
                    // types A, B, A, B get 1, 1, 2, 2, so each A and the B after it share one
                    // number.
                    List<string> types = new List<string>();
                    int repetion = 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        object value = list[i];
                        if (types.Contains(value.GetType().Name))
                        {
                            types = new List<string>();
                            types.Add(value.GetType().Name);
                            repetion++;
                        }
                        else
                        {
                            if (repetion == 0)
                            {
                                types.Add(value.GetType().Name);
                                repetion++;
                            }
                        }

                        // Field 0 marks items that are whole segments: each item is written at
                        // segment occurrence repetion within text2. Otherwise items are
                        // repetitions of one field in the same segment occurrence, numbered by i
                        // from 0.
                        if (attribute.Field == 0)
                        {
                            if (repetion == 0)
                            {
                                repetion = i;
                            }

                            text2 = serializeProperties(text2, value, repetion);
                        }
                        else
                        {
                            text2 = serializeProperties(text2, value, segmentOccurence, i);
                        }
                    }

                    // index is -1 when the list has no segment or its segment was absent, and then
                    // the built text is appended. Otherwise it replaces the old segment text from
                    // its name up to, but not including, its delimiter.
                    if (index == -1)
                    {
                        hl7Message = hl7Message + text2;
                    }
                    else
                    {
                        // Removing before inserting keeps index valid, since text2 goes exactly
                        // where the old segment text began.
                        hl7Message = hl7Message.Remove(index, index2 - index);
                        hl7Message = hl7Message.Insert(index, text2);
                    }
                }
            }
            else
            {
                // The value itself is written first, then its own attributed members at the same
                // occurrence and repetition. This is how composite fields spread into subfields. A
                // null value adds nothing through the recursive call.
                var value = property.GetValue(obj);
                hl7Message = serializePropertyValue(hl7Message, value, property, segmentOccurence, repetition);
                hl7Message = serializeProperties(hl7Message, value, segmentOccurence, repetition);
            }
            return hl7Message;
        }
        //Used by the serializeProperty method to get the value of a property
        //Serializes the value of a property as per its type
        private string serializePropertyValue(string text, object propertyValue, PropertyInfo property, int segmentOccurence, int repetition)
        {
            string hl7Message = text;
            Type propertyType = property.PropertyType;
            HL7DataAttribute attribute = property.GetCustomAttribute<HL7DataAttribute>();
            HL7FormatAttribute formatAttribute = property.GetCustomAttribute<HL7FormatAttribute>();
            string format = formatAttribute != null ? formatAttribute.Format : null;
            // A date with no format attribute is written as yyyyMMdd, a time as hhmmss, as Parse
            // reads it. When a format attribute is present, its Format is used even if it is null.
            string dateTimeFormat = formatAttribute != null ? formatAttribute.Format : "yyyyMMdd";
            string timeFormat = formatAttribute != null ? formatAttribute.Format : "hhmmss";
            string trueValue = formatAttribute != null ? formatAttribute.TrueValue : null;
            string falseValue = formatAttribute != null ? formatAttribute.FalseValue : null;
            string blankValue = formatAttribute != null ? formatAttribute.BlankValue : null;
            object defaultValue = formatAttribute != null ? formatAttribute.DefaultValue : null;
            // A constant is written whatever the member holds.
            object constValue = formatAttribute != null ? formatAttribute.ConstValue : null;
            string fillTextRight = formatAttribute != null ? formatAttribute.FillTextRight : null;
            // Precedence is constant, then property value, then DefaultValue. For example, a null
            // property with DefaultValue "X" writes "X".
            var value = constValue ?? propertyValue ?? defaultValue;

            string attributeText = null;

            // Each branch turns the value into text. Reference types other than string produce no
            // text here, so a composite property writes nothing itself unless FillTextRight or
            // BlankValue applies; its members are written by the caller's recursion.
            if (propertyType == typeof(string))
            {
                attributeText = value != null ? value.ToString() : null;
            }
            else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
            {
                attributeText = value != null ? value.ToString() : null;
                // The true and false texts apply only when a value is present.
                if (!string.IsNullOrEmpty(trueValue) && value != null && (bool)value)
                {
                    attributeText = trueValue;
                }
                if (!string.IsNullOrEmpty(falseValue) && value != null && !(bool)value)
                {
                    attributeText = falseValue;
                }
            }
            else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
            {
                attributeText = value != null ? ((DateTime)value).ToString(dateTimeFormat) : null;
            }
            else if (propertyType == typeof(TimeSpan) || propertyType == typeof(TimeSpan?))
            {
                attributeText = value != null ? ((TimeSpan)value).ToString(timeFormat) : null;
            }
            else if (propertyType.IsEnum)
            {
                attributeText = value != null ? value.ToString() : null;
            }
            else if (propertyType.IsPrimitive || propertyType.IsValueType)
            {
                // Numeric and other value types use ToString() unless a Format is given.
                if (value != null)
                {
                    attributeText = value.ToString();
                    // dynamic binds ToString(string) at run time on the boxed value's type, so
                    // that type needs such an overload.
                    if (format != null)
                    {
                        attributeText = ((dynamic)value).ToString(format);
                    }
                }
            }
            // A member that gives no text, or a date never set, is written as FillTextRight.
            if (fillTextRight != null && (string.IsNullOrEmpty(attributeText) || (value is DateTime && (DateTime)value == default(DateTime))))
            {
                attributeText = fillTextRight;
            }
            // Any text, including an empty one, is written. When there is no text, nothing is
            // written and the position is not created in the message.
            if (attributeText != null)
            {
                hl7Message = serializeAttribute(hl7Message, attributeText, attribute, segmentOccurence, repetition);
            }
            else if (blankValue == "Y")
            {
                // BlankValue "Y" still writes an empty value, which forces the delimiters up to
                // this position to exist.
                hl7Message = serializeAttribute(hl7Message, "", attribute, segmentOccurence, repetition);
            }
            return hl7Message;
        }
        private string serializeAttribute(string text, string valueText, HL7DataAttribute attribute, int segmentOccurence, int repetition)
        {
            string hl7Message = text;
            if (attribute != null)
            {
                string segment = attribute.Segment;
                // Converts one-based attribute numbers into zero-based delimiter counts. A
                // SubField or SubSubField of 0 becomes -1, which skips that level. For example,
                // Field 3 becomes 2, meaning two field delimiters are skipped after "SEG|".
                int startingField = attribute.Field - 1;
                int startingSubField = attribute.SubField - 1;
                int startingSubSubField = attribute.SubSubField - 1;
                int ocurrence = segmentOccurence > 0 ? segmentOccurence : 1;
                int repeticion = repetition;

                // In MSH the field separator itself counts as MSH-1, so the first field after
                // "MSH|" is MSH-2. Field 2 therefore becomes index 0.
                if (segment == "MSH")
                {
                    startingField--;
                }
                int startIndex = 0;
                int endIndex = -1;

                // insertText creates any missing segment or delimiters and sets startIndex and
                // endIndex around the target slot. The two lines below replace whatever the slot
                // held.
                hl7Message = insertText(text, segment, startingField, startingSubField, startingSubSubField, ocurrence, repeticion, ref startIndex, ref endIndex);
                hl7Message = hl7Message.Remove(startIndex, endIndex - startIndex);
                hl7Message = hl7Message.Insert(startIndex, valueText);
            }
            return hl7Message;
        }

        //Parser to read an HL7 message and parse it into the individual models
        public void Parse(string text)
        {
            // Fills the attributed properties of this instance in place, reading each one from the
            // given text.
            parseProperties(text, this);
        }

        protected void parseProperties(string text, object obj, int segmentOccurence = -1, int repetition = -1)
        {
            if (obj != null)
            {
                // Uses the same property selection as serializeProperties, so parsing and writing
                // visit the same members.
                foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(p => p.GetCustomAttribute<HL7DataAttribute>() != null))
                {
                    parseProperty(text, obj, property, segmentOccurence, repetition);
                }
            }
        }

        protected void parseProperty(string text, object obj, PropertyInfo property, int segmentOccurence, int repetition)
        {
            Type propertyType = property.PropertyType;
            if (propertyType.GetInterfaces().Contains(typeof(IList)))
            {
                Type itemType = propertyType.GetGenericArguments().First();
                HL7DataAttribute hl7Attribute = property.GetCustomAttribute<HL7DataAttribute>();
                // The first line is found with Environment.NewLine, not SegmentDelimiter. If the
                // text contains no such line break, the list property is left unchanged.
                if (text.IndexOf(Environment.NewLine) == -1)
                {
                    return;
                }
                // Replace removes every occurrence of the first line's text and keeps its line
                // break. Segment names inside that line are therefore neither counted nor read.
                string parsedText = text.Replace(text.Substring(0, text.IndexOf(Environment.NewLine)), "");

                // One item is created per unescaped "SEG|" found in the remaining text. For
                // example, two OBX segments give two items.
                int count = countText(parsedText, hl7Attribute.Segment + FieldDelimiter, SegmentDelimiter, 0, -1);

                // Each item is created by Activator.CreateInstance, so the item type needs a
                // public parameterless constructor.
                Array array = System.Array.CreateInstance(itemType, count);
                for (int i = 0; i < count; i++)
                {
                    var instance = Activator.CreateInstance(itemType);
                    array.SetValue(instance, i);
                    // At top level, item i reads segment occurrence i+1. Inside a segment
                    // occurrence, item i reads repetition i of the field in that occurrence. A
                    // list nested inside a repetition throws.
                    if (segmentOccurence == -1)
                    {
                        parseProperties(parsedText, instance, i + 1);
                    }
                    else if (repetition == -1)
                    {
                        parseProperties(parsedText, instance, segmentOccurence, i);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }

                // dynamic selects Enumerable.ToList for the array's element type. This yields a
                // List of that type, so SetValue matches a List-typed property.
                var value = System.Linq.Enumerable.ToList((dynamic)array);

                property.SetValue(obj, value);
            }
            else
            {
                // The value is read first. For composite types it is then filled from its own
                // attributed members at the same occurrence and repetition before being assigned.
                var value = parsePropertyValue(text, property, segmentOccurence, repetition);
                parseProperties(text, value, segmentOccurence, repetition);
                property.SetValue(obj, value);
            }
        }
        protected object parsePropertyValue(string text, PropertyInfo property, int segmentOccurence, int repetition)
        {
            var type = property.PropertyType;
            HL7DataAttribute attribute = property.GetCustomAttribute<HL7DataAttribute>();
            HL7FormatAttribute propertyAttribute = property.GetCustomAttribute<HL7FormatAttribute>();
            string dateFormat = propertyAttribute != null ? propertyAttribute.Format : "yyyyMMdd";
            string timeFormat = propertyAttribute != null ? propertyAttribute.Format : "hhmmss";
            string trueValue = propertyAttribute != null ? propertyAttribute.TrueValue : null;
            string falseValue = propertyAttribute != null ? propertyAttribute.FalseValue : null;
            object defaultValue = propertyAttribute != null ? propertyAttribute.DefaultValue : null;
            // Starts at DefaultValue. A branch that cannot read the text keeps it; for example, a
            // bool whose text matches neither TrueValue nor FalseValue.
            object value = defaultValue;
            // parsedText is null when the segment or any level of the position is missing, and
            // empty when the position exists but holds nothing.
            string parsedText = parseAttribute(text, attribute, segmentOccurence, repetition);
            if (type == typeof(string))
            {
                value = parsedText;
            }
            else if (type == typeof(bool) || type == typeof(bool?))
            {
                if (!string.IsNullOrEmpty(trueValue) && parsedText == trueValue)
                {
                    value = true;
                }
                if (!string.IsNullOrEmpty(falseValue) && parsedText == falseValue)
                {
                    value = false;
                }
            }
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                if (!string.IsNullOrEmpty(parsedText))
                {
                    // A 12-character value read with "yyyyMMddHHmmss" gets "00" seconds appended,
                    // so it matches the 14-character format.
                    if (dateFormat == "yyyyMMddHHmmss" && parsedText.Length == 12)
                    {
                        parsedText = parsedText + "00";
                    }
                    else if (dateFormat == "yyyyMMdd" && parsedText.Length >= 8)
                    {
                        // With the default date format, longer timestamps are cut to their first 8
                        // characters, so a date-only property still reads them.
                        parsedText = parsedText.Substring(0, 8);
                    }
                    // ParseExact with a null provider uses the current culture. On failure,
                    // DefaultValue is read with the same format, so it must match that format too.
                    try
                    {
                        value = DateTime.ParseExact(parsedText, dateFormat, null);
                    }
                    catch (Exception)
                    {
                        if (defaultValue != null)
                        {
                            value = DateTime.ParseExact((string)defaultValue, dateFormat, null);
                        }
                        else
                        {
                            value = defaultValue;
                        }
                    }
                }
                else
                {
                    // An empty field takes DefaultValue, read with the same format.
                    value = defaultValue != null ? DateTime.ParseExact((string)defaultValue, dateFormat, null) : null;
                }
            }
            else if (type == typeof(TimeSpan) || type == typeof(TimeSpan?))
            {
                // With the default "hhmmss" format, "123000" reads as 12 hours, 30 minutes and 0
                // seconds.
                value = string.IsNullOrEmpty(parsedText) ? defaultValue : TimeSpan.ParseExact(parsedText, timeFormat, null);
            }
            else if (type.IsEnum)
            {
                // A missing or empty field takes DefaultValue, as for other value types.
                value = string.IsNullOrEmpty(parsedText) ? defaultValue : Enum.Parse(type, parsedText);
            }
            else if (type.IsPrimitive || type.IsValueType)
            {
                // Nullable value types are converted to their underlying type, since
                // Convert.ChangeType does not accept a Nullable target.
                Type underlyingType = Nullable.GetUnderlyingType(type);
                if (underlyingType != null)
                {
                    value = string.IsNullOrEmpty(parsedText) ? defaultValue : Convert.ChangeType(parsedText, underlyingType);
                }
                else
                {
                    value = string.IsNullOrEmpty(parsedText) ? defaultValue : Convert.ChangeType(parsedText, type);
                }
            }
            else
            {
                // Any other type is treated as a composite. It gets an empty instance, which
                // parseProperty then fills through parseProperties.
                value = Activator.CreateInstance(type);
            }
            return value;
        }

        //dynamically set attributes
        public void SetAttribute(object oObj, string strValue, string strSegment, int iField, int isubField, int iMaxLength)
        {
            // Sets only the direct attributed properties of oObj; nested objects are not searched.
            // isubField -1 matches any subfield of the field; otherwise SubField must equal
            // isubField.
            if (oObj != null)
            {
                foreach (PropertyInfo property in oObj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(p => p.GetCustomAttribute<HL7DataAttribute>() != null))
                {
                    HL7DataAttribute attribute = property.GetCustomAttribute<HL7DataAttribute>();
                    // A positive iMaxLength keeps only that many leading characters; for example,
                    // "ABCDEFGHIJ" with maximum 4 becomes "ABCD".
                    if (iMaxLength > 0 && strValue.Length > iMaxLength)
                    {
                        strValue = strValue.Substring(0, iMaxLength);
                    }
                    if (attribute.Segment == strSegment && attribute.Field == iField && isubField == -1)
                    {
                        if (property.PropertyType == typeof(DateTime) || property.PropertyType == typeof(DateTime?))
                        {
                            if (strValue != null && strValue != "")
                            {
                                // Convert.ToDateTime reads the text with the current culture. An
                                // empty or null value leaves the date property unchanged.
                                DateTime convertedDate = Convert.ToDateTime(strValue);
                                property.SetValue(oObj, convertedDate);
                            }
                        }
                        else
                        {
                            // Non-date properties receive the string as given, so the property
                            // type must accept a string.
                            property.SetValue(oObj, strValue);
                        }
                    }
                    else if (attribute.Segment == strSegment && attribute.Field == iField && attribute.SubField == isubField)
                    {
                        // Same conversion as the branch above, applied when the exact subfield
                        // matches.
                        if (property.PropertyType == typeof(DateTime) || property.PropertyType == typeof(DateTime?))
                        {
                            if (strValue != null && strValue != "")
                            {
                                DateTime convertedDate = Convert.ToDateTime(strValue);
                                property.SetValue(oObj, convertedDate);
                            }
                        }
                        else
                        {
                            property.SetValue(oObj, strValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only counterpart of serializeAttribute, with the same index conversion and MSH
        /// shift. It returns null when the attribute is null or the position is missing.
        /// </summary>
        private string parseAttribute(string text, HL7DataAttribute attribute, int segmentOccurence, int repetition)
        {
            string value = null;
            if (attribute != null)
            {
                string segment = attribute.Segment;
                int startingField = attribute.Field - 1;
                int startingSubField = attribute.SubField - 1;
                int startingSubSubField = attribute.SubSubField - 1;
                int ocurrence = segmentOccurence > 0 ? segmentOccurence : 1;
                int repeticion = repetition;

                if (segment == "MSH")
                {
                    startingField--;
                }
                int startIndex = 0;
                int endIndex = -1;

                value = findText(text, segment, startingField, startingSubField, startingSubSubField, ocurrence, repeticion, ref startIndex, ref endIndex);
            }
            return value;
        }

        /// <summary>
        /// Walks down from segment to field, repetition, subfield and subsubfield. Each call
        /// narrows startIndex and endIndex to the child slot and inserts what is missing. The
        /// repetition is chosen before the subfield, so subfields are located inside one
        /// repetition.
        /// </summary>
        private string insertText(string text, string segment, int field, int subField, int subSubField, int segmentOccurence, int fieldRepetition, ref int startIndex, ref int endIndex)
        {
            string hl7Message = text;
            if (!string.IsNullOrEmpty(segment))
            {
                // The segment search runs over the whole message. A missing occurrence is appended
                // at the end of the message.
                hl7Message = insertText(hl7Message, segment + FieldDelimiter, SegmentDelimiter, segmentOccurence, ref startIndex, ref endIndex);
                {
                    if (field >= 0)
                    {
                        hl7Message = insertText(hl7Message, FieldDelimiter, FieldDelimiter, field, ref startIndex, ref endIndex);
                        if (fieldRepetition >= 0)
                        {
                            hl7Message = insertText(hl7Message, RepeatingFieldDelimiter, RepeatingFieldDelimiter, fieldRepetition, ref startIndex, ref endIndex);
                        }
                        if (subField >= 0)
                        {
                            hl7Message = insertText(hl7Message, SubFieldDelimiter, SubFieldDelimiter, subField, ref startIndex, ref endIndex);
                            if (subSubField >= 0)
                            {
                                hl7Message = insertText(hl7Message, SubSubFieldDelimiter, SubSubFieldDelimiter, subSubField, ref startIndex, ref endIndex);
                            }
                        }
                    }
                }
            }
            return hl7Message;
        }

        /// <summary>
        /// findText works on copies, so when a search fails the parent bounds in startIndex and
        /// endIndex stay intact for counting and inserting.
        /// </summary>
        private string insertText(string text, string startingText, string endingText, int ocurrence, ref int startIndex, ref int endIndex)
        {
            string hl7Message = text;

            int foundStartIndex = startIndex;
            int foundEndIndex = endIndex;

            string value = findText(hl7Message, startingText, endingText, ocurrence, ref foundStartIndex, ref foundEndIndex);
            if (value == null)
            {
                // Differing start and end texts mark the segment level. Field, repetition,
                // subfield and subsubfield levels use one delimiter for both.
                if (startingText != endingText)
                {
                    // Counts the occurrences already present, then appends "SEG|" plus the segment
                    // delimiter once for each missing one. Example: "MSH|^~\&" plus delimiter,
                    // needing PID occurrence 1, gets "PID|" plus delimiter appended.
                    int associatedOccurence = countText(text, startingText, endingText, startIndex, endIndex);
                    int missingOccurences = ocurrence - associatedOccurence;
                    string newText = string.Concat(Enumerable.Repeat(startingText + endingText, missingOccurences));
                    hl7Message = hl7Message + newText;
                    // Both bounds point just before the final delimiter, which is the empty
                    // content of the newest segment.
                    startIndex = hl7Message.Length - endingText.Length;
                    endIndex = hl7Message.Length - endingText.Length;
                }
                else
                {
                    int associatedOccurence = countText(text, startingText, endingText, startIndex, endIndex);
                    int missingOccurences = ocurrence - associatedOccurence;
                    // Inserts as many delimiters as are missing at the end of the parent range.
                    // Example: field content "a" needing field index 2 becomes "a||", with both
                    // bounds after the inserted delimiters.
                    string newText = string.Concat(Enumerable.Repeat(endingText, missingOccurences));
                    hl7Message = hl7Message.Insert(endIndex, newText);
                    startIndex = endIndex + newText.Length;
                    endIndex = endIndex + newText.Length;
                }
            }
            else
            {
                // The position already exists, so the bounds found for it are adopted unchanged.
                startIndex = foundStartIndex;
                endIndex = foundEndIndex;
            }
            return hl7Message;
        }

        /// <summary>
        /// Counts unescaped startingText occurrences from startIndex up to endIndex. It calls
        /// findText for one occurrence at a time and stops when that returns -1. endIndex -1 means
        /// the end of the text.
        /// </summary>
        private int countText(string text, string startingText, string endingText, int startIndex, int endIndex)
        {
            int count = -1;
            int searchStartIndex = startIndex;
            int searchEndIndex = endIndex;
            do
            {
                count++;
                // endIndex is reset on each pass because findText narrows its end bound to the
                // content it found.
                searchEndIndex = endIndex;
                findText(text, startingText, endingText, 1, ref searchStartIndex, ref searchEndIndex);
            } while (searchStartIndex != -1);
            return count;
        }

        /// <summary>
        /// Read-only version of the path walk in insertText. A miss at any level sets both bounds
        /// to -1, so deeper levels also return null.
        /// </summary>
        private string findText(string text, string segment, int field, int subField, int subSubField, int segmentOccurence, int fieldRepetition, ref int startIndex, ref int endIndex)
        {
            string value = null;

            if (!String.IsNullOrEmpty(segment))
            {
                // With field below 0 the result is the whole segment content, which
                // serializeProperty uses to locate a segment for replacement.
                value = findText(text, segment + FieldDelimiter, SegmentDelimiter, segmentOccurence, ref startIndex, ref endIndex);
                if (field >= 0)
                {
                    value = findText(text, FieldDelimiter, FieldDelimiter, field, ref startIndex, ref endIndex);
                    if (fieldRepetition >= 0)
                    {
                        value = findText(text, RepeatingFieldDelimiter, RepeatingFieldDelimiter, fieldRepetition, ref startIndex, ref endIndex);
                    }
                    if (subField >= 0)
                    {
                        value = findText(text, SubFieldDelimiter, SubFieldDelimiter, subField, ref startIndex, ref endIndex);
                        if (subSubField >= 0)
                        {
                            value = findText(text, SubSubFieldDelimiter, SubSubFieldDelimiter, subSubField, ref startIndex, ref endIndex);
                        }
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Skips ocurrence unescaped copies of startingText, starting at startIndex and staying
        /// within endIndex. It then returns the content up to the next unescaped endingText, or up
        /// to the range end, and updates both bounds to that content. An occurrence of 0 takes the
        /// content at startIndex directly.
        /// </summary>
        private string findText(string text, string startingText, string endingText, int ocurrence, ref int startIndex, ref int endIndex)
        {
            int foundOccurences = ocurrence;

            string result = null;

            // An endIndex of -1 or lower stands for the end of the text.
            if (endIndex <= -1 && text != null)
            {
                endIndex = text.Length;
            }

            if (text == null)
            {
                startIndex = -1;
                endIndex = -1;
            }
            else
            {
                // A start outside the range or text counts as not found.
                if (startIndex <= -1 || startIndex > endIndex || startIndex > text.Length)
                {
                    startIndex = -1;
                    endIndex = -1;
                    return result;
                }
                // The loop also ends when IndexOf finds nothing (startIndex -1) or finds something
                // past endIndex.
                while (startIndex > -1 && startIndex <= endIndex && foundOccurences > 0)
                {
                    startIndex = text.IndexOf(startingText, startIndex);
                    if (startIndex > -1 && startIndex <= endIndex)
                    {
                        // A delimiter directly preceded by the escape text is stepped over but not
                        // counted.
                        if (startIndex < EscapeFieldDelimiter.Length || text.Substring(startIndex - EscapeFieldDelimiter.Length, EscapeFieldDelimiter.Length) != EscapeFieldDelimiter)
                        {
                            foundOccurences = foundOccurences - 1;
                        }
                        startIndex = startIndex + startingText.Length;
                    }
                }

                if (startIndex > -1 && startIndex <= endIndex)
                {
                    int endIndex2 = startIndex;
                    // Escaped ending delimiters are skipped in the same way, so the content
                    // extends past them.
                    while (endIndex2 > -1 && endIndex2 < endIndex && endIndex2 <= text.Length)
                    {
                        endIndex2 = text.IndexOf(endingText, endIndex2);
                        if (endIndex2 > -1 && endIndex2 <= endIndex)
                        {
                            if (endIndex2 < EscapeFieldDelimiter.Length || text.Substring(endIndex2 - EscapeFieldDelimiter.Length, EscapeFieldDelimiter.Length) != EscapeFieldDelimiter)
                            {
                                break;
                            }

                            endIndex2 += endingText.Length;
                        }
                    }
                    // No ending delimiter exists in the text, so the content runs to the range end
                    // and endIndex is kept.
                    if (endIndex2 <= -1)
                    {
                        result = text.Substring(startIndex, endIndex - startIndex);
                        return result;
                    }
                    // The next ending delimiter lies beyond this range, so again the content runs
                    // to the range end.
                    if (endIndex2 > endIndex)
                    {
                        result = text.Substring(startIndex, endIndex - startIndex);
                        return result;
                    }
                    if (endIndex2 > -1)
                    {
                        // The end bound narrows to the delimiter, which leaves the delimiter
                        // itself outside the content.
                        endIndex = endIndex2;
                        result = text.Substring(startIndex, endIndex - startIndex);
                        return result;
                    }
                    endIndex = -1;
                    result = text.Substring(startIndex);
                    return result;
                }
                else
                {
                    // The requested occurrence is not in the range. Both bounds become -1, which
                    // makes every deeper findText call return null.
                    startIndex = -1;
                    endIndex = -1;
                }
            }
            return result;
        }

        // builds the replacement tags of each segment value and their values
        public Dictionary<string, string> GetSegmentReplacements()
        {
            // Keys are tags such as "<PID-3>" and values are the texts that would be written at
            // those positions.
            Dictionary<string, string> returnValues = new Dictionary<string, string>();
            GetSegmentReplacementProperties(returnValues, this);

            return returnValues;
        }

        /// <summary>
        /// Recursive entry point with the same property selection as serializeProperties. It adds
        /// entries to dcValueList instead of writing text.
        /// </summary>
        public void GetSegmentReplacementProperties(Dictionary<string, string> dcValueList, object obj, int segmentOccurence = -1, int repetition = -1)
        {
            if (obj != null)
            {
                foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(p => p.GetCustomAttribute<HL7DataAttribute>() != null))
                {
                    GetSegmentReplacementProperty(dcValueList, obj, property, segmentOccurence, repetition);
                }
            }
        }

        /// <summary>
        /// Mirrors serializeProperty, producing dictionary entries instead of message text.
        /// </summary>
        private void GetSegmentReplacementProperty(Dictionary<string, string> dcValueList, object obj, PropertyInfo property, int segmentOccurence, int repetition)
        {
            Type propertyType = property.PropertyType;
            if (propertyType.GetInterfaces().Contains(typeof(IList)))
            {
                Type itemType = propertyType.GetGenericArguments().First();
                HL7DataAttribute hl7Attribute = property.GetCustomAttribute<HL7DataAttribute>();
                IList list = (IList)property.GetValue(obj);
                if (list != null)
                {
                    // Occurrence numbers are one-based here too, so lists with a segment start at
                    // occurrence 1.
                    if (hl7Attribute.Segment != null && segmentOccurence < 1)
                    {
                        segmentOccurence = 1;
                    }

                    // Uses the same numbering as serializeProperty: only the first item's type
                    // name increments repetion, so items of other types share the current number.
                    List<string> types = new List<string>();
                    int repetion = 0;

                    for (int i = 0; i < list.Count; i++)
                    {
                        object value = list[i];
                        if (types.Contains(value.GetType().Name))
                        {
                            types = new List<string>();
                            types.Add(value.GetType().Name);
                            repetion = repetion + 1;
                        }
                        else
                        {
                            if (repetion == 0)
                            {
                                types.Add(value.GetType().Name);
                                // add count replacement tag
                                string strSegment = "";
                                // Takes the segment of the first attributed property that has one
                                // on the first item, in reflection order. If there is none, the
                                // tag becomes "<-COUNT>".
                                foreach (PropertyInfo valueproperty in value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(p => p.GetCustomAttribute<HL7DataAttribute>() != null))
                                {
                                    if (strSegment == "")
                                    {
                                        HL7DataAttribute attribute2 = valueproperty.GetCustomAttribute<HL7DataAttribute>();
                                        if (attribute2 != null)
                                        {
                                            if (attribute2.Segment != null)
                                            {
                                                strSegment = attribute2.Segment;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Example: a list of three OBX items yields "<OBX-COUNT>" with
                                // value "3". list.Count includes items of every type.
                                strSegment = "<" + strSegment + "-COUNT>";
                                // The first list reaching a given segment sets its count; later
                                // lists with the same segment add nothing.
                                if (!dcValueList.ContainsKey(strSegment))
                                {
                                    try
                                    {
                                        dcValueList.Add(strSegment, list.Count.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        String strmsg = ex.Message;
                                    }
                                }

                                repetion = repetion + 1;
                            }
                        }


                        // As in serializeProperty, Field 0 numbers whole segments by repetion, and
                        // other fields number repetitions by i.
                        if (hl7Attribute.Field == 0)
                        {
                            if (repetion == 0)
                            {
                                repetion = i;
                            }

                            GetSegmentReplacementProperties(dcValueList, value, repetion);
                        }
                        else
                        {
                            GetSegmentReplacementProperties(dcValueList, value, segmentOccurence, i);
                        }

                    }
                }
            }
            else
            {
                // Composite values add their own entry, then entries for their members at the same
                // occurrence and repetition.
                var value2 = property.GetValue(obj);
                GetSegmentReplacementPropertyValue(dcValueList, value2, property, segmentOccurence, repetition);
                GetSegmentReplacementProperties(dcValueList, value2, segmentOccurence, repetition);
            }
        }
        private void GetSegmentReplacementPropertyValue(Dictionary<string, string> dcValueList, object propertyValue, PropertyInfo property, int segmentOccurence, int repetition)
        {
            Type propertyType = property.PropertyType;
            HL7DataAttribute attribute = property.GetCustomAttribute<HL7DataAttribute>();
            HL7FormatAttribute formatAttribute = property.GetCustomAttribute<HL7FormatAttribute>();
            string format = formatAttribute != null ? formatAttribute.Format : null;
            string dateTimeFormat = formatAttribute != null ? formatAttribute.Format : "yyyyMMdd";
            string timeFormat = formatAttribute != null ? formatAttribute.Format : "hhmmss";
            string trueValue = formatAttribute != null ? formatAttribute.TrueValue : null;
            string falseValue = formatAttribute != null ? formatAttribute.FalseValue : null;
            string blankValue = formatAttribute != null ? formatAttribute.BlankValue : null;
            object defaultValue = formatAttribute != null ? formatAttribute.DefaultValue : null;
            // Unlike serializePropertyValue, there is no ConstValue or FillTextRight here, and
            // strings are trimmed.
            var value = propertyValue ?? defaultValue;

            string attributeText = null;

            string newRepetition = "";

            if (propertyType == typeof(string))
            {
                attributeText = value != null ? value.ToString().Trim() : null;
            }
            else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
            {
                attributeText = value != null ? value.ToString() : null;
                if (!string.IsNullOrEmpty(trueValue) && value != null && (bool)value)
                {
                    attributeText = trueValue;
                }
                if (!string.IsNullOrEmpty(falseValue) && value != null && !(bool)value)
                {
                    attributeText = falseValue;
                }
            }
            else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
            {
                attributeText = value != null ? ((DateTime)value).ToString(dateTimeFormat) : null;
            }
            else if (propertyType == typeof(TimeSpan) || propertyType == typeof(TimeSpan?))
            {
                attributeText = value != null ? ((TimeSpan)value).ToString(timeFormat) : null;
            }
            else if (propertyType.IsEnum)
            {
                attributeText = value != null ? value.ToString() : null;
            }
            else if (propertyType.IsPrimitive || propertyType.IsValueType)
            {
                if (value != null)
                {
                    attributeText = value.ToString();
                    if (format != null)
                    {
                        attributeText = ((dynamic)value).ToString(format);
                    }
                }
            }

            // A repetition appears in the tag as a zero-based index in brackets.
            if (repetition != -1)
            {
                newRepetition = string.Format("[{0}]", repetition);
            }
            if (attribute.Segment != null && attribute.Segment != "")
            {
                string strSegment;

                // determine the text that will represent each segment and segment repetition
                if (segmentOccurence != -1)
                {
                    if (attribute.SubField > 0)
                    {
                        // The occurrence is shown zero-based. Example: OBX occurrence 2, Field 5,
                        // SubField 1, repetition 0 gives "<OBX(1)-5.1[0]>". SubSubField is not
                        // part of any tag.
                        strSegment = string.Format("<{0}({1})-{2}.{3}{4}>", attribute.Segment, segmentOccurence - 1, attribute.Field, attribute.SubField, newRepetition);
                    }
                    else
                    {
                        strSegment = string.Format("<{0}({1})-{2}{3}>", attribute.Segment, segmentOccurence - 1, attribute.Field, newRepetition);
                    }
                }
                else
                {
                    if (attribute.SubField > 0)
                    {
                        // Without an occurrence, tags take the form "<PID-3.1>" or "<PID-3>".
                        strSegment = string.Format("<{0}-{1}.{2}{3}>", attribute.Segment, attribute.Field, attribute.SubField, newRepetition);
                    }
                    else
                    {
                        strSegment = string.Format("<{0}-{1}{2}>", attribute.Segment, attribute.Field, newRepetition);
                    }
                }
                if (attributeText != null)
                {
                    // An empty text falls back to DefaultValue when one exists.
                    if (attributeText == "" && defaultValue != null)
                    {
                        try
                        {
                            // Dictionary.Add throws on a duplicate tag and the catch discards the
                            // exception, so the first entry for a tag is kept.
                            dcValueList.Add(strSegment, defaultValue.ToString());
                        }
                        catch (Exception ex)
                        {
                            String strmsg = ex.Message;
                        }
                    }
                    else
                    {
                        try
                        {
                            dcValueList.Add(strSegment, attributeText);
                        }
                        catch (Exception ex)
                        {
                            String strmsg = ex.Message;
                        }
                    }
                }
                else if (defaultValue != null)
                {
                    try
                    {
                        // A missing text also falls back to DefaultValue.
                        dcValueList.Add(strSegment, defaultValue.ToString());
                    }
                    catch (Exception ex)
                    {
                        String strmsg = ex.Message;
                    }
                }
                else
                {
                    try
                    {
                        // With neither text nor default, the tag is still added with an empty
                        // value, so every attributed position with a segment gets an entry.
                        dcValueList.Add(strSegment, "");
                    }
                    catch (Exception ex)
                    {
                        String strmsg = ex.Message;
                    }
                }
            }
        }
    }
}
