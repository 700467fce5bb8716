using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Welvanix.DisplayLink.Inputs.OesFootball.Tests
{
	/// <summary>
	/// An OesColoradoScoreboard opened on a new controller line (stubs/serial/controller-line.sh),
	/// and the controller's bytes played into it.
	/// </summary>
	internal sealed class ControllerLine : IDisposable
	{
		private const string PortName = "COM7";
		private const string ControllerEnd = "COM7.controller";

		private readonly Process _socat;
		private readonly FileStream _controller;
		private readonly SerialPort _port;

		public ControllerLine()
		{
			// A line that was killed leaves its links behind.
			File.Delete(PortName);
			File.Delete(ControllerEnd);
			string script = Path.Combine(Path.GetDirectoryName(typeof(ControllerLine).Assembly.Location), "controller-line.sh");
			_socat = Process.Start(new ProcessStartInfo("bash", $"\"{script}\" {PortName} {ControllerEnd}") { UseShellExecute = false });
			WaitFor(() => File.Exists(PortName) && File.Exists(ControllerEnd));

			Scoreboard = new OesColoradoScoreboard(PortName, Parity.None);
			Assert.True(Scoreboard.PortOpen);
			_controller = new FileStream(ControllerEnd, FileMode.Open, FileAccess.Write);
			_port = (SerialPort)typeof(OesColoradoScoreboard).GetField("_incPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scoreboard);
		}

		public OesColoradoScoreboard Scoreboard { get; }

		/// <summary>
		/// Selects module: its number inverted in bits 1-5, bit 6 for a universal module, bit 0 when
		/// control bytes follow.
		/// </summary>
		public static byte Select(int module, bool universal = false, bool control = false)
		{
			return (byte)(0x80 | ((~module & 0x1F) << 1) | (universal ? 0x40 : 0) | (control ? 0x01 : 0));
		}

		/// <summary>
		/// A value for digit 1 or 3-9: the position in bits 4-6, the value inverted in bits 0-3.
		/// </summary>
		public static byte Digit(int digit, int value)
		{
			return (byte)(Position(digit) | (~value & 0x0F));
		}

		/// <summary>
		/// A control byte for digit 1 or 3-9 that lights the decimal point, no special character,
		/// no horn.
		/// </summary>
		public static byte DecimalPoint(int digit)
		{
			return (byte)(Position(digit) | 0x0D);
		}

		/// <summary>
		/// Writes the bytes to the controller's end, then raises the port's DataReceived as the
		/// runtime does on Windows once they have arrived.
		/// </summary>
		public void Send(params byte[] bytes)
		{
			_controller.Write(bytes, 0, bytes.Length);
			_controller.Flush();
			WaitFor(() => _port.BytesToRead >= bytes.Length);

			object args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance,
				null, new object[] { SerialData.Chars }, null);
			typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { typeof(SerialDataReceivedEventArgs) }, null).Invoke(_port, new[] { args });
		}

		public void Dispose()
		{
			Scoreboard.Dispose();
			_controller.Dispose();
			_socat.Kill();
			_socat.WaitForExit();
		}

		private static int Position(int digit)
		{
			return (digit == 1 ? 0 : digit - 2) << 4;
		}

		private static void WaitFor(Func<bool> condition)
		{
			for (int tries = 0; !condition(); tries++)
			{
				Assert.True(tries < 500, "the controller line did not answer in 5 seconds");
				Thread.Sleep(10);
			}
		}
	}
}
