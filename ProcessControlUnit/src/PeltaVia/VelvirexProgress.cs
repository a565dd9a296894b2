/*
 * Callbacks through which long-running work reports progress and asks whether to abort.
 */
namespace PeltaVia
{
    public interface VelvirexProgress
    {
        void showProgressStart(int total);
        void showProgressStop();
        void showProgress(int value);
        bool abortRequested();
    }
}
