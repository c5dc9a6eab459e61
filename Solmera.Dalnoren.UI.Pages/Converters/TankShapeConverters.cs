/*
 * Four one-way WPF converters turn a bound string that holds an integer into a tank drawing enum:
 * bottom shape, end shape, product type and top shape. Each one parses the value with int.TryParse
 * and casts the number to its enum. A null, unset, non-string or non-numeric value gives a default
 * instead: Dish for the three shapes and Liquid for the product type. Each class is also a
 * MarkupExtension that returns itself, so XAML can name it inline without declaring a resource.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows;

using Solmera.Dalnoren.UI.Controls.Tank;

namespace Solmera.Dalnoren.UI.Pages.Converters {
    #region TankBottomShapeConverter

    [ValueConversion( typeof(string), typeof(TankBottomShapeType) )]
    public class TankBottomShapeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankBottomShapeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        /// <summary>
        /// For example, the string "2" parses to 2 and returns (TankBottomShapeType)2. A boxed int
        /// 2 is not a string, so `value as string` is null, TryParse fails, and Dish is returned.
        /// </summary>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            // This default is kept whenever the value cannot be read as an integer.
            TankBottomShapeType val = TankBottomShapeType.Dish;
            try {
                int intVal;
                // DependencyProperty.UnsetValue is what the binding passes before its source has a
                // value. It is excluded here, so that value also falls back to the default.
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    // The cast does not check the number against the enum's members, so any parsed
                    // integer is returned as it stands.
                    val = (TankBottomShapeType)intVal;
                }
            }
            catch {
            }
            return val;
        }

        /// <summary>
        /// Only source-to-target conversion exists, so a binding that writes back through this
        /// converter throws NotImplementedException.
        /// </summary>
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            throw new NotImplementedException( );
        }

        public override object ProvideValue( IServiceProvider serviceProvider ) {
            // Returning the instance lets the converter be named directly in XAML markup.
            return this;
        }

        #endregion
    }
    #endregion


    #region TankEndShapeConverter

    [ValueConversion( typeof(string), typeof(TankEndShapeType) )]
    public class TankEndShapeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankEndShapeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            // Same parsing as TankBottomShapeConverter; only the target enum differs, with Dish as
            // the default.
            TankEndShapeType val = TankEndShapeType.Dish;
            try {
                int intVal;
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    val = (TankEndShapeType)intVal;
                }
            }
            catch {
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


    #region TankProductTypeConverter

    [ValueConversion( typeof(string), typeof(TankProductTypeType) )]
    public class TankProductTypeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankProductTypeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            // Unlike the shape converters, this one falls back to Liquid when the value is not a
            // readable integer.
            TankProductTypeType val = TankProductTypeType.Liquid;
            try {
                int intVal;
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    val = (TankProductTypeType)intVal;
                }
            }
            catch {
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


    #region TankTopShapeConverter

    [ValueConversion( typeof(string), typeof(TankTopShapeType) )]
    public class TankTopShapeConverter : MarkupExtension, IValueConverter {

        #region Constructors

        public TankTopShapeConverter( ) {
        }

        #endregion

        #region Wiring implementation

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
            // Same pattern as the other shape converters, falling back to Dish.
            TankTopShapeType val = TankTopShapeType.Dish;
            try {
                int intVal;
                if ( ( value != null ) && ( value != DependencyProperty.UnsetValue ) && ( int.TryParse( value as string, out intVal ) ) ) {
                    val = (TankTopShapeType)intVal;
                }
            }
            catch {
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
