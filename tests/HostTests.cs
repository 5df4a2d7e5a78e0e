/*
 * Each test builds the example host in its own temporary folder and drives the plug-in through its
 * actions and buttons, pumping the Windows Forms message loop by hand. Source MPEG files are made
 * by ffmpeg and the DVD by dvdauthor, so both programs must be found on PATH. Dialogs are answered
 * from a timer on the UI thread. Console output is captured to check the log and the finish sound.
 * The Mono registry is moved to a temporary path for the burner tests. Dispose closes every open
 * form and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.DownloaderYT2DvdAppExt;
using AlnoZa.Resources;
using Example;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	// Every test drives the plug-in through the example host, as a user of the example would.
	public class HostTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets a fresh folder.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "dvdtest-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The static constructor runs once, before any test touches the registry.
		/// </summary>
		static HostTests()
		{
			// Mono keeps the registry in files; the tests keep theirs apart from the machine's.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "dvdtest-registry-" + Guid.NewGuid().ToString("N")));
		}

		public HostTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			// The list is copied first because disposing forms changes Application.OpenForms.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				form.Dispose();
			}
			Directory.Delete(dir, true);
		}

		private HostForm NewHost(params string[] names)
		{
			// Every named file must already exist, because the host sums their sizes in its
			// constructor; its output folder is dir/out.
			HostForm host = new HostForm(Path.Combine(dir, "out"), names.Select(n => Path.Combine(dir, n)));
			host.Show();
			// Lets Shown fire, so MAIN_FORM_LOADED has been sent before the test goes on.
			Application.DoEvents();
			return host;
		}

		private string MakeMpeg(string name)
		{
			// Makes half a second of PAL DVD test pattern; the exit code is not checked.
			Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=size=720x576:rate=25 -t 0.5 -target pal-dvd " + name) { WorkingDirectory = dir, UseShellExecute = false });
			ffmpeg.WaitForExit();
			return Path.Combine(dir, name);
		}

		private static void PumpUntil(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "timed out");
				// Pumping also runs the progress window's calls, which the worker thread makes
				// through Invoke and which wait for the UI thread, and it runs the worker's
				// completion.
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		// Pastes the host's files and waits until the extender has handled the worker's completion.
		private string Paste(HostForm host)
		{
			host.Settings.Set(Defs.PN.KEEP_SOURCE_FILES.ToString(), false);
			host.btnPaste.PerformClick();
			WaitForResult(host);
			// The folder name carries more after "out", so it is found by pattern; Single fails
			// unless there is exactly one.
			return Directory.GetDirectories(dir, "out*").Single();
		}

		// The progress window shows the result, or is hidden, once the worker's completion is handled.
		private static void WaitForResult(HostForm host)
		{
			// The progress window is the host's only owned form; Single fails if there is none.
			FormProgress progress = (FormProgress)host.OwnedForms.Single();
			// Done once the window is hidden or has switched to its Close button.
			PumpUntil(() => !progress.Visible || progress.DisplayMode == ProgressDisplayMode.modeProgressClosedCloseButton);
		}

		// Acts on the next modal window from the UI thread, as soon as it is open.
		private static void OnDialog(Action<Form> act)
		{
			// A Forms timer ticks on the UI thread, and ShowDialog runs its own message loop, so
			// ticks still come while the dialog blocks the caller.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (sender, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (dialog != null)
				{
					timer.Stop();
					act(dialog);
				}
			};
			timer.Start();
		}

		private static string Capture(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				// Restored in finally, so a failing action does not leave the console redirected.
				Console.SetOut(console);
			}
			return output.ToString();
		}

		[Fact]
		public void InitRegistersBurnerIndexAndControlsMoveOnceAfterSetPresetsAndMainFormLoaded()
		{
			HostForm host = NewHost();
			Assert.Equal("0", host.Settings.GetString(Defs.PN.BURNER_INDEX.ToString()));
			Assert.Equal(CommonData.CreateDVD, host.btnExportSettings.Text);
			Control view = host.Controls["dl2View"], label = host.Controls["lblPreset"];
			// The example's dl2View is 400 high and its lblPreset at 405.
			Assert.Equal(new[] { 400 - 65, 405 - 65 }, new[] { view.Height, label.Top });
			host.btnExportSettings.Text = "";
			// Sent by name through the string overload; the controls must not move a second time.
			host.Extender.DoAction("MAIN_FORM_LOADED", host, null, null);
			Assert.Equal(CommonData.CreateDVD, host.btnExportSettings.Text);
			Assert.Equal(new[] { 400 - 65, 405 - 65 }, new[] { view.Height, label.Top });
		}

		[Fact]
		public void SetPresetsAddsTheBarAndLabelsOnce()
		{
			HostForm host = NewHost();
			// A second SET_PRESETS with an empty collection; the preset list keeps the two presets
			// the host sent first.
			host.Extender.DoAction(Defs.ACT.SET_PRESETS, host, new AlnoZa.Presets.PresetCollection(), null);
			Assert.Single(host.Controls.OfType<DiscSizeBar>());
			Assert.Equal(5, host.Controls.OfType<Label>().Count());
			Assert.Equal(new[] { "DVD PAL", "DVD NTSC" }, host.cmbPreset.Items.Cast<object>().Select(p => p.ToString()));
		}

		[Fact]
		public void ConversionSetSizeShowsAFloatAndLogsAnythingElse()
		{
			HostForm host = NewHost();
			DiscSizeBar bar = host.Controls.OfType<DiscSizeBar>().Single();
			Control category = host.Controls["cmbCategory"];
			// 4,718,592 KB is 4.5 GiB, which fits within the disc-size bar's scale.
			host.Extender.DoAction(Defs.ACT.CONVERSION_SET_SIZE, host, 4718592f, null);
			Assert.Equal(4718592f, bar.Value);
			Assert.True(category.Enabled);
			// A boxed int is not a float, so it is logged as an error and the bar keeps its value.
			string log = Capture(() => host.Extender.DoAction(Defs.ACT.CONVERSION_SET_SIZE, host, 12, null));
			Assert.Contains("ERROR", log);
			Assert.Equal(4718592f, bar.Value);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void BurnerDialogSavesTheChoiceOnlyOnOk(bool ok)
		{
			HostForm host = NewHost();
			// Queued before the click, because the export button opens the burner dialog modally
			// and PerformClick returns only after it closes.
			OnDialog(dialog =>
			{
				((LaunchBurnerForm)dialog).Index = 1;
				((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
			});
			host.btnExportSettings.PerformClick();
			Assert.Equal(ok ? 1 : 0, host.Settings.GetInt(Defs.PN.BURNER_INDEX.ToString()));
			Assert.Equal(!ok, host.Extender.Get(Defs.PN.ICM_OBJECT));
		}

		[Fact]
		public void PasteWithoutFilesOrPresetOnlyShowsAMessage()
		{
			HostForm host = NewHost();
			OnDialog(dialog => dialog.Close());
			// With no files the extender only shows a message box, which the timer closes.
			host.Extender.DoAction(Defs.ACT.PASTE_DATA, host, host.Files, host.cmbPreset.SelectedItem);
			OnDialog(dialog => dialog.Close());
			// With no preset the same happens; nothing but the source appears in the folder.
			host.Extender.DoAction(Defs.ACT.PASTE_DATA, host, new[] { MakeMpeg("a.mpg") }, null);
			Assert.Equal(new[] { "a.mpg" }, Directory.GetFileSystemEntries(dir).Select(Path.GetFileName));
		}

		[Fact]
		public void PasteAuthorsEveryFileIntoAStampedDvdFolder()
		{
			MakeMpeg("a.mpg");
			MakeMpeg("b.mpg");
			HostForm host = NewHost("a.mpg", "b.mpg");
			// Mode 2 starts no burner; CONVERSION_DONE asks for the progress window to be hidden
			// on success.
			host.Settings.Set(Defs.PN.BURNER_INDEX.ToString(), 2);
			host.Settings.Set(Defs.PN.CONVERSION_DONE.ToString(), true);
			string output = Paste(host);
			Assert.StartsWith("out#", Path.GetFileName(output));
			// One title set per file (VTS_01, VTS_02) plus VIDEO_TS.IFO from the table-of-contents
			// run.
			foreach (string name in new[] { "VIDEO_TS.IFO", "VTS_01_0.IFO", "VTS_01_1.VOB", "VTS_02_0.IFO", "VTS_02_1.VOB" })
			{
				Assert.True(File.Exists(Path.Combine(output, "VIDEO_TS", name)), name);
			}
			// Hidden on success when asked to, with no burner to start.
			Assert.Equal(true, host.Extender.Get(Defs.PN.CONVERSION_DONE));
			Assert.False(host.OwnedForms.Single().Visible);
			// The sources are deleted because Paste turned KEEP_SOURCE_FILES off and the DVD was
			// made.
			Assert.DoesNotContain(host.Files, File.Exists);
		}

		[Fact]
		public void ARejectedFileEndsInTheConversionError()
		{
			// dvdauthor rejects this file.
			File.WriteAllText(Path.Combine(dir, "bad.mpg"), "not MPEG");
			HostForm host = NewHost("bad.mpg");
			host.Settings.Set(Defs.PN.CONVERSION_DONE.ToString(), true);
			host.Settings.Set(Defs.PN.USE_PAL.ToString(), true);
			string log = Capture(() => Paste(host));
			Assert.Contains("finish sound: Error", log);
			Assert.Equal(false, host.Extender.Get(Defs.PN.CONVERSION_DONE));
			Assert.Equal(ProgressDisplayMode.modeProgressClosedCloseButton, ((FormProgress)host.OwnedForms.Single()).DisplayMode);
			// No DVD, so the sources stay although KEEP_SOURCE_FILES is off.
			Assert.True(File.Exists(host.Files[0]));
		}

		[Fact]
		public void StopEndsTheBuildAfterTheCurrentFile()
		{
			MakeMpeg("a.mpg");
			MakeMpeg("b.mpg");
			HostForm host = NewHost("a.mpg", "b.mpg");
			host.Settings.Set(Defs.PN.KEEP_SOURCE_FILES.ToString(), false);
			host.btnPaste.PerformClick();
			// Stop is pressed before any pumping, so the first file is still authored but the
			// second file and the table of contents are not.
			host.OwnedForms.Single().Controls.OfType<Button>().Single().PerformClick();
			WaitForResult(host);
			Assert.True(host.Files.All(File.Exists));
			string video = Path.Combine(Directory.GetDirectories(dir, "out*").Single(), "VIDEO_TS");
			Assert.Equal(new[] { "VTS_01_0.BUP", "VTS_01_0.IFO", "VTS_01_1.VOB" }, Directory.GetFiles(video).Select(Path.GetFileName).OrderBy(n => n));
		}

		[Theory]
		[InlineData(0, true, "#728\n")]
		[InlineData(1, true, "#768\n")]
		[InlineData(2, true, null)]
		[InlineData(0, false, null)]
		public void TheBurnerStartsByMode(int mode, bool registered, string arguments)
		{
			string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\FreeDiscBurner";
			string log = Path.Combine(dir, "burner.log");
			// The started program is expected to write its arguments into this file.
			Environment.SetEnvironmentVariable("BURNER_LOG", log);
			if (registered)
			{
				// The App Paths default value points at the burner script under stubs, found
				// relative to the test binaries.
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + key, "", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/burner")));
			}
			else
			{
				// false: a missing key does not throw.
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			}
			MakeMpeg("a.mpg");
			HostForm host = NewHost("a.mpg");
			host.Settings.Set(Defs.PN.BURNER_INDEX.ToString(), mode);
			Paste(host);
			PumpUntil(() => arguments == null || File.Exists(log));
			// Gives a burner that should not start time to write its log, and lets one that did
			// start finish writing.
			Thread.Sleep(200);
			// Modes 0 and 1 pass different arguments; mode 2, or no App Paths entry, leaves no
			// log.
			Assert.Equal(arguments, File.Exists(log) ? File.ReadAllText(log) : null);
		}
	}
}
