/*
 * Runs a DVD export on a background worker and reports the outcome in a progress window.
 * StartCreation stores the file list, the preset and the caller's UI culture, then starts the
 * worker; bgw_DoWork waits briefly for the progress window, sets its bars and calls BuildDvd. When
 * the worker completes, OnWorkerComplete passes the succeeded and resultMessage fields to
 * ShowResult, which may play a sound, posts the message and may start an external burner through
 * LaunchBurner, depending on AfterCreationMode. Cancel only raises a flag, which OnCreatorProgress
 * turns into a progress value of -1 for its caller.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.Presets;

using Host.Loading;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
    // Inside the namespace, so that it is found before the namespace AlnoZa.Resources.
    using Resources = AlnoZa.Resources.CommonData;

    partial class ExportWorker : WorkerBase
    {
        //--------------------------------
        #region Private properties

        private IList<string> files;

        private Preset preset;

        /// <summary>
        /// Written during the background work and read later by OnWorkerComplete and LaunchBurner;
        /// it is also returned as the worker's result.
        /// </summary>
        private Boolean succeeded;

        private String resultMessage;

        /// <summary>
        /// Captured on the calling thread so the worker thread loads resource strings, such as the
        /// conversion error text, in the same language.
        /// </summary>
        private CultureInfo uiCulture;

        #endregion
        //--------------------------------
        #region Public properties

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportWorker()
        {
            InitializeWorker(this);
            // Completion is routed to ShowResult, so the result is shown only after the background
            // work has ended.
            base.Complete += OnWorkerComplete;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWorkerComplete(
            object sender,
            RunWorkerCompletedEventArgs e
        )
        {
            ShowResult(
                succeeded,
                resultMessage
            );
        }

        private string outputFolder;
        public String OutputFolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return outputFolder; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { outputFolder = value; }
        }

        private int afterCreationMode;
        /// <summary>
        /// Mode 2 skips the burner and, when HideProgressOnComplete is set, hides the window after
        /// a success; mode 1 adds extra arguments to the burner command; modes of 2 and above never
        /// launch it.
        /// </summary>
        public int AfterCreationMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return afterCreationMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { afterCreationMode = value; }
        }

        private Boolean hideProgressOnComplete;
        public Boolean HideProgressOnComplete
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return hideProgressOnComplete; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { hideProgressOnComplete = value; }
        }

        private Boolean playSoundOnFinish;
        public Boolean PlaySoundOnFinish
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return playSoundOnFinish; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { playSoundOnFinish = value; }
        }

        #endregion
        //--------------------------------
        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Int32 StartCreation(
            IList<string> filesToCreateDVD,
            Preset dvdPreset
        )
        {
            preset = dvdPreset;

            files = filesToCreateDVD;

            uiCulture = Thread.CurrentThread.CurrentUICulture;

            // Returns at once, so the 0 below says nothing about whether the export succeeded; the
            // outcome arrives through the Complete event.
            bgw.RunWorkerAsync();

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void bgw_DoWork(
            Object sender,
            DoWorkEventArgs e
        )
        {
            ExportWorker worker = default(ExportWorker);
            int waitCount = default(int);

            Thread.CurrentThread.CurrentUICulture = uiCulture;

            worker = sender as ExportWorker;

            // Polls up to 100 times at 20 ms, about two seconds at most, for the progress window
            // to become ready, and stops early when there is no window at all.
            for (waitCount = 0; waitCount < 100; waitCount++)
            {
                Thread.Sleep(20);

                if (worker.iprogress == null || worker.iprogress.Ready)
                {
                    break;
                }
            }

            if (worker.iprogress != null)
            {
                worker.iprogress.SetProgress(1);
                worker.iprogress.SetTotalProgress(1);
            }

            BuildDvd();

            e.Result = succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetConversionError()
        {
            // Removes the two newest progress lines and replaces them with the output folder,
            // before the error is recorded.
            iprogress.RemoveLastProcessString();
            iprogress.RemoveLastProcessString();
            iprogress.AddProcessString(
                OutputFolder
            );

            succeeded = false;

            resultMessage =
                Resources.ConversionError;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Cancel()
        {
            // Only sets the flag; OnCreatorProgress reads it on the next progress report.
            cancelled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteFiles()
        {
            // The first failing delete ends the loop and its exception is discarded, so later
            // files in the list stay on disk.
            try
            {
                foreach (String file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowResult(
            Boolean success,
            String message
        )
        {
            // Example: a success with hiding enabled and mode 2 clears the window and returns
            // before any sound, message or burner launch.
            if (success && HideProgressOnComplete && AfterCreationMode == 2)
            {
                iprogress.HideAndClear();
                return;
            }

            // Cleared so the window stays open on this path and shows the final message and close
            // button.
            HideProgressOnComplete = false;

            if (PlaySoundOnFinish)
            {
                AlnoZa.Utils.Functions.PlayFinishSound(
                    success ? AlnoZa.Utils.Functions.FinishSound.Complete : AlnoZa.Utils.Functions.FinishSound.Error);
            }

            ((FormProgress)iprogress).AddProcessString(
                message,
                success ? FormProgress.CommonIcons.Ok : FormProgress.CommonIcons.Error,
                iprogress.GetColor(success ? ProgressColorKind.Complete : ProgressColorKind.Error));

            iprogress.DisplayMode =
               ProgressDisplayMode.modeProgressClosedCloseButton;

            LaunchBurner();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LaunchBurner()
        {
            String burnerPath = default(String);
            String folder = default(String);
            String arguments = default(String);

            Process process;

            // Only a successful export with mode 0 or 1 gets past these checks.
            if (!succeeded)
            {
                return;
            }

            if (AfterCreationMode >= 2)
            {
                return;
            }

            burnerPath = null;

            // A failed registry read is logged and ends the launch without raising an error.
            try
            {
                Regedit regedit = new Regedit(
                    Programs.APP_PATHS_REG_KEY,
                    Regedit.HKEY.HKEY_LOCAL_MACHINE,
                    false
                );
                burnerPath = (String)regedit.GetValue(
                    Programs.ID.FreeDiscBurner.ToString(),
                    "");
            }
            catch (Exception)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(NativeLoader.DecryptString(642));
                }
                return;
            }

            // Also stops here when the registry did not give the path of an existing file.
            if (!File.Exists(burnerPath))
            {
                return;
            }

            // Trims backslashes from both ends, so C:\Out\ becomes C:\Out before it is put into
            // the arguments.
            folder = OutputFolder.Trim(new char[] { '\\' });

            arguments = String.Format(
                NativeLoader.DecryptString(728),
                folder,
                NativeLoader.DecryptString(750));

            if (AfterCreationMode == 1)
            {
                arguments = String.Format(
                    NativeLoader.DecryptString(768),
                    arguments,
                    NativeLoader.DecryptString(786));
            }

            process = new Process();
            process.StartInfo.FileName = burnerPath;
            process.StartInfo.Arguments = arguments;
            process.Start();
            // Disposing the Process object frees its handle but leaves the started program
            // running.
            process.Dispose();

            iprogress.HideAndClear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCreatorProgress(ref double progress)
        {
            iprogress.SetProgress(progress);

            // Lets queued window messages run during the work, so clicks such as Cancel can reach
            // the flag.
            System.Windows.Forms.Application.DoEvents();

            if (cancelled)
            {
                // Because progress is passed by ref, the caller reads this -1 as a request to
                // stop.
                progress = -1;
            }
        }

        //--------------------------------
        #endregion
    }
}
