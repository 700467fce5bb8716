/*
 * Lets the operator pick a serial-port parity from a drop-down list that accepts only the listed
 * values, and hands the choice back through the public ComboBoxParity. Enter acts as OK and Escape
 * as Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace Welvanix.DisplayLink.Inputs.OesFootball
{
	/// <summary>
	/// The "Configure Port" dialog of OptionPanel_General. The caller sets and reads back
	/// ComboBoxParity; OK and Cancel close the dialog with their DialogResult.
	/// </summary>
	class Form_OesFootballPortConfig : Form
	{
		private IContainer components = null;
		private Label LabelParity;
		public ComboBox ComboBoxParity;
		private Button ButtonOK;
		private Button ButtonCancel;

		public Form_OesFootballPortConfig()
		{
			InitializeComponent();

			// The items are Parity values rather than strings, so SelectedItem casts straight back
			// to Parity.
			foreach (Parity parity in Enum.GetValues(typeof(Parity)))
			{
				ComboBoxParity.Items.Add(parity);
			}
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
			this.LabelParity = new Label();
			this.ComboBoxParity = new ComboBox();
			this.ButtonOK = new Button();
			this.ButtonCancel = new Button();
			this.SuspendLayout();
			// 
			// LabelParity
			// 
			this.LabelParity.AutoSize = true;
			this.LabelParity.Location = new Point(12, 15);
			this.LabelParity.Name = "LabelParity";
			this.LabelParity.Size = new Size(33, 13);
			this.LabelParity.TabIndex = 0;
			this.LabelParity.Text = "Parity";
			// 
			// ComboBoxParity
			// 
			this.ComboBoxParity.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ComboBoxParity.FormattingEnabled = true;
			this.ComboBoxParity.Location = new Point(60, 12);
			this.ComboBoxParity.Name = "ComboBoxParity";
			this.ComboBoxParity.Size = new Size(121, 21);
			this.ComboBoxParity.TabIndex = 1;
			// 
			// ButtonOK
			// 
			this.ButtonOK.DialogResult = DialogResult.OK;
			this.ButtonOK.Location = new Point(25, 45);
			this.ButtonOK.Name = "ButtonOK";
			this.ButtonOK.Size = new Size(75, 23);
			this.ButtonOK.TabIndex = 2;
			this.ButtonOK.Text = "OK";
			this.ButtonOK.UseVisualStyleBackColor = true;
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = DialogResult.Cancel;
			this.ButtonCancel.Location = new Point(106, 45);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.Size = new Size(75, 23);
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			this.ButtonCancel.UseVisualStyleBackColor = true;
			// 
			// Form_OesFootballPortConfig
			// 
			this.AcceptButton = this.ButtonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new Size(194, 80);
			this.Controls.Add(this.LabelParity);
			this.Controls.Add(this.ComboBoxParity);
			this.Controls.Add(this.ButtonOK);
			this.Controls.Add(this.ButtonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form_OesFootballPortConfig";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Configure Port";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
