using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a synchronization run found, one action per synchronizer, and how many of its tasks are done.
    /// </summary>
    public class SyncConnectionResult
    {
        private readonly List<SyncConnectionAction> actions = new List<SyncConnectionAction>();

        public SyncConnectionResult(int taskCount, string dataSourceId, string repositoryId)
        {
            TaskCount = taskCount;
            DataSourceId = dataSourceId;
            RepositoryId = repositoryId;
        }

        public int TaskCount { get; }

        public int CompletedTaskCount { get; set; }

        public string DataSourceId { get; }

        public string RepositoryId { get; }

        public SyncConnectionAction[] Actions
        {
            get
            {
                lock (actions)
                {
                    return actions.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds the action of one synchronizer and counts its task as done.
        /// </summary>
        public void Complete(SyncConnectionAction action)
        {
            lock (actions)
            {
                actions.Add(action);
                CompletedTaskCount++;
            }
        }
    }
}
