/*
 * Declares status reporting for a running task. progressValue defaults to -1 when no progress
 * figure is given.
 */
namespace GroundSchool.Core.Network
{
    using GroundSchool.Core;

    public enum TaskStatus { Working, Failed, Completed, Cancelled }

    public interface ITaskUI
    {
        void SetStatus(TaskStatus status, string text, float progressValue = -1);
    }
}
