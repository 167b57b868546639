/*
 * Manages pinned clock tiles, the background agent that refreshes them, and the stored clock list.
 * CreateTile and UpdateTile find a tile by the clock ID in its navigation URI. They write a fresh
 * PNG of the clock into isolated storage, then build standard or wide tile data that points at
 * that file. The static ImageID is shared state: SaveClockImage sets it and the URL builders read
 * it, so the image must be saved before tile data is built. Loads and saves take a named mutex so
 * they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.IO;
using DalveVo.SavePngNameSpace;
using System.Threading;
using System.Windows.Shapes;
using System.Windows.Controls;
using DalveVo;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Tasks;
using System.Windows.Threading;
using Microsoft.Phone.Info;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using DalveVo.TimeZoneHelper;
using HackedTileLibrary;




namespace DalveVo.TileWorldClockHelper
{
	public static class Helper
	{
		/// <summary>
		/// Tile navigation URIs are this prefix plus the clock GUID. Lookups and
		/// UpdatePeriodicAgent rely on that shape.
		/// </summary>
		public static string TileUrlPrefix = "/MainPage.xaml?ID=";
		/// <summary>
		/// {0} is the clock GUID and {1} one digit from ImageID, so each clock cycles through ten
		/// image names.
		/// </summary>
		public static string TileImageUrl = "/Shared/ShellContent/TileWorldClock{0}{1}.png";
		public static string TileImageUrlNoRoot = @"Shared\ShellContent\TileWorldClock{0}{1}.png";
		public static string TileImageFolder = @"Shared\ShellContent";
		/// <summary>
		/// Cleared after the first disabled-agent message, so that message shows at most once per
		/// process.
		/// </summary>
		public static bool DisplayAgentDisabledMessage = true;
		/// <summary>
		/// Shared by all clocks, so it holds only the number of the image saved last.
		/// </summary>
		public static int ImageID = 0;
		public static string TileWorldClockAgentName = "TileWorldClockAgent";
		public static string TileWorldClockSettingName = "TileWorldClockSettings";

		public static string GetTileClockUrl(ClockClass Clock)
		{
			return GetTileClockUrl(Clock.ID);
		}

		public static string GetTileClockUrl(Guid ID)
		{
			return TileUrlPrefix + ID.ToString();
		}
		public static string GetTileImageUrl(ClockClass Clock)
		{
			return string.Format(TileImageUrl, Clock.ID.ToString(), ImageID % 10);
		}

		public static string GetTileImageUrlNoRoot(ClockClass Clock)
		{
			return string.Format(TileImageUrlNoRoot, Clock.ID.ToString(), ImageID % 10);
		}

		public static ShellTile FindTileClockByID(Guid ID)
		{
			// Matches by substring: the first active tile whose URI contains the prefix and GUID
			// wins, and null means none is pinned.
			return ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(GetTileClockUrl(ID)));
		}

		public static HackedShellTile FindHackedTileClockByID(Guid ID)
		{
			return HackedShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(GetTileClockUrl(ID)));
		}

		/// <summary>
		/// A tile already pinned is only refreshed. Otherwise the image is written first, the agent
		/// is restarted, and a new tile is created with data pointing at that image. Wide clocks go
		/// through HackedShellTile, others through ShellTile.
		/// </summary>
		public static void CreateTile(ClockClass Clock)
		{
			if (Clock.IsWideClock)
			{
				var wideTile = FindHackedTileClockByID(Clock.ID);
				if (wideTile != null)
				{
					UpdateTile(wideTile, Clock);
				}
				else
				{
					SaveClockImage(Clock);
					StartPeriodicAgent();

					Uri Url = new Uri(GetTileClockUrl(Clock), UriKind.Relative);
					var Data = CreateWideTileData(Clock);

					HackedShellTile.CreateFreedomTile(Url.ToString(), Data);
				}
			}
			else
			{
				var narrowTile = FindTileClockByID(Clock.ID);

				if (narrowTile != null)
				{
					UpdateTile(narrowTile, Clock);
				}
				else
				{
					SaveClockImage(Clock);
					StartPeriodicAgent();

					Uri Url = new Uri(GetTileClockUrl(Clock), UriKind.Relative);
					var Data = CreateTileData(Clock);
					ShellTile.Create(Url, Data);
				}
			}
		}

		/// <summary>
		/// Does nothing when no tile for the clock is pinned. QuickFlag makes the redraw use
		/// QuickClockImage instead of ClockImage.
		/// </summary>
		public static void UpdateTile(ClockClass Clock, bool QuickFlag = false)
		{
			if (Clock.IsWideClock)
			{
				var wideTile = FindHackedTileClockByID(Clock.ID);
				if (wideTile != null)
				{
					UpdateTile(wideTile, Clock, QuickFlag); 
				}
			}
			else
			{
				var narrowTile = FindTileClockByID(Clock.ID);

				if (narrowTile != null)
				{
					UpdateTile(narrowTile, Clock, QuickFlag);
				}

			}
		}

		

		public static void UpdateTile(ShellTile Tile, ClockClass Clock, bool QuickFlag = false)
		{
			if (Tile == null)
				return;

			LogMessage("Before SaveClockImage for " + Clock.Name);
			SaveClockImage(Clock, QuickFlag);
			LogMessage("After SaveClockImage for " + Clock.Name);
			// CreateTileData reads the ImageID that SaveClockImage just set, so the tile points at
			// the newly written file.
			Tile.Update(CreateTileData(Clock));
			LogMessage("After Tile.Update for " + Clock.Name);
		}


		public static void UpdateTile(HackedShellTile Tile, ClockClass Clock, bool QuickFlag = false)
		{
			if (Tile == null)
				return;

			LogMessage("Before SaveClockImage for " + Clock.Name);
			SaveClockImage(Clock, QuickFlag);
			LogMessage("After SaveClockImage for " + Clock.Name);
			var Data = CreateWideTileData(Clock);
			var ProductID = new Guid(ManifestAppInfo.Info.ProductId);
			DllImportCaller.lib.GetLastError7();
			// The wide tile is updated under the fixed "_default" name, with the manifest product
			// ID parsed as a GUID.
			HackedShellTile.UpdateFreedomTile(ProductID, Tile, "_default", Data);
		}


		/// <summary>
		/// Lists this clock's images, using the "?" wildcard for the digit. It reads the digit from
		/// the first name and returns the next one modulo ten, then deletes every listed file. For
		/// example, an existing ...3.png gives 4, ...9.png gives 0, and no files gives 0.
		/// </summary>
		private static int GetNextImageID(ClockClass Clock, IsolatedStorageFile isf)
		{
			int ImageID = 0;

			var files = isf.GetFileNames(String.Format(TileImageUrlNoRoot, Clock.ID.ToString(), "?"));
			if (files.Count() >= 1)
			{
				// The fifth character from the end is the one just before ".png". GetNumericValue
				// gives -1 for a non-digit, and that -1 is returned unchanged.
				char LastChar = files[0][files[0].Count()-5];
				ImageID = (int)Char.GetNumericValue(LastChar);

				if (ImageID != -1)
					ImageID = (ImageID + 1) % 10;
			}

			foreach(var file in files)
			{
				// GetFileNames returns bare names, so the folder is joined back on before
				// deleting.
				string path = System.IO.Path.Combine(TileImageFolder, file);
				isf.DeleteFile(path);
			}
			

			return ImageID;
		}
		
		private static void SaveClockImage(ClockClass Clock, bool QuickFlag = false)
		{
			IsolatedStorageFile storefile = IsolatedStorageFile.GetUserStoreForApplication();

			
			ImageID = GetNextImageID(Clock, storefile);

			// The new name uses the ImageID set above, so it differs from the image just deleted.
			IsolatedStorageFileStream stream = storefile.CreateFile(GetTileImageUrl(Clock));

			LogMessage("Before Canvas.ToImage for " + Clock.Name);
			if (QuickFlag)
			{
				Clock.QuickClockImage.SavePng(stream);
			}
			else
			{
				Clock.ClockImage.SavePng(stream);
			}

			LogMessage("Before Encode for " + Clock.Name);
			// The stream is closed only after SavePng has written the whole image.
			stream.Close();
		}

		private static StandardTileData CreateTileData(ClockClass Clock)
		{
			StandardTileData result = new StandardTileData
			{
				BackgroundImage = new Uri("isostore:" + GetTileImageUrl(Clock)),
				Title = "",
				Count = 0,
			};

			// The back side is filled only when the background is enabled. It shows the time
			// zone's time at the moment of the update and stays that way until the next refresh.
			if (Clock.BackgroundEnabled == ClockBackgroundType.Enabled)
			{
				result.BackTitle = Clock.TimeZone.Now.ToShortTimeString();
				result.BackContent = Clock.TimeZone.Now.ToLongDateString();
			}

			return result;
		}

		private static HackedWideIconTile CreateWideTileData(ClockClass Clock)
		{
			string basePath = "file://\\Applications\\Data\\" + ManifestAppInfo.Info.ProductId.Replace("{", "").Replace("}", "") + "\\Data\\IsolatedStore\\"; 
			string relPath = GetTileImageUrlNoRoot(Clock);
			string imagePath = System.IO.Path.Combine(basePath, relPath);

			return new HackedWideIconTile(imagePath, "");
		}




		

		/// <summary>
		/// Each call removes any task with the agent name, adds a new one, and schedules a test
		/// launch at the next minute boundary. If agents are disabled, Add throws
		/// InvalidOperationException; a message that matches the disabled text is shown at most
		/// once.
		/// </summary>
		public static void StartPeriodicAgent()
		{

			PeriodicTask periodicTask = null;
			//If the task exists
			try
			{
				periodicTask = ScheduledActionService.Find(TileWorldClockAgentName) as PeriodicTask;
			}
			catch
			{
				//ignore it, is about to be overwritten
			}

			//On every run the task will be removed and recreated 
			if (periodicTask != null)
			{
				RemovePeriodicAgent(TileWorldClockAgentName);
			}

			//Create a PeriodicTask
			periodicTask = new PeriodicTask(TileWorldClockAgentName);

			//Provide a description
			periodicTask.Description = "This is a background agent to update world clocks on the Tile";

			//Add the PeriodicTask
			//This can throw an InvalidOperationException when background
			//agents are disabled for the application
			try
			{
				ScheduledActionService.Add(periodicTask);

				//Launch the agent at the start of the next minute
				AccurateLaunchForTest(TileWorldClockAgentName);
			}
			catch (InvalidOperationException e)
			{
				if (e.Message.Contains("BNS Error: The action is disabled") & DisplayAgentDisabledMessage)
				{
					MessageBox.Show("Background agents for this application have been disabled on the phone.");
					DisplayAgentDisabledMessage = false;
				}
			}
		}

		public static void AccurateLaunchForTest(String AgentName)
		{
			int NowSecond = DateTime.Now.Second;
			// The delay is the seconds left in the current minute: at second 45 it is 15 s, and at
			// second 0 it is a full 60 s.
			ScheduledActionService.LaunchForTest(AgentName, TimeSpan.FromSeconds(60 - NowSecond));
		}




		/// <summary>
		/// Starts the agent when any active tile's URI ends in a GUID that matches a stored clock,
		/// and removes it otherwise. Settings are reloaded for each candidate tile. A URI tail that
		/// isn't a GUID raises a message box, and the loop goes on.
		/// </summary>
		public static void UpdatePeriodicAgent()
		{
			bool NeedPeriodicAgent = false;

			foreach (var tile in ShellTile.ActiveTiles)
			{
				string sUri = tile.NavigationUri.ToString();
				// The rest of the URI after TileUrlPrefix is parsed as the Guid.
				if (sUri.Length > TileUrlPrefix.Length)
				{
					var sid = sUri.Substring(TileUrlPrefix.Length);
					try
					{
						Guid id = new Guid(sid);
						var ClockList = LoadSettings();
						var Clock = ClockList.FindClockByGuid(id);
						if (Clock != null)
						{
							NeedPeriodicAgent = true;
							break;
						}
					}
					catch (Exception e)
					{
						MessageBox.Show(e.Message);
					}
				}
			}

			if (NeedPeriodicAgent)
			{
				StartPeriodicAgent();
			}
			else
			{
				RemovePeriodicAgent();
			}
		}

		public static void RemovePeriodicAgent()
		{
			RemovePeriodicAgent(TileWorldClockAgentName);
		}

		public static void RemovePeriodicAgent(string name)
		{
			try
			{
				// Any exception from Remove is swallowed, so callers never see a failure here.
				ScheduledActionService.Remove(name);
			}
			catch (Exception)
			{
			}
		}

		public static void SaveSettings(ClockListClass ClockList)
		{
			SaveSettings(ClockList.ClockSettingList);
		}
		/// <summary>
		/// Replaces or adds the list under the single key and saves, all while holding the named
		/// mutex. The finally block releases and disposes the mutex even if saving throws.
		/// </summary>
		public static void SaveSettings(ClockSettingListClass ClockSettingList)
		{
			var mutex = new Mutex(false, TileWorldClockSettingName);
			mutex.WaitOne();
			try
			{
				var settings = IsolatedStorageSettings.ApplicationSettings;

				if (settings.Contains(TileWorldClockSettingName))
				{
					settings[TileWorldClockSettingName] = ClockSettingList;
				}
				else
				{
					settings.Add(TileWorldClockSettingName, ClockSettingList);
				}
				settings.Save();
			}
			finally
			{
				mutex.ReleaseMutex();
				mutex.Dispose();
			}
		}

		/// <summary>
		/// When no key is stored yet, four sample clocks are seeded and saved before returning, one
		/// of them DigitalWide. Later calls rebuild ClockClass objects from the stored list.
		/// </summary>
		public static ClockListClass LoadSettings()
		{
			ClockListClass ClockList = null;
			var mutex = new Mutex(false, TileWorldClockSettingName);
			mutex.WaitOne();
			try
			{
				var settings = IsolatedStorageSettings.ApplicationSettings;

				if (settings.Contains(TileWorldClockSettingName))
				{
					var ClockSettingList = (ClockSettingListClass)settings[TileWorldClockSettingName];
					ClockList = new ClockListClass(ClockSettingList);
				}
				else
				{
					ClockList = new ClockListClass();
					ClockClass NewClock1 = new ClockClass(ClockType.AnalogRound2, ClockBackgroundType.Enabled, true, "上海", "(UTC+08:00) Beijing, Chongqing, Hong Kong, Urumqi", null);
					var NewClock2 = new ClockClass(ClockType.Digital1, ClockBackgroundType.Enabled, true, "Seattle", "(UTC-08:00) Pacific Time (US & Canada)", null);
					var NewClock3 = new ClockClass(ClockType.AnalogRound4, ClockBackgroundType.Disabled, true, "London", "(UTC) Coordinated Universal Time", null);
					var NewClock4 = new ClockClass(ClockType.DigitalWide, ClockBackgroundType.Disabled, true, "Beijing", "(UTC+08:00) Beijing, Chongqing, Hong Kong, Urumqi", null);
					ClockList.Clocks.Add(NewClock1);
					ClockList.Clocks.Add(NewClock2);
					// Added in this order, so the wide Beijing clock sits third, before London.
					ClockList.Clocks.Add(NewClock4);
					ClockList.Clocks.Add(NewClock3);
					settings.Add(TileWorldClockSettingName, ClockList.ClockSettingList);
					settings.Save();
				}
			}
			finally
			{
				mutex.ReleaseMutex();
				mutex.Dispose();
			}

			return ClockList;
		}

		private static void MessageOut(Exception e)
		{
		}

		/// <summary>
		/// The body is empty, so every LogMessage call in this class does nothing.
		/// </summary>
		public static void LogMessage(string Message = "")
		{
		}
	}

    /// <summary>
    /// Holds the live ClockClass list and converts to and from ClockSettingListClass for storage.
    /// </summary>
    public class ClockListClass
    {
        public List<ClockClass> Clocks;

        public ClockListClass()
        {
            Clocks = new List<ClockClass>();
        }
        
		public ClockListClass(ClockSettingListClass SettingList)
		{
            Clocks = new List<ClockClass>();
            
            foreach (var Setting in SettingList.ClockSettings)
			{
                Clocks.Add(new ClockClass(Setting));
			}
        }

		/// <summary>
		/// Each get builds a new list from every clock's ClockSetting, so adding or removing items
		/// in it leaves Clocks unchanged.
		/// </summary>
		public ClockSettingListClass ClockSettingList
		{
			get
			{
				ClockSettingListClass ClockSettingList = new ClockSettingListClass();

				foreach (var Clock in Clocks)
				{
					ClockSettingList.ClockSettings.Add(Clock.ClockSetting);
				}

				return ClockSettingList;
			}
		}

		/// <summary>
		/// A linear search that returns the first clock with the ID, or null if none matches.
		/// </summary>
		public ClockClass FindClockByGuid(Guid ID)
		{
			foreach(var clock in Clocks)
			{
				if (clock.ID == ID)
					return clock;
			}
			return null;
		}
    }
}
