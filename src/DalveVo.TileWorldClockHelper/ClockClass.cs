/*
 * Describes one tile clock (its style, label, time zone, wide-tile settings and a Guid identity)
 * and draws it as a canvas 173 pixels high, or as a bitmap of that canvas. Every drawing entry
 * point takes the same path. InitClockSettings turns the ClockType into a ClockCanvasSettings
 * bundle of sizes, brushes and tick styles. GetClockFrameCanvas then lays down the background,
 * frame, hour ticks, center dot and name, and hands, digits or placeholder text are added last.
 * ClockSettingClass carries the same values: one constructor rebuilds a clock from it and keeps
 * its ID, and the ClockSetting property produces a new one. Drawing reads brushes, fonts and sizes
 * from Application.Current.Resources.
 */
#region Includes
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using DalveVo.TimeZoneHelper;
#endregion Includes

namespace DalveVo.TileWorldClockHelper
{
    public class ClockClass
    {
        #region definition
        /// <summary>
        /// Picks the drawing branch: Analog draws frame, ticks and hands, Digital draws the
        /// formatted time, and New draws only the "Select style" text. Digital is the default value
        /// (0).
        /// </summary>
        private enum ClockADType
        {
            Digital,
            Analog,
            New
        }
        /// <summary>
        /// Square frames are drawn as a Rectangle and Round ones as an Ellipse, both 2 ×
        /// clockRadius wide. Square also widens the name-placement limit by √2.
        /// </summary>
        private enum ClockFrameType
        {
            Square,
            Round
        }
        /// <summary>
        /// Marker drawn at each five-minute position. CreateMinuteTick uses FifteenMinuteStrokeType
        /// at 15, 30, 45 and 60 and FiveMinuteStrokeType at the other eight positions.
        /// </summary>
        private enum ClockStrokeType
        {
            Number,
            Line,
            Dot,
            Roman,
            Circle
        }
        /// <summary>
        /// Geometry, brushes and text styles built fresh by InitClockSettings for the current Type
        /// on every draw. Fields a style does not set keep their defaults: null brushes, zero
        /// lengths.
        /// </summary>
        private class ClockCanvasSettings
        {
            public double Height;
            public double Width;
            /// <summary>
            /// The center derives from Width and Height, so anything computed from CenterX, such as
            /// clockRadius, must be set after the size. A 173 × 173 tile gives center (86.5, 86.5).
            /// </summary>
            public Double CenterX { get { return Width / 2; } }
            public Double CenterY { get { return Height / 2; } }
            /// <summary>
            /// Distance from the center to the frame edge. Ticks are placed at fractions of it
            /// (radius / 1.1, / 1.2, / 1.3), and line ticks take their thickness from it.
            /// </summary>
            public double clockRadius;
            public SolidColorBrush BackgroundColor;
            public SolidColorBrush ForegroundColor;
            public SolidColorBrush FrameColor;
            public ClockStrokeType FiveMinuteStrokeType;
            public ClockStrokeType FifteenMinuteStrokeType;
            public ClockADType ADType;
            public ClockFrameType FrameType;
            /// <summary>
            /// Hand lengths in pixels from the center. Each hand also gets a tail one third of this
            /// length on the opposite side.
            /// </summary>
            public int MinuteHandLength;
            public int HourHandLength;

            public FontFamily DigitalClockFont;
            public double DigitalClockFontSize;
            /// <summary>
            /// DateTime format string for digital styles; the New style leaves it null and draws no
            /// time.
            /// </summary>
            public string DigitalClockFormat;
            public string BackgroundImage;
        }

        /// <summary>
        /// Backing field for WideClockSetting; it may hold null until the getter first creates a
        /// default instance.
        /// </summary>
        WideClockSettingClass _WideClockSetting;
        /// <summary>
        /// Stays null until TimeZone or TimeZoneFriendlyName is set. The TimeZoneFriendlyName
        /// getter and the ClockCanvas and QuickClockCanvas properties dereference it.
        /// </summary>
        WindowsZoneClass _TimeZone;
        /// <summary>
        /// Identity kept across conversion to and from ClockSettingClass; only the constructors set
        /// it.
        /// </summary>
        Guid _ID;
        #endregion definition

