/*
 * Authors a DVD folder by running the external dvdauthor program: one run per source file, then
 * one run for the table of contents. Before each run the name it works on goes to the progress
 * window. After each file, the percent done is passed by reference to OnCreatorProgress. A failed
 * run, or -1 coming back, stops the build through SetConversionError. Only when every run succeeds
 * does it set succeeded and the result message.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
    using Resources = AlnoZa.Resources.CommonData;

    partial class ExportWorker
    {
        //--------------------------------
        #region Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildDvd()
        {
            double progress = default(double);

            // dvdauthor authors one title set per file, then the table of contents; it takes PAL
            // or NTSC from the VIDEO_FORMAT environment variable.
            for (int i = 0; i < files.Count; i++)
            {
                iprogress.AddProcessString(files[i]);

                if (!RunDvdAuthor(String.Format("-o \"{0}\" -t \"{1}\"", OutputFolder, files[i])))
                {
                    SetConversionError();
                    return;
                }

                // Example: after file 2 of 4, 100 * 2 / 4 = 50.
                progress = 100.0 * (i + 1) / files.Count;
                OnCreatorProgress(ref progress);

                // The computed value lies between 0 and 100, so -1 can only be set by
                // OnCreatorProgress; the build then stops before the next file.
                if (progress == -1)
                {
                    SetConversionError();
                    return;
                }
            }

            iprogress.AddProcessString(OutputFolder);

            // -T runs only after every title set exists.
            if (!RunDvdAuthor(String.Format("-o \"{0}\" -T", OutputFolder)))
            {
                SetConversionError();
                return;
            }

            succeeded = true;

            resultMessage =
                Resources.DvdCreated;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean RunDvdAuthor(
            String arguments
        )
        {
            // Gives true only on exit code 0; a start that throws, such as dvdauthor not being
            // found, is logged and gives false.
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "dvdauthor";
                    process.StartInfo.Arguments = arguments;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    process.WaitForExit();

                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error(ex.Message);
                }
                return false;
            }
        }

        //--------------------------------
        #endregion
    }
}
