/*
 * WPF binding converters that turn device, parameter and tank values into visibility, display
 * strings, font weights, enum values or antenna pictures for XAML views. Every class derives from
 * MarkupExtension and returns itself from ProvideValue, so it can be written inline in a binding.
 * None of them holds state. The text ones look up strings by key through
 * ResourceManager.FindString. Only SingleToDoubleConverter converts back; the others throw
 * NotImplementedException from ConvertBack, so they suit one-way bindings only.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;

using Solmera.Dalnoren.UI;
using Solmera.Dalnoren.UI.Controls.Tank;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.GARTAREX.Converters {
    #region CheckBoxSecondaryStatusVisibilityConverter

    /// <summary>
    /// Multi-binding converter that shows an element only for a good status with a writable setting
    /// and an existing register. It expects three inputs in order: an ErrorDetailsQualityState,
    /// then two bools.
    /// </summary>
    [ValueConversion( typeof(bool), typeof(Visibility) )]
    public class CheckBoxSecondaryStatusVisibilityConverter : MarkupExtension, IMultiValueConverter {

        #region Constructors

        public CheckBoxSecondaryStatusVisibilityConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// Each of the three inputs is checked in turn for UnsetValue and for its type, and any
        /// failure leaves the result Collapsed, as does an array that is null or whose length is
        /// not exactly three. For example (GoodNoError, false, true) gives Visible, while
        /// (GoodNoError, true, true) or any other status gives Collapsed.
        /// </summary>
        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            var val = Visibility.Collapsed;
            if ( values != null && values.Length == 3 && values[0] != DependencyProperty.UnsetValue ) {
                ErrorDetailsQualityState status;
                bool userNotDefinedReadOnly, userExtensionsRegisterExists;
                object o = values[0];
                if ( o is ErrorDetailsQualityState ) {
                    status = (ErrorDetailsQualityState)o;
                    if ( values[1] != DependencyProperty.UnsetValue ) {
                        o = values[1];
                        if ( o is bool ) {
                            userNotDefinedReadOnly = (bool)o;
                            if ( values[2] != DependencyProperty.UnsetValue ) {
                                o = values[2];
                                if ( o is bool ) {
                                    userExtensionsRegisterExists = (bool)o;
                                    val = ( status == ErrorDetailsQualityState.GoodNoError && userNotDefinedReadOnly == false && userExtensionsRegisterExists == true ) ?
                                        Visibility.Visible : Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }
            return val;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returning the instance lets XAML use the converter as a markup extension in a binding
        /// without declaring it as a resource; each such use builds its own instance.
        /// </summary>
        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region DateTimeToUipStringConverter

    /// <summary>
    /// Formats a DateTime as a date part, two spaces and the long time. For today's date the date
    /// part is replaced by the STR_Today text.
    /// </summary>
    [ValueConversion( typeof(DateTime), typeof(string) )]
    public class DateTimeToUipStringConverter : MarkupExtension, IValueConverter {
        #region Constructors

        public DateTimeToUipStringConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// The culture argument is not used: ToLongTimeString and ToShortDateString follow the
        /// current thread culture. Null, UnsetValue or a value that is not a boxed DateTime (the
        /// cast throws and the catch swallows it) all yield an empty string.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            String val = String.Empty;
            try {
                if ( value != null && value != DependencyProperty.UnsetValue ) {
                    DateTime time = (DateTime)value;
                    String timePart = time.ToLongTimeString();
                    String datePart = String.Empty;
                    // Compares only the calendar date with today's local date; the time of day and
                    // the DateTime's Kind play no part, so 00:00:01 today still shows the today
                    // text.
                    if ( time.Date == DateTime.Today ) {
                        datePart = ResourceManager.FindString( "STR_Today" );
                    }
                    else {
                        datePart = time.ToShortDateString();
                    }
                    val = String.Format( "{0}  {1}", datePart, timePart );
                }
            }
            catch {
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException();
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region LabelPercentAuxiliaryConverter

    /// <summary>
    /// Maps an auxiliary-variable code, given as a string, to its label text.
    /// </summary>
    [ValueConversion( typeof(String), typeof(String) )]
    public class LabelPercentAuxiliaryConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public LabelPercentAuxiliaryConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// Codes "0" to "6" insert a variable name into the STR_AuxiliaryVariableFormat pattern.
        /// Code "7" appends " %" to its text. Codes "9" and "10" use their text as it is. "8" and
        /// any other string give the STR_none text. A non-string value gives an empty string, so
        /// the int 3 does not match case "3".
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            String val = String.Empty;
            if ( value != null && value != DependencyProperty.UnsetValue ) {
                String str = value as String;
                if ( str != null ) {
                    switch ( str ) {
                        case "0": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_LevelPercent" ) ); break;
                        case "1": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_DistancePercent" ) ); break;
                        case "2": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_LevelRatePercent" ) ); break;
                        case "3": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_SignalStrengthPercent" ) ); break;
                        case "4": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_VolumePercent" ) ); break;
                        case "5": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_SignalQualityPercent" ) ); break;
                        case "6": val = String.Format( ResourceManager.FindString( "STR_AuxiliaryVariableFormat" ), ResourceManager.FindString( "STR_ScaledVariablePercent" ) ); break;
                        case "7": val = ResourceManager.FindString( "STR_PvPercentOfRange" ) + " %"; break;
                        case "9": val = ResourceManager.FindString( "STR_UserDefinedVariablePercent" ); break;
                        case "10": val = ResourceManager.FindString( "STR_ElectronicsTemperaturePercent" ); break;
                        default: val = ResourceManager.FindString( "STR_none" ); break;
                    }
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException();
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region LabelPercentConverter

    /// <summary>
    /// Appends a percent sign to a variable name, for labels of percent values.
    /// </summary>
    [ValueConversion( typeof(String), typeof(String) )]
    public class LabelPercentConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public LabelPercentConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// The user-defined name is first swapped for its variable form by an ordinal,
        /// case-sensitive comparison with the STR_UserDefined text. Other strings pass through, so
        /// "Level" becomes "Level %". Non-string input gives an empty string.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            String val = String.Empty;
            if ( value != null && value != DependencyProperty.UnsetValue ) {
                String str = value as String;
                if ( str != null ) {
                    if ( str == ResourceManager.FindString( "STR_UserDefined" ) ) {
                        str = ResourceManager.FindString( "STR_UserDefinedVariable" );
                    }
                    val = str + " %";
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException();
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region ParameterNonDefaultValueFontWeightConverter

    /// <summary>
    /// Bolds a parameter whose current device value differs from its default, so changed settings
    /// stand out.
    /// </summary>
    [ValueConversion( typeof(IParameter), typeof(FontWeight) )]
    public class ParameterNonDefaultValueFontWeightConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public ParameterNonDefaultValueFontWeightConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// Only an IRegister whose RegisterType is Parameter can turn bold; anything else stays
        /// Normal. The values are compared through ToString, so boxed values of different types
        /// match when their text matches, e.g. 5 and 5.0f both print "5". If either the device
        /// value or the default is null, the result is Bold.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            FontWeight val = FontWeights.Normal;
            if ( value != null && value != DependencyProperty.UnsetValue ) {
                IRegister par = value as IRegister;
                if ( par != null ) {
                    if ( par.RegisterInfo.RegisterType == RegisterType.Parameter ) {
                        // This cast assumes every register of type Parameter also implements
                        // IParameter; if not, the InvalidCastException is not caught here.
                        IParameter param = (IParameter)par;
                        if ( param.Value.DeviceValue != null && param.Validation.GetDefaultValue( ) != null &&
                            param.Value.DeviceValue.ToString( ) == param.Validation.GetDefaultValue( ).ToString( ) ) {
                            val = FontWeights.Normal;
                        }
                        else {
                            val = FontWeights.Bold;
                        }
                    }
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region SingleToDoubleConverter

    /// <summary>
    /// Bridges float-typed sources to double-typed targets in both directions, for example a float
    /// value bound to a control that uses double.
    /// </summary>
    [ValueConversion( typeof(float), typeof(double) )]
    public class SingleToDoubleConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public SingleToDoubleConverter( ) {
        }

        #endregion

        #region Wiring implementation

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            double val = Double.NaN;
            try {
                if ( value != null && value != DependencyProperty.UnsetValue ) {
                    val = System.Convert.ToDouble( value, culture );
                }
            }
            catch {
            }
            return val;
        }

        /// <summary>
        /// Back to float, a failure again gives NaN. Doubles beyond the float range do not throw
        /// but become infinity.
        /// </summary>
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            float val = float.NaN;
            try {
                if ( value != null && value != DependencyProperty.UnsetValue ) {
                    val = System.Convert.ToSingle( value, culture );
                }
            }
            catch {
            }
            return val;
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region TankAntennaMultiConverter

    /// <summary>
    /// Picks a tank antenna kind from an antenna code string and an optional extension length. When
    /// the parameter is "Picture" it returns the picture that DeviceControl.GetAntennaPicture gives
    /// for that kind; otherwise it returns the TankAntennaType value itself.
    /// </summary>
    public class TankAntennaMultiConverter : MarkupExtension, IMultiValueConverter {
        public TankAntennaMultiConverter( ) {
        }

        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            // Only the exact string "Picture" switches to pictures. Any other parameter, or none,
            // yields the enum.
            bool useVentilation = parameter != null && parameter is string && (string)parameter == "Picture";
            if ( values != null && values.Length > 0 && values[0] is string ) {
                bool isExtended = false;
                if ( values.Length >= 2 && values[1] != null && values[1] != DependencyProperty.UnsetValue ) {
                    // Only a boxed double or Single counts as an extension, and its magnitude must
                    // exceed 0.00001. An int such as 1 is ignored, so 0.05 means extended while
                    // 0.000001 or 1 do not.
                    if ( ( values[1].GetType( ) == typeof( double ) && Math.Abs( (double)values[1] ) > 0.00001 )
                      || ( values[1].GetType( ) == typeof( Single ) && Math.Abs( (Single)values[1] ) > 0.00001f ) ) {
                        isExtended = true;
                    }
                }
                uint antennaType;
                if ( uint.TryParse( (string)values[0], out antennaType ) ) {
                    // The code must parse as an unsigned decimal integer. For example "1321" with
                    // an extension of 0.1 gives ExtendedCone and with 0 gives Cone, "2611" gives
                    // Parabolic, "3411" gives ProcessSeal, and any other number gives ConeOther.
                    // Only the cone codes look at the extension.
                    switch ( antennaType ) {
                        case 1211:
                        case 1221:
                        case 1311:
                        case 1321:
                        case 1411:
                        case 1421:
                            if ( isExtended ) {
                                return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.ExtendedCone ) : TankAntennaType.ExtendedCone );
                            }
                            else {
                                return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.Cone ) : TankAntennaType.Cone );
                            }
                        case 2611:
                            return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.Parabolic ) : TankAntennaType.Parabolic );
                        case 3211:
                        case 3311:
                        case 3411:
                            return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.ProcessSeal ) : TankAntennaType.ProcessSeal );
                        default:
                            return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.ConeOther ) : TankAntennaType.ConeOther );
                    }
                }
            }
            // The fallback when there are no values, the first value is not a string, or it does
            // not parse, e.g. "-5" or "12a".
            return ( useVentilation ? (object)DeviceControl.GetAntennaPicture( TankAntennaType.ConeOther ) : TankAntennaType.ConeOther );
        }
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }
    }

    #endregion


    #region TankMountingTypeConverter

    /// <summary>
    /// Turns a mounting-type code string into a TankMountingTypeType. The parameter can ask instead
    /// for a diameter label or a visibility for the pipe fields.
    /// </summary>
    [ValueConversion( typeof(string), typeof(TankMountingTypeType) )]
    public class TankMountingTypeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankMountingTypeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// The parsed integer is cast to the enum without a range check, so any integer passes
        /// through. An unparsable or non-string value keeps Pressurized. The return type depends on
        /// the parameter: a string for "PipeLabel", a Visibility for "PipeVisibility", otherwise
        /// the enum. The binding target must fit the chosen mode.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            TankMountingTypeType val = TankMountingTypeType.Pressurized;
            try {
                int intVal;
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    val = (TankMountingTypeType)intVal;
                }
            }
            catch {
            }
            if ( parameter != null && parameter is string ) {
                switch ( (string)parameter ) {
                    // Stilling and Bridal each get their own diameter label; every other mounting
                    // type gets an empty string, which hides the label text.
                    case "PipeLabel":
                        if ( val == TankMountingTypeType.Stilling ) {
                            return ResourceManager.FindString( "STR_PipeInnerDiameter" );
                        }
                        if ( val == TankMountingTypeType.Bridal ) {
                            return ResourceManager.FindString( "STR_ChamberInnerDiameter" );
                        }
                        return String.Empty;
                    case "PipeVisibility":
                        return ( val == TankMountingTypeType.Stilling || val == TankMountingTypeType.Bridal ) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region TankShapeConverter

    /// <summary>
    /// Turns a tank-shape code string into a TankShapeType, or into a visibility for one of the
    /// shape editors when a parameter names it.
    /// </summary>
    [ValueConversion( typeof(string), typeof(TankShapeType) )]
    public class TankShapeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankShapeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// Unparsable or non-string input keeps Cone, and any integer is cast without a range
        /// check. Top-shape fields show only for Cylindrical, bottom-shape fields for Converging or
        /// Cylindrical, and end-shape fields only for Pipe. An unknown parameter or none returns
        /// the enum value.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            TankShapeType val = TankShapeType.Cone;
            try {
                int intVal;
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    val = (TankShapeType)intVal;
                }
            }
            catch {
            }
            if ( parameter != null && parameter is string ) {
                switch ( (string)parameter ) {
                    case "TopShapeVisibility":
                        return ( val == TankShapeType.Cylindrical ) ? Visibility.Visible : Visibility.Collapsed;
                    case "BottomShapeVisibility":
                        return ( val == TankShapeType.Converging || val == TankShapeType.Cylindrical ) ? Visibility.Visible : Visibility.Collapsed;
                    case "EndShapeVisibility":
                        return ( val == TankShapeType.Pipe ) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion


    #region VariableStatusValueConverter

    /// <summary>
    /// Derives a ParameterStatusState from a status word given as a decimal string.
    /// </summary>
    [ValueConversion( typeof(string), typeof(ParameterStatusState) )]
    public class VariableStatusValueConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public VariableStatusValueConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// The high flag 0x10000000 wins and gives Error. Otherwise Warning is given when bit 0x10
        /// is clear, and Normal when it is set. For example "16" gives Normal, "0" gives Warning
        /// and "268435472" (0x10000010) gives Error. Text that uint.TryParse rejects, such as
        /// "0x10" or "-1", and non-string values stay Normal.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            ParameterStatusState val = ParameterStatusState.Normal;
            if ( value != null && value != DependencyProperty.UnsetValue ) {
                String str = value as String;
                uint status;
                if ( str != null && uint.TryParse( str, out status ) ) {
                    if ( ( status & 0x10000000 ) == 0x10000000 ) {
                        val = ParameterStatusState.Error;
                    }
                    else if ( ( status & 0x00000010 ) != 0x00000010 )
                    {
                        val = ParameterStatusState.Warning;
                    }
                }
            }
            return val;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            return this;
        }

        #endregion
    }
    #endregion

}

namespace Solmera.Dalnoren.GARTAREX {

    /// <summary>
    /// The antenna kinds that TankAntennaMultiConverter chooses between; it either returns one of
    /// them or passes it to DeviceControl.GetAntennaPicture.
    /// </summary>
    public enum TankAntennaType {
        Cone,
        ExtendedCone,
        ConeOther,
        Parabolic,
        ProcessSeal
    }

    public enum TankSealType {
        Flange,
        Threaded,
        TriClamp
    }

}
