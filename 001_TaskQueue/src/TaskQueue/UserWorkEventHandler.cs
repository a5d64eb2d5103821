/*
 * Declares a generic handler taking TaskQueue<T>.EnqueueEventArgs, an empty nested EventArgs
 * subclass.
 */
namespace TaskQueue
{
    public delegate void UserWorkEventHandler<T>(object sender, TaskQueue<T>.EnqueueEventArgs e);
}

namespace TaskQueue
{
    public class TaskQueue<T>
    {
        public class EnqueueEventArgs : System.EventArgs
        {
        }
    }
}
