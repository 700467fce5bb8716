using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;

using Welvanix.DisplayLink.Interfaces.DataInput;
using Welvanix.DisplayLink.Interfaces.Inputs;

namespace Welvanix.DisplayLink.Example
{
	/// <summary>
	/// Does the host's part and no more: loads a plug-in assembly (OesFootball.dll beside this
	/// program, or the path given), creates each IDataInput module in it, authenticates it, loads
	/// its cache and prints each item's code, description and value.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OesFootball.dll");
			Assembly plugin = Assembly.LoadFrom(path);

			foreach (Type type in plugin.GetTypes().Where(t => typeof(IDataInput).IsAssignableFrom(t) && !t.IsAbstract))
			{
				string name = type.GetCustomAttribute<ModuleNameAttribute>()?.Name ?? type.Name;
				IDataInput module;
				try
				{
					module = (IDataInput)Activator.CreateInstance(type);
				}
				catch (Exception e) when (e.InnerException?.InnerException is SecurityException)
				{
					Console.Error.WriteLine($"{name}: refused by the publisher check: this program is not signed with the publisher's key.");
					return 1;
				}

				module.Authenticate(string.Empty);
				module.LoadDataFromDisk();
				Console.WriteLine(name);
				foreach (var item in module.ItemList)
				{
					Console.WriteLine($"{item.Key}\t{item.Value.Description}\t{module.GetDataItem(item.Key, null, null, null, null)}");
				}
			}

			return 0;
		}
	}
}
