/*
 * Holds three startup tasks that are set from outside and lets callers block on each one. Each
 * task's outcome is turned into a bool instead of an exception.
 */
namespace Intel.Alrovel.Windows.Core.Context.Client
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    public class TaskManager
    {
        private Task _p2P;
        private Task _slowInit;
        private Task _modules;

        /// <summary>
        /// A task that has already completed returns true at once, whether it ran to completion,
        /// faulted or was canceled. A null task raises NullReferenceException, which the general
        /// catch logs and turns into false.
        /// </summary>
        private bool TryWait(Task task)
        {
            try
            {
                if (task.IsCompleted)
                {
                    return true;
                }
                
                if (!(!task.IsCanceled && !task.IsCompleted) || task.IsFaulted)
                {
                    return false;
                }
                task.Wait();
            }
            catch (AggregateException ae)
            {
                foreach (var ex in ae.Flatten().InnerExceptions)
                {
                    ClientCoreRuntimeContext.Instance.LogManager.LogException(this.GetType().Name, "At TryWait", ex);
                }

                Application.Current.Shutdown();
                return false;
            }
            catch (Exception ex)
            {
                ClientCoreRuntimeContext.Instance.LogManager.LogException(this.GetType().Name, "At TryWait", ex);
                return false;
            }
            
            return true;
        }

        public bool TryWaitP2P()
        {
            return TryWait(_p2P);
        }
        /// <summary>
        /// Each setter must run before the matching TryWait call; otherwise that call sees a null
        /// task and returns false.
        /// </summary>
        public void SetP2P(Task p2P)
        {
            _p2P = p2P;
        }

        public void SetModules(Task modules)
        {
            _modules = modules;
        }

        public void SetStart(Task start)
        {
            _slowInit = start;
        }

        public bool TryWaitStart()
        {
            return TryWait(_slowInit);
        }

        public bool TryWaitModules()
        {
            return TryWait(_modules);
        }
        public TaskManager()
        {

        }
    }
}
