/*
 * Marshals actions onto the Android UI thread and onto the thread pool. When the caller is not on
 * the UI thread, or force is set, and the action queue option is on, Invoke adds the action to a
 * tree of ThreadData queues keyed by modal session. It then blocks, polling every 10 ms, until the
 * action has been removed from the queue. With the option off, Invoke posts the action and returns
 * at once. Each ThreadData drains its queue on its own thread in FIFO order, and a child queue
 * removes itself from its parent once empty.
 */
using Daldevel.Utils.Android;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// To reproduce the functionality of the Xamarin.Forms dispatcher, otherwhise we always access this thread from the UI thread, same as Windows.
    /// </summary>
    public static class ThreadManager
    {
        /// <summary>
        /// One queue per modal session. The root has session id zero and no parent; actions added
        /// while another modal session is current go to a child keyed by that session, which is
        /// created on demand.
        /// </summary>
        class ThreadData
        {
            private readonly Action _checkQueueAction;
            private Thread _thread = null;
            private readonly Dictionary<IntPtr, ThreadData> _modalData = new Dictionary<IntPtr, ThreadData>();
            private readonly Queue<Action> _queue = new Queue<Action>();
            private readonly IntPtr _modalSessionId = IntPtr.Zero;
            /// <summary>
            /// Static, so the root and every child share one lock. Monitor locks are re-entrant, so
            /// the recursive IsInQueue and Add calls do not block themselves.
            /// </summary>
            private static readonly object _sync = new object();

            public ThreadData()
            {
            }

            public ThreadData(IntPtr modalSessionId, ThreadData parent)
                : this()
            {
                _modalSessionId = modalSessionId;
                // Runs from the child's RunAction while _sync is held, once the child's queue is
                // empty, and detaches the child from its parent's map.
                _checkQueueAction = () =>
                {
                    if (parent._modalData.ContainsKey(_modalSessionId))
                    {
                        parent._modalData.Remove(_modalSessionId);
                    }
                };
            }

            /// <summary>
            /// Searches this queue, then every child queue recursively, so an action waiting under
            /// a modal session still counts as queued.
            /// </summary>
            public bool IsInQueue(Action action)
            {
                lock (_sync)
                {
                    if (_queue.Contains(action))
                    {
                        return true;
                    }

                    foreach (ThreadData data in _modalData.Values)
                    {
                        if (data.IsInQueue(action))
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            public void Add(Action action)
            {
                lock (_sync)
                {
                    var modalSession = UIService.ModalSession;

                    // For example, with the current modal session at zero the root enqueues here.
                    // With a nonzero session the action is passed to that session's child, whose
                    // own Add then finds a matching id and enqueues. A drain thread starts only if
                    // none is running.
                    if (modalSession == _modalSessionId)
                    {
                        _queue.Enqueue(action);

                        if (_thread == null)
                        {
                            _thread = new Thread(() => RunAction());
                            _thread.Start();
                        }
                    }
                    else
                    {
                        if (!_modalData.ContainsKey(modalSession))
                        {
                            _modalData.Add(modalSession, new ThreadData(modalSession, this));
                        }

                        _modalData[modalSession].Add(action);
                    }
                }
            }

            private void RunAction()
            {
                // Stops once the queue is empty, whichever side of the condition holds.
                while ((OptionManager.Options.EnableActionQueue && _modalSessionId == IntPtr.Zero) || _queue.Count > 0)
                {
                    if (_queue == null || _queue.Count < 1)
                    {
                        break;
                    }

                    try
                    {
                        Action action;
                        lock (_sync)
                        {
                            // Peek rather than Dequeue keeps the action visible to IsInQueue until
                            // after it has been posted, so a caller waiting in Invoke is not
                            // released early.
                            action = _queue.Peek();
                        }

                        if (action != null)
                        {
                            ApplicationUtils.RunOnUIThreadNoActivity(() =>
                            {
                                try
                                {
                                    action();
                                }
                                catch (Exception ex)
                                {
                                    //failure in one UI action should not prevent others from working
                                    LogService.LogSilentError(ex);
                                }
                            });
                            
                        }

                        lock (_sync)
                        {
                            _queue.Dequeue();
                        }
                    }
                    catch
                    {
                    }
                }

                // Rechecks under the lock: an Add that ran after the last Count check saw _thread
                // still set and started no thread, so a new drain thread is started here for it.
                lock (_sync)
                {
                    if (_queue.Count > 0)
                    {
                        _thread = new Thread(() => RunAction());
                        _thread.Start();
                        return;
                    }

                    if (_modalSessionId != IntPtr.Zero && _checkQueueAction != null)
                    {
                        _checkQueueAction();
                    }

                    // Cleared under the lock, so the next Add starts a fresh drain thread.
                    _thread = null;
                }
            }
        }

        /// <summary>
        /// Fire-and-forget on the thread pool; exceptions from the action are logged silently.
        /// </summary>
        public static void Execute(Action action)
        {
            bool success = ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }));
        }

        /// <summary>
        /// This QueueUserWorkItem overload passes null as the state, so callback always receives
        /// null.
        /// </summary>
        public static void ExecuteInBackground(WaitCallback callback)
        {
            bool success = ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }));
        }

        /// <summary>
        /// Root queue with modal session id zero; every queued Invoke starts here.
        /// </summary>
        private static readonly ThreadData _threadData = new ThreadData();

        /// <summary>
        /// To reproduce the InvokeRequired of form, otherwhise we reproduce each individually. 
        /// In Xamarin, to access the UI thread, use our function, ie DispatchOnUIThread.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="force">Should we put this in our queue to get it on the UI thread, otherwhise we will not do anything while a dialog is being presented, this make sure it will be executad by OK/Cancel.</param>
        public static void Invoke(Action action, bool force = false)
        {
            if (action == null)
            {
                return;
            }

            // On the UI thread without force, the action runs synchronously and its exceptions are
            // logged.
            if (ThreadUtils.IsOnUIThread && !force)
            {
                //is on the UI Thread
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    bool result = LogService.LogSilentError(ex);
                }
            }
            else
            {
                //Do not authorize to perform action when no new windows have been opened (after clicking OK/Cancel) , no need for force to go there.
                if (OptionManager.Options.EnableActionQueue)
                { 
                    // The calling thread blocks here until the drain thread dequeues the action.
                    _threadData.Add(action);

                    while (_threadData.IsInQueue(action))
                    {
                        Thread.Sleep(10);
                    }
                }
                else
                {
                    
                    // Without the queue, the action is posted and Invoke returns without waiting
                    // for it.
                    bool result = ApplicationUtils.RunOnUIThreadNoActivity(() =>
                        {
                            try
                            {
                                action();
                            }
                            catch (Exception ex)
                            {
                                LogService.LogSilentError(ex);
                            }

						}
                    );
                }
                
            }
        }

        /// <summary>
        /// Execute moves the call to a pool thread, so the caller does not block. From that thread,
        /// Invoke takes its non-UI branch, and the login call is sent to the UI thread through the
        /// queue or by a direct post.
        /// </summary>
        public static void LoginRDMO(bool force, RDMOLoginDialogSource dialogSource)
        {
            ThreadManager.Execute(() =>
            {
                PrivateLoginRDMO(force, dialogSource);
            });
        }

        private static void PrivateLoginRDMO(bool force, RDMOLoginDialogSource dialogSource)
        {
            ThreadManager.Invoke(() =>
            {
                bool result = RDMOManager.Login(force, true, dialogSource);
            }
            , false);
        }

    }
}
