using System;
using System.Threading.Tasks;

namespace AssistanceApp
{
    public static class TaskErrorHandler
    {
        /// <summary>
        /// Lets the task run without being awaited; an exception it ends with is logged instead of
        /// being lost or crashing the caller.
        /// </summary>
        public static async void FireAndForgetSafeAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "FireAndForgetSafeAsync");
            }
        }
    }
}
