/*
 * Pairs its own copy of a request, so later changes to the caller's command do not reach it, with
 * a response and retry count.
 */
namespace Solmera.Dalnoren.Communication.Hart
{
    internal class HartQueueItem
    {
        public HartQueueItem(HartCommand cmd, int retryCount = 0)
        {
            Request = new HartCommand(cmd);
            RetryCount = retryCount;
        }

        public HartCommand Request { get; }

        public HartCommand Response { get; set; }

        public int RetryCount { get; }
    }
}
