namespace TaskQueue
{
    public delegate void UserWorkEventHandler<T>(object sender, TaskQueue<T>.EnqueueEventArgs e);
}
