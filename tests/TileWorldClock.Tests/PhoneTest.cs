using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using DalveVo.TileWorldClock;
using DalveVo.TimeZoneHelper;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TileWorldClock.Tests
{
    /// <summary>
    /// Each test starts on a wiped phone whose store is a temporary folder.
    /// </summary>
    public abstract class PhoneTest
    {
        protected static readonly string Store = Path.Combine(Path.GetTempPath(), "TileWorldClock.Tests");

        protected PhoneTest()
        {
            Phone.Clear(Store);
        }

        protected static void Start()
        {
            Phone.Start(typeof(App));
        }

        /// <summary>
        /// Closes the app and starts it again in a new process on the same store.
        /// </summary>
        protected static void Restart()
        {
            Phone.Close();
            Phone.Open(Store);
            Start();
        }

        protected static T Find<T>(string Name)
        {
            return (T)Phone.Page.FindName(Name);
        }

        protected static void Click(string Text)
        {
            var Bar = Phone.Page.ApplicationBar;
            Phone.Click(Bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Bar.MenuItems.Cast<ApplicationBarMenuItem>()).Single(I => I.Text == Text));
        }

        /// <summary>
        /// The user picks an item in a list or picker on the page shown.
        /// </summary>
        protected static void Select(string List, object Item)
        {
            Find<System.Windows.Controls.Primitives.Selector>(List).SelectedItem = Item;
            Phone.Pump();
        }

        protected static string ShownText(string Panel)
        {
            return ((TextBlock)Find<StackPanel>(Panel).Children[1]).Text;
        }

        /// <summary>
        /// Makes the zone's kept offset stale, as after a change of daylight saving time.
        /// </summary>
        protected static void SetKeptOffset(WindowsZoneClass Zone, TimeSpan Offset)
        {
            typeof(WindowsZoneClass).GetField("Offset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Zone, Offset);
        }

        protected static string StoreFile(string Name)
        {
            return Path.Combine(Store, "IsolatedStore", "Shared", "ShellContent", Name);
        }
    }
}
