/*
 * Polls a Windows service until it reaches a wanted state, so starting or stopping only happens
 * from a settled state. ServiceController caches Status until Refresh is called. The wait loop
 * therefore refreshes after each sleep, and its first check sees the status that was last read.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Evtalor.Common;

namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public static class ServiceControllerExtensions
    {
        #region Public members

        /// <summary>
        /// Chains three conditional waits so that any pending transition finishes first. For
        /// example, a service that reads Stopped skips all three waits and yields false. A service
        /// in StartPending is polled until Running and yields true.
        /// </summary>
        public static bool WaitForRunningOrPaused(this ServiceController controller)
        {
            controller.WaitForState(ServiceControllerStatus.StartPending, ServiceControllerStatus.Running);
            controller.WaitForState(ServiceControllerStatus.ContinuePending, ServiceControllerStatus.Running);
            controller.WaitForState(ServiceControllerStatus.PausePending, ServiceControllerStatus.Paused);

            return ((controller.Status == ServiceControllerStatus.Running) || (controller.Status == ServiceControllerStatus.Paused));
        }

        public static bool WaitForStoppedOrPaused(this ServiceController controller)
        {
            controller.WaitForState(ServiceControllerStatus.StopPending, ServiceControllerStatus.Stopped);
            controller.WaitForState(ServiceControllerStatus.PausePending, ServiceControllerStatus.Paused);

            return ((controller.Status == ServiceControllerStatus.Stopped) || (controller.Status == ServiceControllerStatus.Paused));
        }

        public static void WaitForState(this ServiceController controller, ServiceControllerStatus required)
        {
            controller.WaitForState(default(ServiceControllerStatus?), required);
        }

        /// <summary>
        /// Polls every 100 ms until the status equals required, and throws
        /// InvalidOperationException once 120 seconds have passed. When current is null the wait
        /// always happens.
        /// </summary>
        public static void WaitForState(this ServiceController controller, ServiceControllerStatus? current, ServiceControllerStatus required)
        {
            // In the event that a waiting function is waiting on a pending state that is followed by a transition that it never sees, it can give up
            if (current != null)
            {
                if (controller.Status != current)
                {
                    return;
                }
            }

            var sw = new Stopwatch();
            sw.Start();
            while (controller.Status != required)
            {
                if (sw.ElapsedMilliseconds > 120000L)
                {
                    throw new InvalidOperationException("The service failed to enter the expected status");
                }
                Thread.Sleep(100);

                controller.Refresh();
            }
        }

        #endregion
    }
}
