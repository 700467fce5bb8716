using System.Drawing;

namespace Welvanix.DisplayLink.Inputs.OesFootball.Properties
{
	/// <summary>
	/// The plug-in's images, embedded in the assembly from the Resources folder. Each call gives a
	/// new Bitmap.
	/// </summary>
	internal static class Resources
	{
		internal static Bitmap Football => Load("Football.png");

		internal static Bitmap OesFootball => Load("OesFootball.png");

		private static Bitmap Load(string name)
		{
			return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name));
		}
	}
}
