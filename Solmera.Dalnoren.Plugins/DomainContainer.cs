/*
 * Lets an event be raised across two app domains: this MarshalByRefObject is reached through a
 * proxy, and the null lifetime service keeps that proxy from expiring.
 */
namespace Solmera.Dalnoren.Plugins
{
    using System;

    public class DomainContainer :MarshalByRefObject //used for accessing ContainedEvent between two appdomains
    {
        public event EventHandler ContainedEvent;
        public override object InitializeLifetimeService()
        {
            return null;
        }
        public void OnEventInvoke()
        {
            if (ContainedEvent != null)
                ContainedEvent(this, EventArgs.Empty);
        }

    }
}
