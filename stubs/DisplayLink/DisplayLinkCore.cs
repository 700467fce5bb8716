// Stand-in for the DisplayLink host's core, which is not here: the one core and its settings,
// kept in memory.
using System.Collections.Generic;

namespace Welvanix.DisplayLink.CentralCore
{
	public sealed class DisplayLinkCore
	{
		private static readonly DisplayLinkCore Core = new DisplayLinkCore();

		public static DisplayLinkCore GetDisplayLinkCore()
		{
			return Core;
		}

		public Configuration Config { get; } = new Configuration();
	}

	public sealed class Configuration
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		/// <summary>
		/// Gives back what SetValue stored under section and key, or defaultValue when nothing of
		/// that type is stored there.
		/// </summary>
		public T GetValue<T>(string section, string key, T defaultValue)
		{
			return _values.TryGetValue(section + "\n" + key, out object value) && value is T stored ? stored : defaultValue;
		}

		public void SetValue<T>(string section, string key, T value)
		{
			_values[section + "\n" + key] = value;
		}
	}
}
