/*
 * Binds two text boxes to the owner's home and guest team names. The constructor copies the
 * owner's names in after InitializeComponent has created the boxes. The TextChanged handlers are
 * already wired by then, so that copy writes the same names straight back. After that, each
 * keystroke replaces the owner's name with the whole box text, empty included.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace Welvanix.DisplayLink.Inputs.OesFootball
{
	/// <summary>
	/// The "OES Football" window. The operator types the team names here; each change is written
	/// straight back to the owner, whose OES_FB_HTM and OES_FB_GTM items serve them.
	/// </summary>
	class Form_OesFootball : DockContent
	{
		private readonly OesFootball _owner;

		private IContainer components = null;
		private GroupBox groupBox1;
		private Label LabelHomeTeam;
		private TextBox TextBoxHomeTeam;
		private Label LabelGuestTeam;
		private TextBox TextBoxGuestTeam;

		public Form_OesFootball( OesFootball owner )
		{
			_owner = owner;
			// Must come first, because the text boxes are null until it runs.
			InitializeComponent();

			TextBoxHomeTeam.Text = _owner.HomeTeamName;
			TextBoxGuestTeam.Text = _owner.GuestTeamName;
		}

		private void TextBoxHomeTeam_TextChanged(object sender, EventArgs e)
		{
			_owner.HomeTeamName = TextBoxHomeTeam.Text;
		}

		private void TextBoxGuestTeam_TextChanged(object sender, EventArgs e)
		{
			_owner.GuestTeamName = TextBoxGuestTeam.Text;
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
			this.LabelHomeTeam = new Label();
			this.TextBoxHomeTeam = new TextBox();
			this.LabelGuestTeam = new Label();
			this.TextBoxGuestTeam = new TextBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.LabelHomeTeam);
			this.groupBox1.Controls.Add(this.TextBoxHomeTeam);
			this.groupBox1.Controls.Add(this.LabelGuestTeam);
			this.groupBox1.Controls.Add(this.TextBoxGuestTeam);
			this.groupBox1.Location = new Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(340, 80);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Team Names";
			// 
			// LabelHomeTeam
			// 
			this.LabelHomeTeam.AutoSize = true;
			this.LabelHomeTeam.Location = new Point(6, 22);
			this.LabelHomeTeam.Name = "LabelHomeTeam";
			this.LabelHomeTeam.Size = new Size(65, 13);
			this.LabelHomeTeam.TabIndex = 0;
			this.LabelHomeTeam.Text = "Home Team";
			// 
			// TextBoxHomeTeam
			// 
			this.TextBoxHomeTeam.Location = new Point(85, 19);
			this.TextBoxHomeTeam.Name = "TextBoxHomeTeam";
			this.TextBoxHomeTeam.Size = new Size(245, 20);
			this.TextBoxHomeTeam.TabIndex = 1;
			this.TextBoxHomeTeam.TextChanged += new EventHandler(this.TextBoxHomeTeam_TextChanged);
			// 
			// LabelGuestTeam
			// 
			this.LabelGuestTeam.AutoSize = true;
			this.LabelGuestTeam.Location = new Point(6, 50);
			this.LabelGuestTeam.Name = "LabelGuestTeam";
			this.LabelGuestTeam.Size = new Size(65, 13);
			this.LabelGuestTeam.TabIndex = 2;
			this.LabelGuestTeam.Text = "Guest Team";
			// 
			// TextBoxGuestTeam
			// 
			this.TextBoxGuestTeam.Location = new Point(85, 47);
			this.TextBoxGuestTeam.Name = "TextBoxGuestTeam";
			this.TextBoxGuestTeam.Size = new Size(245, 20);
			this.TextBoxGuestTeam.TabIndex = 3;
			this.TextBoxGuestTeam.TextChanged += new EventHandler(this.TextBoxGuestTeam_TextChanged);
			// 
			// Form_OesFootball
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(350, 90);
			this.Controls.Add(this.groupBox1);
			// ShowWindow keeps this window and shows it again, so closing it only hides it.
			this.HideOnClose = true;
			this.Name = "Form_OesFootball";
			this.Text = "OES Football";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
