/*
 * Plays controller bytes into an OesColoradoScoreboard over a new ControllerLine for each test,
 * then reads an item back or records the state events raised. Each item copies a football layout
 * of module, start digit, count and format.
 */
using System.Collections.Generic;
using Welvanix.DisplayLink.Interfaces.DataInput;
using Xunit;
using static Welvanix.DisplayLink.Inputs.OesFootball.Tests.ControllerLine;

namespace Welvanix.DisplayLink.Inputs.OesFootball.Tests
{
	public class OesColoradoScoreboardTests
	{
		// The football items as OesFootball registers them.
		private static readonly TemplateDataItem GameTime = new TemplateDataItem("Game Time", false, "OES Football", "99:99", false, 1, 4, 4,
			TemplateDataFormat.Timer);
		private static readonly TemplateDataItem HomeScore = new TemplateDataItem("Home Score", false, "OES Football", "00", false, 13, 1, 2,
			TemplateDataFormat.Text);
		private static readonly TemplateDataItem HomePossession = new TemplateDataItem("Home Possession", false, "OES Football", "0", false, 7, 4, 1,
			TemplateDataFormat.Image);

		private static string Read(ControllerLine line, TemplateDataItem item)
		{
			// Every read passes the same fixed leading arguments, so only the item differs between
			// tests.
			return line.Scoreboard.GetDataItem(1, "OES_FB", 1, null, item);
		}

		[Fact]
		public void GameTimeReadsAsTimeWithItsColon()
		{
			using (var line = new ControllerLine())
			{
				// Select(1) is 0xBC and Digit(4, 1) is 0x2E. The point that the control select
				// lights on digit 6 is expected to read as the colon.
				line.Send(Select(1), Digit(4, 1), Digit(5, 2), Digit(6, 3), Digit(7, 4), Select(1, control: true), DecimalPoint(6));

				Assert.Equal("12:34", Read(line, GameTime));
			}
		}

		[Fact]
		public void ScoreReadsAsDigits()
		{
			using (var line = new ControllerLine())
			{
				// Digit(1, 2) is 0x0D and Digit(3, 1) is 0x1E, which are positions 0 and 1. The
				// two-digit item at digit 1 is expected to read 21.
				line.Send(Select(13), Digit(1, 2), Digit(3, 1));

				Assert.Equal("21", Read(line, HomeScore));
			}
		}

		[Fact]
		public void PossessionReadsAsItsDigit()
		{
			using (var line = new ControllerLine())
			{
				line.Send(Select(7), Digit(4, 1));

				Assert.Equal("1", Read(line, HomePossession));
			}
		}

		[Fact]
		public void ValuesTenToTwelveLightALeadingOneAndOthersBlankIt()
		{
			var pair = new TemplateDataItem("Pair", false, "OES Football", "", false, 12, 2, 1, TemplateDataFormat.Text);
			using (var line = new ControllerLine())
			{
				// Digit(3, 12) is 0x13, and this one-digit item is expected to give two
				// characters.
				line.Send(Select(12), Digit(3, 12));
				Assert.Equal("12", Read(line, pair));

				// The same low digit without its leading one.
				line.Send(Digit(3, 2));
				Assert.Equal("2", Read(line, pair));
			}
		}

		[Fact]
		public void SplitModuleReadFromDigitZeroSkipsTheLeadingDigits()
		{
			var split = new TemplateDataItem("Split", false, "OES Football", "", false, 25, 0, 4, TemplateDataFormat.Text);
			using (var line = new ControllerLine())
			{
				// The item spans digits 0-3, but only digits 1 and 3 are sent. It is expected to
				// read just 47.
				line.Send(Select(25), Digit(1, 4), Digit(3, 7));

				Assert.Equal("47", Read(line, split));
			}
		}

		[Fact]
		public void UniversalModuleReadsItsTimeDigitsFromModuleZero()
		{
			using (var line = new ControllerLine())
			{
				// The time digits go to module 0, while the control select, 0xFD, names module 1
				// with the universal bit set.
				line.Send(Select(0), Digit(4, 1), Digit(5, 2), Digit(6, 3), Digit(7, 4), Select(1, universal: true, control: true), DecimalPoint(6));

				Assert.Equal("12:34", Read(line, GameTime));
			}
		}

		[Fact]
		public void StatusModuleReportsBlankTimeRunningAndReset()
		{
			var events = new List<string>();
			using (var line = new ControllerLine())
			{
				line.Scoreboard.ScoreboardBlank += (s, e) => events.Add("blank");
				line.Scoreboard.ScoreboardBlankWithTime += (s, e) => events.Add("blank with time");
				line.Scoreboard.ScoreboardStart += (s, e) => events.Add("start");
				line.Scoreboard.ScoreboardReset += (s, e) => events.Add("reset");

				// The status module is judged when the next select byte arrives.
				line.Send(Select(15), Select(0));
				// Module 0, selected by the previous send, gets the 5. That leaves only the time
				// lit, which is BlankState's case for blank with time.
				line.Send(Digit(4, 5), Select(15), Select(0));
				line.Send(Select(3), Digit(6, 9), Select(15), Select(0));
				line.Send(Select(15, control: true), DecimalPoint(1), Select(0));
			}

			// Assert.Equal on sequences checks both order and count, so any extra event fails the
			// test.
			Assert.Equal(new[] { "blank", "blank with time", "start", "reset" }, events);
		}
	}
}
