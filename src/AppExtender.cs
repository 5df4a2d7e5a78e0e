/*
 * Extends the base converter's main form for making DVDs: it adds a disc-size bar with labels,
 * looks up existing form controls by name, and routes host actions through DoAction. Init must run
 * first so the burner index setting and the control lookups exist, and SET_PRESETS then builds the
 * extra controls once. A paste starts an ExportWorker that writes into a new time-stamped folder
 * under the output folder, with a progress form attached. When the worker reports success, the
 * pasted source files are deleted unless the keep-sources setting is on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using Host.Loading;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
	public class AppExtender : YTConverterAppExt.AppExtender
	{
		/// <summary>
		/// Files from the latest paste, kept so OnWorkerComplete can delete them.
		/// </summary>
		private IList<string> sourceFiles;

		/// <summary>
		/// Only its null check is used: it is non-null until MoveControls has run once.
		/// </summary>
		private List<Control> controls;

		private Dl2View dl2View;

		private Button btnExportSettings;

		private Label lblExtra;

		private Label lblPreset;

		private Label lblOccupiedSpace;

		private Label lblSize;

		private Label lblDvd;

		private Label lblDvdDl;

		private DiscSizeBar discSizeBar;

		/// <summary>
		/// A new worker is created for each paste and replaces the previous one.
		/// </summary>
		private ExportWorker exportWorker;

		/// <summary>
		/// Set by ShowBurnerSettings and returned by Get for ICM_OBJECT.
		/// </summary>
		private bool burnerCancelled;

		public AppExtender()
		{
			controls = new List<Control>();
		}

		public override void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
		{
			base.Init(log, mainForm, locMgr, propsCacheAndProvider, propman, regKey);
			((IPropsSaveToHelper)provider).AddStorableValue(Defs.PN.BURNER_INDEX.ToString(), 0);
			WireEventsToFormControls();
		}

		public override object DoAction(string action, Form form, object obj1, object obj2)
		{
			// Converts the action name to the enum and uses the typed overload, so both entry
			// points behave the same.
			return DoAction(Helper<Defs.ACT>.StringToEnum(action), form, obj1, obj2);
		}

		public override object DoAction(Defs.ACT action, Form form, object obj1, object obj2)
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info("action " + action + " is processing");
			}
			// Any exception from a handler, such as a failed cast of obj1, is logged here, and the
			// method returns null either way.
			try
			{
				switch (action)
				{
				case Defs.ACT.SET_PRESETS:
					presets = obj1 as PresetCollection;
					ModifyForm();
					break;
				case Defs.ACT.MAIN_FORM_LOADED:
					btnExportSettings.Text = CommonData.CreateDVD;
					lblOccupiedSpace.Text = CommonData.OccupiedSpace;
					MoveControls();
					break;
				case Defs.ACT.EXPORT_BUTTON_CLICK:
					ShowBurnerSettings();
					break;
				case Defs.ACT.PASTE_DATA:
					OnPaste(obj1 as IList<string>, obj2 as Preset);
					break;
				case Defs.ACT.CONVERSION_SET_SIZE:
					// Keeps the category combo enabled state in step with the preset combo. The
					// (float) cast unboxes obj1, so it must be a boxed float.
					cmbCategory.Enabled = cmbPreset.Enabled;
					UpdateSizeDisplay((float)obj1);
					break;
				}
			}
			catch (Exception ex)
			{
				Log.Error(NativeLoader.DecryptString(52) + ex.Message);
			}
			return null;
		}

		private FormProgress CreateProgressForm()
		{
			// OnStopProgress is handed to the form, so stopping from the progress window cancels
			// the current worker.
			FormProgress progressForm = new FormProgress(OnStopProgress, parentMainForm);
			progressForm.ShowProgressInCaption = true;
			progressForm.Icon = parentMainForm.Icon;
			progressForm.DisplayMode = ProgressDisplayMode.TextAndProgressBar;
			// Needs exportWorker to be set already, which is why OnPaste creates the worker before
			// calling this.
			exportWorker.SetIProgress(progressForm);
			return progressForm;
		}

		private void OnStopProgress()
		{
			exportWorker.Cancel();
		}

		protected override void ModifyForm()
		{
			// The controls below are built only on the first call, and later SET_PRESETS actions
			// return early.
			if (!firstTimeModifyFormCall)
			{
				return;
			}
			base.ModifyForm();
			MoveControls();
			firstTimeModifyFormCall = false;
			discSizeBar = new DiscSizeBar(false);
			parentMainForm.Controls.Add(discSizeBar);
			// Places the bar 25 pixels above the paste button, and the occupied-space label sits
			// just above the bar.
			discSizeBar.Location = new Point(btnPaste.Left, btnPaste.Top - 25 - discSizeBar.Height);
			discSizeBar.Width += 10;
			discSizeBar.Anchor = AnchorStyles.Bottom;
			lblOccupiedSpace = new Label();
			lblOccupiedSpace.Text = CommonData.OccupiedSpace;
			lblOccupiedSpace.Location = new Point(btnPaste.Left - 3, discSizeBar.Top - lblOccupiedSpace.Height + 3);
			lblOccupiedSpace.Anchor = AnchorStyles.Bottom;
			lblOccupiedSpace.AutoSize = true;
			parentMainForm.Controls.Add(lblOccupiedSpace);
			lblSize = new Label();
			// Must follow lblOccupiedSpace's setup, because UpdateSizeLabel positions lblSize from
			// that label's bounds.
			UpdateSizeLabel(0f);
			lblSize.Anchor = AnchorStyles.Bottom;
			parentMainForm.Controls.Add(lblSize);
			lblDvd = new Label();
			lblDvd.Text = CommonData.Dvd;
			// lblDvd starts 235 pixels past the right edge of the occupied-space label, and
			// lblDvdDl starts 235 pixels past lblDvd.
			lblDvd.Location = new Point(lblOccupiedSpace.Left + lblOccupiedSpace.Width + 235, lblOccupiedSpace.Top);
			lblDvd.Anchor = AnchorStyles.Bottom;
			parentMainForm.Controls.Add(lblDvd);
			lblDvdDl = new Label();
			lblDvdDl.Text = CommonData.DvdDl;
			lblDvdDl.Location = new Point(lblDvd.Left + lblDvd.Width + 235, lblOccupiedSpace.Top);
			lblDvdDl.Anchor = AnchorStyles.Bottom;
			parentMainForm.Controls.Add(lblDvdDl);
			UpdateSizeDisplay(0f);
		}

		private void WireEventsToFormControls()
		{
			// The indexer with `as` gives null when a control with this name is missing or has a
			// different type.
			btnExportSettings = parentMainForm.Controls["btnExportSettings"] as Button;
			dl2View = parentMainForm.Controls["dl2View"] as Dl2View;
			lblPreset = parentMainForm.Controls["lblPreset"] as Label;
		}

		private void MoveControls()
		{
			// The first call shrinks dl2View by 65 pixels and raises lblPreset by 65 pixels;
			// later calls (SET_PRESETS and MAIN_FORM_LOADED both call it) leave them in place.
			if (controls != null)
			{
				dl2View.Height -= 65;
				lblPreset.Top -= 65;
				controls = null;
			}
		}

		public object Get(string name)
		{
			// Always null; only the enum overload answers any names.
			return null;
		}

		public object Get(Defs.PN name)
		{
			if (name == Defs.PN.ICM_OBJECT)
			{
				return burnerCancelled;
			}
			if (name == Defs.PN.CONVERSION_DONE)
			{
				// Reads the current worker, so it reflects the settings copied in at the latest
				// paste.
				return exportWorker.HideProgressOnComplete;
			}
			return null;
		}

		public void UpdateSizeDisplay(float sizeInKb)
		{
			discSizeBar.Value = sizeInKb;
			UpdateSizeLabel(sizeInKb);
		}

		private void UpdateSizeLabel(float sizeInKb)
		{
			// Divides by 1024 twice, so 2,097,152 gives 2.
			lblSize.Text = string.Format(NativeLoader.DecryptString(200), sizeInKb / 1024f / 1024f);
			lblSize.Location = new Point(lblOccupiedSpace.Left + lblOccupiedSpace.Width + 5, lblOccupiedSpace.Top);
		}

		private void ShowBurnerSettings()
		{
			LaunchBurnerForm form = new LaunchBurnerForm();
			// The dialog opens with the saved index. Any result other than Cancel stores the new
			// index and clears burnerCancelled.
			form.Index = provider.GetInt(Defs.PN.BURNER_INDEX.ToString());
			if (form.ShowDialog() != DialogResult.Cancel)
			{
				burnerCancelled = false;
				provider.Set(Defs.PN.BURNER_INDEX.ToString(), form.Index);
				return;
			}
			burnerCancelled = true;
		}

		private void OnPaste(IList<string> files, Preset preset)
		{
			if (files == null || files.Count == 0)
			{
				MessageBoxEx.Show(parentMainForm, NativeLoader.DecryptString(222));
				return;
			}
			if (preset == null)
			{
				MessageBoxEx.Show(parentMainForm, NativeLoader.DecryptString(290));
				return;
			}
			if (Log.IsDebugEnabled)
			{
				Log.Debug(NativeLoader.DecryptString(358));
			}
			// GenerateDvdFilesPath runs outside the try below, so its exceptions go to DoAction's
			// catch.
			string outputFolder = GenerateDvdFilesPath();
			try
			{
				if (!Directory.Exists(outputFolder))
				{
					Directory.CreateDirectory(outputFolder);
				}
			}
			catch (Exception ex)
			{
				Log.Debug(NativeLoader.DecryptString(392) + outputFolder + NativeLoader.DecryptString(452));
				Log.Debug(ex.Message);
				// If the folder cannot be created, the export falls back to the plain output
				// folder setting.
				outputFolder = provider.GetString(Defs.PN.OUTPUT_FOLDER.ToString());
				Log.Debug(NativeLoader.DecryptString(458) + outputFolder);
			}
			exportWorker = new ExportWorker();
			exportWorker.Complete += OnWorkerComplete;
			FormProgress formProgress = CreateProgressForm();
			exportWorker.OutputFolder = outputFolder;
			exportWorker.AfterCreationMode = provider.GetInt(Defs.PN.BURNER_INDEX.ToString());
			exportWorker.HideProgressOnComplete = provider.GetBool(Defs.PN.CONVERSION_DONE.ToString());
			exportWorker.PlaySoundOnFinish = provider.GetBool(Defs.PN.USE_PAL.ToString());
			// Stored before starting so the completion handler deletes exactly this paste's files.
			sourceFiles = files;
			// Starts the worker and then shows the progress form.
			exportWorker.StartCreation(files, preset);
			formProgress.ShowProgressForm(outputFolder, false);
		}

		private void OnWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			// The sources go only after a DVD was made; e.Result is the worker's succeeded.
			if (provider.GetBool(Defs.PN.KEEP_SOURCE_FILES.ToString()) || e.Error != null || !(bool)e.Result)
			{
				return;
			}
			// Files already gone are skipped and failed deletions are ignored, so one locked file
			// does not stop the rest.
			foreach (string file in sourceFiles)
			{
				if (File.Exists(file))
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private string GenerateDvdFilesPath()
		{
			string folder = provider.GetString(Defs.PN.OUTPUT_FOLDER.ToString());
			// Trimming a trailing backslash makes GetDirectoryName return the real parent. For
			// example, C:\Out\ becomes C:\Out, whose parent is C:\.
			if (folder.EndsWith("\\"))
			{
				folder = folder.Substring(0, folder.Length - 1);
			}
			string parent = Path.GetDirectoryName(folder);
			string stamp = currentDateTimeAsString();
			if (!string.IsNullOrEmpty(parent))
			{
				// Takes the last segment, including any leading separator. If it looks like a time
				// stamp, the parent is used instead, so new stamped folders are not nested inside
				// older ones.
				string lastPart = folder.Substring(parent.Length);
				Regex regex = new Regex(BuildDateTimePattern());
				if (regex.IsMatch(lastPart))
				{
					folder = parent;
				}
			}
			if (!folder.EndsWith(NativeLoader.DecryptString(536)))
			{
				folder = folder + NativeLoader.DecryptString(542);
			}
			string dvdFolder = folder + NativeLoader.DecryptString(548) + stamp + NativeLoader.DecryptString(560);
			// Created here as well, so OnPaste's Directory.Exists check usually finds the folder
			// already present.
			if (!Directory.Exists(dvdFolder))
			{
				Directory.CreateDirectory(dvdFolder);
			}
			return dvdFolder;
		}

		private string currentDateTimeAsString()
		{
			DateTime now = DateTime.Now;
			// Short date and long time strings follow the current culture.
			string date = now.ToShortDateString();
			string time = now.ToLongTimeString();
			char[] invalidChars = " /\\|*?:".ToCharArray();
			// Replaces space, slashes, pipe, asterisk, question mark and colon with underscores,
			// so 9:05:07 AM becomes 9_05_07_AM.
			foreach (char oldChar in invalidChars)
			{
				date = date.Replace(oldChar, '_');
				time = time.Replace(oldChar, '_');
			}
			return string.Format("{0}_{1}", date, time);
		}

		private string BuildDateTimePattern()
		{
			string stamp = currentDateTimeAsString();
			// Parentheses become '.', so in the pattern they match any character instead of
			// forming groups.
			stamp = stamp.Replace('(', '.');
			stamp = stamp.Replace(')', '.');
			string pattern = NativeLoader.DecryptString(596);
			Regex regex = new Regex(pattern);
			return regex.Replace(stamp, pattern);
		}
	}
}
