using System.Collections.Generic;
using System.Windows.Controls;

namespace RalriNia.Model.Garbage
{
    public class GarbageResult
    {
        GaldeVexMode JMode;
        /// <summary>
        /// The mode is set only here, so both mode flags stay constant for the object's life.
        /// </summary>
        public GarbageResult(GaldeVexMode JMode)
        {
            this.JMode = JMode;
        }
        public bool IsCheckingCanDelete = false;

        public bool IsAnalizeMode => JMode.Equals(GaldeVexMode.Analize);
        public bool IsClearingMode => JMode.Equals(GaldeVexMode.Clearing);

        public List<GarbageFile> garbageItems;

        public double countOnePercent;
        public ProgressBar progressBar;

    }
}
