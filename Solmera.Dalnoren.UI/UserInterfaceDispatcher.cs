using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// Runs actions on the thread of the user interface: the pages change collections the views are bound to
    /// from the threads that read and write the device.
    /// </summary>
    public static class UserInterfaceDispatcher
    {
        private static Dispatcher dispatcher;

        /// <summary>
        /// Gets or sets the dispatcher of the user interface thread. When not set, the dispatcher of the WPF
        /// application is used; without either (no user interface) actions run on the calling thread.
        /// </summary>
        public static Dispatcher Dispatcher
        {
            // The dispatcher that was set wins. Otherwise the application's dispatcher is looked
            // up on every call, not cached.
            get { return dispatcher ?? GetApplicationDispatcher(); }
            set { dispatcher = value; }
        }

        /// <summary>
        /// Runs an action on the user interface thread and waits until it has run: directly when called on
        /// that thread.
        /// </summary>
        /// <param name="action">The action.</param>
        public static void DispatchAction(Action action)
        {
            if (action == null)
            {
                return;
            }

            Dispatcher uiDispatcher = Dispatcher;
            // During shutdown the dispatcher may no longer run queued work, so the action runs on
            // the calling thread instead.
            if (uiDispatcher == null || uiDispatcher.HasShutdownStarted || uiDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Invoke blocks the calling thread until the action has run, and an exception
                // thrown by the action reaches the caller.
                uiDispatcher.Invoke(DispatcherPriority.Send, action);
            }
        }

        private static Dispatcher GetApplicationDispatcher()
        {
            try
            {
                return GetCurrentApplicationDispatcher();
            }
            catch (FileNotFoundException)
            {
                // PresentationFramework is not there (no WPF): there is no user interface thread.
                return null;
            }
        }

        /// <summary>
        /// Without inlining, Application (PresentationFramework) is resolved only when this method
        /// is compiled, which happens inside the caller's try. Inlined, the FileNotFoundException
        /// would be thrown while compiling the caller, outside its catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher GetCurrentApplicationDispatcher()
        {
            Application application = Application.Current;
            return application != null ? application.Dispatcher : null;
        }
    }
}
