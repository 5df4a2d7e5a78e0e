// Stand-in for the host framework's background worker base (AlnoZa.AppFx.WorkerBase).
using System;
using System.ComponentModel;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;

namespace AlnoZa.AppFx
{
	public abstract class WorkerBase
	{
		public static ILogWriter Log;

		protected BackgroundWorker bgw;

		protected bool cancelled;

		protected IProgressForm iprogress;

		public event EventHandler<RunWorkerCompletedEventArgs> Complete;

		protected void InitializeWorker(object owner)
		{
			bgw = new BackgroundWorker();
			bgw.DoWork += (sender, e) => bgw_DoWork(owner, e);
			bgw.RunWorkerCompleted += (sender, e) => Complete?.Invoke(owner, e);
		}

		protected abstract void bgw_DoWork(object sender, DoWorkEventArgs e);

		public abstract void Cancel();

		public void SetIProgress(IProgressForm progress)
		{
			iprogress = progress;
		}
	}
}
