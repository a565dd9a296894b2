/*
 * Adapts a WinForms progress bar to the VelvirexProgress callbacks so that they can be called from
 * a worker thread. Each public method stores its argument in a field, then uses Control.Invoke to
 * run a matching parameterless method on C's UI thread, which reads that field and updates PB.
 * Invoke blocks until that method has run.
 */
using System.Windows.Forms;

namespace MelviRix
{
    class ProgressIndicator:PeltaVia.VelvirexProgress
    {
        bool abortWasRequested = false;
        Control C;
        ProgressBar PB;
        int total;
        int value;

        public ProgressIndicator(Control C,ProgressBar PB)
        {
            this.C = C;
            this.PB = PB;
        }

        private delegate void DelegateVoid_Void();

        void showProgressStart2()
        {
            abortWasRequested = false;
            // Maximum is set before Value because ProgressBar rejects a Value outside
            // Minimum..Maximum; showProgress fails the same way for any value above total.
            PB.Maximum = total;
            PB.Value = 0;
            PB.Visible = true;
        }

        public void showProgressStart(int total)
        {
            this.total = total;
            C.Invoke(new DelegateVoid_Void(showProgressStart2));
        }

        void showProgressStop2()
        {
            PB.Visible = false;
        }

        public void showProgressStop()
        {
            C.Invoke(new DelegateVoid_Void(showProgressStop2));
        }

        void showProgress2()
        {
            PB.Value = value;
        }

        public void showProgress(int value)
        {
            this.value = value;
            C.Invoke(new DelegateVoid_Void(showProgress2));
        }

        void abortRequested2()
        {
        }

        public bool abortRequested()
        {
            C.Invoke(new DelegateVoid_Void(abortRequested2));
            return abortWasRequested;
        }




    }
}
