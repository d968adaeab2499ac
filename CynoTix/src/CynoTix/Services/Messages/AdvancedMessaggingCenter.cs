/*
 * Keeps a queue of task names and the one currently taken. NextTask takes the next name only when
 * no task is current and dispatches "sync-start" and "scan-start" to their handlers.
 */
using System.Collections.Generic;

namespace CynoTix.Services.Messages
{
    public class AdvancedMessaggingCenter
    {
        private Queue<string> _taskQueue = new Queue<string>();
        private string _currentTask;

        public string CurrentTask => _currentTask;
        public Queue<string> TaskQueue => _taskQueue;

        private void NextTask()
        {
            // The current task is never cleared here, so once one task is taken, later calls take
            // nothing more.
            if (_currentTask != null)
            {
                return;
            }

            if (_taskQueue.Count > 0)
            {
                _currentTask = _taskQueue.Dequeue();
                switch (_currentTask)
                {
                    case "sync-start":
                        DbSyncTask();
                        break;

                    case "scan-start":
                        BleScanTask();
                        break;
                }
            }
        }

        private void BleScanTask()
        {
            
        }

        private void DbSyncTask()
        {
            _ = System.Threading.Tasks.Task.Run(() =>
            {

            });
        }
    }
}
