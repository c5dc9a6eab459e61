/*
 * Reads a device description XML file into a FieldDeviceModel by streaming through it with an
 * XmlReader. Load scans for four section elements (Parameters, Relations, Collections and Arrays)
 * and hands each one's subtree to its own loader, which reads elements and attributes and
 * registers the results on the model. Parameters become a ParameterInfo plus a validation object,
 * and relations become named lists of parameter names. Collections and arrays become named entry
 * sets whose values are resolved against what the model already holds. Because that resolution
 * looks only at parameters, arrays and collections loaded so far, a section can refer only to
 * items from sections earlier in the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// XML file parameter description loader
    /// </summary>
    public class DeviceXmlFileLoader : IDeviceFileLoader
    {

        // Unload a device model
        public virtual void Unload(FieldDeviceModel model)
        {
        }

        /// <summary>
        /// Builds the file name from the device type and revision, each written as uppercase
        /// hexadecimal padded to at least two digits. For example, a type of 26 and a revision of 3
        /// give "1A_03.xml", and a value of 300 would take three digits, "12C".
        /// </summary>
        public string GetFileName(FieldDeviceInfo deviceInfo)
        {
            return deviceInfo.DeviceType.ToString("X2") + "_" + deviceInfo.DeviceRevision.ToString("X2") + ".xml";
        }

        /// <summary>
        /// Loads the file into the device, which must be a <see cref="FieldDeviceModel"/>.
        /// </summary>
        public bool LoadInfo(StreamReader stream, IFieldDeviceLoad device)
        {
            // The as-cast yields null for any other IFieldDeviceLoad implementation, and that null
            // is turned into an ArgumentException naming the device argument before any parsing
            // starts.
            var model = device as FieldDeviceModel;
            if (model == null)
            {
                throw new ArgumentException("Passed device reference should be a FieldDeviceModel.", "device");
            }

            // Returns whatever Load returns; in this class that is true whenever parsing finishes,
            // because problems surface as exceptions instead.
            return Load(stream, model);
        }

        // Load a device model from a file
        public virtual bool Load(StreamReader stream, FieldDeviceModel model)
        {
            // Disposing the XmlReader at the end of the block releases it; malformed XML surfaces
            // as an XmlException thrown from Read.
            using (XmlReader xml = XmlReader.Create(stream))
            {

                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xml.Name == "Parameters")
                            {
                                // Sections are handled in document order, and later sections
                                // resolve names against what earlier ones put into the model. So a
                                // Parameters section must come before Collections or Arrays
                                // sections whose entries name those parameters.
                                LoadParameters(xml.ReadSubtree(), model);
                            }
                            else if (xml.Name == "Relations")
                            {
                                LoadRelations(xml.ReadSubtree(), model);
                            }
                            else if (xml.Name == "Collections")
                            {
                                LoadParametersCollections(xml.ReadSubtree(), model);
                            }
                            else if (xml.Name == "Arrays")
                            {
                                LoadParametersArrays(xml.ReadSubtree(), model);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Load collection of objects
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        protected void LoadParametersCollections(XmlReader xml, FieldDeviceModel model)
        {
            bool done = false;
            // The done flag ends the loop at the Collections end tag; the subtree reader returning
            // false at its end would also stop it.
            while (!done && xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "Collection")
                        {
                            // The reader is on the Collection start tag here. The callee moves
                            // onto its attributes and then reads forward through the entries,
                            // leaving the reader at the Collection end tag.
                            ParametersCollection collection = LoadParametersCollection(xml, model);
                            // Null means the collection held no Entry elements, so empty
                            // collections never reach the model.
                            if (collection != null)
                            {
                                model.Collections.Add(collection.Name, collection);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "Collections")
                        {
                            done = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Load a collection
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected ParametersCollection LoadParametersCollection(XmlReader xml, FieldDeviceModel model)
        {
            string name = string.Empty;

            // Read parameter attributes
            if (xml.HasAttributes)
            {
                // MoveToNextAttribute leaves the reader on the last attribute. The next Read in
                // the entry loop still advances to the element's first child, so the position need
                // not be restored to the element.
                while (xml.MoveToNextAttribute())
                {
                    switch (xml.Name)
                    {
                        case "name": name = xml.Value; break;
                    }
                }
            }

            // Fetch parameter entries
            var content = LoadParametersCollectionEntry(xml, model);
            if (content != null)
            {
                return new ParametersCollection(name) { EntryList = content };
            }

            return null;
        }

        /// <summary>
        /// Parse collection entries
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected Dictionary<string, IParametersCollectionEntry> LoadParametersCollectionEntry(XmlReader xml, FieldDeviceModel model)
        {
            Dictionary<string, IParametersCollectionEntry> list = new Dictionary<string, IParametersCollectionEntry>();

            bool done = false;
            while (!done && xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "Entry")
                        {
                            string name = string.Empty;
                            object value = null;

                            // Read parameter attributes
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        case "name": name = xml.Value; break;
                                        // Example: value="Level" yields the model's Level
                                        // parameter object if such a parameter was loaded earlier,
                                        // while value="5" with no item of that name stays the
                                        // string "5". An entry without a value attribute keeps a
                                        // null Value.
                                        case "value": value = FindExpressionValue(xml.Value, model); ; break;
                                    }
                                }
                            }

                            // An Entry without a name attribute is stored under the empty-string
                            // key, so a second unnamed Entry in the same collection makes Add
                            // throw.
                            list.Add(name, new ParametersCollectionEntry() { Name = name, Value = value });
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Stopping at the Collection end tag keeps the entries of the following
                        // collection from being absorbed into this one.
                        if (xml.Name == "Collection")
                        {
                            done = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Returning null rather than an empty dictionary is what tells the caller to skip the
            // collection.
            if (list.Count == 0)
            {
                return null;
            }

            return list;
        }


        /// <summary>
        /// Load collection of objects
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        protected void LoadParametersArrays(XmlReader xml, FieldDeviceModel model)
        {
            bool done = false;
            while (!done && xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "Array")
                        {
                            ParametersArray array = LoadParametersArray(xml, model);
                            if (array != null)
                            {
                                model.Arrays.Add(array.Name, array);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "Arrays")
                        {
                            done = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Load an Array of objects
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected ParametersArray LoadParametersArray(XmlReader xml, FieldDeviceModel model)
        {
            string name = string.Empty;

            // Read parameter attributes
            if (xml.HasAttributes)
            {
                while (xml.MoveToNextAttribute())
                {
                    switch (xml.Name)
                    {
                        case "name": name = xml.Value; break;
                    }
                }
            }

            // Fetch parameter entries
            var content = LoadParametersArrayEntry(xml, model);
            if (content != null)
            {
                return new ParametersArray(name) { EntryList = content };
            }

            return null;
        }

        /// <summary>
        /// Load a single entry for the Array
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected List<IParametersArrayEntry> LoadParametersArrayEntry(XmlReader xml, FieldDeviceModel model)
        {
            List<IParametersArrayEntry> list = new List<IParametersArrayEntry>();

            bool done = false;
            while (!done && xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "Entry")
                        {
                            uint index = 0;
                            object value = null;
                            IParameter refIndex = null;

                            // Read parameter attributes
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        // Convert.ToUInt32 throws FormatException on non-numeric
                                        // text and OverflowException on negative values or values
                                        // above uint.MaxValue. A missing index attribute leaves 0.
                                        case "index": index = Convert.ToUInt32(xml.Value); break;
                                        case "value": value = FindExpressionValue(xml.Value, model); break;
                                        // TryGetValue sets refIndex to null when no parameter of
                                        // that name exists, so an unknown ref-index is stored as
                                        // null without an error. Only parameters are searched
                                        // here, unlike value, which also matches arrays and
                                        // collections.
                                        case "ref-index": model.Parameters.TryGetValue(xml.Value, out refIndex); break;
                                    }
                                }
                            }

                            list.Add(new ParametersArrayEntry() { Index = index, Value = value, RefIndex = refIndex });
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "Array")
                        {
                            done = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            if (list.Count == 0)
            {
                return null;
            }

            return list;
        }

        // Load the device parameter model
        protected void LoadParameters(XmlReader xml, FieldDeviceModel model)
        {
            ParameterType type = ParameterType.Undefined;
            string min = string.Empty;
            string max = string.Empty;
            string defaultValue = string.Empty;

            // Holds the labelled values for the current Enumerated or Bitfield parameter; each
            // Parameter start tag replaces it with a new list.
            List<ParameterValidationEntry<uint>> entries = null;
            ParameterInfo currentInfo = null;
            IParameterValidation currentValidation = null;
            // No done flag is needed: the loop drains the Parameters subtree reader, which returns
            // false once the section's end tag has been passed.
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:

                        if (xml.Name == "Parameter")
                        {
                            string name = string.Empty;
                            ParameterClass _class = ParameterClass.Device;
                            ushort size = 0;
                            // These are reset for each parameter so that values from the previous
                            // Parameter never carry over into one that omits an attribute.
                            type = ParameterType.Undefined;
                            defaultValue = string.Empty;
                            min = string.Empty;
                            max = string.Empty;
                            entries = new List<ParameterValidationEntry<uint>>();
                            currentInfo = null;
                            currentValidation = null;

                            // A Parameter with no attributes is skipped entirely: nothing is
                            // registered and type stays Undefined, so its Entry children are
                            // ignored as well.
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        case "name": name = xml.Value; break;
                                        // Any class text other than Local, including unknown text,
                                        // maps to Device.
                                        case "class": switch (xml.Value) { case "Device":_class = ParameterClass.Device; break; case "Local": _class = ParameterClass.Local; break; default: _class = ParameterClass.Device; break; }  break;
                                        // An unknown type name aborts the load with
                                        // FormatException. The size falls back to 4 only if no
                                        // size has been read yet, so attribute order matters:
                                        // size="2" before type keeps 2, and a size placed after
                                        // type overrides the 4.
                                        case "type": if (!GetXmlParameterType(xml.Value, out type)) { throw new FormatException("File format is invalid."); }; if (size == 0) { size = 4; }; break;
                                        // ushort.Parse throws on non-numeric text, negative
                                        // numbers and values above 65535. Without a size or type
                                        // attribute the size stays 0.
                                        case "size": size = ushort.Parse(xml.Value); break;
                                        case "default": defaultValue = xml.Value; break;
                                        case "min": min = xml.Value; break;
                                        case "max": max = xml.Value; break;
                                    }
                                }

                                // The info is kept in currentInfo so that the end-tag branch can
                                // register an Enumerated or Bitfield parameter with this same
                                // info.
                                currentInfo = new ParameterInfo(name, _class, type, size);

                                float fmin;
                                float fmax;
                                float fdef;

                                uint umin;
                                uint umax;
                                uint udef;
                                int smax;

                                switch (type)
                                {
                                    // A Parameter that has attributes but no type attribute ends
                                    // up here and is also rejected as an invalid format.
                                    case ParameterType.Undefined:
                                        throw new FormatException("File format is invalid.");
                                    case ParameterType.Float:
                                        // Empty or unparsable limits widen to the full float
                                        // range, and a bad default becomes 0. Parsing uses the
                                        // invariant culture, so the decimal separator is always
                                        // '.'.
                                        if (!float.TryParse(min, NumberStyles.Float, CultureInfo.InvariantCulture, out fmin))
                                        {
                                            fmin = float.MinValue;
                                        }
                                        if (!float.TryParse(max, NumberStyles.Float, CultureInfo.InvariantCulture, out fmax))
                                        {
                                            fmax = float.MaxValue;
                                        }
                                        if (!float.TryParse(defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fdef))
                                        {
                                            fdef = 0;
                                        }
                                        currentValidation = new ValueParameterValidation<float>(fmin, fmax, fdef);
                                        break;
                                    case ParameterType.UnsignedInteger:
                                        // Unsigned integers get the same kind of fallbacks: min 0,
                                        // max uint.MaxValue, default 0. Negative text does not
                                        // parse and so falls back as well.
                                        if (!uint.TryParse(min, out umin))
                                        {
                                            umin = 0u;
                                        }
                                        if (!uint.TryParse(max, out umax))
                                        {
                                            umax = uint.MaxValue;
                                        }
                                        if (!uint.TryParse(defaultValue, out udef))
                                        {
                                            udef = 0;
                                        }
                                        currentValidation = new ValueParameterValidation<uint>(umin, umax, udef);
                                        break;
                                    case ParameterType.Ascii:
                                    case ParameterType.ReverseAscii:
                                        // Without a max attribute, a string may be as long as the
                                        // byte size; for example, size 8 allows 8 characters. The
                                        // minimum length is always 0.
                                        if (!int.TryParse(max, out smax))
                                        {
                                            smax = size;
                                        }
                                        currentValidation = new StringParameterValidation(0, smax, defaultValue);
                                        break;
                                    case ParameterType.PackedAscii:
                                        if (!int.TryParse(max, out smax))
                                        {
                                            // Without a max attribute, the formula allows four
                                            // characters for each whole group of three bytes.
                                            // Integer division drops a partial group, so size 12
                                            // gives 16 and size 10 gives 3*4 = 12.
                                            smax = size/3*4;
                                        }
                                        currentValidation = new StringParameterValidation(0, smax, defaultValue);
                                        break;
                                    case ParameterType.Date:
                                        DateTime dDefault;
                                        // A missing or unparsable default becomes the time at
                                        // which the file is loaded, so this default differs from
                                        // one load to the next.
                                        if (!DateTime.TryParse(defaultValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dDefault))
                                        {
                                            dDefault = DateTime.Now;
                                        }

                                        // These are the fixed outer bounds for any Date parameter;
                                        // a limit missing from the file takes them directly.
                                        DateTime minLimit = new DateTime(1900, 1, 1);
                                        DateTime maxLimit = new DateTime(2155, 12, 31);

                                        DateTime dMin;
                                        if (!DateTime.TryParse(min, CultureInfo.InvariantCulture, DateTimeStyles.None, out dMin))
                                        {
                                            dMin = minLimit;
                                        }

                                        DateTime dMax;
                                        if (!DateTime.TryParse(max, CultureInfo.InvariantCulture, DateTimeStyles.None, out dMax))
                                        {
                                            dMax = maxLimit;
                                        }

                                        // Limit the date to known field device limits
                                        if (dMin < minLimit) { dMin = minLimit; }
                                        // A file min earlier than 1900 is raised to 1900-01-01 and
                                        // a file max past 2155 is lowered to 2155-12-31. Limits
                                        // already inside these bounds are kept as written.
                                        if (dMax > maxLimit) { dMax = maxLimit; }

                                        currentValidation = new ValueParameterValidation<DateTime>(dMin, dMax, dDefault);


                                        break;
                                    // Nothing is built here. currentValidation stays null, so
                                    // registration waits for the end tag, by which point the Entry
                                    // children have been collected.
                                    case ParameterType.Enumerated:
                                        // Values must be provided in -Entry- elements

                                        break;
                                    // Bitfield defers registration to the end tag in the same way
                                    // as Enumerated.
                                    case ParameterType.Bitfield:
                                        break;
                                }

                                // Work on the next element when validator is done
                                if (currentValidation != null)
                                {
                                    // The parameter is registered at the start tag. Clearing
                                    // currentValidation keeps the end-tag branch from adding the
                                    // same parameter a second time.
                                    model.AddParameter(currentInfo, currentValidation);
                                    currentValidation = null;
                                }
                            }
                        }

                        else if (xml.Name == "Entry")
                        {
                            // Entry elements give value/label pairs for the most recent Parameter.
                            // They are kept only when that parameter is Enumerated or Bitfield and
                            // the value parses as an unsigned integer. For example, value="2"
                            // label="High" is kept, while value="0x2" is dropped.
                            string e_value = string.Empty;
                            string e_label = string.Empty;

                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        case "value": e_value = xml.Value; break;
                                        case "label": e_label = xml.Value; break;
                                    }
                                }

                                // type still holds the enclosing Parameter's type, because it is
                                // only reset at the next Parameter start tag.
                                switch (type)
                                {
                                    case ParameterType.Enumerated:
                                    case ParameterType.Bitfield:
                                        uint uvalue;
                                        if (uint.TryParse(e_value, out uvalue))
                                        {
                                            entries.Add(new ParameterValidationEntry<uint>(uvalue,e_label));
                                        }
                                        break;

                                }
                            }
                        }

                        break;

                    case XmlNodeType.EndElement:

                        // For Enumerated and Bitfield parameters the validation is built here. It
                        // uses the same min/max/default fallbacks as UnsignedInteger plus the
                        // labelled entries gathered since the start tag.
                        if (xml.Name == "Parameter")
                        {

                            switch (type)
                            {
                                case ParameterType.Enumerated:
                                case ParameterType.Bitfield:

                                    uint umin;
                                    uint umax;
                                    uint udef;

                                    if (!uint.TryParse(min, out umin))
                                    {
                                        umin = 0u;
                                    }
                                    if (!uint.TryParse(max, out umax))
                                    {
                                        umax = uint.MaxValue;
                                    }
                                    if (!uint.TryParse(defaultValue, out udef))
                                    {
                                        udef = 0u;
                                    }

                                    // The loader never adds to this list again, because the next
                                    // Parameter start tag assigns a new list instead of clearing
                                    // this one.
                                    currentValidation = new ValueWithItemsParameterValidation<uint>(umin, umax, udef, entries);

                                    break;
                            }

                            // Work on the next element when validator is done
                            if (currentValidation != null)
                            {
                                // Only Enumerated and Bitfield parameters reach this point with a
                                // validation; other types already cleared it after registering at
                                // the start tag.
                                model.AddParameter(currentInfo, currentValidation);
                            }
                        }


                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Translate Parameter Type from the XML File
        /// </summary>
        /// <param name="xmlFileType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected bool GetXmlParameterType(string xmlFileType, out ParameterType type)
        {
            bool success = true;
            switch (xmlFileType)
            {
                case "Uint":            type = ParameterType.UnsignedInteger; break;
                case "Float":           type = ParameterType.Float; break;
                case "Date":            type = ParameterType.Date; break;
                case "Ascii":           type = ParameterType.Ascii; break;
                case "Enum":            type = ParameterType.Enumerated; break;
                case "Bitfield":        type = ParameterType.Bitfield; break;
                case "ReverseAscii":    type = ParameterType.ReverseAscii; break;
                case "PackedAscii":     type = ParameterType.PackedAscii; break;
                default:                type = ParameterType.Undefined; success = false; break;
            }
            return success;
        }

        /// <summary>
        /// Load Relations
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="model"></param>
        protected void LoadRelations(XmlReader xml, FieldDeviceModel model)
        {
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "UnitRelations":
                                LoadUnitRelations(xml.ReadSubtree(), model);
                                break;
                            case "PresentationUnitRelations":
                                LoadPresentationUnitRelations(xml.ReadSubtree(), model);
                                break;
                            // Both refresh kinds share one parser. Inside either section the
                            // relations are RefreshRelation elements, and only the model method
                            // that receives them differs.
                            case "RefreshRelations":
                                LoadRefreshRelations(xml.ReadSubtree(), model);
                                break;
                            case "ForceRefreshRelations":
                                LoadForceRefreshRelations(xml.ReadSubtree(), model);
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each UnitRelation start tag begins a new name and a new list, each Entry appends its
        /// name attribute, and the end tag hands both to model.AddUnitRelation. Names are kept in
        /// file order, and duplicates are not removed.
        /// </summary>
        protected void LoadUnitRelations(XmlReader xml, FieldDeviceModel model)
        {
            string relationName = string.Empty;
            List<string> parameters = null;

            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "UnitRelation":
                                relationName = string.Empty;
                                parameters = new List<string>();
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                relationName = xml.Value;
                                                break;
                                        }
                                    }
                                }

                                break;
                            case "Entry":
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                // Entries without a name attribute add nothing.
                                                // Other attributes on an Entry are ignored.
                                                parameters.Add(xml.Value);
                                                break;
                                        }
                                    }
                                }

                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "UnitRelation")
                        {
                            // A self-closing UnitRelation produces no EndElement node, so it is
                            // never registered.
                            model.AddUnitRelation(relationName, parameters);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Follows the same flow as LoadUnitRelations, but for PresentationUnitRelation elements,
        /// whose results go to model.AddPresentationUnitRelation.
        /// </summary>
        protected void LoadPresentationUnitRelations(XmlReader xml, FieldDeviceModel model)
        {
            string relationName = string.Empty;
            List<string> parameters = null;

            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "PresentationUnitRelation":
                                relationName = string.Empty;
                                parameters = new List<string>();
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                relationName = xml.Value;
                                                break;
                                        }
                                    }
                                }

                                break;
                            case "Entry":
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                parameters.Add(xml.Value);
                                                break;
                                        }
                                    }
                                }

                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "PresentationUnitRelation")
                        {
                            model.AddPresentationUnitRelation(relationName, parameters);
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Relations under RefreshRelations go to model.AddRefreshRelation.
        /// </summary>
        protected void LoadRefreshRelations(XmlReader xml, FieldDeviceModel model)
        {
            LoadRefreshRelations(xml, model, false);
        }

        /// <summary>
        /// Relations under ForceRefreshRelations use the same element layout and go to
        /// model.AddForceRefreshRelation.
        /// </summary>
        protected void LoadForceRefreshRelations(XmlReader xml, FieldDeviceModel model)
        {
            LoadRefreshRelations(xml, model, true);
        }




        /// <summary>
        /// Shared body of both refresh loaders. The flag only chooses which model method receives
        /// each finished RefreshRelation; parsing is identical for the two.
        /// </summary>
        private void LoadRefreshRelations(XmlReader xml, FieldDeviceModel model, bool forceRelation)
        {
            string relationName = string.Empty;
            List<string> parameters = null;
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "RefreshRelation":
                                relationName = string.Empty;
                                // A new list is created for each relation, so the model is never
                                // handed a list that the loader keeps filling for the next
                                // relation.
                                parameters = new List<string>();
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                relationName = xml.Value;
                                                break;
                                        }
                                    }
                                }

                                break;
                            case "Entry":
                                if (xml.HasAttributes)
                                {
                                    while (xml.MoveToNextAttribute())
                                    {
                                        switch (xml.Name)
                                        {
                                            case "name":
                                                parameters.Add(xml.Value);
                                                break;
                                        }
                                    }
                                }

                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "RefreshRelation")
                        {
                            if (forceRelation)
                            {
                                model.AddForceRefreshRelation(relationName, parameters);
                            }
                            else
                            {
                                model.AddRefreshRelation(relationName, parameters);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Fetch the value of an expression  -  may be parameter name or an Integer Value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private object FindExpressionValue(string value, FieldDeviceModel model)
        {
            IParameter param;
            // TryGetValue leaves param null on a miss, and the null test below relies on that.
            model.Parameters.TryGetValue(value, out param);
            if (param != null)
            {
                return param;
            }

            IParametersArray Array;
            model.Arrays.TryGetValue(value, out Array);
            if (Array != null)
            {
                return Array;
            }

            IParametersCollection Collection;
            model.Collections.TryGetValue(value, out Collection);
            if (Collection != null)
            {
                return Collection;
            }

            // Only items already in the model can match, which is why the order of sections in the
            // file matters.
            return value;
        }



    }
}
