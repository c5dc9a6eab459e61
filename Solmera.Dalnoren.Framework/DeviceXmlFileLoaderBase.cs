using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Handles the loading of xml data from the residual definition files.
    /// </summary>
    public abstract class DeviceXmlFileLoaderBase : IDeviceFileLoader
    {
        #region Field Device Load File Operations

        /// <summary>
        /// Gets the file name "MMTT_RR.xml": manufacturer id, device type and device revision in hex.
        /// </summary>
        public virtual string GetFileName(FieldDeviceInfo deviceInfo)
        {
            // Each field is formatted as uppercase hex with at least two digits. For example,
            // manufacturer 0x1A, type 0x05 and revision 0x03 give "1A05_03.xml". A value above
            // 0xFF adds digits and so lengthens the name.
            return deviceInfo.ManufacturerId.ToString("X2") + deviceInfo.DeviceType.ToString("X2") + "_" + deviceInfo.DeviceRevision.ToString("X2") + ".xml";
        }

        /// <summary>
        /// Loads the paramerizations and relations into the model.
        /// </summary>
        public virtual bool Load(StreamReader stream, FieldDeviceModel model)
        {
            // A FieldDeviceModel is passed where an IFieldDeviceLoad is expected, so the model has
            // to implement that interface.
            return LoadInfo(stream, model);
        }

        /// <summary>
        /// Nothing to remove besides what the model resets.
        /// </summary>
        public virtual void Unload(FieldDeviceModel model)
        {
        }

        /// <summary>
        /// Loads the paramerizations and relations from the given xml source.
        /// </summary>
        /// <param name="stream">The filestream of the source.</param>
        /// <param name="device">The interface for the parameterization to be added to.</param>
        /// <returns>A value indicating whether the load was successful (true) or if there were any errors (false)</returns>
        public virtual bool LoadInfo(StreamReader stream, IFieldDeviceLoad device)
        {
            // With default settings, a reader created over a TextReader leaves the input open. The
            // caller still owns and disposes the StreamReader.
            using (XmlReader xml = XmlReader.Create(stream))
            {
                // Read all elements in the xml file, loading as we go.
                while (xml.Read())
                {
                    // Load all 'exterior' elements, which will include the file header, the parameters,
                    // the unit Relations, and the Refresh Relations.
                    if (xml.NodeType == XmlNodeType.Element)
                    {
                        if (xml.Name == "Parameters")
                        {
                            // The subtree reader consumes everything up to the matching end tag,
                            // so the outer loop carries on after this section. A Parameters
                            // element at any depth is matched.
                            LoadParameters(xml.ReadSubtree(), device);
                        }
                        else if (xml.Name == "Relations")
                        {
                            LoadRelations(xml.ReadSubtree(), device);
                        }
                    }
                }
            }
            // This always returns true. Any problem in the file surfaces as an exception instead:
            // a FormatException for an unknown or missing type, an overflow or format error from
            // the size parse, or an XmlException from the reader.
            return true;
        }

        /// <summary>
        /// Loads the parameters section of the xml device definitions file.
        /// </summary>
        /// <param name="xml">The xml subtree for the parameters.</param>
        /// <param name="device">The field device load object to add the parameters to.</param>
        protected void LoadParameters(XmlReader xml, IFieldDeviceLoad device)
        {
            // Variables to hold values til the end of an element.
            String name = String.Empty;
            ParameterClass pClass = ParameterClass.Device;
            ParameterType pType = ParameterType.Undefined;
            UInt16 size = 0;
            string defaultValue = String.Empty;
            string minString = String.Empty;
            string maxString = String.Empty;
            List<ParameterValidationEntry<uint>> entries = null;
            string enumString = String.Empty;
            string enumLabel = String.Empty;
            ParameterInfo pInfo = null;
            IParameterValidation pValidation = null;

            // Read through the xml feed.
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        // Handle the top level 'Parameter' element.
                        if (xml.Name == "Parameter")
                        {
                            // Everything is reset for each Parameter so that no value carries over
                            // from the previous one. A new entries list is created each time, so
                            // an earlier Enum's validation never shares its list.
                            name = String.Empty;
                            pClass = ParameterClass.Device;
                            pType = ParameterType.Undefined;
                            size = 0;
                            defaultValue = String.Empty;
                            minString = String.Empty;
                            maxString = String.Empty;
                            entries = new List<ParameterValidationEntry<uint>>();
                            pInfo = null;
                            pValidation = null;

                            // A Parameter with no attributes leaves pType Undefined and
                            // pValidation null. Nothing is added for it, and any Entry children it
                            // has are ignored.
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        // Get the name of the parameter.
                                        case "name":
                                            name = xml.Value;
                                            break;
                                        // Get the class of the parameter.
                                        case "class":
                                            switch (xml.Value)
                                            {
                                                case "Device":
                                                    // An unknown class value falls back to Device, the
                                                    // same as when the class attribute is missing.
                                                    pClass = ParameterClass.Device;
                                                    break;
                                                case "Local":
                                                    pClass = ParameterClass.Local;
                                                    break;
                                                default:
                                                    pClass = ParameterClass.Device;
                                                    break;
                                            }
                                            break;
                                        // Get the type of the parameter.
                                        case "type":
                                            // Type names are matched case-sensitively. For
                                            // example, "uint" is rejected with a FormatException.
                                            if (!GetXmlParameterType(xml.Value, out pType))
                                            {
                                                throw new FormatException("File format is invalid.");
                                            }
                                            // The attribute order matters here. A size attribute
                                            // read before type is kept, and a size read after type
                                            // overwrites this default of 4. A size of "0" given
                                            // before type also becomes 4.
                                            if (size == 0)
                                            {
                                                size = 4;
                                            }
                                            break;
                                        // Get the size (in bytes) of the parameter.
                                        case "size":
                                            // Parse throws on non-numeric text or on any value
                                            // above 65535.
                                            size = UInt16.Parse(xml.Value);
                                            break;
                                        // Get the default value of the parameter.
                                        case "default":
                                            defaultValue = xml.Value;
                                            break;
                                        // Gather the minimum value of the parameter. Do not set the parameter yet.
                                        case "min":
                                            minString = xml.Value;
                                            break;
                                        // Gather the maximum value of the parameter. Do not set the paraemter yet.
                                        case "max":
                                            maxString = xml.Value;
                                            break;
                                    }
                                }

                                // Once all the elements are initialized (kind of), go back and set the values correctly
                                // via parsing.
                                pInfo = new ParameterInfo(name, pClass, pType, size);
                                // Enum and Bitfield have no case here on purpose. Their validation
                                // needs the Entry children, which are not read yet, so it is built
                                // when the Parameter end tag arrives.
                                switch (pType)
                                {
                                    // Undefined is only reached when the type attribute is absent,
                                    // because an unrecognised type name has already thrown.
                                    case ParameterType.Undefined:
                                        throw new FormatException("File format is invalid.");
                                    case ParameterType.Float:
                                        float minFloat;
                                        // Float values are parsed with the invariant culture, so
                                        // "1.5" reads the same on every machine. A missing or
                                        // unparseable min or max opens the range to the full
                                        // finite float range.
                                        if (!Single.TryParse(minString, NumberStyles.Float, CultureInfo.InvariantCulture, out minFloat))
                                        {
                                            minFloat = float.MinValue;
                                        }
                                        float maxFloat;
                                        if (!Single.TryParse(maxString, NumberStyles.Float, CultureInfo.InvariantCulture, out maxFloat))
                                        {
                                            maxFloat = float.MaxValue;
                                        }
                                        float defaultFloat;
                                        if (!Single.TryParse(defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out defaultFloat))
                                        {
                                            defaultFloat = 0.0f;
                                        }
                                        
                                        pValidation = new ValueParameterValidation<float>(minFloat, maxFloat, defaultFloat);
                                        break;
                                    case ParameterType.UnsignedInteger:
                                        uint minInt;
                                        // These integer parses use the current culture and decimal
                                        // digits only. Negative or hex text fails and falls back
                                        // to the full uint range.
                                        if (!UInt32.TryParse(minString, out minInt))
                                        {
                                            minInt = UInt32.MinValue;
                                        }
                                        uint maxInt;
                                        if (!UInt32.TryParse(maxString, out maxInt))
                                        {
                                            maxInt = UInt32.MaxValue;
                                        }
                                        uint defaultInt;
                                        if (!UInt32.TryParse(defaultValue, out defaultInt))
                                        {
                                            defaultInt = UInt32.MinValue;
                                        }

                                        pValidation = new ValueParameterValidation<uint>(minInt, maxInt, defaultInt);
                                        break;
                                    case ParameterType.Ascii:
                                    case ParameterType.ReverseAscii:
                                        // This maxLength is declared in the switch block, so the
                                        // PackedAscii case below reuses it. When no max is given,
                                        // it falls back to one character per byte of size.
                                        int maxLength;
                                        if (!Int32.TryParse(maxString, out maxLength))
                                        {
                                            maxLength = size;
                                        }

                                        // The minimum length is always 0, and the default string
                                        // is passed unchanged, even when it is empty.
                                        pValidation = new StringParameterValidation(0, maxLength, defaultValue);
                                        break;
                                    case ParameterType.PackedAscii:
                                        if (!Int32.TryParse(maxString, out maxLength))
                                        {
                                            // Packed ASCII stores four characters in every three
                                            // bytes. The division is done first, so any remainder
                                            // is dropped: a size of 24 gives 32 characters, and a
                                            // size of 10 gives 12.
                                            maxLength = (size / 3) * 4;
                                        }

                                        pValidation = new StringParameterValidation(0, maxLength, defaultValue);
                                        break;
                                    case ParameterType.Date:
                                        DateTime defaultDateTime;
                                        if (!DateTime.TryParse(defaultValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out defaultDateTime))
                                        {
                                            // The fallback is the local time at load, so it
                                            // differs from one load to the next. It is not clamped
                                            // to the min and max below.
                                            defaultDateTime = DateTime.Now;
                                        }

                                        DateTime defaultMin = new DateTime(1900, 1, 1);
                                        DateTime minDateTime;
                                        if (!DateTime.TryParse(minString, CultureInfo.InvariantCulture, DateTimeStyles.None, out minDateTime))
                                        {
                                            minDateTime = defaultMin;
                                        }
                                        // A parsed min earlier than 1900-01-01 is raised to that
                                        // date. The max below is likewise lowered to 2155-12-31,
                                        // so the range never goes past those dates.
                                        if (minDateTime < defaultMin)
                                        {
                                            minDateTime = defaultMin;
                                        }

                                        DateTime defaultMax = new DateTime(2155, 12, 31);
                                        DateTime maxDateTime;
                                        if (!DateTime.TryParse(maxString, CultureInfo.InvariantCulture, DateTimeStyles.None, out maxDateTime))
                                        {
                                            maxDateTime = defaultMax;
                                        }
                                        if (maxDateTime > defaultMax)
                                        {
                                            maxDateTime = defaultMax;
                                        }

                                        pValidation = new ValueParameterValidation<DateTime>(minDateTime, maxDateTime, defaultDateTime);
                                        break;
                                }

                                // Add the final parameter.
                                if (pValidation != null)
                                {
                                    device.AddParameter(pInfo, pValidation);
                                    // Reset right after adding, so the Parameter end tag does not
                                    // add this parameter a second time. Only Enum and Bitfield
                                    // reach the end tag with a validation still to add.
                                    pValidation = null;
                                }
                            }
                        }
                        // Handle nested 'Entry'/'enumeration' elements.
                        else if (xml.Name == "Entry")
                        {
                            // Value and label are reset per Entry, so a missing attribute gives an
                            // empty string rather than the previous entry's text.
                            enumString = String.Empty;
                            enumLabel = String.Empty;

                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    switch (xml.Name)
                                    {
                                        // Get the enumerated value.
                                        case "value":
                                            enumString = xml.Value;
                                            break;
                                        // Get the enumerated label.
                                        case "label":
                                            enumLabel = xml.Value;
                                            break;
                                    }
                                }

                                uint lValue;
                                // Entries are only recorded for Enum and Bitfield parameters. This
                                // check also keeps an Entry that appears before any Parameter,
                                // when entries is still null, from being touched.
                                if (pType == ParameterType.Enumerated
                                    || pType == ParameterType.Bitfield
                                    )
                                {
                                    // An Entry whose value is not a decimal uint is dropped
                                    // without error.
                                    if (UInt32.TryParse(enumString, out lValue))
                                    {
                                        entries.Add(new ParameterValidationEntry<uint>(lValue, enumLabel));
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // An empty element written as <Parameter ... /> produces no EndElement
                        // node. An Enum or Bitfield parameter must therefore be written with
                        // separate open and close tags, or it is never added.
                        if (xml.Name == "Parameter")
                        {
                            if (pType == ParameterType.Bitfield
                                || pType == ParameterType.Enumerated)
                            {
                                // For Enum and Bitfield parameters, min, max and default are read
                                // as uint values. Missing ones fall back to 0, uint.MaxValue and
                                // 0.
                                uint minIndex, maxIndex, defaultIndex;
                                if (!UInt32.TryParse(minString, out minIndex))
                                {
                                    minIndex = UInt32.MinValue;
                                }
                                if (!UInt32.TryParse(maxString, out maxIndex))
                                {
                                    maxIndex = UInt32.MaxValue;
                                }
                                if (!UInt32.TryParse(defaultValue, out defaultIndex))
                                {
                                    defaultIndex = UInt32.MinValue;
                                }
                                // The list built from the Entry children goes into the validation.
                                // The next Parameter creates a new list and does not clear this
                                // one.
                                pValidation = new ValueWithItemsParameterValidation<uint>(minIndex, maxIndex, defaultIndex, entries);
                            }

                            // Add the final parameter.
                            if (pValidation != null)
                            {
                                device.AddParameter(pInfo, pValidation);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the type name used in the xml file to a parameter type.
        /// </summary>
        /// <param name="xmlFileType">The type name as given in the xml file.</param>
        /// <param name="type">The resulting parameter type (Undefined if the name is not recognized).</param>
        /// <returns>A value indicating whether the type name was recognized.</returns>
        protected bool GetXmlParameterType(String xmlFileType, out ParameterType type)
        {
            bool result = true;
            switch (xmlFileType)
            {
                case "Uint":
                    type = ParameterType.UnsignedInteger;
                    break;
                case "Enum":
                    type = ParameterType.Enumerated;
                    break;
                case "Bitfield":
                    type = ParameterType.Bitfield;
                    break;
                case "Float":
                    type = ParameterType.Float;
                    break;
                case "Date":
                    type = ParameterType.Date;
                    break;
                case "Ascii":
                    type = ParameterType.Ascii;
                    break;
                case "ReverseAscii":
                    type = ParameterType.ReverseAscii;
                    break;
                case "PackedAscii":
                    type = ParameterType.PackedAscii;
                    break;
                default:
                    // The out value is still set on failure, because every path of a method with
                    // an out parameter must assign it.
                    type = ParameterType.Undefined;
                    result = false;
                    break;
            }

            return result;
        }
        /// <summary>
        /// Loads the relations from the parameter.xml file, both unit relations and refresh relations
        /// via a sub-xml reader.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        protected void LoadRelations(XmlReader xml, IFieldDeviceLoad device)
        {
            // Read through all branches of the Relations element - Unit, PresentationUnit, Refresh, and ForceRefresh.
            while (xml.Read())
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    // Each section gets its own subtree reader, so the Entry elements and end tags
                    // of one section never reach another section's loader.
                    switch (xml.Name)
                    {
                        case "UnitRelations":
                            LoadUnitRelations(xml.ReadSubtree(), device);
                            break;
                        case "PresentationUnitRelations":
                            LoadPresentationUnitRelations(xml.ReadSubtree(), device);
                            break;
                        case "RefreshRelations":
                            LoadRefreshRelations(xml.ReadSubtree(), device);
                            break;
                        case "ForceRefreshRelations":
                            LoadForceRefreshRelations(xml.ReadSubtree(), device);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the Unit Relations from the devices xml file.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations/unitRelations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        protected void LoadUnitRelations(XmlReader xml, IFieldDeviceLoad device)
        {
            string name = String.Empty;
            List<String> childNames = null;
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "UnitRelation")
                        {
                            // name and childNames stay alive until the matching end tag. Entry
                            // elements must sit inside a UnitRelation, because childNames is only
                            // created when one starts.
                            name = String.Empty;
                            childNames = new List<String>();

                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        name = xml.Value;
                                    }
                                }
                            }
                        }
                        if (xml.Name == "Entry")
                        {
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        childNames.Add(xml.Value);
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "UnitRelation")
                        {
                            // A UnitRelation written as an empty element has no end tag and is
                            // never added.
                            device.AddUnitRelation(name, childNames);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the Presentaion Unit Relations from the devices xml file.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations/presentationUnitRelations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        protected void LoadPresentationUnitRelations(XmlReader xml, IFieldDeviceLoad device)
        {
            string name = String.Empty;
            List<String> childNames = null;
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xml.Name == "PresentationUnitRelation")
                        {
                            name = String.Empty;
                            childNames = new List<String>();

                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        name = xml.Value;
                                    }
                                }
                            }
                        }
                        if (xml.Name == "Entry")
                        {
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        childNames.Add(xml.Value);
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "PresentationUnitRelation")
                        {
                            // A PresentationUnitRelation written as an empty element has no end
                            // tag and is never added.
                            device.AddPresentationUnitRelation(name, childNames);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the Refresh Relations from the devices xml file.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations/refreshRelations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        protected void LoadRefreshRelations(XmlReader xml, IFieldDeviceLoad device)
        {
            LoadRefreshRelations(xml, device, false);
        }

        /// <summary>
        /// Loads the Force Refresh Relations from the devices xml file.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations/forceRefreshRelations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        protected void LoadForceRefreshRelations(XmlReader xml, IFieldDeviceLoad device)
        {
            LoadRefreshRelations(xml, device, true);
        }

        /// <summary>
        /// Loads refresh relations from the devices xml file.
        /// </summary>
        /// <param name="xml">The xml source (the xml file at the relations/refreshRelations or forceRefreshRelations element).</param>
        /// <param name="device">The interface to add the relations to.</param>
        /// <param name="forceRelation">A value indicating whether the relation is a forced relation (true) or not (false).</param>
        private void LoadRefreshRelations(XmlReader xml, IFieldDeviceLoad device, bool forceRelation)
        {
            string name = String.Empty;
            List<String> childNames = null;
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        // The force-refresh section uses the same RefreshRelation element name.
                        // Only the container it was read from decides which list it goes to.
                        if (xml.Name == "RefreshRelation")
                        {
                            name = String.Empty;
                            childNames = new List<String>();

                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        name = xml.Value;
                                    }
                                }
                            }
                        }
                        if (xml.Name == "Entry")
                        {
                            if (xml.HasAttributes)
                            {
                                while (xml.MoveToNextAttribute())
                                {
                                    if (xml.Name == "name")
                                    {
                                        childNames.Add(xml.Value);
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xml.Name == "RefreshRelation")
                        {
                            // Chosen by the wrapper that was called, never by anything in the
                            // element itself.
                            if (forceRelation)
                            {
                                device.AddForceRefreshRelation(name, childNames);
                            }
                            else
                            {
                                device.AddRefreshRelation(name, childNames);
                            }
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
