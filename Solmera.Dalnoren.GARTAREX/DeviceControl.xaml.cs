/*
 * Draws a level transmitter as a vertical stack of WPF canvases: the head element Transmitter from
 * the XAML, then a seal picture, then an antenna picture, each loaded from a resource dictionary
 * chosen by SealType and AntennaType. Update rebuilds the children, scales the whole stack by one
 * factor to fit the control and centres each piece horizontally. Update runs when the control is
 * resized and when any of the three dependency properties changes. The static builders return a
 * new control sized to the unscaled stack, with flags that decide whether the seal and the antenna
 * are drawn at all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Solmera.Dalnoren.GARTAREX
{
	/// <summary>
	/// Interaction logic for DeviceControl.xaml
	/// </summary>
	public partial class DeviceControl : Canvas
	{
		/// <summary>
		/// All three properties share one change callback, so setting any of them redraws the
		/// control at its current rendered size.
		/// </summary>
		public static readonly DependencyProperty FitOnlyTransmitterHeadProperty = DependencyProperty.Register(nameof(FitOnlyTransmitterHead), typeof(Boolean), typeof(DeviceControl),
			new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnControlPropertyChanged)));

		public static readonly DependencyProperty AntennaTypeProperty = DependencyProperty.Register(nameof(AntennaType), typeof(TankAntennaType), typeof(DeviceControl),
			new FrameworkPropertyMetadata(TankAntennaType.Cone, new PropertyChangedCallback(OnControlPropertyChanged)));

		public static readonly DependencyProperty SealTypeProperty = DependencyProperty.Register(nameof(SealType), typeof(TankSealType), typeof(DeviceControl),
			new FrameworkPropertyMetadata(TankSealType.Flange, new PropertyChangedCallback(OnControlPropertyChanged)));

		/// <summary>
		/// These flags are set only by the two-argument constructor and are read only when Update
		/// decides whether to add the seal and antenna canvases.
		/// </summary>
		private bool useAntenna = true;
		private bool useSeal = true;

		public DeviceControl()
		{
			InitializeComponent();
			// Resizing is the other trigger for a redraw, and it uses the new size from the event.
			SizeChanged += new SizeChangedEventHandler(CanvasSizeChanged);
		}

		public DeviceControl(bool withAntenna, bool withSeal) : this()
		{
			this.useAntenna = withAntenna;
			this.useSeal = withSeal;
		}

		/// <summary>
		/// Each read builds a new control that shows a flange seal and no antenna.
		/// </summary>
		public static Canvas TransmitterPictureWithFlange
		{
			get
			{
				return GetTransmitterPicture(TankSealType.Flange, null);
			}
		}

		public Boolean FitOnlyTransmitterHead
		{
			get { return (Boolean)GetValue(FitOnlyTransmitterHeadProperty); }
			set { SetCurrentValue(FitOnlyTransmitterHeadProperty, value); }
		}

		public TankAntennaType AntennaType
		{
			get { return (TankAntennaType)GetValue(AntennaTypeProperty); }
			set { SetCurrentValue(AntennaTypeProperty, value); }
		}

		public TankSealType SealType
		{
			get { return (TankSealType)GetValue(SealTypeProperty); }
			set { SetCurrentValue(SealTypeProperty, value); }
		}

		public static Canvas GetAntennaPicture(TankAntennaType antenna)
		{
			// A new dictionary is loaded on every call, so each call returns a separate canvas
			// instance that can be placed in its own parent.
			ResourceDictionary rDict = new ResourceDictionary();

			switch (antenna)
			{
				case TankAntennaType.Cone:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Antenna/ConeAntenna.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ConeAntenna"];

				case TankAntennaType.ExtendedCone:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Antenna/ConeExtAntenna.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ConeExtAntenna"];

				case TankAntennaType.Parabolic:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Antenna/ParabolicAntenna.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ParabolicAntenna"];

				case TankAntennaType.ProcessSeal:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Antenna/ProcessSealAntenna.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ProcessSealAntenna"];

				// Any antenna type not listed here uses the generic cone picture.
				default:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Antenna/ConeOtherAntenna.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ConeOtherAntenna"];
			}
		}

		public static Canvas GetSealPicture(TankSealType seal)
		{
			ResourceDictionary rDict = new ResourceDictionary();

			switch (seal)
			{
				case TankSealType.Threaded:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Seal/ThreadedSeal.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["ThreadedSeal"];

				case TankSealType.TriClamp:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Seal/TriClampSeal.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["TriClampSeal"];

				// Flange is both the fallback and the picture shown for any unlisted seal type.
				default:
					rDict.Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/Seal/FlangeSeal.xaml", UriKind.RelativeOrAbsolute);
					return (Canvas)rDict["FlangeSeal"];
			}
		}

		public static Canvas GetTransmitterHeadPicture()
		{
			var rd = new ResourceDictionary { Source = new Uri("pack://application:,,,/Solmera.Dalnoren.GARTAREX;component/Resources/Graphics/DevicePicture.xaml", UriKind.RelativeOrAbsolute) };
			return (Canvas)rd["Transmitter"];
		}

		public static Canvas GetTransmitterPicture(TankSealType? seal, TankAntennaType? antenna)
		{
			var head = GetTransmitterHeadPicture();
			var sealObj = seal.HasValue ? GetSealPicture(seal.Value) : null;
			var antennaObj = antenna.HasValue ? GetAntennaPicture(antenna.Value) : null;

			// The flags are passed as antenna.HasValue then seal.HasValue, in the constructor's
			// (withAntenna, withSeal) order. Height sums the unscaled parts and Width takes their
			// maximum, with a missing part counting as 0; for example, a 100x80 head and a 120x20
			// seal with no antenna give 120x100.
			return new DeviceControl(antenna.HasValue, seal.HasValue)
			{
				AntennaType = antenna ?? default(TankAntennaType),
				SealType = seal ?? default(TankSealType),
				Height = head.Height + (sealObj == null ? 0 : sealObj.Height) + (antennaObj == null ? 0 : antennaObj.Height),
				Width = Math.Max(Math.Max(head.Width, sealObj == null ? 0 : sealObj.Width), antennaObj == null ? 0 : antennaObj.Width)
			};
		}

		private static void OnControlPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			var thisObj = (DeviceControl)dependencyObject;

			// The property is matched by name; a change to any property whose name is not listed
			// does not redraw the control.
			switch (e.Property.Name)
			{
				case nameof(FitOnlyTransmitterHead):
				case "ProportionalAntenna":
				case nameof(AntennaType):
				case nameof(SealType):
				case "LayerIndex":
					thisObj.Update(new Size(thisObj.ActualWidth, thisObj.ActualHeight));
					break;
			}
		}

		private void Update(Size size)
		{
			// Each redraw starts from an empty canvas, so pieces from earlier calls are not left
			// stacked underneath.
			this.Children.Clear();
			var antennaObj = GetAntennaPicture(AntennaType);
			var antennaSize = antennaObj == null ? new Size(0, 0) : new Size(antennaObj.Width, antennaObj.Height);
			var sealObj = GetSealPicture(SealType);
			var sealSize = sealObj == null ? new Size(0, 0) : new Size(sealObj.Width, sealObj.Height);
			var transmitterRatio = 1.0;
			// The layout always reserves the seal size taken from SealType, even when useSeal is
			// false, so the antenna sits below that gap.
			var transmitterRenderedHeight = Transmitter.Height + sealSize.Height;
			var transmitterRenderedWidth = Math.Max(Transmitter.Width, sealSize.Width);

			// With FitOnlyTransmitterHead set, only the head and the seal are fitted to the
			// control; the antenna is still placed below them and can extend past the bottom edge.
			if (!FitOnlyTransmitterHead)
			{
				transmitterRenderedHeight += antennaSize.Height;
				transmitterRenderedWidth = Math.Max(transmitterRenderedWidth, antennaSize.Width);
			}

			// The factor is limited by width when the stack is relatively wider than the control.
			// Example: a 100x200 stack (0.5) in a 300x300 control (1.0) is height-limited, so the
			// factor is 300/200 = 1.5. Before layout, both sizes are 0, 0/0 is NaN, and the
			// comparison is false, so the factor becomes 0.
			transmitterRatio = (transmitterRenderedWidth / transmitterRenderedHeight > (size.Width / size.Height)) ? size.Width / transmitterRenderedWidth : size.Height / transmitterRenderedHeight;

			transmitterRenderedHeight *= transmitterRatio;
			transmitterRenderedWidth *= transmitterRatio;

			var transmitterSize = Transmitter.Width * transmitterRatio;
			var transmitterHeight = Transmitter.Height * transmitterRatio;

			// Only the head's top is clamped to 0; the seal and antenna follow directly under its
			// bottom edge.
			Rect transmitterPosition = new Rect(Math.Max((size.Width - transmitterSize) / 2, 0), Math.Max((size.Height - transmitterRenderedHeight) / 2, 0), transmitterSize, transmitterHeight);
			Rect sealPosition = new Rect((size.Width - sealSize.Width * transmitterRatio) / 2, transmitterPosition.Bottom, sealSize.Width * transmitterRatio, sealSize.Height * transmitterRatio);
			Rect antennaPosition = new Rect((size.Width - antennaSize.Width * transmitterRatio) / 2, sealPosition.Bottom, antennaSize.Width * transmitterRatio, antennaSize.Height * transmitterRatio);

			// Every piece gets z-index 1, so the order of the Children list decides the overlap.
			TransformCanvas(Transmitter, transmitterPosition, 1, this);

			if (useSeal && sealObj != null)
			{
				TransformCanvas(sealObj, sealPosition, 1, this);
			}

			if (useAntenna && antennaObj != null)
			{
				TransformCanvas(antennaObj, antennaPosition, 1, this);
			}
		}

		/// <summary>
		/// Maps the canvas's own Left/Top and Width/Height rectangle onto toArea through a render
		/// transform, so the canvas keeps its layout size and only its drawing is moved and scaled.
		/// </summary>
		private void TransformCanvas(Canvas canvasObj, Rect toArea, Int32 zIndex, Canvas canvasToAddTo = null)
		{
			Rect positionRect = new Rect(Canvas.GetLeft(canvasObj), Canvas.GetTop(canvasObj), canvasObj.Width, canvasObj.Height);
			var positionMatrix = TransformShape(positionRect, toArea, false);
			canvasObj.Visibility = Visibility.Visible;
			canvasObj.RenderTransform = new MatrixTransform(positionMatrix);
			Panel.SetZIndex(canvasObj, zIndex);

			if (canvasToAddTo != null)
			{
				canvasToAddTo.Children.Add(canvasObj);
			}
		}

		/// <summary>
		/// Moves the source's top-left corner to the origin, scales it to the target size, and then
		/// moves it to the target corner. Example: from (10,20,100,50) to (0,0,200,100), the point
		/// (10,20) maps to (0,0) and (110,70) maps to (200,100).
		/// </summary>
		private Matrix TransformShape(Rect fromPosition, Rect toPosition, Boolean flipVertical)
		{
			Matrix matrix = Matrix.Identity;
			matrix.Translate(-fromPosition.X, -fromPosition.Y);
			matrix.Scale(toPosition.Width / fromPosition.Width, toPosition.Height / fromPosition.Height);

			if (flipVertical)
			{
				// The flip mirrors y about half the target height before the final move, so the
				// scaled shape stays within the same band.
				matrix.ScaleAt(1, -1, 0, toPosition.Height / 2);
			}

			matrix.Translate(toPosition.X, toPosition.Y);
			return matrix;
		}

		void CanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Update(e.NewSize);
		}
	}
}
