/*
 * Contract for reporting progress and status of work that can be cancelled.
 */
namespace BelleLix.ViewModels
{
    public interface IProgressContext
    {
        bool Canceled { get;}
        void UpdateProgress(double progress);
        void UpdateStatus(string status);
        void Finish();
    }
}
