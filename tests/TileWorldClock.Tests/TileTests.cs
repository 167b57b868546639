/*
 * Drives the app through the details page's app bar and checks pinned tiles, their saved face
 * images and the background agent's schedule, each test starting on the wiped store set up by
 * PhoneTest. Pin is the common entry: it launches the app, pins a clock and reopens its details.
 * Tile finds a clock's shell tile by its navigation URI, and Image builds the face file name that
 * the tests look for in the ShellContent folder. Agent runs go through Phone.RunAgent, and
 * scheduled launches are read from ScheduledActionService.TestLaunches.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using DalveVo.TileWorldClock;
using DalveVo.TileWorldClock.ViewModels;
using DalveVo.TileWorldClockHelper;
using DalveVo.TimeZoneHelper;
using HackedTileLibrary;
using WindowsPhone;
using Xunit;

namespace TileWorldClock.Tests
{
    /// <summary>
    /// Pinned tiles and the background agent, from the details page's app bar.
    /// </summary>
    public class TileTests : PhoneTest
    {
        /// <summary>
        /// Pins a clock, then shows its details again, where refresh is enabled.
        /// </summary>
        private static ClockViewModel Pin(int Index)
        {
            // Pin calls Start itself, so tests call it before any other navigation.
            Start();
            var Clock = App.ViewModel.Clocks[Index];
            Select("MainListBox", Clock);
            Click("pin");
            Phone.Back();
            Select("MainListBox", Clock);
            return Clock;
        }

        private static ShellTile Tile(ClockViewModel Clock)
        {
            // Single throws unless exactly one tile points at this clock's URI, so the lookup also
            // asserts that the tile is unique.
            return ShellTile.ActiveTiles.Single(T => T.NavigationUri.OriginalString == "/MainPage.xaml?ID=" + Clock.ID);
        }

        private static string Image(ClockViewModel Clock, int ImageId)
        {
            // The clock ID and the image id are joined with no separator, so image id 0 gives
            // "TileWorldClock" + ID + "0.png".
            return "TileWorldClock" + Clock.ID + ImageId + ".png";
        }

        private static bool AgentScheduled
        {
            // Find returns null when no action has that name.
            get { return ScheduledActionService.Find(Helper.TileWorldClockAgentName) != null; }
        }

        [Fact]
        public void PinSavesTheFaceMakesTheTileAndSchedulesTheAgent()
        {
            Assert.False(AgentScheduled);
            var Seattle = Pin(1);
            var Png = BigGustave.Png.Open(File.ReadAllBytes(StoreFile(Image(Seattle, 0))));
            Assert.Equal(173, Png.Width);
            Assert.Equal(173, Png.Height);
            var Data = (StandardTileData)Tile(Seattle).Data;
            Assert.Equal("isostore:/Shared/ShellContent/" + Image(Seattle, 0), Data.BackgroundImage.OriginalString);
            Assert.NotNull(Data.BackTitle);
            Assert.True(AgentScheduled);
            // The first agent launch must fall between now and 60 seconds from now.
            Assert.InRange((ScheduledActionService.TestLaunches[Helper.TileWorldClockAgentName] - DateTime.Now).TotalSeconds, 0, 60);

            // The three icon buttons are compared in order: a pinned clock has the first disabled
            // and the second enabled, and an unpinned clock (London, below) has the reverse.
            Assert.Equal(new[] { false, true, true }, Phone.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(B => B.IsEnabled));
            Phone.Back();
            var London = App.ViewModel.Clocks[3];
            Select("MainListBox", London);
            Assert.Equal(new[] { true, false, true }, Phone.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(B => B.IsEnabled));
            Click("pin");
            Assert.Null(((StandardTileData)Tile(London).Data).BackTitle);
        }

        [Fact]
        public void WideClocksArePinnedThroughHackedShellTile()
        {
            var Beijing = Pin(2);
            Assert.Equal(358, BigGustave.Png.Open(File.ReadAllBytes(StoreFile(Image(Beijing, 0)))).Width);
            // Exactly one entry in HackedShellTile's list must share the Beijing tile's URI.
            Assert.Single(HackedShellTile.ActiveTiles, T => T.NavigationUri == Tile(Beijing).NavigationUri);
            Assert.EndsWith(Image(Beijing, 0), ((HackedWideIconTile)Tile(Beijing).Data).ImagePath);
            Click("refresh");
            Assert.EndsWith(Image(Beijing, 1), ((HackedWideIconTile)Tile(Beijing).Data).ImagePath);
        }

        [Fact]
        public void RefreshWritesTheNextImageIdAndDeletesTheOldOne()
        {
            var Seattle = Pin(1);
            Click("refresh");
            Assert.False(File.Exists(StoreFile(Image(Seattle, 0))));
            Assert.True(File.Exists(StoreFile(Image(Seattle, 1))));
            Assert.EndsWith(Image(Seattle, 1), ((StandardTileData)Tile(Seattle).Data).BackgroundImage.OriginalString);
            // After the id-1 file is renamed to id 9, the next refresh leaves the folder holding
            // only the id-0 image, so the renamed file is removed as well.
            File.Move(StoreFile(Image(Seattle, 1)), StoreFile(Image(Seattle, 9)));
            Click("refresh");
            Assert.Equal(new[] { Image(Seattle, 0) }, Directory.GetFiles(Path.GetDirectoryName(StoreFile("x"))).Select(Path.GetFileName));
        }

        [Fact]
        public void DeleteRemovesTheClockItsTileAndTheAgent()
        {
            var Seattle = Pin(1);
            Click("delete");
            Assert.IsType<MainPage>(Phone.Page);
            Assert.DoesNotContain(Seattle, App.ViewModel.Clocks);
            Assert.Null(Helper.LoadSettings().FindClockByGuid(Seattle.ID));
            // The one tile left is the one that exists before any pin; the disabled-agent test
            // counts three tiles after two pins.
            Assert.Single(ShellTile.ActiveTiles);
            Assert.False(AgentScheduled);
        }

        [Fact]
        public void AgentRedrawsPinnedTilesOnceAMinuteUpdatesZonesAndRemovesItself()
        {
            // Waits until second 50 or earlier, so both agent runs below fall in the same minute
            // as the pin.
            while (DateTime.Now.Second > 50)
                Phone.Wait(TimeSpan.FromSeconds(1));
            var Seattle = Pin(1);
            var Zone = (WindowsZoneClass)Helper.LoadSettings().FindClockByGuid(Seattle.ID).TimeZone;
            // A stale offset gives the agent a zone to update, which the NeedUpdate check below
            // verifies.
            SetKeptOffset(Zone, TimeSpan.FromHours(1));
            // Clearing the launches lets the check below prove that the agent scheduled itself
            // again.
            ScheduledActionService.TestLaunches.Clear();

            Assert.True(Phone.RunAgent());
            Assert.EndsWith(Image(Seattle, 1), ((StandardTileData)Tile(Seattle).Data).BackgroundImage.OriginalString);
            Assert.False(Helper.LoadSettings().FindClockByGuid(Seattle.ID).TimeZone.NeedUpdate);
            Assert.True(ScheduledActionService.TestLaunches.ContainsKey(Helper.TileWorldClockAgentName));
            // A second run in the same minute must keep image id 1, so the tile is not redrawn.
            Phone.RunAgent();
            Assert.EndsWith(Image(Seattle, 1), ((StandardTileData)Tile(Seattle).Data).BackgroundImage.OriginalString);

            // With an empty clock list saved and the app built on a reopened store, the agent runs
            // with no clocks and must unschedule itself.
            Helper.SaveSettings(new ClockSettingListClass());
            Phone.Close();
            Phone.Open(Store);
            new App();
            Assert.True(Phone.RunAgent());
            Assert.False(AgentScheduled);
        }

        [Fact]
        public void DisabledAgentsAreReportedOnceAndTilesStillMade()
        {
            var Output = new StringWriter();
            // Console output is captured so that the disabled-agent message can be counted.
            Console.SetOut(Output);
            Phone.BackgroundAgentsEnabled = false;
            var Seattle = Pin(1);
            Phone.Back();
            Select("MainListBox", App.ViewModel.Clocks[3]);
            Click("pin");
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            // The tile that exists before any pin plus the two pinned clocks give three tiles.
            Assert.Equal(3, ShellTile.ActiveTiles.Count());
            Assert.False(AgentScheduled);
            // Two pins are attempted, but the message must appear on only one line.
            Assert.Single(Output.ToString().Split('\n'), L => L.Contains("Background agents for this application have been disabled on the phone."));
        }
    }
}
