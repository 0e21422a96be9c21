/*
 * Extends a category with an install-or-upgrade button that the category owns and exposes through
 * ButtonInstallOrUpgrade. InstallOrUpgradeRequired drives that button: 1 gives the upgrade style,
 * any other value the install style, and the button is shown only for values above 0. Enabling or
 * disabling the category is copied to the button, and the button's clicks are re-raised as
 * InstallOrUpgradeButtonClicked with the category as sender. StartTime is stored and announced
 * through StartTimeChanged without being used here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
	public class VirtualAntivirusCategory : VirtualCategory
	{
		private VirtualDownloadButton p_ButtonInstallOrUpgrade;
		private int p_InstallOrUpgradeRequired;
		private DateTime? p_StartTime;

		public event EventHandler InstallOrUpgradeRequiredChanged;
		public event MouseEventHandler InstallOrUpgradeButtonClicked;
		public event EventHandler StartTimeChanged;


		public VirtualDownloadButton ButtonInstallOrUpgrade
		{
			get
			{
				return p_ButtonInstallOrUpgrade;
			}
		}
		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				if (!base.Enabled.Equals(value))
				{
					base.Enabled = value;
					// UPDATE CHILD CONTROLS
					p_ButtonInstallOrUpgrade.Enabled = base.Enabled;
					Invalidate();
				}
			}
		}
		public int InstallOrUpgradeRequired
		{
			get
			{
				return p_InstallOrUpgradeRequired;
			}
			set
			{
				if (!p_InstallOrUpgradeRequired.Equals(value))
				{
					p_InstallOrUpgradeRequired = value;
					// Example: 2 shows the green "Install now" button; 0 or a negative value
					// applies the install style but hides the button.
					if (p_InstallOrUpgradeRequired.Equals(1)) // UPGRADE REQUIRED
					{
						p_ButtonInstallOrUpgrade.BackColor = Global.DefaultButtonColor;
						p_ButtonInstallOrUpgrade.Image = Properties.Resources.Upgrade;
						p_ButtonInstallOrUpgrade.Text = "    Upgrade";
					}
					else // INSTALLATION REQUIRED
					{
						p_ButtonInstallOrUpgrade.BackColor = Global.LogoColor_Green;
						p_ButtonInstallOrUpgrade.Image = Properties.Resources.Download;
						p_ButtonInstallOrUpgrade.Text = "  Install now";
					}
					// UPDATE CHILD CONTROLS
					p_ButtonInstallOrUpgrade.Visible = p_InstallOrUpgradeRequired > 0;
					Invalidate();

					OnInstallOrUpgradeRequiredChanged(EventArgs.Empty);
				}
			}
		}
		public DateTime? StartTime
		{
			get
			{
				return p_StartTime;
			}
			set
			{
				if (!p_StartTime.HasValue || !p_StartTime.Equals(value))
				{
					p_StartTime = value;
					OnStartTimeChanged(EventArgs.Empty);
				}
			}
		}


		public VirtualAntivirusCategory(string title, string description, Color descriptionColor) : base(title, description, descriptionColor)
		{
			try
			{
				// The button starts hidden in upgrade style at 400,26 with size 160 by 40; adding
				// it to VirtualControls makes it one of the category's child controls.
				p_ButtonInstallOrUpgrade = new VirtualDownloadButton();
				p_ButtonInstallOrUpgrade.BackColor = Global.DefaultButtonColor;
				p_ButtonInstallOrUpgrade.Default = true;
				p_ButtonInstallOrUpgrade.DisabledColor = Color.White;
				p_ButtonInstallOrUpgrade.DrawBackground = true;
				p_ButtonInstallOrUpgrade.ForeColor = Color.White;
				p_ButtonInstallOrUpgrade.Image = Properties.Resources.Upgrade;
				p_ButtonInstallOrUpgrade.MouseClick += p_ButtonInstallOrUpgrade_MouseClick;
				p_ButtonInstallOrUpgrade.SetBounds(400, 26, 160, 40);
				p_ButtonInstallOrUpgrade.Text = "    Upgrade";
				p_ButtonInstallOrUpgrade.Visible = false;
				VirtualControls.Add(p_ButtonInstallOrUpgrade);
				p_InstallOrUpgradeRequired = 0;
				p_StartTime = null;
			}
			catch
			{
			}
		}


		public override void UpdateFonts()
		{
			try
			{
				System.Drawing.GraphicsUnit emSizeUnit = System.Drawing.GraphicsUnit.Pixel;
				byte gdiCharSet = 0;
				// base.UpdateFonts runs first; the button then gets a 13 px bold font from
				// Global.InterBold, in pixel units, so its size does not follow point-based DPI
				// scaling.
				base.UpdateFonts();
				p_ButtonInstallOrUpgrade.Font = new Font(Global.InterBold, 13F, System.Drawing.FontStyle.Bold, emSizeUnit, gdiCharSet);
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, false, true, true);
			}
		}


		private void p_ButtonInstallOrUpgrade_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Re-raises the click with the original mouse arguments but with the category, not the
			// button, as sender.
			OnInstallOrUpgradeButtonClicked(e);
		}


		protected virtual void OnInstallOrUpgradeButtonClicked(MouseEventArgs e)
		{
			if (InstallOrUpgradeButtonClicked != null)
				InstallOrUpgradeButtonClicked(this, e);
		}
		protected virtual void OnInstallOrUpgradeRequiredChanged(EventArgs e)
		{
			if (InstallOrUpgradeRequiredChanged != null)
				InstallOrUpgradeRequiredChanged(this, e);
		}
		protected virtual void OnStartTimeChanged(EventArgs e)
		{
			if (StartTimeChanged != null)
				StartTimeChanged(this, e);
		}
	}
}
