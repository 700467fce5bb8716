// Stand-in for the DisplayLink host's input module types, which are not here: only the members
// that the plug-in overrides or calls.
using System;
using System.IO;
using System.Windows.Forms;
using Welvanix.DisplayLink.Interfaces.DataInput;

namespace Welvanix.DisplayLink.Interfaces.Inputs
{
	/// <summary>
	/// A page of the host's options dialog. The host listens to OnSettingsChanged.
	/// </summary>
	public abstract class OptionPanel : UserControl
	{
		public event EventHandler<BooleanEventArgs> OnSettingsChanged;

		public abstract bool SettingsChanged { get; set; }

		public abstract void SaveSettings();

		public abstract void RevertSettings();

		protected void InvokeOnSettingsChanged(object sender, BooleanEventArgs e)
		{
			OnSettingsChanged?.Invoke(sender, e);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModuleNameAttribute : Attribute
	{
		public ModuleNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public bool IsLicensed { get; set; }
	}

	public static class StaticData
	{
		/// <summary>
		/// The host's data folder, where modules keep their caches.
		/// </summary>
		public static string StoredDataPath { get; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DisplayLink");
	}
}
