/*
 * Exposes an OES football scoreboard as a data input. A static table maps item codes such as
 * OES_FB_GT to TemplateDataItem descriptions. Lookups by code either return the team names held on
 * this instance or ask an OesColoradoScoreboard, built from the "Oes" config section, for the live
 * value. The static constructor checks the entry assembly's public key before the table is filled,
 * and a mismatch throws and leaves the type unusable. InitializeComPorts must run again after the
 * port settings change so the scoreboard is replaced. Team names are kept in a small binary cache
 * file through SaveDataToDisk and LoadDataFromDisk.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

using WeifenLuo.WinFormsUI.Docking;

using Welvanix.DisplayLink.Interfaces.DataInput;
using Welvanix.DisplayLink.Interfaces.Inputs;

using Welvanix.DisplayLink.Inputs.OesFootball.Properties;

namespace Welvanix.DisplayLink.Inputs.OesFootball
{
    [ModuleName("OES_Sports", IsLicensed = true)]
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey =
	    "002400000480000094000000060200000024000052534131000400000100010003A3416B5CFA322CA0965F80A95F37AEB929298" +
		"B134DFA5F13EA297FD18C571C62880830B55F56A02D317C48B12EC8FCA8605FB48C7E91CE50DB851AE3D1F851B31217386C5DBA" +
		"D56BD1C47E216B1C738FEF13E2388EC9A77E6902D19F1E20B21920A7EB94664AD6649FE4F86E99CEE5A67DB16C81E9DAFA8D512" +
		"2C4CA5939C2")]
	internal sealed class OesFootball: IDisposable, IDataInput
    {
		private const string ExePublicKey = "002400000480000094000000060200000024000052534131000400000100010003" +
			"A3416B5CFA322CA0965F80A95F37AEB929298B134DFA5F13EA297FD18C571C62880830B55F56A02D317C48B12EC8FCA8605" +
			"FB48C7E91CE50DB851AE3D1F851B31217386C5DBAD56BD1C47E216B1C738FEF13E2388EC9A77E6902D19F1E20B21920A7E" +
			"B94664AD6649FE4F86E99CEE5A67DB16C81E9DAFA8D5122C4CA5939C2";
		private bool _authenticated;

		public string HomeTeamName { get; set; }

		public string GuestTeamName { get; set; }

		/// <summary>
		/// Created by ShowWindow on its first call and reused on later calls.
		/// </summary>
		private DockContent _oesFootballWindow = null;
		private readonly CentralCore.DisplayLinkCore _dlc;

		const string CacheFileName = "OesFootball.cache";

		/// <summary>
		/// InitializeComPorts replaces this, disposing the previous instance first; every lookup
		/// except the team names goes through it.
		/// </summary>
		OesColoradoScoreboard _scoreboard;

		/// <summary>
		/// Builds the full item key; for example prefix "FB" and code "GT" give "OES_FB_GT".
		/// GetDataItem depends on the four-character "OES_" prefix when it strips it.
		/// </summary>
		private static string BuildItemCode(string prefix, string code)
		{
			return "OES_" + prefix + "_" + code;
		}

		/// <summary>
		/// Static, so all instances share one table. The static constructor fills it once, and
		/// ItemList hands it out as is, so a change made by any caller is seen by every instance.
		/// </summary>
		static readonly Dictionary<string, TemplateDataItem> Items = new Dictionary<string, TemplateDataItem>();

		/// <summary>
		/// Runs once before the type is first used. The entry assembly's public key is turned into
		/// uppercase hex without dashes and compared to ExePublicKey. On a mismatch the
		/// SecurityException surfaces as a TypeInitializationException on every later use of the
		/// type.
		/// </summary>
		static OesFootball()
		{
			// Security check - make sure the assembly that is trying to call us is *signed* by the same publisher
			// as us.
	        string calledAssemblyKey = BitConverter.ToString(Assembly.GetEntryAssembly().GetName().GetPublicKey()).Replace("-", "");
			if (calledAssemblyKey != ExePublicKey)
				throw new SecurityException();

			// Dictionary.Add throws on a duplicate key, so each code registered here must be
			// unique.
			Items.Add(BuildItemCode("FB", "GT"), new TemplateDataItem("Game Time", false, "OES Football", "99:99", false, 1, 4, 4,
				TemplateDataFormat.Timer));

			Items.Add(BuildItemCode("FB", "PC"), new TemplateDataItem("Play Clock", false, "OES Football", "99", false, 3, 6, 2,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "QU"), new TemplateDataItem("Quarter", false, "OES Football", "1", false, 3, 1, 1,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "DOWN"), new TemplateDataItem("Down", false, "OES Football", "1", false, 7, 6, 1,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "YTG"), new TemplateDataItem("Yards To Go", false, "OES Football", "10", false, 12, 1, 2,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "BALL"), new TemplateDataItem("Ball On", false, "OES Football", "50", false, 12, 4, 2,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "HS"), new TemplateDataItem("Home Score", false, "OES Football", "00", false, 13, 1, 2,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "GS"), new TemplateDataItem("Guest Score", false, "OES Football", "00", false, 13, 8, 2,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "HTOL"), new TemplateDataItem("Home Time Outs Left", false, "OES Football", "0", false, 7, 1, 1,
				TemplateDataFormat.Text));

			Items.Add(BuildItemCode("FB", "GTOL"), new TemplateDataItem("Guest Time Outs Left", false, "OES Football", "0", false, 7, 3, 1,
				TemplateDataFormat.Text));

			// The two possession items use Image format; GetDataItemBMP turns their scoreboard
			// value into a bitmap.
			Items.Add(BuildItemCode("FB", "HPOS"), new TemplateDataItem("Home Possession", false, "OES Football", "0", false, 7, 4, 1,
				TemplateDataFormat.Image));

			Items.Add(BuildItemCode("FB", "GPOS"), new TemplateDataItem("Guest Possession", false, "OES Football", "0", false, 7, 5, 1,
				TemplateDataFormat.Image));

			// Team names are not read from the scoreboard; GetDataItem answers them from
			// HomeTeamName and GuestTeamName.
			Items.Add(BuildItemCode("FB", "HTM"), new TemplateDataItem("Home Team", false, "OES Football", "Home Team",
				false, 1, 1, 1, TemplateDataFormat.Scroll));

			Items.Add(BuildItemCode("FB", "GTM"), new TemplateDataItem("Guest Team", false, "OES Football", "Guest Team",
				false, 1, 1, 1, TemplateDataFormat.Scroll));
		}

		/// <summary>
		/// Starts with empty team names. A scoreboard is created right away from the current
		/// config, even when the input is disabled, in which case it gets an empty port name.
		/// </summary>
		public OesFootball()
		{
			_dlc = CentralCore.DisplayLinkCore.GetDisplayLinkCore();
			_authenticated = true;

			HomeTeamName = string.Empty;
			GuestTeamName = string.Empty;

			InitializeComPorts();
		}

		/// <summary>
		/// Reads the enabled flag, port and parity from the "Oes" config section. Enum.Parse throws
		/// if the stored parity is not a Parity name, and this happens before the old scoreboard is
		/// touched. Called from the constructor and from OptionPanel_General.SaveSettings after it
		/// writes new values.
		/// </summary>
		internal void InitializeComPorts()
		{
			// Get the port from the config file
			string portName = string.Empty;
			if (_dlc.Config.GetValue("Oes", "Football Enabled", false))
			{
				portName = _dlc.Config.GetValue("Oes", "Football Port", "");
			}

			Parity parity = (Parity)Enum.Parse(typeof(Parity), _dlc.Config.GetValue("Oes", "Football Port Parity", "None"));

			// Initialize the Scoreboard
			if (_scoreboard != null)
			{
				_scoreboard.Dispose();
			}

			_scoreboard = new OesColoradoScoreboard(portName, parity);
		}

		/// <summary>
		/// Only the scoreboard is released, and only when isDisposing is true.
		/// </summary>
		private void Dispose(bool isDisposing)
		{
			if (isDisposing && _scoreboard != null)
			{
				_scoreboard.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	    /// <summary>
	    /// Returns the shared static table itself, not a copy.
	    /// </summary>
	    public Dictionary<string, TemplateDataItem> ItemList => Items;

	    /// <summary>
	    /// Strips the first four characters, so "OES_FB_HTM" becomes "FB_HTM" and returns
	    /// HomeTeamName. Any other code must be in Items, matched by its full text, before the
	    /// scoreboard is asked. A missing source or index defaults to 1, and an unknown code gives
	    /// an empty string. A non-empty code shorter than four characters makes Substring throw.
	    /// </summary>
	    public string GetDataItem(string code, int? source, int? index, int? repeatOffset, string options)
		{
			if (String.IsNullOrEmpty(code))
				return String.Empty;

			string itemCode = code.Substring(4);
			switch (itemCode)
			{
				case "FB_HTM":
					return HomeTeamName;

				case "FB_GTM":
					return GuestTeamName;
			}

			if (_scoreboard != null && Items.TryGetValue(code, out TemplateDataItem item))
			{
				return _scoreboard.GetDataItem(source == null ? 1 : source.Value, code, index == null ? 1 : index.Value, options, item);
			}

			return String.Empty;
		}

        /// <summary>
        /// Only the two possession items yield an image. With no source the football image is
        /// returned directly. Otherwise it is returned only when the scoreboard reports "1", and
        /// null means nothing to draw.
        /// </summary>
        public Bitmap GetDataItemBMP(string code, int? source, int? index, int? repeatOffset, string options)
        {
            Bitmap result = null;

            if (ItemList.TryGetValue(code, out var item))
			{
				if (code.Contains("FB_HPOS") || code.Contains("FB_GPOS"))
				{
					if (source == null)
						return Resources.Football;

					if (_scoreboard.GetDataItem(source == null ? 1 : source.Value, code, index == null ? 1 : index.Value, options, item) == "1")
					{
						result = Resources.Football;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// When AppendDefault is set, the index is appended to the default value. For example,
		/// default "00" with index 2 gives "002", and a null index gives just "00". Unknown codes
		/// give an empty string.
		/// </summary>
		public string GetDataItemDefault(string code, int? source, int? index, int? repeatOffset, string options)
		{
			if (ItemList.TryGetValue(code, out var item))
			{
				if (item.AppendDefault)
				{
					return string.Format(CultureInfo.InvariantCulture, "{0}{1}",item.DefaultValue,index);
				}
				return item.DefaultValue;
			}

			return string.Empty;
		}

        public TemplateDataFormat? GetDataFormat(string code)
        {
            if (ItemList.TryGetValue(code, out var item))
            {
                return item.Format;
            }

            return null;
        }

        public string GetItemDescription(string code)
		{
			if (ItemList.TryGetValue(code, out var item))
			{
				return item.Description;
			}

			return string.Empty;
		}

        /// <summary>
        /// winToShow is not consulted; the single window is created on first use and docked as a
        /// document on each call.
        /// </summary>
        public void ShowWindow(string winToShow, DockPanel dockPanel)
        {
            if (_oesFootballWindow == null)
            {
                _oesFootballWindow = new Form_OesFootball(this);
            }

            _oesFootballWindow.Show(dockPanel, DockState.Document);
        }

        public Bitmap GetModuleIcon(string module)
		{
			return Resources.OesFootball;
		}

		/// <summary>
		/// Each access builds a new list.
		/// </summary>
		public List<string> OptionPanelList => new List<string>(new string[] { "General" });

	    public List<string> WindowList => new List<string>(new string[] { "OES Football" });

	    public OptionPanel GetOptionPanel(string optionPanel)
        {
            return optionPanel == "General" ? new OptionPanel_General(this) : null;
        }

        /// <summary>
        /// hostAuth is not examined; the call sets the flag and returns an empty string.
        /// </summary>
        public string Authenticate(string hostAuth)
		{
			_authenticated = true;

			return String.Empty;
		}

		/// <summary>
		/// FileMode.Create truncates any earlier cache. BinaryWriter writes each name with a length
		/// prefix, home first and then guest, which is the order LoadDataFromDisk reads them back.
		/// A null name is written as an empty string.
		/// </summary>
		public void SaveDataToDisk()
		{
			// File locations
			if (!Directory.Exists(StaticData.StoredDataPath))
				Directory.CreateDirectory(StaticData.StoredDataPath);

			var cacheFilePath = Path.Combine(StaticData.StoredDataPath, CacheFileName);

			using (Stream s = new FileStream(cacheFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var b = new BinaryWriter(s))
			{
				b.Write(HomeTeamName ?? string.Empty);
				b.Write(GuestTeamName ?? string.Empty);
			}
		}

		/// <summary>
		/// With no cache file the current names stay unchanged. Each read has its own catch, so a
		/// file cut short after the home name keeps that name and blanks only the guest name.
		/// </summary>
		public void LoadDataFromDisk()
		{
			// File locations
			if (!Directory.Exists(StaticData.StoredDataPath))
				Directory.CreateDirectory(StaticData.StoredDataPath);

			var cacheFilePath = Path.Combine(StaticData.StoredDataPath, CacheFileName);

			if (File.Exists(cacheFilePath))
			{
				using (Stream s = File.OpenRead(cacheFilePath))
				using (var b = new BinaryReader(s))
				{
					try
					{
						HomeTeamName = b.ReadString();
					}
					catch (Exception)
					{
						HomeTeamName = string.Empty;
					}

					try
					{
						GuestTeamName = b.ReadString();
					}
					catch (Exception)
					{
						GuestTeamName = string.Empty;
					}
				}
			}
		}
	}
}
