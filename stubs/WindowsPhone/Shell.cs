// Stand-in for the Windows Phone runtime's Start screen tiles and background-agent scheduler,
// kept in memory by the host (WindowsPhone.Phone), which also saves the tiles between starts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Microsoft.Phone.Shell
{
    [DataContract]
    [KnownType(typeof(StandardTileData))]
    [KnownType(typeof(HackedTileLibrary.HackedWideIconTile))]
    public abstract class ShellTileData
    {
        [DataMember]
        public string Title { get; set; }
    }

    [DataContract]
    public class StandardTileData : ShellTileData
    {
        [DataMember]
        public Uri BackgroundImage { get; set; }
        [DataMember]
        public int? Count { get; set; }
        [DataMember]
        public string BackTitle { get; set; }
        [DataMember]
        public string BackContent { get; set; }
    }

    /// <summary>
    /// The first tile is always the app's own, with NavigationUri "/".
    /// </summary>
    [DataContract]
    public class ShellTile
    {
        internal static List<ShellTile> Tiles = new List<ShellTile>();

        [DataMember]
        public Uri NavigationUri { get; private set; }
        [DataMember]
        public ShellTileData Data { get; private set; }

        internal ShellTile(Uri NavigationUri, ShellTileData Data)
        {
            this.NavigationUri = NavigationUri;
            this.Data = Data;
        }

        public static IEnumerable<ShellTile> ActiveTiles { get { return Tiles; } }

        /// <summary>
        /// Adds the tile to the in-memory list and returns at once. On Windows Phone, creating a
        /// secondary tile also sends the app to the background and shows the Start screen; this
        /// stub does not.
        /// </summary>
        public static void Create(Uri NavigationUri, ShellTileData InitialData)
        {
            if (Tiles.Any(T => T.NavigationUri.OriginalString == NavigationUri.OriginalString))
                throw new InvalidOperationException("Tiles can only be created once for each navigation URI.");
            Tiles.Add(new ShellTile(NavigationUri, InitialData));
        }

        public void Update(ShellTileData Data)
        {
            // Replaces the whole data object, so any property left null in Data reads back as null
            // here. On Windows Phone, an update keeps the current value of every tile property
            // that Data leaves unset.
            this.Data = Data;
        }

        public void Delete()
        {
            Tiles.Remove(this);
        }
    }
}

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string Name) { this.Name = Name; }
        public string Name { get; private set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string Name) : base(Name) { }
        public string Description { get; set; }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string Name) : base(Name) { }
    }

    public static class ScheduledActionService
    {
        internal static List<ScheduledAction> Actions = new List<ScheduledAction>();
        internal static Dictionary<string, DateTime> TestLaunches = new Dictionary<string, DateTime>();
        /// <summary>
        /// The phone's background-agent switch for this app.
        /// </summary>
        internal static bool AgentsEnabled = true;

        public static ScheduledAction Find(string Name)
        {
            return Actions.FirstOrDefault(A => A.Name == Name);
        }

        public static void Add(ScheduledAction Action)
        {
            if (!AgentsEnabled)
                throw new InvalidOperationException("BNS Error: The action is disabled\r\n");
            if (Find(Action.Name) != null)
                throw new InvalidOperationException("BNS Error: The action already exists\r\n");
            Actions.Add(Action);
        }

        public static void Remove(string Name)
        {
            var Action = Find(Name);
            if (Action == null)
                throw new InvalidOperationException("BNS Error: The action does not exist\r\n");
            Actions.Remove(Action);
            TestLaunches.Remove(Name);
        }

        public static void LaunchForTest(string Name, TimeSpan Delay)
        {
            if (Find(Name) == null)
                throw new InvalidOperationException("BNS Error: The action does not exist\r\n");
            TestLaunches[Name] = DateTime.Now + Delay;
        }
    }

    public abstract class ScheduledTaskAgent
    {
        protected abstract void OnInvoke(ScheduledTask Task);

        internal bool Completed;

        /// <summary>
        /// Ends the agent's run: the host drops what the agent queued and has not yet run.
        /// </summary>
        protected void NotifyComplete()
        {
            Completed = true;
        }

        internal void Invoke(ScheduledTask Task)
        {
            OnInvoke(Task);
        }
    }
}

namespace HackedTileLibrary
{
    using Microsoft.Phone.Shell;

    // Stand-in for the HackedTileLibrary wide-tile library: a wide tile is an ordinary Start
    // screen tile whose data is a HackedWideIconTile.
    [DataContract]
    public class HackedWideIconTile : ShellTileData
    {
        public HackedWideIconTile(string ImagePath, string Title)
        {
            this.ImagePath = ImagePath;
            this.Title = Title;
        }

        [DataMember]
        public string ImagePath { get; private set; }
    }

    public class HackedShellTile
    {
        private readonly ShellTile Tile;

        private HackedShellTile(ShellTile Tile) { this.Tile = Tile; }

        public Uri NavigationUri { get { return Tile.NavigationUri; } }

        public static IEnumerable<HackedShellTile> ActiveTiles { get { return ShellTile.ActiveTiles.Select(T => new HackedShellTile(T)).ToList(); } }

        public static void CreateFreedomTile(string NavigationUri, HackedWideIconTile Data)
        {
            ShellTile.Create(new Uri(NavigationUri, UriKind.Relative), Data);
        }

        public static void UpdateFreedomTile(Guid ProductId, HackedShellTile Tile, string TaskName, HackedWideIconTile Data)
        {
            Tile.Tile.Update(Data);
        }
    }
}

namespace DllImportCaller
{
    // Stand-in for the DllImportCaller native-call library: there is no native phone API to call
    // here, so the call reports no error.
    public static class lib
    {
        public static int GetLastError7()
        {
            return 0;
        }
    }
}
