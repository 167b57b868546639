/*
 * Checks the clock helper library without any pages: how ClockClass draws analog and digital faces
 * for one fixed time, the bitmap sizes of each style, the visibility converter, the time zone
 * database and its kept offsets, PNG output from a WriteableBitmap, and the settings store. The
 * constructor creates an Application before each test for its theme resources. The settings test
 * builds a second Application after Phone.Open(Store), so its second load has to come from what
 * the first load saved. Faces are inspected through their Canvas children in order: lines,
 * ellipses, rectangles and text blocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using BigGustave;
using DalveVo.SavePngNameSpace;
using DalveVo.TileWorldClockHelper;
using DalveVo.TimeZoneHelper;
using WindowsPhone;
using Xunit;

namespace TileWorldClock.Tests
{
    /// <summary>
    /// The helper's rules, with a bare Application for the theme resources.
    /// </summary>
    public class HelperTests : PhoneTest
    {
        private const string Utc = "(UTC) Coordinated Universal Time";
        /// <summary>
        /// Every face below is drawn for this time, and the digital tests expect it shown as 15:30
        /// on the UTC zone.
        /// </summary>
        private static readonly DateTime HalfPastThree = new DateTime(2026, 3, 1, 15, 30, 0);

        public HelperTests()
        {
            new Application();
        }

        /// <summary>
        /// Builds a clock with the background on and the UTC zone and returns its face canvas for
        /// 15:30. DisplayName adds a text block with Name.
        /// </summary>
        private static Canvas Face(ClockType Type, bool DisplayName = false, string Name = "London")
        {
            return new ClockClass(Type, ClockBackgroundType.Enabled, DisplayName, Name, Utc).GetClockCanvasByTime(HalfPastThree);
        }

        /// <summary>
        /// Joins the texts of all text blocks in child order with "|", so one string checks both
        /// the labels and their order.
        /// </summary>
        private static string Text(Canvas Face)
        {
            return string.Join("|", Face.Children.OfType<TextBlock>().Select(T => T.Text));
        }

        [Fact]
        public void AnalogHandsPointAtTheHourAndMinute()
        {
            var Round = Face(ClockType.AnalogRound1);
            // Relies on the hands being the last two Line children, hour hand first, after any
            // tick marks.
            var Hands = Round.Children.OfType<Line>().Skip(Round.Children.OfType<Line>().Count() - 2).ToList();
            // 15:30: the hour hand (35 long) at 105 degrees, the minute hand (50 long) straight down.
            Assert.Equal(86.5 + 35 * Math.Sin(105 * Math.PI / 180), Hands[0].X2, 6);
            Assert.Equal(86.5 - 35 * Math.Cos(105 * Math.PI / 180), Hands[0].Y2, 6);
            // 30 minutes is 180 degrees, so the tip sits at the centre's x and 50 below it: 86.5 +
            // 50 = 136.5.
            Assert.Equal(86.5, Hands[1].X2, 6);
            Assert.Equal(136.5, Hands[1].Y2, 6);
            Assert.Equal(86.5, Hands[1].X1, 6);
            // The minute hand starts 50 / 3 ≈ 16.67 above the centre, so a short tail runs past
            // it.
            Assert.Equal(86.5 - 50.0 / 3, Hands[1].Y1, 6);
            // Exactly one ellipse is 153 wide, 20 narrower than the face.
            Assert.Single(Round.Children.OfType<Ellipse>(), E => E.Width == 153);
            // AnalogRound1 labels only the quarters, while AnalogRound5 writes all twelve hours in
            // Roman numerals.
            Assert.Equal("3|6|9|12", Text(Round));
            Assert.Equal("I|II|III|IV|V|VI|VII|VIII|IX|X|XI|XII", Text(Face(ClockType.AnalogRound5)));
            Assert.Single(Face(ClockType.AnalogSquare1).Children.OfType<Rectangle>());
        }

        [Fact]
        public void DigitalFacesShowTheTimeInTheirFormat()
        {
            // The 12-hour style follows the current culture, so en-US is set to fix the "PM"
            // designator.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("15:30", Text(Face(ClockType.Digital1)));
            Assert.Equal("3:30 PM", Text(Face(ClockType.Digital2)));
            Assert.Equal("15:30", Text(Face(ClockType.DigitalWide)));
            // A NewClock face shows "Select\nstyle" in place of a time. When the name is shown,
            // its text block comes before the time.
            Assert.Equal("London|Select\nstyle", Text(Face(ClockType.NewClock, true)));
            Assert.Equal("London|15:30", Text(Face(ClockType.Digital1, true)));
        }

        [Fact]
        public void NameGoesBottomLeftUnlessItFitsInsideTheFace()
        {
            // On the round face the name sits outside at the bottom left, at (12, 165).
            var Round = Face(ClockType.AnalogRound1, true).Children.OfType<TextBlock>().Single(T => T.Text == "London");
            Assert.Equal(12, Canvas.GetLeft(Round));
            Assert.Equal(165, Canvas.GetTop(Round));
            var Square = Face(ClockType.AnalogSquare1, true).Children.OfType<TextBlock>().Single(T => T.Text == "London");
            // On the square face the name fits inside: at the centre's x, 86.5, and 12 below the
            // centre, 86.5 + 12 = 98.5.
            Assert.Equal(86.5, Canvas.GetLeft(Square));
            Assert.Equal(98.5, Canvas.GetTop(Square));
        }

        [Fact]
        public void ImagesAreAsWideAsTheStyleAndPaintTheBackground()
        {
            foreach (ClockType Type in Enum.GetValues(typeof(ClockType)))
            {
                var Clock = new ClockClass(Type, ClockBackgroundType.Enabled, false, "x", Utc);
                // Only DigitalWide is 358 wide; every style's quick image is 173 high.
                Assert.Equal(Type == ClockType.DigitalWide ? 358 : 173, Clock.ClockImage.PixelWidth);
                Assert.Equal(173, Clock.QuickClockImage.PixelHeight);
            }
            var White = new ClockClass(ClockType.AnalogRound3, ClockBackgroundType.Enabled, false, "x", Utc).ClockImage;
            // The Pixels array holds ARGB as int, and -1 is 0xFFFFFFFF, opaque white, so every
            // pixel of this style is painted white.
            Assert.All(White.Pixels, P => Assert.Equal(-1, P));
            // A zone name that the database lacks throws in the constructor.
            Assert.Throws<InvalidOperationException>(() => new ClockClass(ClockType.Digital1, ClockBackgroundType.Enabled, false, "x", "(UTC+08:00) Nowhere"));
        }

        [Fact]
        public void BoolToVisibilityConverterInvertsWithTrue()
        {
            var Converter = new BoolToVisibilityConverter();
            Assert.Equal(Visibility.Visible, Converter.Convert(true, typeof(Visibility), null, null));
            Assert.Equal(Visibility.Collapsed, Converter.Convert(false, typeof(Visibility), null, null));
            // A parameter of "true" inverts the result, in either letter case.
            Assert.Equal(Visibility.Collapsed, Converter.Convert(true, typeof(Visibility), "true", null));
            Assert.Equal(Visibility.Visible, Converter.Convert(false, typeof(Visibility), "True", null));
            // A null value counts as false.
            Assert.Equal(Visibility.Collapsed, Converter.Convert(null, typeof(Visibility), null, null));
        }

        [Fact]
        public void ZonesKnowTheirTimeAndWhenTheirKeptOffsetIsStale()
        {
            // Friendly names are unique, so the Single lookups by name below and in the page tests
            // cannot match twice.
            Assert.Equal(tzDatabase.WindowsZones.Count, tzDatabase.WindowsZones.Select(Z => Z.FriendlyName).Distinct().Count());
            Assert.All(tzDatabase.WindowsZones, Z => Assert.False(Z.NeedUpdate));
            var Tokyo = tzDatabase.WindowsZones.Single(Z => Z.FriendlyName == "(UTC+09:00) Osaka, Sapporo, Tokyo");
            // Tokyo's Now must be within a second of UTC + 9.
            Assert.InRange((Tokyo.Now - DateTime.UtcNow.AddHours(9)).TotalSeconds, -1, 1);
            Assert.InRange((Tokyo.QuickNow - Tokyo.Now).TotalSeconds, -1, 1);
            // Two zones with the same friendly name compare equal, and different names do not.
            Assert.Equal(new TimeZoneClass(Tokyo.FriendlyName), Tokyo);
            Assert.NotEqual(new TimeZoneClass(Utc), Tokyo);

            // After a stale kept offset of 8 hours, QuickNow follows the kept offset, while
            // NeedUpdate reports the mismatch.
            SetKeptOffset(Tokyo, TimeSpan.FromHours(8));
            Assert.True(Tokyo.NeedUpdate);
            Assert.InRange((Tokyo.QuickNow - DateTime.UtcNow.AddHours(8)).TotalSeconds, -1, 1);
            Tokyo.Update();
            Assert.False(Tokyo.NeedUpdate);
            // Update brings the kept offset back to the zone's real one, so QuickNow matches Now
            // again.
            Assert.InRange((Tokyo.QuickNow - Tokyo.Now).TotalSeconds, -1, 1);
        }

        [Fact]
        public void SavePngWritesTheBitmapsSizeAndColours()
        {
            var Bitmap = new WriteableBitmap(3, 2);
            // As ARGB, this is alpha FF and blue FF, so the PNG pixel at (0, 0) must be opaque
            // blue.
            Bitmap.Pixels[0] = unchecked((int)0xFF0000FF);
            // Index 5 of a 3 × 2 bitmap is x = 2, y = 1. As ARGB this is alpha 0x80 = 128 and red
            // 0x80 = 128, and the expected red of 255 shows the writer undoing premultiplied
            // alpha: 128 × 255 / 128 = 255.
            Bitmap.Pixels[5] = unchecked((int)0x80800000);
            var Stream = new MemoryStream();
            Bitmap.SavePng(Stream);
            Stream.Position = 0;
            var Png = BigGustave.Png.Open(Stream);
            Assert.Equal(3, Png.Width);
            Assert.Equal(2, Png.Height);
            Assert.Equal(new Pixel(0, 0, 255, 255, false), Png.GetPixel(0, 0));
            Assert.Equal(new Pixel(255, 0, 0, 128, false), Png.GetPixel(2, 1));
            // A pixel never set stays 0 and must come out fully transparent.
            Assert.Equal(0, Png.GetPixel(1, 0).A);
        }

        [Fact]
        public void FirstLoadStoresFourDefaultClocksThatANewProcessReadsBack()
        {
            // A first load on an empty store creates these four clocks and saves them under the
            // setting name.
            var First = Helper.LoadSettings();
            Assert.Equal(new[] { "上海", "Seattle", "Beijing", "London" }, First.Clocks.Select(C => C.Name));
            Assert.Equal(new[] { ClockType.AnalogRound2, ClockType.Digital1, ClockType.DigitalWide, ClockType.AnalogRound4 }, First.Clocks.Select(C => C.Type));
            Assert.True(IsolatedStorageSettings.ApplicationSettings.Contains(Helper.TileWorldClockSettingName));
            First.Clocks[0].Name = "Shanghai";
            Helper.SaveSettings(First);

            // Reopening the same store with a new Application makes the next load read the saved
            // clocks, so the rename to "Shanghai" can only come from storage.
            Phone.Open(Store);
            new Application();
            var Again = Helper.LoadSettings();
            Assert.Equal(new[] { "Shanghai", "Seattle", "Beijing", "London" }, Again.Clocks.Select(C => C.Name));
            // IDs, zones and background settings survive the round trip unchanged.
            Assert.Equal(First.Clocks.Select(C => C.ID), Again.Clocks.Select(C => C.ID));
            Assert.Equal(First.Clocks.Select(C => C.TimeZone), Again.Clocks.Select(C => C.TimeZone));
            Assert.Equal(First.Clocks.Select(C => C.BackgroundEnabled), Again.Clocks.Select(C => C.BackgroundEnabled));
            // The Beijing clock's zone is read back with a kept offset that is still current.
            Assert.False(Again.Clocks[2].TimeZone.NeedUpdate);
        }
    }
}
