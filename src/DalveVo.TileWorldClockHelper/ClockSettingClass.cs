/*
 * Holds the saved settings of each clock. WideClockSettingClass carries font, size, time format,
 * frame width and background image path as a data contract. ClockSettingClass pairs clock type,
 * name, background mode, display flag, time zone and ID with an optional wide setting.
 * ClockSettingListClass wraps a list of them, and Helper stores that list under one isolated
 * storage settings key and rebuilds clocks from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using DalveVo.TimeZoneHelper;

namespace DalveVo.TileWorldClockHelper
{
	[DataContract(Name = "WideClockSettingClass")]
	public class WideClockSettingClass
	{
		[DataMember(Name="FontFamilyName")]
		public string FontFamilyName;
		
		[DataMember(Name = "FontSize")]
		public double FontSize;

		[DataMember(Name = "DateTimeFormat")]
		public string DateTimeFormat;

		[DataMember(Name = "FrameWidth")]
		public int FrameWidth;

		[DataMember(Name = "BackgroundImagePath")]
		public string BackgroundImagePath;

		/// <summary>
		/// Each get builds a new FontFamily from the stored name. Setting null clears the name;
		/// otherwise the family's Source string is kept, so only the name is persisted.
		/// </summary>
		public FontFamily FontFamily
		{
			get
			{
				return new FontFamily(FontFamilyName);
			}
			set
			{
				FontFamilyName = value != null ? value.Source : null;
			}
		}

		/// <summary>
		/// Needs Application.Current to hold a PhoneFontFamilyNormal resource. Defaults to size
		/// 108, a 24-hour "HH:mm" format and no frame, and leaves BackgroundImagePath null.
		/// </summary>
		public WideClockSettingClass()
		{
			FontFamily DefaultFontFamily = (FontFamily)Application.Current.Resources["PhoneFontFamilyNormal"];
			FontFamilyName = DefaultFontFamily.Source;
			FontSize = 108;
			DateTimeFormat = "HH:mm";
			FrameWidth = 0;
		}

		public WideClockSettingClass(FontFamily FontFamily, double FontSize, string DateTimeFormat, int FrameWidth)
		{
			this.FontFamily = FontFamily;
			this.FontSize = FontSize;
			this.DateTimeFormat = DateTimeFormat;
			this.FrameWidth = FrameWidth;
		}

		/// <summary>
		/// Takes the name as given, without building a FontFamily.
		/// </summary>
		public WideClockSettingClass(string FontFamilyName, double FontSize, string DateTimeFormat, int FrameWidth)
		{
			this.FontFamilyName = FontFamilyName;
			this.FontSize = FontSize;
			this.DateTimeFormat = DateTimeFormat;
			this.FrameWidth = FrameWidth;
		}

	}

	public class ClockSettingClass
	{
		public ClockType Type { get; set; }

		public string Name { get; set; }

		public ClockBackgroundType BackgroundEnabled { get; set; }

		public bool DisplayName { get; set; }

		public WindowsZoneClass TimeZone { get; set; }

		public Guid ID { get; set; }

		public WideClockSettingClass WideClockSetting { get; set; }

		public ClockSettingClass()
		{

		}
		
		public ClockSettingClass(ClockType Type, ClockBackgroundType BackgroundEnabled, bool DisplayName, string Name, WindowsZoneClass TimeZone, Guid ID, WideClockSettingClass WideClockSetting = null)
		{
			this.Type = Type;
			this.BackgroundEnabled = BackgroundEnabled;
			this.DisplayName = DisplayName;
			this.Name = Name;
			this.TimeZone = TimeZone;
			// This ID is what ties the setting to a pinned tile: Helper puts it after its URL
			// prefix in the tile's navigation URI.
			this.ID = ID;
			this.WideClockSetting = WideClockSetting;
		}
	}

	public class ClockSettingListClass
	{
		public List<ClockSettingClass> ClockSettings;

		public ClockSettingListClass()
		{
			// Starts empty, so a new list can be filled and stored directly.
			ClockSettings = new List<ClockSettingClass>();
		}
	}


}
