// The host's part, and no more: a main window with the controls that the plug-in looks up by
// name, the settings and the logger, and every action sent to the plug-in.
// Usage: Example.exe <output folder> <MPEG-2 file>...
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DownloaderYT2DvdAppExt;
using AlnoZa.Presets;
using Host;

namespace Example
{
	/// <summary>
	/// Builds the main window, then drives the extender in a fixed order: Init, SET_PRESETS, the
	/// total source size, and MAIN_FORM_LOADED once the window is first shown; the two buttons pass
	/// their clicks on as actions.
	/// </summary>
	public class HostForm : Form
	{
		public readonly AppExtender Extender = new AppExtender();

		public readonly Settings Settings = new Settings();

		public readonly List<string> Files;

		public readonly Button btnExportSettings = new Button { Name = "btnExportSettings", Bounds = new Rectangle(640, 430, 100, 25) };

		public readonly Button btnPaste = new Button { Name = "btnPaste", Text = "Paste", Bounds = new Rectangle(10, 430, 100, 25) };

		public readonly ComboBox cmbPreset = new ComboBox { Name = "cmbPreset", Bounds = new Rectangle(120, 430, 200, 25), DropDownStyle = ComboBoxStyle.DropDownList };

		public HostForm(string outputFolder, IEnumerable<string> files)
		{
			Files = files.ToList();
			Text = "Host";
			ClientSize = new Size(750, 465);
			Controls.Add(new Dl2View { Name = "dl2View", Bounds = new Rectangle(10, 10, 730, 400), View = View.List });
			Controls.Add(new Label { Name = "lblPreset", Text = "Preset:", Bounds = new Rectangle(120, 405, 150, 20) });
			Controls.Add(new ComboBox { Name = "cmbCategory", Bounds = new Rectangle(330, 430, 150, 25), Enabled = false });
			// These controls must be in Controls before Init, which finds btnPaste, cmbPreset and
			// cmbCategory there by name.
			Controls.AddRange(new Control[] { btnExportSettings, btnPaste, cmbPreset });
			// The output folder is the first command-line argument; KEEP_SOURCE_FILES starts true,
			// so the sources stay unless a caller turns it off.
			Settings.Set(Defs.PN.OUTPUT_FOLDER.ToString(), outputFolder);
			Settings.Set(Defs.PN.KEEP_SOURCE_FILES.ToString(), true);
			Extender.Init(new ConsoleLog(), this, null, Settings, null, null);
			Extender.DoAction(Defs.ACT.SET_PRESETS, this, new PresetCollection { new Preset { Name = "DVD PAL" }, new Preset { Name = "DVD NTSC" } }, null);
			// Index 0 exists only if SET_PRESETS has filled cmbPreset; on an empty list this line
			// throws ArgumentOutOfRangeException.
			cmbPreset.SelectedIndex = 0;
			Shown += (sender, e) => Extender.DoAction(Defs.ACT.MAIN_FORM_LOADED, this, null, null);
			// The size is sent in KB: two files of 1,048,576 bytes give 2048. Every file must
			// exist, or FileInfo.Length throws; with no files the size is 0.
			Extender.DoAction(Defs.ACT.CONVERSION_SET_SIZE, this, Files.Sum(f => new FileInfo(f).Length) / 1024f, null);
			btnExportSettings.Click += (sender, e) => Extender.DoAction(Defs.ACT.EXPORT_BUTTON_CLICK, this, null, null);
			// The action goes by name, so it reaches the string overload of DoAction; the preset
			// is null when none is selected.
			btnPaste.Click += (sender, e) => Extender.DoAction(Defs.ACT.PASTE_DATA.ToString(), this, Files, cmbPreset.SelectedItem);
		}

		[STAThread]
		public static void Main(string[] args)
		{
			// With no arguments, args[0] throws IndexOutOfRangeException.
			Application.Run(new HostForm(args[0], args.Skip(1)));
		}
	}
}
