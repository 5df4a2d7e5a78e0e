/*
 * Shows a fixed-size dialog with three radio choices and OK and Cancel buttons. Index reads and
 * sets the choice by position. Each button closes the dialog through its DialogResult, and Enter
 * and Escape press them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Resources;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
	// Chooses the step after the DVD is made, in ExportWorker.LaunchBurner's order: 0 start the
	// burner with the DVD folder, 1 the same with the burner's extra argument, 2 don't start it.
	public class LaunchBurnerForm : Form
	{
		private RadioButton[] choices;

		public LaunchBurnerForm()
		{
			string[] texts = { CommonData.StartBurner, CommonData.StartBurnerExtra, CommonData.DontStartBurner };
			Text = CommonData.AfterDvdCreation;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(420, 130);
			choices = new RadioButton[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				choices[i] = new RadioButton();
				choices[i].Text = texts[i];
				// Each choice sits 25 pixels below the one before, at tops 12, 37 and 62.
				choices[i].Location = new Point(12, 12 + 25 * i);
				choices[i].AutoSize = true;
				Controls.Add(choices[i]);
			}
			Button btnOk = new Button();
			btnOk.Text = CommonData.Ok;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(252, 95);
			Controls.Add(btnOk);
			Button btnCancel = new Button();
			btnCancel.Text = CommonData.Cancel;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(336, 95);
			Controls.Add(btnCancel);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
		}

		public int Index
		{
			// Gives -1 while no choice is checked, as after construction until Index is set.
			get { return Array.FindIndex(choices, c => c.Checked); }
			// A value outside 0 to 2 throws IndexOutOfRangeException; the buttons share one
			// container, so checking one unchecks the others.
			set { choices[value].Checked = true; }
		}
	}
}
