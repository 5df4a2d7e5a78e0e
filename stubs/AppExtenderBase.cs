// Stand-in for the host's plug-in base class (YTConverterAppExt.AppExtender): keeps what Init is
// handed, finds the host's paste button and preset lists by name and lists the presets.
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;

namespace YTConverterAppExt
{
	public class AppExtender
	{
		protected ILogWriter Log;

		protected Form parentMainForm;

		protected IPropsCache provider;

		protected Button btnPaste;

		protected ComboBox cmbCategory;

		protected ComboBox cmbPreset;

		protected PresetCollection presets;

		protected bool firstTimeModifyFormCall = true;

		public virtual void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
		{
			Log = log;
			WorkerBase.Log = log;
			parentMainForm = mainForm;
			provider = propsCacheAndProvider;
			btnPaste = mainForm.Controls["btnPaste"] as Button;
			cmbCategory = mainForm.Controls["cmbCategory"] as ComboBox;
			cmbPreset = mainForm.Controls["cmbPreset"] as ComboBox;
		}

		public virtual object DoAction(string action, Form form, object obj1, object obj2)
		{
			return null;
		}

		public virtual object DoAction(Defs.ACT action, Form form, object obj1, object obj2)
		{
			return null;
		}

		protected virtual void ModifyForm()
		{
			cmbPreset.Items.Clear();
			foreach (Preset preset in presets)
			{
				cmbPreset.Items.Add(preset);
			}
		}
	}
}
