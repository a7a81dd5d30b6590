/*
 * Holds the state of one garbage pass, with the file list, progress bar and per-percent step, and
 * the mode given to the constructor.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace RalriNia.Model.Garbage
{
    public class GarbageResult
    {
        GaldeVexMode mode;
        public GarbageResult(GaldeVexMode mode)
        {
            this.mode = mode;
        }
        public bool IsCheckingCanDelete = false;

        /// <summary>
        /// Both flags read the mode stored at construction, so they cannot change for this result
        /// afterwards.
        /// </summary>
        public bool IsAnalizeMode => mode.Equals(GaldeVexMode.Analize);
        public bool IsClearingMode => mode.Equals(GaldeVexMode.Clearing);

        public List<GarbageFile> garbageItems;

        public double countOnePercent;
        public ProgressBar progressBar;

    }
}
