/*
 * Lets a task run without being awaited while still observing its failure.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace ApprovalCenter.Miscellaneous
{
    /// <summary>
    /// TaskExtensions method to safely handle the exception
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// ConfigureAwait(returnToCallingContext) decides whether the continuation resumes on the
        /// caller's context. When onException is null the filter fails, and the exception escapes
        /// this async void method.
        /// </summary>
        public static async void SafeFireAndForget(this Task task, bool returnToCallingContext, Action<Exception> onException = null)
        {
            try
            {
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
        }
    }
}
