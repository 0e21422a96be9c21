using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Frontend;
using Xunit;

namespace RensaRix.Tests
{
	// The UI's Communicator has the names the service answers, which the other tests of the collection use too.
	[Collection("Communicator")]
	public class UITests
	{
		/// <summary>
		/// Starts the UI as the launcher starts it: the real control in a shown window, with its launch Text set as
		/// FormMain.LoadUI sets it, and the service running. Once the landing screen shows, the test runs on the UI's
		/// thread with the UI and that screen.
		/// </summary>
		internal static void WithUI(Action<UI, VirtualPanel> test, string serviceArguments = "")
		{
			Process service = ServiceTests.StartService(serviceArguments);
			ExceptionDispatchInfo error = null;
			Thread thread = new Thread(() =>
			{
				try
				{
					using (Form form = new LauncherWindow { ClientSize = new Size(996, 680) })
					{
						form.Show();
						UI ui = new UI();
						form.Controls.Add(ui);
						ui.Text = "\"" + Path.Combine(Path.GetTempPath(), "RensaRix.Tests.ui.txt") + "\" \"" + Application.StartupPath + "\" \"" + 0 + "\"";

						VirtualPanel landing = ui.Controls.OfType<VirtualPanel>().SelectMany(p => p.Controls.OfType<VirtualPanel>()).First(p => p.VirtualControls.OfType<VirtualButton>().Any(b => b.Text == "Sign Up"));
						Until(() => landing.Visible && landing.VirtualControls.OfType<VirtualButton>().Where(b => b.Text == "Login" || b.Text == "Sign Up").All(b => b.Visible));
						test(ui, landing);
					}
				}
				catch (Exception e)
				{
					error = ExceptionDispatchInfo.Capture(e);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			ServiceTests.StopService(service);
			error?.Throw();
		}

		/// <summary>
		/// The launcher's window as the UI's messages reach it: it notes a request to exit (WM_USER 100).
		/// </summary>
		internal class LauncherWindow : Form
		{
			internal bool ExitAsked;

			protected override void WndProc(ref Message m)
			{
				ExitAsked |= m.Msg == Win32.WM_USER && m.WParam.ToInt32() == 100;
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Resumes an await on the control's thread. Mono's WinForms context posts to the first thread that made a
		/// control, so in a test thread after the first one an awaiting handler would never go on.
		/// </summary>
		private class ThreadContext : SynchronizationContext
		{
			private readonly Control control;

			internal ThreadContext(Control control) => this.control = control;

			public override void Post(SendOrPostCallback callback, object state) => control.BeginInvoke(callback, state);
		}

		/// <summary>
		/// Lets the UI's thread work until the condition holds, for a minute at most.
		/// </summary>
		internal static void Until(Func<bool> condition)
		{
			for (Stopwatch time = Stopwatch.StartNew(); !condition() && time.Elapsed.TotalSeconds < 60; Thread.Sleep(10))
			{
				Application.DoEvents();
			}
			Assert.True(condition());
		}

		// With the service running the UI connects and the landing screen draws its Login and Sign Up buttons, each in
		// its own colour.
		[Fact]
		public void UIStartsAndDrawsTheLandingScreen()
		{
			WithUI((ui, landing) =>
			{
				VirtualButton[] buttons = landing.VirtualControls.OfType<VirtualButton>().Where(b => b.Text == "Login" || b.Text == "Sign Up").ToArray();
				using (Bitmap bitmap = new Bitmap(landing.Width, landing.Height))
				{
					landing.DrawToBitmap(bitmap, landing.ClientRectangle);
					foreach (VirtualButton button in buttons)
					{
						Assert.True(landing.ClientRectangle.Contains(button.Bounds));
						Color pixel = bitmap.GetPixel(button.Bounds.Right - 20, button.Bounds.Top + button.Bounds.Height / 2);
						Assert.Equal(button.BackColor.ToArgb(), pixel.ToArgb());
					}
				}
			});
		}

		// The debug menu's "Set Restore Backup Path" hands the service the machine-wide folder for restored files, which
		// the service makes where the UI names it, not under its own working folder.
		[Fact]
		public void RestorePathHandedToTheServiceIsAbsolute()
		{
			string restored = Path.Combine(Platform.CommonDocuments, "RensaRix Restored Files");
			Assert.True(Path.IsPathRooted(restored));
			if (Directory.Exists(restored))
			{
				Directory.Delete(restored, true);
			}
			WithUI((ui, landing) =>
			{
				((MenuItem)typeof(UI).GetField("p_MenuSetRestoreBackupPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui)).PerformClick();
				Until(() => Directory.Exists(restored));
			});
		}

		// "Send Feedback" logs its entry with the report flags: the entry is stored as an event by the error-report API
		// (the backend stand-in), and the UI's window gets its id and opens the feedback form for that event.
		[Fact]
		public void FeedbackEntryIsStoredAsAnEventAndOpensTheFormForIt()
		{
			string received = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			global::Backend.Program standIn = AccountFixture.StartStandIn(received, out string url);
			try
			{
				WithUI((ui, landing) =>
				{
					// The UI's settings as its launcher's EventURL argument sets them, with no report made yet.
					Type settings = typeof(UI).Assembly.GetType("SolnoTia.Properties.Settings");
					object defaults = settings.GetProperty("Default").GetValue(null);
					settings.GetProperty("EventURL").SetValue(defaults, url + "api/1/store/");
					settings.GetProperty("LastSentryEvent").SetValue(defaults, DateTime.MinValue);
					File.WriteAllText(SolnoTia.Backend.Global.LogFile, "");
					typeof(UI).GetMethod("SendUserFeedback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, new object[] { false });
					Until(() => File.ReadAllText(SolnoTia.Backend.Global.LogFile).Contains("Requesting user feedback, event ID: "));
					JObject stored = AccountFixture.Kept(received, "event").Single();
					Assert.Contains("User Feedback - ", (string)stored["message"]);
					Assert.Contains("Requesting user feedback, event ID: " + stored["id"], File.ReadAllText(SolnoTia.Backend.Global.LogFile));
					Until(() => ui.Controls.OfType<VirtualFeedbackDialog>().Single().Visible);
				});
			}
			finally
			{
				standIn.Stop();
			}
		}

		// Hiding to the tray and showing again (as the launcher does, ShowInTaskbar off and on) gives the UI's window a
		// new handle: the hot-keys are installed on that one.
		[Fact]
		public void HotKeysFollowTheWindowShownAgain()
		{
			WithUI((ui, landing) =>
			{
				Form form = (Form)ui.Parent;
				IntPtr first = ui.Handle;
				form.Visible = false;
				form.ShowInTaskbar = false;
				form.ShowInTaskbar = true;
				form.Visible = true;
				Assert.NotEqual(first, ui.Handle);
				object hook = typeof(UI).GetField("p_KeyboardHook", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
				Assert.Equal(ui.Handle, typeof(KeyboardHook).GetField("p_Handle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hook));
			});
		}

		// The 2FA dialog's "Resend" asks the service, through the UI's command, for a code by SMS to the account of the
		// e-mail being signed in: the backend stand-in texts it.
		[Fact]
		public void TwoFactorResendTextsTheCodeForTheEmailBeingSignedIn()
		{
			string received = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			global::Backend.Program standIn = AccountFixture.StartStandIn(received, out string url);
			try
			{
				WithUI((ui, landing) =>
				{
					BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
					((Control)typeof(UI).GetField("p_TextEmail", field).GetValue(ui)).Text = "bob@example.com";
					object dialog = typeof(UI).GetField("p_2FADialog", field).GetValue(ui);
					object resend = typeof(Virtual2FADialog).GetField("p_LinkResend", field).GetValue(dialog);
					typeof(VirtualHyperlink).GetMethod("OnMouseClick", field).Invoke(resend, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
					Until(() => AccountFixture.Kept(received, "sms").Count == 1);
					Assert.EndsWith("5550100", (string)AccountFixture.Kept(received, "sms")[0]["to"]);
				}, "BackendURL=" + url + "graphql");
			}
			finally
			{
				standIn.Stop();
			}
		}

		// Closing the window while a scan shows and choosing "Yes, cancel and exit" has the service cancel the scan and
		// asks the launcher's window to exit.
		[Fact]
		public void ExitChosenDuringAScanCancelsItAndClosesTheWindow()
		{
			WithUI((ui, landing) =>
			{
				BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
				((Control)typeof(UI).GetField("p_PanelScan", field).GetValue(ui)).Dock = DockStyle.Fill;
				SynchronizationContext.SetSynchronizationContext(new ThreadContext(ui));
				File.WriteAllText(SolnoTia.Backend.Global.LogFile, "");
				Task closing = (Task)typeof(UI).GetMethod("CloseWindow", field).Invoke(ui, new object[] { true, false });
				VirtualDialog dialog = (VirtualDialog)typeof(UI).GetField("p_MainDialog", field).GetValue(ui);
				Until(() => dialog.Visible);
				typeof(VirtualDialog).GetProperty("Result").SetValue(dialog, 1);
				Until(() => closing.IsCompleted);
				Assert.Contains("Command received: CancelFullScan", File.ReadAllText(SolnoTia.Backend.Global.LogFile));
				Assert.True(((LauncherWindow)ui.Parent).ExitAsked);
			});
		}

		// BringToFront (an info tip is brought above the other controls of its owner) moves the control to the end of
		// its owner's list and leaves it in that owner.
		[Fact]
		public void BringToFrontKeepsTheOwnerAndMovesLast()
		{
			using (VirtualPanel panel = new VirtualPanel())
			{
				VirtualButton first = new VirtualButton(), second = new VirtualButton();
				panel.VirtualControls.Add(first);
				panel.VirtualControls.Add(second);
				first.BringToFront();
				Assert.Equal(new VirtualControl[] { second, first }, panel.VirtualControls);
				Assert.Same(panel, first.Owner);
			}
		}

		// The category panel passes the wheel on (to its items, then its MouseWheel) unless BeforeMouseWheel blocks
		// it, as the UI's handler does while busy.
		[Fact]
		public void CategoryPanelTakesTheWheelUnlessBlocked()
		{
			using (VirtualCategoryPanel panel = new VirtualCategoryPanel())
			{
				int wheeled = 0;
				panel.MouseWheel += (sender, e) => wheeled++;
				MethodInfo onMouseWheel = typeof(VirtualCategoryPanel).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic);
				object[] wheel = { new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120) };
				onMouseWheel.Invoke(panel, wheel);
				Assert.Equal(1, wheeled);
				panel.BeforeMouseWheel += (sender, e) => false;
				onMouseWheel.Invoke(panel, wheel);
				Assert.Equal(1, wheeled);
			}
		}

		// The login data, which asks to be kept in settings in binary form, is saved that way and read back.
		[Fact]
		public void LoginDataSavesAsABinarySetting()
		{
			LoginData data = new LoginData("<Data><Email>alice@example.com</Email><ProductAccess><VPN>7</VPN></ProductAccess></Data>");
			SettingsProperty property = new SettingsProperty("LoginData") { PropertyType = typeof(LoginData),
				SerializeAs = ((SettingsSerializeAsAttribute)Attribute.GetCustomAttribute(typeof(LoginData), typeof(SettingsSerializeAsAttribute))).SerializeAs };
			object saved = new SettingsPropertyValue(property) { PropertyValue = data }.SerializedValue;
			LoginData read = (LoginData)new SettingsPropertyValue(property) { SerializedValue = saved }.PropertyValue;
			Assert.Equal("alice@example.com", read.Email);
			Assert.Equal(7, read.ProductAccess.VPN);
		}
	}
}
