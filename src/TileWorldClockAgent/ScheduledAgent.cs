/*
 * Runs as a background scheduled agent that refreshes the live tiles of pinned world clocks at
 * most once per wall-clock minute, as tracked in a static field. OnInvoke loads the saved clocks,
 * then on the UI dispatcher matches each pinned tile to a clock by the Guid that follows the tile
 * URL prefix and redraws that tile. While doing so it records whether any matched clock's time
 * zone data needs refreshing. If no pinned tile matched a clock, the periodic agent is removed.
 * Both branches end with NotifyComplete, after the dispatcher work when an update runs.
 */
namespace TileWorldClockAgent
{
    using System;
    using System.Windows;
    using Microsoft.Phone.Scheduler;
    using Microsoft.Phone.Shell;
    using DalveVo.TileWorldClockHelper;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Diagnostics;
    using System.Windows.Threading;
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Set by the first constructed instance, so later instances in the same process do not
        /// subscribe the exception handler again.
        /// </summary>
        private static volatile bool _classInitialized;
        /// <summary>
        /// Starts at -1 so the first invocation always passes the minute check, because tick-based
        /// minute counts are never negative.
        /// </summary>
        private static long _LastUpdateMinute = -1L;

        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        public ScheduledAgent()
        {
            if (!_classInitialized)
            {
                _classInitialized = true;
                // Subscribe to the managed exception handler
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        /// Code to execute on Unhandled Exceptions
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only breaks into an attached debugger; e.Handled is left unchanged.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// 同步后台代理任务（协议程序）
        /// <remarks>由PeriodicTask和ResourceIntensiveTask调用（执行定期任务和资源密集任务）</remarks>
        /// </summary>
        /// <param name="task">
        /// 系统分派的任务。包含生成请求时的信息
        /// </param>
        protected override void OnInvoke(ScheduledTask task)
        {
            Helper.AccurateLaunchForTest(Helper.TileWorldClockAgentName);
            // A whole-minute count since year 1.
            var currentminute = DateTime.Now.Ticks / TimeSpan.TicksPerMinute;
            // For example, invocations at 10:00:30 and 10:00:50 get the same minute count, so the
            // second goes straight to NotifyComplete.
            if (currentminute > _LastUpdateMinute)
            {
                // Stored before the dispatcher work runs, so another invocation in the same minute
                // skips even while this update is still pending.
                _LastUpdateMinute = currentminute;
                var clocks = Helper.LoadSettings();
                // Tile rendering and ShellTile access run on the UI dispatcher; the delegate
                // calls NotifyComplete when it has finished.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    var hasactive = false;
                    var needupdatetimezone = false;
                    foreach(var tile in ShellTile.ActiveTiles)
                    {
                        GC.Collect();
                        var navigate_uri = tile.NavigationUri.ToString();
                        // Only URIs longer than TileUrlPrefix carry a clock id; everything after
                        // it is parsed as a Guid, and a malformed id throws.
                        if(navigate_uri.Length > Helper.TileUrlPrefix.Length)
                        {
                            var guid_str = navigate_uri.Substring(Helper.TileUrlPrefix.Length);
                            var guid = new Guid(guid_str);
                            var clock = clocks.FindClockByGuid(guid);
                            if(clock != null)
                            {
                                // Wide clocks use the overload without the ShellTile, while the
                                // others are redrawn through the tile currently being visited.
                                if (clock.IsWideClock)
                                {
                                    Helper.UpdateTile(clock, true);
                                }
                                else
                                {
                                    Helper.UpdateTile(tile, clock, true);
                                }
                                hasactive = true;
                                if (clock.TimeZone.NeedUpdate)
                                {
                                    needupdatetimezone = true;
                                }
                            }
                        }
                    }
                    Helper.LogMessage("Before Update");
                    // Time zone refresh waits until all tiles are drawn, and then updates every
                    // saved clock, not only the pinned ones.
                    if (needupdatetimezone)
                    {
                        GC.Collect();
                        foreach (var clock in clocks.Clocks)
                        {
                            clock.TimeZone.Update();
                        }
                    }
                    Helper.LogMessage("After Update");
                    // No pinned tile matched a saved clock, so the periodic agent unregisters
                    // itself.
                    if (!hasactive)
                    {
                        Helper.RemovePeriodicAgent(Helper.TileWorldClockAgentName);
                    }
                    NotifyComplete();
                });
            }
            else
            {
                // A repeat invocation in the same minute completes without doing any work.
                NotifyComplete();
            }
        }
    }
}
