// Stand-ins for the host's dialogs (AlnoZa.DialogForms): the progress window with a bar, a list
// of lines and a Stop button that becomes Close, and the message box.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
	public enum ProgressDisplayMode
	{
		TextAndProgressBar,
		modeProgressClosedCloseButton
	}

	public enum ProgressColorKind
	{
		Complete,
		Error
	}

	public interface IProgressForm
	{
		bool Ready { get; }
		ProgressDisplayMode DisplayMode { get; set; }
		void SetProgress(double percent);
		void SetTotalProgress(double percent);
		void AddProcessString(string text);
		void RemoveLastProcessString();
		void HideAndClear();
		Color GetColor(ProgressColorKind kind);
	}

	public class FormProgress : Form, IProgressForm
	{
		public enum CommonIcons
		{
			Ok,
			Error
		}

		private readonly Action stop;

		private readonly Form owner;

		private readonly ProgressBar bar = new ProgressBar { Dock = DockStyle.Top };

		private readonly ListView lines = new ListView { Dock = DockStyle.Fill, View = View.Details, HeaderStyle = ColumnHeaderStyle.None, SmallImageList = new ImageList() };

		private readonly Button button = new Button { Dock = DockStyle.Bottom, Text = "Stop" };

		private ProgressDisplayMode displayMode;

		private string caption;

		public FormProgress(Action stop, Form owner)
		{
			this.stop = stop;
			this.owner = owner;
			ClientSize = new Size(420, 220);
			lines.Columns.Add("", 800);
			lines.SmallImageList.Images.Add(SystemIcons.Information);
			lines.SmallImageList.Images.Add(SystemIcons.Error);
			button.Click += (sender, e) =>
			{
				if (displayMode == ProgressDisplayMode.modeProgressClosedCloseButton)
				{
					Close();
				}
				else
				{
					stop();
				}
			};
			Controls.Add(lines);
			Controls.Add(bar);
			Controls.Add(button);
			Shown += (sender, e) => Ready = true;
		}

		public bool ShowProgressInCaption { get; set; }

		public bool Ready { get; private set; }

		public ProgressDisplayMode DisplayMode
		{
			get { return displayMode; }
			set
			{
				displayMode = value;
				OnUi(() => button.Text = value == ProgressDisplayMode.modeProgressClosedCloseButton ? "Close" : "Stop");
			}
		}

		public void ShowProgressForm(string caption, bool modal)
		{
			this.caption = caption;
			Text = caption;
			if (modal)
			{
				ShowDialog(owner);
			}
			else
			{
				Show(owner);
			}
		}

		// One bar shows both the current and the total progress, in percent.
		public void SetProgress(double percent)
		{
			OnUi(() =>
			{
				bar.Value = (int)Math.Max(0, Math.Min(100, percent));
				if (ShowProgressInCaption)
				{
					Text = string.Format("{0}% {1}", bar.Value, caption);
				}
			});
		}

		public void SetTotalProgress(double percent)
		{
			SetProgress(percent);
		}

		public void AddProcessString(string text)
		{
			OnUi(() => lines.Items.Add(text));
		}

		public void AddProcessString(string text, CommonIcons icon, Color color)
		{
			OnUi(() => lines.Items.Add(new ListViewItem(text, (int)icon) { ForeColor = color }));
		}

		public void RemoveLastProcessString()
		{
			OnUi(() =>
			{
				if (lines.Items.Count > 0)
				{
					lines.Items.RemoveAt(lines.Items.Count - 1);
				}
			});
		}

		public void HideAndClear()
		{
			OnUi(() =>
			{
				Hide();
				lines.Items.Clear();
			});
		}

		public Color GetColor(ProgressColorKind kind)
		{
			return kind == ProgressColorKind.Complete ? Color.DarkGreen : Color.Red;
		}

		// Calls from the worker thread run on the window's thread.
		private void OnUi(Action action)
		{
			if (InvokeRequired)
			{
				Invoke(action);
			}
			else
			{
				action();
			}
		}
	}

	public static class MessageBoxEx
	{
		public static DialogResult Show(Form owner, string text)
		{
			return MessageBox.Show(owner, text);
		}
	}
}
