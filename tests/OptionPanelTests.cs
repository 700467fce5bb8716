/*
 * Drives OptionPanel_General and the port dialog through controls found by name. The panel reads
 * the shared in-memory Configuration from DisplayLinkCore, so each test stores what it needs
 * before it creates a panel. The assembly runs its tests one at a time.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Welvanix.DisplayLink.CentralCore;
using Welvanix.DisplayLink.Interfaces.DataInput;
using Xunit;

namespace Welvanix.DisplayLink.Inputs.OesFootball.Tests
{
	public class OptionPanelTests
	{
		private static T Find<T>(Control parent, string name) where T : Control
		{
			// Single fails unless exactly one control below parent has the name.
			return (T)parent.Controls.Find(name, true).Single();
		}

		[Fact]
		public void RevertSettingsShowsTheStoredFlagAndPort()
		{
			// FirstOrDefault gives null on a machine with no ports, and the empty string is stored
			// in that case.
			string port = SerialPort.GetPortNames().FirstOrDefault() ?? string.Empty;
			var config = DisplayLinkCore.GetDisplayLinkCore().Config;
			config.SetValue("Oes", "Football Enabled", true);
			config.SetValue("Oes", "Football Port", port);

			using (var panel = new OptionPanel_General(null))
			{
				Assert.True(Find<CheckBox>(panel, "CheckboxTimer1").Checked);
				Assert.Equal(port, Find<ComboBox>(panel, "ComboTimer1").Text);
				Assert.True(Find<ComboBox>(panel, "ComboTimer1").Enabled);
			}
		}

		[Fact]
		public void EnableToggleEnablesThePortAndRaisesSettingsChanged()
		{
			DisplayLinkCore.GetDisplayLinkCore().Config.SetValue("Oes", "Football Enabled", false);

			using (var panel = new OptionPanel_General(null))
			{
				BooleanEventArgs raised = null;
				panel.OnSettingsChanged += (s, e) => raised = e;
				var toggle = Find<CheckBox>(panel, "CheckboxTimer1");

				// Setting Checked raises CheckedChanged just as a click does, so the panel never
				// has to be shown.
				toggle.Checked = true;

				Assert.True(Find<ComboBox>(panel, "ComboTimer1").Enabled);
				Assert.True(Find<Label>(panel, "LabelTimer1").Enabled);
				Assert.Equal("Click To Disable", toggle.Text);
				Assert.True(raised.Value);

				toggle.Checked = false;

				Assert.False(Find<ComboBox>(panel, "ComboTimer1").Enabled);
				Assert.Equal("Click To Enable", toggle.Text);
			}
		}

		[Fact]
		public void PortConfigListsEveryParityAndGivesBackTheChosenOne()
		{
			using (var dialog = new Form_OesFootballPortConfig())
			{
				Assert.Equal(Enum.GetValues(typeof(Parity)).Cast<object>(), dialog.ComboBoxParity.Items.Cast<object>());

				// ShowDialog blocks, so the choice and the OK click happen in Shown. The button's
				// DialogResult then closes the dialog.
				dialog.Shown += (s, e) =>
				{
					dialog.ComboBoxParity.SelectedItem = Parity.Mark;
					dialog.AcceptButton.PerformClick();
				};

				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				// A modal form is hidden rather than disposed when it closes, so the selection can
				// still be read.
				Assert.Equal(Parity.Mark, dialog.ComboBoxParity.SelectedItem);
			}
		}
	}
}
