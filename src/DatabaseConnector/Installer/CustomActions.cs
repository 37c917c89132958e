/*
 * Installer custom actions that manage the Windows service "SIGNATURE365DCS" and an event log
 * source. CheckServiceRunning stops the service if it is running and records a successful stop in
 * the session property SERVICE_WAS_STOPPED. UpdateServiceRegistration sets the service's
 * executable, display name, description and automatic start, and StartService starts it. The stop
 * and start actions turn any exception into Failure after showing its message to the user.
 */
using System;

using Microsoft.Deployment.WindowsInstaller;

using Evtalor.RuntimeSupport.CustomActions;

namespace DatabaseConnector.Installer
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult CreateEventSource(Session session)
        {
            return session.CreateEventSource("Signature 365 Database Connector");
        }

        [CustomAction]
        public static ActionResult CheckServiceRunning(Session session)
        {
            // Both the try and the catch path overwrite this value, so the action ends with either
            // Success or Failure.
            ActionResult retVal = ActionResult.NotExecuted;
            session.Log("Begin CheckServiceRunning");
            try
            {
                ServiceState state = ServiceHelper.GetServiceStatus("SIGNATURE365DCS");

                // Only a running service is stopped; a service that is not installed, or in any
                // other state, is just logged and the action still succeeds.
                if (state == ServiceState.Running)
                {
                    session.Log("Stopping the service...");
                    session.DisplayStatusInUI("Stopping the Database Connector Service");
                    bool wasStopped = ServiceHelper.StopService("SIGNATURE365DCS");
                    session.Log("wasStopped = {0}", wasStopped);

                    if (wasStopped)
                    {
                        // Set only when StopService reports true; if it returns false, the
                        // property is left as it was.
                        session["SERVICE_WAS_STOPPED"] = bool.TrueString;
                    }
                }
                else if (state == ServiceState.NotInstalled)
                {
                    session.Log("The service is not installed");
                }
                else
                {
                    session.Log("Stop not required; current state = {0}", state);
                }
                retVal = ActionResult.Success;
            }
            catch (Exception x)
            {
                session.DisplayErrorMessage("Failed to check if the service is running: {0}", x.Message);
                retVal = ActionResult.Failure;
            }
            session.Log("End CheckServiceRunning");

            return retVal;
        }

        [CustomAction]
        public static ActionResult UpdateServiceRegistration(Session session)
        {
            // Registration is handed to the session extension with the auto-start boot flag, and
            // its ActionResult is returned unchanged.
            return session.UpdateServiceRegistration(
                "SIGNATURE365DCS",
                "Evtalor.Signature365.DatabaseConnector.Service.exe",
                "Evtalor Signature 365 Database Connector",
                "Synchronises users from a database to Signature 365.",
                ServiceBootFlag.AutoStart
            );
        }

        [CustomAction]
        public static ActionResult StartService(Session session)
        {
            ActionResult retVal = ActionResult.NotExecuted;
            session.Log("Begin RestartService");
            try
            {
                session.Log("Starting the service...");
                session.DisplayStatusInUI("Starting the Database Connector Service");
                bool wasStarted = ServiceHelper.StartService("SIGNATURE365DCS");
                session.Log("wasStarted = {0}", wasStarted);

                // Success does not depend on wasStarted: a false result is only logged, and only
                // an exception yields Failure.
                retVal = ActionResult.Success;
            }
            catch (Exception x)
            {
                session.DisplayErrorMessage("Failed to restart the service : {0}", x.Message);
                retVal = ActionResult.Failure;
            }
            session.Log("End StartService");

            return retVal;
        }
    }
}
