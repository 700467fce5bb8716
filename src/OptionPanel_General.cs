/*
 * Options page for the OES football input that edits three values in the "Oes" config section:
 * whether the input is enabled, which serial port it uses, and the port parity. RevertSettings
 * loads these values into the controls, and the control handlers mark the page as changed.
 * SaveSettings writes the values back and has the owning OesFootball rebuild its scoreboard.
 * Parity is held in a field rather than a control and changes only through the port configuration
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

using Welvanix.DisplayLink.Interfaces.Inputs;

namespace Welvanix.DisplayLink.Inputs.OesFootball
{
	class OptionPanel_General : OptionPanel
	{
		private readonly CentralCore.DisplayLinkCore _dlc;
		private readonly OesFootball _owner;

		private IContainer components = null;
		private GroupBox groupBox1;
		private ComboBox ComboTimer1;
		private Label LabelTimer1;
		private CheckBox CheckboxTimer1;
		private Button ButtonConfig1;

		public OptionPanel_General( OesFootball owner )
		{
			_owner = owner;
			InitializeComponent();

			_dlc = CentralCore.DisplayLinkCore.GetDisplayLinkCore();
			RevertSettings();
		}
		
		bool _settingsChanged;

		/// <summary>
		/// Every set raises the settings-changed event, even when the value is unchanged.
		/// </summary>
		public override bool SettingsChanged
		{
			get
			{
				return _settingsChanged;
			}
			set
			{
				_settingsChanged = value;
				InvokeOnSettingsChanged(null, new Interfaces.DataInput.BooleanEventArgs(_settingsChanged));
			}
		}

		/// <summary>
		/// The config must be written before InitializeComPorts, because that method reads these
		/// same keys to build the new scoreboard. Parity is stored as its enum name, which
		/// Enum.Parse reads back.
		/// </summary>
		public override void SaveSettings()
		{
			_dlc.Config.SetValue("Oes", "Football Enabled", CheckboxTimer1.Checked);
			_dlc.Config.SetValue("Oes", "Football Port", ComboTimer1.Text);
			_dlc.Config.SetValue("Oes", "Football Port Parity", portParity.ToString());
			_owner.InitializeComPorts();
			SettingsChanged = false;
		}

		System.IO.Ports.Parity portParity;

		/// <summary>
		/// The port list is filled first so the stored port name can match an item in the drop-down
		/// list. Setting Checked and Text can fire the change handlers, which set SettingsChanged
		/// to true, so it is cleared last.
		/// </summary>
		public override void RevertSettings()
		{
			ComboTimer1_DropDown(ComboTimer1, new EventArgs());

			CheckboxTimer1.Checked = _dlc.Config.GetValue("Oes", "Football Enabled", false);
			ComboTimer1.Text = _dlc.Config.GetValue("Oes", "Football Port", "");
			portParity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), _dlc.Config.GetValue("Oes", "Football Port Parity", "None"));
			ComboTimer1.Enabled = CheckboxTimer1.Checked;
			SettingsChanged = false;
		}

		private void CheckboxTimer1_CheckedChanged(object sender, EventArgs e)
		{
			SettingsChanged = true;
			if ((sender as CheckBox).Checked)
			{
				LabelTimer1.Enabled = true;
				ComboTimer1.Enabled = true;
				(sender as CheckBox).Text = "Click To Disable";
			}
			else
			{
				LabelTimer1.Enabled = false;
				ComboTimer1.Enabled = false;
				(sender as CheckBox).Text = "Click To Enable";
			}
		}

		/// <summary>
		/// Rebuilds the list from the ports present now and reselects the previous text. If that
		/// port is gone, IndexOf gives -1 and the selection is cleared.
		/// </summary>
		private void ComboTimer1_DropDown(object sender, EventArgs e)
		{
			var combo = sender as ComboBox;
			var text = combo.Text;
			combo.Items.Clear();
			foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
			{
				combo.Items.Add(s);
			}
			combo.SelectedIndex = combo.Items.IndexOf(text);
		}

		private void ComboTimer1_SelectedIndexChanged(object sender, EventArgs e)
		{
			SettingsChanged = true;
		}

		/// <summary>
		/// The parity field changes only when the dialog returns OK; Cancel leaves it as it was.
		/// </summary>
		private void ButtonConfig1_Click(object sender, EventArgs e)
		{
			var dlg = new Form_OesFootballPortConfig();
			dlg.ComboBoxParity.SelectedItem = portParity;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				portParity = (System.IO.Ports.Parity)dlg.ComboBoxParity.SelectedItem;
				SettingsChanged = true;
			}
			dlg.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new GroupBox();
			this.ButtonConfig1 = new Button();
			this.ComboTimer1 = new ComboBox();
			this.LabelTimer1 = new Label();
			this.CheckboxTimer1 = new CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.ButtonConfig1);
			this.groupBox1.Controls.Add(this.ComboTimer1);
			this.groupBox1.Controls.Add(this.LabelTimer1);
			this.groupBox1.Controls.Add(this.CheckboxTimer1);
			this.groupBox1.Location = new Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(431, 62);
			this.groupBox1.TabIndex = 17;
			this.groupBox1.TabStop = false;
			this.groupBox1.Tag = "4";
			this.groupBox1.Text = "Communication Ports";
			// 
			// ButtonConfig1
			// 
			this.ButtonConfig1.Location = new Point(341, 17);
			this.ButtonConfig1.Name = "ButtonConfig1";
			this.ButtonConfig1.Size = new Size(82, 23);
			this.ButtonConfig1.TabIndex = 36;
			this.ButtonConfig1.Tag = "1";
			this.ButtonConfig1.Text = "Configure Port";
			this.ButtonConfig1.UseVisualStyleBackColor = true;
			this.ButtonConfig1.Click += new EventHandler(this.ButtonConfig1_Click);
			// 
			// ComboTimer1
			// 
			this.ComboTimer1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboTimer1.Enabled = false;
			this.ComboTimer1.FormattingEnabled = true;
			this.ComboTimer1.Location = new Point(233, 19);
			this.ComboTimer1.Name = "ComboTimer1";
			this.ComboTimer1.Size = new Size(102, 21);
			this.ComboTimer1.TabIndex = 18;
			this.ComboTimer1.Tag = "1";
			this.ComboTimer1.DropDown += new EventHandler(this.ComboTimer1_DropDown);
			this.ComboTimer1.SelectedIndexChanged += new EventHandler(this.ComboTimer1_SelectedIndexChanged);
			// 
			// LabelTimer1
			// 
			this.LabelTimer1.AutoSize = true;
			this.LabelTimer1.Enabled = false;
			this.LabelTimer1.Location = new Point(111, 24);
			this.LabelTimer1.Name = "LabelTimer1";
			this.LabelTimer1.Size = new Size(116, 13);
			this.LabelTimer1.TabIndex = 17;
			this.LabelTimer1.Text = "OES Football Controller";
			// 
			// CheckboxTimer1
			// 
			this.CheckboxTimer1.Appearance = Appearance.Button;
			this.CheckboxTimer1.Location = new Point(6, 19);
			this.CheckboxTimer1.Name = "CheckboxTimer1";
			this.CheckboxTimer1.Size = new Size(96, 23);
			this.CheckboxTimer1.TabIndex = 16;
			this.CheckboxTimer1.Text = "Click To Enable";
			this.CheckboxTimer1.TextAlign = ContentAlignment.MiddleCenter;
			this.CheckboxTimer1.UseVisualStyleBackColor = true;
			this.CheckboxTimer1.CheckedChanged += new EventHandler(this.CheckboxTimer1_CheckedChanged);
			// 
			// OptionPanel_General
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "OptionPanel_General";
			this.Size = new Size(701, 398);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
