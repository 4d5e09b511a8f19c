/*
 * A small topmost window that registers or unregisters COM libraries by running regsvr32 on files
 * dropped onto its left or right panel. A drop stores the file list in a field and starts one of
 * two background workers. Each worker walks the list and calls regsvr32 once per .dll or .ocx
 * file, waiting for each call to exit. Directory, file name and outcome pass through shared fields
 * to the helpers and the completion handlers. A timer fades the window between a quarter and full
 * opacity as it gains or loses focus, or as a drag enters or leaves.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace DllRegister
{
	public class frmMain : Form
	{
		private System.ComponentModel.IContainer components;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel lblStatus;
		private SplitContainer splitContainer;
		private ToolStripSplitButton btnAbout;
		private Timer timerFade;
		private ToolTip toolTip;
		private System.ComponentModel.BackgroundWorker registerWorker;
		private System.ComponentModel.BackgroundWorker unregisterWorker;
		/// <summary>
		/// True means the timer lowers opacity toward 0.25; false means it raises it toward 1.
		/// </summary>
		private bool fade = false;
		/// <summary>
		/// Paths from the last accepted drop, written on the UI thread before a worker starts and
		/// read only by that worker.
		/// </summary>
		private string[] files;
		private string dirName;
		/// <summary>
		/// Set per file by the workers; the regsvr32 helpers build their command from these rather
		/// than from their own argument.
		/// </summary>
		private string fileName;
		/// <summary>
		/// Outcome of the most recent regsvr32 call, read by the completion handlers.
		/// </summary>
		private bool error;
		/// <summary>
		/// Used only for the startup existence check; the helpers start regsvr32.exe by bare name.
		/// </summary>
		private string system32 = Environment.GetFolderPath(Environment.SpecialFolder.System);

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.statusStrip = new StatusStrip();
			this.lblStatus = new ToolStripStatusLabel();
			this.btnAbout = new ToolStripSplitButton();
			this.splitContainer = new SplitContainer();
			this.timerFade = new Timer(this.components);
			this.toolTip = new ToolTip(this.components);
			this.registerWorker = new System.ComponentModel.BackgroundWorker();
			this.unregisterWorker = new System.ComponentModel.BackgroundWorker();
			this.statusStrip.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.lblStatus,
				this.btnAbout});
			this.statusStrip.Location = new System.Drawing.Point(0, 54);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(154, 22);
			this.statusStrip.SizingGrip = false;
			this.statusStrip.TabIndex = 1;
			this.statusStrip.Text = "statusStrip1";
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = false;
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(132, 17);
			this.lblStatus.Text = "Ready...";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnAbout
			// 
			this.btnAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAbout.Image = global::DllRegister.Properties.Resources.info;
			this.btnAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Size = new System.Drawing.Size(32, 20);
			this.btnAbout.Text = "toolStripSplitButton1";
			this.btnAbout.ButtonClick += new System.EventHandler(this.btnAboutButtonClick);
			// 
			// splitContainer
			// 
			this.splitContainer.AllowDrop = true;
			this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.IsSplitterFixed = true;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.AllowDrop = true;
			this.splitContainer.Panel1.BackgroundImage = global::DllRegister.Properties.Resources.left;
			this.splitContainer.Panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.splitContainer.Panel1.Cursor = System.Windows.Forms.Cursors.Default;
			this.toolTip.SetToolTip(this.splitContainer.Panel1, "Drag files to register here.\r\nSupported types are DLL and OCX.");
			this.splitContainer.Panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerRegisterDragDrop);
			this.splitContainer.Panel1.DragEnter += new System.Windows.Forms.DragEventHandler(this.splitContainerRegisterDragEnter);
			this.splitContainer.Panel1.DragLeave += new System.EventHandler(this.splitContainerRegisterDragLeave);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.AllowDrop = true;
			this.splitContainer.Panel2.BackgroundImage = global::DllRegister.Properties.Resources.right;
			this.splitContainer.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.toolTip.SetToolTip(this.splitContainer.Panel2, "Drag files to unregister here.\r\nSupported types are DLL and OCX.");
			this.splitContainer.Panel2.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerUnregisterDragDrop);
			this.splitContainer.Panel2.DragEnter += new System.Windows.Forms.DragEventHandler(this.splitContainerRegisterDragEnter);
			this.splitContainer.Panel2.DragLeave += new System.EventHandler(this.splitContainerRegisterDragLeave);
			this.splitContainer.Size = new System.Drawing.Size(154, 54);
			this.splitContainer.SplitterDistance = 78;
			this.splitContainer.SplitterWidth = 1;
			this.splitContainer.TabIndex = 2;
			// 
			// timerFade
			// 
			this.timerFade.Interval = 10;
			this.timerFade.Tick += new System.EventHandler(this.timerFadeTick);
			// 
			// toolTip
			// 
			this.toolTip.ToolTipTitle = "Dll Register usage";
			// 
			// registerWorker
			// 
			this.registerWorker.WorkerSupportsCancellation = true;
			this.registerWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.registerWorkerDoWork);
			this.registerWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.registerWorkerRunWorkerCompleted);
			// 
			// unregisterWorker
			// 
			this.unregisterWorker.WorkerSupportsCancellation = true;
			this.unregisterWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.unregisterWorkerDoWork);
			this.unregisterWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.unregisterWorkerRunWorkerCompleted);
			// 
			// frmMain
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(154, 76);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.statusStrip);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.Opacity = 0.25D;
			this.Text = "Dll Register";
			this.TopMost = true;
			this.Deactivate += new System.EventHandler(this.frmMainDeactivate);
			this.ResizeBegin += new System.EventHandler(this.frmMainDeactivate);
			this.Activated += new System.EventHandler(this.frmMainActivated);
			this.ResizeEnd += new System.EventHandler(this.frmMainActivated);
			this.Load += new System.EventHandler(this.frmMainLoad);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public frmMain() {
			InitializeComponent();
			// The check only warns, so the form still opens and drops still try to run regsvr32.
			if (!File.Exists(system32 + "\\regsvr32.exe")) {
				MessageBox.Show("Dll Register requires regsvr32.exe", "Component not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#region Register DLL
		/// <summary>
		/// Runs on the worker thread; file is used only in the error message, while the command
		/// uses dirName and fileName set by the caller.
		/// </summary>
		private void doRegister(string file) {
			Process proc = new Process();
			try {
				proc.StartInfo.FileName = "regsvr32.exe";
				// The /s switch keeps regsvr32 from showing its own dialogs, so a failure to start
				// the process, or a failure that only its exit code tells, reaches the catch below.
				proc.StartInfo.Arguments = "/s \"" + fileName + "\"";
				// Running in the library's folder lets the bare file name in the arguments
				// resolve.
				proc.StartInfo.WorkingDirectory = dirName;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				proc.Start();
				// Blocking here keeps the worker on one library at a time, in drop order.
				proc.WaitForExit();
				if (proc.ExitCode != 0) {
					throw new Exception();
				}
				error = false;
			} catch (Exception) {
				MessageBox.Show("Cannot register " + file, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				error = true;
			}
			proc.Dispose();
		}

		private void doUnregister(string file) {
			Process proc = new Process();
			try {
				proc.StartInfo.FileName = "regsvr32.exe";
				// The /u switch makes regsvr32 unregister; otherwise this mirrors doRegister.
				proc.StartInfo.Arguments = "/u /s \"" + fileName + "\"";
				proc.StartInfo.WorkingDirectory = dirName;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				proc.Start();
				proc.WaitForExit();
				if (proc.ExitCode != 0) {
					throw new Exception();
				}
				error = false;
			} catch (Exception) {
				MessageBox.Show("Cannot unregister " + file, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				error = true;
			}
			proc.Dispose();
		}
		#endregion

		#region Fade effect
		private void frmMainLoad(object sender, EventArgs e) {
			// Places the window in the bottom-right corner of the working area of the screen it is
			// on.
			this.SetBounds(Screen.GetWorkingArea(this).Right - this.Width, Screen.GetWorkingArea(this).Bottom - this.Height, this.Width, this.Height);
		}

		private void timerFadeTick(object sender, EventArgs e) {
			if (this.Opacity < 1 && !fade) {
				// Each 10 ms tick changes opacity by 10/300, about 0.033, so going from 0.25 to 1
				// takes roughly 23 ticks.
				this.Opacity += timerFade.Interval / 300.0;
				if (this.Opacity == 1) {
					timerFade.Stop();
					fade = true;
				}
			} else if (fade) {
				// Fading out stops once opacity reaches 0.25 or less, which is also the opacity
				// the window starts with.
				this.Opacity -= (timerFade.Interval / 300.0);
				if (this.Opacity <= .25) {
					timerFade.Stop();
					fade = false;
				}
			}
		}

		private void frmMainActivated(object sender, EventArgs e) {
			fade = false;
			timerFade.Start();
		}

		private void frmMainDeactivate(object sender, EventArgs e) {
			fade = true;
			timerFade.Start();
		}
		#endregion

		#region Drag and drop
		/// <summary>
		/// Shared by both panels; only file drops are accepted, and the window fades in while a
		/// drag hovers over it.
		/// </summary>
		private void splitContainerRegisterDragEnter(object sender, DragEventArgs e) {
			fade = false;
			timerFade.Start();
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.All;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}

		private void splitContainerRegisterDragDrop(object sender, DragEventArgs e) {
			// A drop while either worker is still busy is ignored: RunWorkerAsync would throw, and
			// both workers share the fields below.
			if (!registerWorker.IsBusy && !unregisterWorker.IsBusy) {
				files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				registerWorker.RunWorkerAsync();
			}
			fade = true;
			timerFade.Start();
		}

		private void splitContainerRegisterDragLeave(object sender, EventArgs e) {
			fade = true;
			timerFade.Start();
		}

		private void splitContainerUnregisterDragDrop(object sender, DragEventArgs e) {
			if (!registerWorker.IsBusy && !unregisterWorker.IsBusy) {
				files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				unregisterWorker.RunWorkerAsync();
			}
			fade = true;
			timerFade.Start();
		}		
		#endregion
		
		#region Background workers
		private void registerWorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
			// The directory and file name go into shared fields because doRegister reads them
			// instead of its argument, and the completion handler reports the last library; with
			// none among the files, error stays set and the status is left as it was.
			error = true;
			foreach (string file in files) {
				// Other files in the drop are skipped without any message.
				if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".ocx", StringComparison.OrdinalIgnoreCase)) {
					dirName = Path.GetDirectoryName(file);
					fileName = Path.GetFileName(file);
					doRegister(file);
				}
			}
		}

		private void unregisterWorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
			error = true;
			foreach (string file in files) {
				if (file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".ocx", StringComparison.OrdinalIgnoreCase)) {
					dirName = Path.GetDirectoryName(file);
					fileName = Path.GetFileName(file);
					doUnregister(file);
				}
			}
		}

		private void registerWorkerRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
			// The error flag comes only from the last library processed; each earlier failure has
			// had its own error box.
			if (!error) {
				lblStatus.Text = fileName + " registered.";
			}
		}

		private void unregisterWorkerRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
			if (!error) {
				lblStatus.Text = fileName + " unregistered.";
			}
		}
		#endregion

		/// <summary>
		/// Opens the about dialog modally, owned by this form.
		/// </summary>
		private void btnAboutButtonClick(object sender, EventArgs e) {
			frmAbout dlg = new frmAbout();
			dlg.ShowDialog(this);
		}
	}
}
