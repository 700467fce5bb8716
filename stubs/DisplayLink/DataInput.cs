// Stand-in for the DisplayLink host's data input interfaces, which are not here: only the members
// that the plug-in implements or calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using Welvanix.DisplayLink.Interfaces.Inputs;

namespace Welvanix.DisplayLink.Interfaces.DataInput
{
	/// <summary>
	/// The module surface that the host calls on each data input plug-in.
	/// </summary>
	public interface IDataInput
	{
		Dictionary<string, TemplateDataItem> ItemList { get; }

		List<string> OptionPanelList { get; }

		List<string> WindowList { get; }

		string GetDataItem(string code, int? source, int? index, int? repeatOffset, string options);

		Bitmap GetDataItemBMP(string code, int? source, int? index, int? repeatOffset, string options);

		string GetDataItemDefault(string code, int? source, int? index, int? repeatOffset, string options);

		TemplateDataFormat? GetDataFormat(string code);

		string GetItemDescription(string code);

		void ShowWindow(string winToShow, DockPanel dockPanel);

		Bitmap GetModuleIcon(string module);

		OptionPanel GetOptionPanel(string optionPanel);

		string Authenticate(string hostAuth);

		void SaveDataToDisk();

		void LoadDataFromDisk();
	}

	public enum TemplateDataFormat
	{
		Text,
		Timer,
		Image,
		Scroll,
		DigitsOnly,
		Time,
		SingleDigit
	}

	/// <summary>
	/// One data item that a template can show: where its digits sit on the scoreboard and how
	/// it is formatted. The group name and the first flag are the host's own business.
	/// </summary>
	public class TemplateDataItem
	{
		public TemplateDataItem(string description, bool repeating, string group, string defaultValue, bool appendDefault,
			int module, int startDigit, int digitCount, TemplateDataFormat format)
		{
			Description = description;
			DefaultValue = defaultValue;
			AppendDefault = appendDefault;
			Module = module;
			StartDigit = startDigit;
			DigitCount = digitCount;
			Format = format;
		}

		public string Description { get; }

		public string DefaultValue { get; }

		public bool AppendDefault { get; }

		public int Module { get; }

		public int StartDigit { get; }

		public int DigitCount { get; }

		public TemplateDataFormat Format { get; }
	}

	public class BooleanEventArgs : EventArgs
	{
		public BooleanEventArgs(bool value)
		{
			Value = value;
		}

		public bool Value { get; }
	}
}
