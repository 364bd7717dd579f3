/*
 * Holds an asynchronous job for deferred execution, together with its listener queue, argument and
 * task kind. Run passes the stored listeners and argument to the delegate and awaits it, while the
 * public flags are left for the queue's owner to set and read.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using NdkCoreApiLib;

namespace PSUANetUtils.COM.Classes
{
    internal class QueueTask
    {
        public bool isCancelled;
        public bool isProcessingByQueueTask;

        private object parameters;
        private System.Func<ConcurrentQueue<INDKListener>, object, Task> task;

        public TaskType type = TaskType.Custom;

        public ConcurrentQueue<INDKListener> qListener = new ConcurrentQueue<INDKListener>();

        public QueueTask(System.Func<ConcurrentQueue<INDKListener>, object, Task> _task,
            ConcurrentQueue<INDKListener> _qListener,
            object _parameters,
            TaskType _type = TaskType.Custom)
        {
            task = _task;
            qListener = _qListener;
            parameters = _parameters;
            type = _type;
        }

        public async Task Run()
        {
            // With a null delegate, Run completes at once without doing anything.
            if (task != null)
                await task(qListener, parameters);
        }
    }
}
