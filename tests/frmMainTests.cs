/*
 * NUnit tests that drive frmMain on a live message loop. Each test gets a fresh temporary working
 * directory, a PATH headed by the stubs folder, and a registry file named by REGSVR32_REGISTRY,
 * which the regsvr32 found there is expected to keep as one registered path per line. Private
 * controls and workers are reached by reflection, and user input is simulated by invoking
 * protected On* handlers. Because registering runs on background workers, tests pump messages with
 * a timeout and then check status text, registry lines or open dialogs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace DllRegister.Tests
{
	[TestFixture]
	public class frmMainTests
	{
		/// <summary>
		/// Reaches frmMain's private fields and the protected On* methods of controls.
		/// </summary>
		private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
		private string dir;
		private string registry;
		private string oldDir;
		private string oldPath;
		private frmMain form;

		[SetUp]
		public void SetUp() {
			// A random name keeps each test's files apart; TearDown deletes the whole tree.
			dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			// Under Mono the system folder is "", so frmMain's start-up check looks for this name here.
			File.WriteAllText(Path.Combine(dir, "\\regsvr32.exe"), "");
			oldDir = Environment.CurrentDirectory;
			Environment.CurrentDirectory = dir;
			oldPath = Environment.GetEnvironmentVariable("PATH");
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs"));
			// The colon separator assumes a Unix PATH, and prepending puts the stubs folder's
			// regsvr32 ahead of any other.
			Environment.SetEnvironmentVariable("PATH", stubs + ":" + oldPath);
			registry = Path.Combine(dir, "registry");
			Environment.SetEnvironmentVariable("REGSVR32_REGISTRY", registry);
			// The form is created only after the files and environment are in place, since its
			// start-up check looks for regsvr32.exe.
			form = new frmMain();
			form.Show();
		}

		[TearDown]
		public void TearDown() {
			form.Dispose();
			// The original directory is restored before the delete, because the temporary
			// directory is the current directory until then.
			Environment.CurrentDirectory = oldDir;
			Environment.SetEnvironmentVariable("PATH", oldPath);
			Directory.Delete(dir, true);
		}

		private T Field<T>(string name) {
			// GetField returns null for an unknown name, so a misspelt field fails here with
			// NullReferenceException.
			return (T)typeof(frmMain).GetField(name, Hidden).GetValue(form);
		}

		private static void Raise(Control control, string method, EventArgs e) {
			// Calls the handler directly so the matching event fires without real input; the
			// method must take a single EventArgs argument.
			control.GetType().GetMethod(method, Hidden).Invoke(control, new object[] { e });
		}

		private void Drop(Control panel, params string[] names) {
			// The files are created empty, just so that the dropped paths exist.
			string[] paths = Array.ConvertAll(names, name => Path.Combine(dir, name));
			foreach (string path in paths) {
				File.WriteAllText(path, "");
			}
			DropPaths(panel, paths);
		}

		private static void DropPaths(Control panel, params string[] paths) {
			// Wraps the paths as FileDrop data, the format a file drag carries.
			Raise(panel, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
		}

		/// <summary>
		/// Returns on timeout without failing, so the caller's next assertion reports the failure.
		/// </summary>
		private static void Pump(Func<bool> done, int milliseconds) {
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				// The short sleep keeps the loop from spinning while background workers run.
				Thread.Sleep(5);
			}
		}

		private string Status {
			get { return Field<ToolStripStatusLabel>("lblStatus").Text; }
		}

		[Test]
		public void StartsAtBottomRightOfWorkingArea() {
			Rectangle area = Screen.GetWorkingArea(form);
			// For example, a working area ending at 1920 by 1040 and a 300 by 200 form give the
			// location 1620, 840.
			Assert.AreEqual(new Point(area.Right - form.Width, area.Bottom - form.Height), form.Location);
			Assert.IsTrue(form.TopMost);
			Assert.AreEqual("Ready...", Status);
		}

		[Test]
		public void FadesWithActivationAndDrag() {
			Raise(form, "OnActivated", EventArgs.Empty);
			Pump(() => form.Opacity == 1, 3000);
			Assert.AreEqual(1, form.Opacity);
			Raise(form, "OnDeactivate", EventArgs.Empty);
			Pump(() => form.Opacity <= .25, 3000);
			// The tolerance lets the fade stop up to 1/30 below 0.25.
			Assert.That(form.Opacity, Is.InRange(.25 - 1 / 30.0, .25));
			// A drag entering Panel2, even with no files, must bring the form back to full
			// opacity.
			Raise(Field<SplitContainer>("splitContainer").Panel2, "OnDragEnter", new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[0]), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
			Pump(() => form.Opacity == 1, 3000);
			Assert.AreEqual(1, form.Opacity);
		}

		[Test]
		public void RegistersDroppedLibrariesOnly() {
			SplitContainer split = Field<SplitContainer>("splitContainer");
			// notes.txt is not a library, so only b.OCX and c.dll should reach the registry, in
			// that order, with the upper-case extension accepted.
			Drop(split.Panel1, "notes.txt", "b.OCX", "c.dll");
			// Drops on either panel while that batch is still busy are ignored.
			Drop(split.Panel1, "d.dll");
			Drop(split.Panel2, "b.OCX");
			// The Panel2 drop must not have started the unregister worker.
			Assert.IsFalse(Field<System.ComponentModel.BackgroundWorker>("unregisterWorker").IsBusy);
			Pump(() => Status != "Ready...", 10000);
			Assert.AreEqual("c.dll registered.", Status);
			Assert.AreEqual(new[] { Path.Combine(dir, "b.OCX"), Path.Combine(dir, "c.dll") }, File.ReadAllLines(registry));
		}

		[Test]
		public void UnregistersDroppedLibrary() {
			// Seeds the registry so that c.dll is already registered.
			File.WriteAllLines(registry, new[] { Path.Combine(dir, "b.OCX"), Path.Combine(dir, "c.dll") });
			Drop(Field<SplitContainer>("splitContainer").Panel2, "c.dll");
			Pump(() => Status != "Ready...", 10000);
			Assert.AreEqual("c.dll unregistered.", Status);
			Assert.AreEqual(new[] { Path.Combine(dir, "b.OCX") }, File.ReadAllLines(registry));
		}

		[TestCase("register", false)]
		[TestCase("register", true)]
		[TestCase("unregister", true)]
		public void ShowsErrorWhenRegsvr32CannotStartOrFails(string verb, bool regsvr32Found) {
			// Restoring the original PATH hides the stubs folder's regsvr32, so the process cannot
			// start.
			if (!regsvr32Found) {
				Environment.SetEnvironmentVariable("PATH", oldPath);
			}
			SplitContainer split = Field<SplitContainer>("splitContainer");
			// c.dll is never written, so the stand-in, where it is found, exits with an error code.
			string path = Path.Combine(dir, "c.dll");
			DropPaths(verb == "register" ? split.Panel1 : split.Panel2, path);
			Form box = null;
			Pump(() => (box = FindOpenForm("Error")) != null, 10000);
			Assert.IsNotNull(box, "no error box");
			// Reads the text from the message box form's private msgbox_text field.
			Assert.AreEqual("Cannot " + verb + " " + path, box.GetType().GetField("msgbox_text", Hidden).GetValue(box));
			// BeginInvoke makes the box close on its UI thread from the message loop.
			box.BeginInvoke(new Action(box.Close));
			// Waits for the worker to finish before checking that the status was reset.
			Pump(() => !Field<System.ComponentModel.BackgroundWorker>(verb + "Worker").IsBusy, 10000);
			Assert.AreEqual("Ready...", Status);
		}

		[Test]
		public void AboutButtonOpensAboutDialogOverForm() {
			Form about = null;
			Form owner = null;
			// The About dialog runs modally, so PerformButtonClick blocks; this timer's ticks,
			// delivered by the modal loop, find the dialog, record its owner and close it.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer()) {
				timer.Interval = 50;
				timer.Tick += delegate {
					about = FindOpenForm("About Dll Register");
					if (about != null) {
						timer.Stop();
						owner = about.Owner;
						about.Close();
					}
				};
				timer.Start();
				Field<ToolStripSplitButton>("btnAbout").PerformButtonClick();
			}
			Assert.IsInstanceOf<frmAbout>(about);
			Assert.AreSame(form, owner);
		}

		/// <summary>
		/// Returns the first open form whose title matches exactly, or null.
		/// </summary>
		private static Form FindOpenForm(string text) {
			foreach (Form open in Application.OpenForms) {
				if (open.Text == text) {
					return open;
				}
			}
			return null;
		}
	}
}