        #region Getter & Setter
        /// <summary>
        /// Drives everything InitClockSettings chooses and decides Width. It can be changed after
        /// construction, and the next draw picks up the new value.
        /// </summary>
        public ClockType Type { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Pixel width of the tile: 358 for DigitalWide and 173 for every other type. The canvas
        /// and bitmap height is always 173.
        /// </summary>
        public int Width { get { if (Type == ClockType.DigitalWide) return 358; return 173; } }
        public bool IsWideClock { get { return Type == ClockType.DigitalWide; } }
        public WideClockSettingClass WideClockSetting
        {
            get
            {
                // Lazy creation means the getter never returns null, even after a constructor
                // stores null. InitClockSettings and ClockSetting therefore read it without
                // checks.
                if (_WideClockSetting == null)
                    _WideClockSetting = new WideClockSettingClass();
                return _WideClockSetting;
            }
            set
            {
                _WideClockSetting = value;
            }
        }

        public ClockBackgroundType BackgroundEnabled { get; set; }
        public bool IsNameDisplayed { get; set; }
        public string TimeZoneFriendlyName
        {
            get
            {
                // Throws a NullReferenceException while no zone has been set.
                return _TimeZone.FriendlyName;
            }
            set
            {
                // Looks the zone up by display name. First throws InvalidOperationException when
                // no zone has that FriendlyName, and on duplicates the earliest entry wins.
                _TimeZone = tzDatabase.WindowsZones.First(x => x.FriendlyName == value);
            }
        }
        public WindowsZoneClass TimeZone
        {
            get
            {
                return _TimeZone;
            }
            set
            {
                // Accepts any zone object, including null, without checking it against the zone
                // database.
                _TimeZone = value;
            }
        }
        public Guid ID { get { return _ID; } }
        #endregion Getter & Setter

        #region Constructors
        /// <summary>
        /// Creates a brand-new clock with a fresh Guid. The zone is resolved from its display name
        /// here, so an unknown name makes construction throw.
        /// </summary>
        public ClockClass(ClockType Type, ClockBackgroundType BackgroundEnabled, bool DisplayName, string Name, string TimeZoneFriendlyName, WideClockSettingClass WideClockSetting = null)
        {
            this.Type = Type;
            this.BackgroundEnabled = BackgroundEnabled;
            this.IsNameDisplayed = DisplayName;
            this.Name = Name;
            this.TimeZoneFriendlyName = TimeZoneFriendlyName;
            this._ID = Guid.NewGuid();
            // Null is allowed here; the WideClockSetting getter replaces it with a default
            // instance on first read.
            this.WideClockSetting = WideClockSetting;
        }

        /// <summary>
        /// Restores a clock from settings, keeping the saved ID and assigning the saved zone object
        /// directly instead of looking it up by name.
        /// </summary>
        public ClockClass(ClockSettingClass ClockSetting)
        {
            this.Type = ClockSetting.Type;
            this.Name = ClockSetting.Name;
            this._ID = ClockSetting.ID;
            this.BackgroundEnabled = ClockSetting.BackgroundEnabled;
            this.IsNameDisplayed = ClockSetting.DisplayName;
            this.TimeZone = ClockSetting.TimeZone;
            this.WideClockSetting = ClockSetting.WideClockSetting;
        }

        public ClockSettingClass ClockSetting
        {
            get
            {
                // Built anew on every read, so changes to the returned object do not flow back
                // into this clock. Reading WideClockSetting here also creates default wide
                // settings if none were set.
                return new ClockSettingClass(Type, BackgroundEnabled, IsNameDisplayed, Name, TimeZone, _ID, WideClockSetting);
            }
        }
        #endregion Constructors

        #region Public Clock Image
        /// <summary>
        /// Labels for the Roman tick style, indexed by hour minus one: minute 5 gives index 0 ("I")
        /// and minute 60 gives index 11 ("XII").
        /// </summary>
        private string[] RomanChar = new string[12] { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII" };

        /// <summary>
        /// Draws the clock at TimeZone.Now. Each read builds a completely new canvas, and the New
        /// style ignores the time.
        /// </summary>
        public Canvas ClockCanvas
        {
            get
            {
                ClockCanvasSettings cs =
                    InitClockSettings();
                Canvas tclock = GetClockFrameCanvas(cs);
                if (cs.ADType == ClockADType.Analog)
                    CreateClockHands(TimeZone.Now, cs, ref tclock);
                else if (cs.ADType == ClockADType.Digital)
                    CreateClockDigits(TimeZone.Now, cs, ref tclock);
                else
                    CreateNewClockText(cs, ref tclock);
                return tclock;
            }
        }

        /// <summary>
        /// Same drawing as ClockCanvas, but the time comes from TimeZone.QuickNow.
        /// </summary>
        public Canvas QuickClockCanvas
        {
            get
            {
                ClockCanvasSettings cs =
                    InitClockSettings();
                Canvas tclock = GetClockFrameCanvas(cs);
                if (cs.ADType == ClockADType.Analog)
                    CreateClockHands(TimeZone.QuickNow, cs, ref tclock);
                else if (cs.ADType == ClockADType.Digital)
                    CreateClockDigits(TimeZone.QuickNow, cs, ref tclock);
                else
                    CreateNewClockText(cs, ref tclock);
                return tclock;
            }
        }

        /// <summary>
        /// Draws the clock for a time supplied by the caller; no step on this path reads the time
        /// zone.
        /// </summary>
        public Canvas GetClockCanvasByTime(DateTime Time)
        {
            ClockCanvasSettings cs =
               InitClockSettings();
            Canvas tclock = GetClockFrameCanvas(cs);
            if (cs.ADType == ClockADType.Analog)
                CreateClockHands(Time, cs, ref tclock);
            else if (cs.ADType == ClockADType.Digital)
                CreateClockDigits(Time, cs, ref tclock);
            else
                CreateNewClockText(cs, ref tclock);
            return tclock;
        }

        /// <summary>
        /// Maps Type to its drawing settings. A Type without a case leaves every field at its
        /// default, so ADType is Digital (the first member) and brushes and format stay null.
        /// </summary>
        private ClockCanvasSettings InitClockSettings()
        {
            ClockCanvasSettings cs = new ClockCanvasSettings();
            switch (Type)
            {
                case (ClockType.AnalogRound1):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Round;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.FrameColor = new SolidColorBrush(Colors.White);
                    // The radius sits 10 pixels inside the tile edge: 86.5 − 10 = 76.5. That gives
                    // a 153-pixel frame with 10-pixel margins.
                    cs.clockRadius = cs.CenterX - 10;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Line;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Number;
                    cs.MinuteHandLength = 50;
                    cs.HourHandLength = 35;
                    break;
                case (ClockType.AnalogRound2):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Round;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.FrameColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    // Smaller face: 86.5 − 30 = 56.5, so dots sit about 47 pixels from the center.
                    // Frame and background share the transparent brush.
                    cs.clockRadius = cs.CenterX - 30;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Dot;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Dot;
                    cs.MinuteHandLength = 45;
                    cs.HourHandLength = 30;
                    break;
                case (ClockType.AnalogRound3):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Round;
                    cs.BackgroundColor = new SolidColorBrush(Colors.White);
                    cs.ForegroundColor = new SolidColorBrush(Colors.Black);
                    cs.FrameColor = new SolidColorBrush(Colors.White);
                    cs.clockRadius = cs.CenterX - 10;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Line;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Number;
                    cs.MinuteHandLength = 50;
                    cs.HourHandLength = 35;
                    break;
                case (ClockType.AnalogRound4):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Round;
                    cs.BackgroundColor = new SolidColorBrush(Colors.White);
                    cs.ForegroundColor = new SolidColorBrush(Colors.Black);
                    cs.FrameColor = new SolidColorBrush(Colors.White);
                    cs.clockRadius = cs.CenterX - 10;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Circle;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Circle;
                    cs.MinuteHandLength = 50;
                    cs.HourHandLength = 35;
                    break;
                case (ClockType.AnalogRound5):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Round;
                    cs.BackgroundColor = new SolidColorBrush(Colors.White);
                    cs.ForegroundColor = new SolidColorBrush(Colors.Black);
                    cs.FrameColor = new SolidColorBrush(Colors.White);
                    cs.clockRadius = cs.CenterX - 10;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Roman;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Roman;
                    cs.MinuteHandLength = 50;
                    cs.HourHandLength = 35;
                    break;
                case (ClockType.AnalogSquare1):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Analog; cs.FrameType = ClockFrameType.Square;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.FrameColor = new SolidColorBrush(Colors.White);
                    cs.clockRadius = cs.CenterX - 10;
                    cs.FiveMinuteStrokeType = ClockStrokeType.Line;
                    cs.FifteenMinuteStrokeType = ClockStrokeType.Number;
                    cs.MinuteHandLength = 50;
                    cs.HourHandLength = 35;
                    break;
                case (ClockType.Digital1):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Digital;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.DigitalClockFont = (FontFamily)Application.Current.Resources["PhoneFontFamilyNormal"];
                    cs.DigitalClockFontSize = (double)Application.Current.Resources["PhoneFontSizeExtraExtraLarge"];
                    // 24-hour hours and minutes, so 14:05 shows as "14:05".
                    cs.DigitalClockFormat = "HH:mm";
                    break;
                case (ClockType.Digital2):
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.Digital;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.DigitalClockFont = (FontFamily)Application.Current.Resources["PhoneFontFamilyLight"];
                    cs.DigitalClockFontSize = (double)Application.Current.Resources["PhoneFontSizeExtraLarge"];
                    // 12-hour clock with the AM/PM designator, so 14:05 becomes "2:05 PM" in a
                    // culture using those designators.
                    cs.DigitalClockFormat = "h:mm tt";
                    break;
                case (ClockType.NewClock):
                    // Placeholder style: no frame, ticks or hands, only the text drawn by
                    // CreateNewClockText.
                    cs.Height = 173; cs.Width = 173; cs.ADType = ClockADType.New;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.FrameColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.DigitalClockFont = (FontFamily)Application.Current.Resources["PhoneFontFamilyLight"];
                    cs.DigitalClockFontSize = (double)Application.Current.Resources["PhoneFontSizeExtraLarge"];
                    break;
                // The wide tile takes its font, size, format and background image path from
                // WideClockSetting rather than from fixed values.
                case (ClockType.DigitalWide):
                    cs.Height = 173; cs.Width = 358; cs.ADType = ClockADType.Digital;
                    cs.BackgroundColor = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    cs.ForegroundColor = new SolidColorBrush(Colors.White);
                    cs.DigitalClockFont = this.WideClockSetting.FontFamily;
                    cs.DigitalClockFontSize = this.WideClockSetting.FontSize;
                    cs.DigitalClockFormat = this.WideClockSetting.DateTimeFormat;
                    cs.BackgroundImage = this.WideClockSetting.BackgroundImagePath;
                    break;
            }
            return cs;
        }

        #region GetClockCanvas
        /// <summary>
        /// Create Main Canvas with Clock Frame, Ticks and Name
        /// </summary>
        /// <param name="canvasSettings"></param>
        /// <returns></returns>
        private Canvas GetClockFrameCanvas(ClockCanvasSettings canvasSettings)
        {
            if (canvasSettings == null)
                throw new Exception("Error: Creating clock canvas");
            // The size comes from the fixed height 173 and the Width property, not from the
            // settings' own Height and Width.
            Canvas clockCanvas = CreateClockCanvas(173, Width, canvasSettings.BackgroundColor);
            // Frame, ticks and center dot are drawn only for analog styles. They are added before
            // the name and hands, and later children paint over earlier ones.
            if (canvasSettings.ADType == ClockADType.Analog)
            {
                CreateClockFrame(canvasSettings, ref clockCanvas);
                // Minutes run from 1 to 60, so 12 o'clock is drawn as minute 60 (angle 360°) and
                // labelled 12 or XII rather than 0.
                for (int minute = 1; minute <= 60; minute++)
                {
                    // Both branches call CreateMinuteTick, so a tick goes at every multiple of 5,
                    // twelve in all. CreateMinuteTick tells quarters from other hours by its own
                    // Minute % 15 test.
                    if (minute % 5 == 0 && !(minute % 15 == 0))
                        CreateMinuteTick(minute, canvasSettings, ref clockCanvas);
                    else if (minute % 15 == 0)
                        CreateMinuteTick(minute, canvasSettings, ref clockCanvas);
                }
                CreateCenterPoint(canvasSettings, ref clockCanvas);
            }
            // The name goes over the frame and ticks. It is added before hands or digits, which
            // therefore draw over it.
            CreateClockName(Name, IsNameDisplayed, canvasSettings, ref clockCanvas);
            if (IsWideClock)
            {
                CreateClockBackground(WideClockSetting.BackgroundImagePath, ref clockCanvas);
            }

            return clockCanvas;
        }

        private void CreateClockBackground(string BackGroundImagePath, ref Canvas canvas)
        {
            if (BackGroundImagePath != null)
            {
            }
        }

        private void CreateClockName(string Name, bool DisplayName, ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            // A hidden name adds nothing to the canvas.
            if (!DisplayName)
                return;

            TextBlock tb = new TextBlock();
            tb.Text = Name;
            tb.Foreground = CanvasSettings.ForegroundColor;
            tb.FontSize = (double)Application.Current.Resources["PhoneFontSizeNormal"];
            tb.FontFamily = (FontFamily)Application.Current.Resources["PhoneFontFamilyNormal"];
            // Digital tiles always place the name in the bottom-left corner, 12 pixels from the
            // left and 8 above the bottom edge.
            if (CanvasSettings.ADType == ClockADType.Digital)
            {
                Canvas.SetTop(tb, canvas.Height - tb.ActualHeight - 8);
                Canvas.SetLeft(tb, 12);
            }
            else
            {
                // Length of the vector (CenterX − width − 12, CenterY − height − 12), so larger
                // text gives a smaller value. A 40 × 20 text on a 173 tile gives √(34.5² + 54.5²)
                // ≈ 64.5.
                double textDistance = Math.Sqrt((CanvasSettings.CenterY - tb.ActualHeight - 12) * (CanvasSettings.CenterY - tb.ActualHeight - 12) + (CanvasSettings.CenterX - tb.ActualWidth - 12) * (CanvasSettings.CenterX - tb.ActualWidth - 12));
                double defaultMaximumConstraintSize;
                // The limit is the radius for round frames and radius × √2 for square ones. Radius
                // 76.5 gives 76.5 round and about 108.2 square.
                if (CanvasSettings.FrameType == ClockFrameType.Square)
                    defaultMaximumConstraintSize = CanvasSettings.clockRadius * Math.Sqrt(2.0);
                else defaultMaximumConstraintSize = CanvasSettings.clockRadius;
                // When the frame has the background's colour, as in AnalogRound2, the limit
                // shrinks by a factor of 1.15, for example 56.5 / 1.15 ≈ 49.1.
                if (CanvasSettings.FrameColor.Color == CanvasSettings.BackgroundColor.Color)
                    defaultMaximumConstraintSize = defaultMaximumConstraintSize / 1.15;
                // Above the limit, the name falls back to the bottom-left corner. Otherwise it is
                // centred horizontally 12 pixels below the clock center, as for the 64.5 example
                // under a 76.5 limit.
                if (textDistance > defaultMaximumConstraintSize)
                {
                    Canvas.SetTop(tb, canvas.Height - tb.ActualHeight - 8);
                    Canvas.SetLeft(tb, 12);

                }
                else
                {
                    Canvas.SetTop(tb, CanvasSettings.CenterY + 12);
                    Canvas.SetLeft(tb, CanvasSettings.CenterX - tb.ActualWidth / 2);
                }
            }

            canvas.Children.Add(tb);
        }

        private void CreateClockFrame(ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            double Radius = CanvasSettings.clockRadius;
            SolidColorBrush FrameColor = CanvasSettings.FrameColor;
            ClockFrameType FrameType = CanvasSettings.FrameType;
            Shape frameShape;
            if (FrameType == ClockFrameType.Round)
                frameShape = new Ellipse();
            else frameShape = new Rectangle();
            // The frame is a 2 × radius box, 153 × 153 for radius 76.5. It is centred in the
            // canvas at (173 − 153) / 2 = 10 from the top and left.
            frameShape.Height = Radius * 2;
            frameShape.Width = Radius * 2;
            frameShape.Stroke = FrameColor;
            frameShape.StrokeThickness = 4;
            // Only the 4-pixel outline shows; the transparent fill lets the canvas background
            // through.
            frameShape.Fill = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];

            canvas.Children.Add(frameShape);
            Canvas.SetTop(frameShape, (canvas.Height - frameShape.Height) / 2);
            Canvas.SetLeft(frameShape, (canvas.Width - frameShape.Width) / 2);
        }

        /// <summary>
        /// Draws one hour marker at Minute × 6 degrees clockwise from 12 o'clock. Quarter positions
        /// get the fifteen-minute style and larger sizes.
        /// </summary>
        private void CreateMinuteTick(int Minute, ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            bool Minute15 = Minute % 15 == 0;
            double CenterX = CanvasSettings.CenterX;
            double CenterY = CanvasSettings.CenterY;
            double ClockRadius = CanvasSettings.clockRadius;
            SolidColorBrush FontColor = CanvasSettings.ForegroundColor;
            ClockStrokeType StrokeType = Minute15 ? CanvasSettings.FifteenMinuteStrokeType : CanvasSettings.FiveMinuteStrokeType;
            FrameworkElement strokeShape = null;
            switch (StrokeType)
            {
                case ClockStrokeType.Circle:
                    Ellipse circle = new Ellipse();
                    if (Minute15)
                    {
                        circle.Height = 10;
                        circle.Width = 10;
                        circle.StrokeThickness = 2;
                    }
                    else
                    {
                        circle.Height = 6;
                        circle.Width = 6;
                        circle.StrokeThickness = 1;
                    }
                    circle.Stroke = FontColor;
                    circle.Fill = (SolidColorBrush)Application.Current.Resources["TransparentBrush"];
                    strokeShape = circle;
                    break;
                case ClockStrokeType.Dot:
                    Ellipse dot = new Ellipse();
                    dot.Height = 4;
                    dot.Width = 4;
                    dot.Stroke = FontColor;
                    dot.StrokeThickness = 0;
                    dot.Fill = FontColor;
                    strokeShape = dot;
                    break;
                case ClockStrokeType.Number:
                    TextBlock textNum = new TextBlock();
                    // Minute / 5 is the hour number: minute 15 shows "3" and minute 60 shows "12".
                    // Quarter numbers use size 17, the others 14.
                    textNum.Text = (Minute / 5).ToString();
                    if (Minute15)
                        textNum.FontSize = 17;
                    else textNum.FontSize = 14;
                    textNum.Foreground = FontColor;
                    textNum.FontFamily = new FontFamily("Segoe WP");
                    strokeShape = textNum;
                    break;
                case ClockStrokeType.Roman:
                    TextBlock romanNum = new TextBlock()
                    {
                        Text = RomanChar[Minute / 5 - 1],
                        FontSize = 12,
                        Foreground = FontColor,
                        FontFamily = new FontFamily("Times New Roman"),
                    };
                    strokeShape = romanNum;
                    break;
                case ClockStrokeType.Line:
                    Line line = new Line();
                    line.Stroke = FontColor;
                    // Thickness scales with the face: ⌊76.5 / 15⌋ = 5 pixels for a 76.5 radius.
                    line.StrokeThickness = Math.Floor(ClockRadius / 15);
                    strokeShape = line;
                    break;

            }

            // Lines are placed by their end points rather than by Canvas.SetTop and SetLeft, so
            // they take a separate branch.
            if (StrokeType == ClockStrokeType.Line)
            {
                Line stroke = (Line)strokeShape;
                canvas.Children.Add(stroke);
                // The tick runs from radius / 1.1 in to radius / 1.3, which is 69.5 to 58.8 for
                // radius 76.5. X adds the sine and Y subtracts the cosine because screen Y grows
                // downward.
                stroke.X1 = CenterX + (ClockRadius / 1.1) * Math.Sin(Minute * 6 * (Math.PI / 180));
                stroke.Y1 = CenterY - (ClockRadius / 1.1) * Math.Cos(Minute * 6 * (Math.PI / 180));
                stroke.X2 = CenterX + (ClockRadius / 1.3) * Math.Sin(Minute * 6 * (Math.PI / 180));
                stroke.Y2 = CenterY - (ClockRadius / 1.3) * Math.Cos(Minute * 6 * (Math.PI / 180));
            }
            else
            {
                canvas.Children.Add(strokeShape);
                // Other markers are centred on a point at radius / 1.2 by subtracting half their
                // actual size. For radius 76.5, minute 15 centres on (150.25, 86.5).
                Canvas.SetTop(strokeShape, CenterY - (ClockRadius / 1.2) * Math.Cos(Minute * 6 * (Math.PI / 180)) - strokeShape.ActualHeight / 2);
                Canvas.SetLeft(strokeShape, CenterX + (ClockRadius / 1.2) * Math.Sin(Minute * 6 * (Math.PI / 180)) - strokeShape.ActualWidth / 2);
            }
        }

        /// <summary>
        /// Draws a solid 11-pixel disc on the center. Hands are added later, so they paint over it.
        /// </summary>
        private void CreateCenterPoint(ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            double CenterX = CanvasSettings.CenterX;
            double CenterY = CanvasSettings.CenterY;
            SolidColorBrush PointColor = CanvasSettings.ForegroundColor;
            Ellipse centerPoint = new Ellipse();
            centerPoint.StrokeThickness = 0;
            centerPoint.Fill = PointColor;
            centerPoint.Height = 11;
            centerPoint.Width = 11;

            canvas.Children.Add(centerPoint);
            Canvas.SetTop(centerPoint, CenterY - centerPoint.Height / 2);
            Canvas.SetLeft(centerPoint, CenterX - centerPoint.Width / 2);
        }

        /// <summary>
        /// Placeholder for the New style: two lines of text anchored at the bottom-left with a
        /// 12-pixel left margin. Width is limited to the canvas width minus 12.
        /// </summary>
        private void CreateNewClockText(ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            TextBlock tb = new TextBlock();
            tb.Text = "Select\nstyle";
            tb.FontSize = CanvasSettings.DigitalClockFontSize;
            tb.FontFamily = CanvasSettings.DigitalClockFont;
            tb.Foreground = CanvasSettings.ForegroundColor;
            tb.MaxWidth = canvas.Width - 12;
            canvas.Children.Add(tb);
            Canvas.SetTop(tb, canvas.Height - tb.ActualHeight);
            Canvas.SetLeft(tb, 12);
        }

        /// <summary>
        /// Formats the time with the style's format string and centres the text on the canvas
        /// center by subtracting half its actual size.
        /// </summary>
        private void CreateClockDigits(DateTime Time, ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            TextBlock tb = new TextBlock();
            tb.Text = Time.ToString(CanvasSettings.DigitalClockFormat);
            tb.FontSize = CanvasSettings.DigitalClockFontSize;
            tb.FontFamily = CanvasSettings.DigitalClockFont;
            tb.Foreground = CanvasSettings.ForegroundColor;

            Canvas.SetTop(tb, CanvasSettings.CenterY - tb.ActualHeight / 2);
            Canvas.SetLeft(tb, CanvasSettings.CenterX - tb.ActualWidth / 2);
            canvas.Children.Add(tb);
        }

        /// <summary>
        /// Adds the hour hand and then the minute hand from the center. Only Hour and Minute are
        /// read, so seconds never move the hands.
        /// </summary>
        private void CreateClockHands(DateTime time, ClockCanvasSettings CanvasSettings, ref Canvas canvas)
        {
            double CenterX = CanvasSettings.CenterX;
            double CenterY = CanvasSettings.CenterY;

            int MinuteHandLength = CanvasSettings.MinuteHandLength;
            int HourHandLength = CanvasSettings.HourHandLength;

            SolidColorBrush HandColor = CanvasSettings.ForegroundColor;
            int HourHandThickness = 7;
            int MinuteHandThickness = 4;


            int hour = time.Hour;
            int minute = time.Minute;

            // Hour angle = (hour + minute / 60) × 30°, where 360 / 12 is exact integer division.
            // At 14:30 this gives 14.5 × 30 = 435°, which sine and cosine treat as 75°, between 2
            // and 3.
            double AngleH = (hour + (double)minute / 60) * (360 / 12) * (Math.PI / 180);
            // Minute angle = minute × 6°, so 30 minutes gives 180°, pointing straight down.
            double AngleM = minute * (360 / 60) * (Math.PI / 180);

            // The hour hand goes in first, so the minute hand paints over it where they cross.
            Line hourHand = CreateClockHandLine(new Point(CenterX, CenterY), HourHandThickness, HourHandLength, HandColor, AngleH);
            canvas.Children.Add(hourHand);

            Line minuteHand = CreateClockHandLine(new Point(CenterX, CenterY), MinuteHandThickness, MinuteHandLength, HandColor, AngleM);
            canvas.Children.Add(minuteHand);
        }

        /// <summary>
        /// Builds a hand as one straight line from a tail point behind the center to the tip. The
        /// tail is a third of the length, so a 35-pixel hour hand has a tail of about 11.7 pixels.
        /// </summary>
        private static Line CreateClockHandLine(Point CenterPoint, double Thickness, double Length, SolidColorBrush Color, double Radian)
        {
            Point handEnd = GetClockHandPointLine(CenterPoint, Length, Radian);
            // Adding π reverses the direction, which puts the tail on the far side of the center.
            Point handBowStart = GetClockHandPointLine(CenterPoint, Length / 3, Radian + Math.PI);
            Line Result = new Line();
            Result.X1 = handBowStart.X;
            Result.Y1 = handBowStart.Y;
            Result.X2 = handEnd.X;
            Result.Y2 = handEnd.Y;
            Result.Stroke = Color;
            Result.StrokeThickness = Thickness;
            return Result;
        }

        /// <summary>
        /// Converts a clock angle to a point: 0 radians points up and angles grow clockwise. Length
        /// 50 at π/2 from (86.5, 86.5) gives (136.5, 86.5).
        /// </summary>
        private static Point GetClockHandPointLine(Point CenterPoint, double Length, double Radian)
        {
            Point PointResult = new Point();
            PointResult.X = CenterPoint.X + Length * Math.Sin(Radian);
            PointResult.Y = CenterPoint.Y - Length * Math.Cos(Radian);
            return PointResult;
        }

        private Canvas CreateClockCanvas(int Height, int Width, SolidColorBrush Background)
        {
            Canvas ClockCanvas = new Canvas();
            ClockCanvas.Height = Height;
            ClockCanvas.Width = Width;
            ClockCanvas.Background = Background;
            return ClockCanvas;
        }

        /// <summary>
        /// Renders a freshly drawn ClockCanvas into a Width × 173 bitmap; each read draws the clock
        /// again. Render draws the canvas without it being in the visual tree, and Invalidate makes
        /// the rendered pixels show in the bitmap.
        /// </summary>
        public WriteableBitmap ClockImage
        {
            get
            {
                WriteableBitmap BitmapResult = new WriteableBitmap(Width, 173);
                BitmapResult.Render(ClockCanvas, null);
                BitmapResult.Invalidate();
                return BitmapResult;
            }
        }

        /// <summary>
        /// Bitmap form of QuickClockCanvas, built the same way as ClockImage.
        /// </summary>
        public WriteableBitmap QuickClockImage
        {
            get
            {
                WriteableBitmap BitmapResult = new WriteableBitmap(Width, 173);
                BitmapResult.Render(QuickClockCanvas, null);
                BitmapResult.Invalidate();
                return BitmapResult;
            }
        }
        #endregion CreateClockCanvas
        #endregion Public Clock Image
    }
}
