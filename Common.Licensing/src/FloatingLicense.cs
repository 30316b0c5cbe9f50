/*
 * Leases a seat from a remote floating license service and keeps it alive while the WPF
 * application runs. CheckLicense asks for a lease under a fresh Guid. On success, a timer renews
 * that lease every three minutes. A failed renewal starts a background countdown that shuts the
 * application down after five minutes, unless a later renewal succeeds and cancels it. When the
 * service reports trouble reaching its auth server, the check still passes while a
 * RegistryEvaluationMonitor day count, reset on every Ok answer, triggers a warning past 30 days
 * and a shutdown past 60. ReleaseLicense stops the timer and hands the seat back.
 */
using Common.Licensing.Service;
using Common.UI.ServiceLocator;
using Infralution.Licensing.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.Timers;
using ZALRIRO.Common.Utils;
using Tomers.WPF.Localization;

namespace Common.Licensing
{
    public class FloatingLicense : ILicenseService
    {
        private readonly string _floatLicenseServiceUri;
        /// <summary>
        /// Feature ids reported by the service at the last successful grant; this list stays empty
        /// if the service cannot answer that query.
        /// </summary>
        private readonly List<Guid> _enabledFeatures = new List<Guid>();

        /// <summary>
        /// Id of the held lease. Null means no seat is held: ReleaseLicense and the timer handler
        /// then do nothing, and GetFloatingLicense requests a new seat.
        /// </summary>
        private Guid? _floatingLicenseGuid;
        private Timer _floatingLicenseTimer;
        private int _floatingLicenseMaxDatabaseUsers;
        /// <summary>
        /// Non-null while a shutdown countdown is pending; DoFloatingLicenseShutdown checks it so
        /// only one countdown runs at a time.
        /// </summary>
        private BackgroundWorker _floatingLicenseShutdownWorker;
        /// <summary>
        /// Passed as the password to every RegistryEvaluationMonitor this class creates;
        /// LicenseServiceBuilder supplies SilentWaitingMonitorKey here.
        /// </summary>
        private readonly string _waitingEvaluationPassword;


        public FloatingLicense(string floatLicServUri, string waitingEvaluationPassword)
        {
            if (waitingEvaluationPassword == null)
            {
                throw new ArgumentNullException("waitingEvaluationPassword");
            }

            _floatLicenseServiceUri = floatLicServUri;
            _waitingEvaluationPassword = waitingEvaluationPassword;
        }

        /// <summary>
        /// Restarts the day count that CheckWaitingPeriod reads; called after every Ok answer,
        /// whether on first grant or on renewal.
        /// </summary>
        private void ResetMonitor()
        {
            var monitor = new RegistryEvaluationMonitor(_waitingEvaluationPassword);
            if (monitor != null)
            {
                monitor.Reset(true);
            }
        }


        public LicenseStatus GetLicenseStatus()
        {
            return LicenseStatus.Floating;
        }

        public LicenseAuthDataParameters GetLicenseAuthDataParameters()
        {
            // The database-user limit is whatever the last successful grant reported, and 0 before
            // any grant; -1 fills the concurrent-users slot.
            return new LicenseAuthDataParameters(true, this._floatingLicenseMaxDatabaseUsers, -1, false);
        }

        public void ShowLicenseDetailsDialog()
        {
            Services.Get<IMessage>().ShowDialog("Using floating license");
        }

        /// <summary>
        /// Once a lease is held, this returns true without contacting the service again.
        /// </summary>
        public bool CheckLicense()
        {
            if (GetFloatingLicense())
            {
                return true;
            }

            return false;
        }

        public void ReleaseLicense()
        {
            if (_floatingLicenseGuid == null)
            {
                return;
            }

            // Stopping the timer first keeps it from renewing a lease that is being handed back.
            _floatingLicenseTimer.Stop();

            FloatingLicenseServiceClient client = CreateClient();
            try
            {
                if (_floatingLicenseGuid != null)
                {
                    client.ReleaseLicense(_floatingLicenseGuid.Value);
                }
            }
            catch
            {
                // A failed release is not reported to the user; the id is still cleared below, so
                // a later CheckLicense requests a new seat.
                client.Abort();
            }
            finally
            {
                _floatingLicenseGuid = null;
                client.Close();
            }
        }

        public LicenseAuthDataParameters LicenseAuthDataParameters
        {
            get
            {
                return new LicenseAuthDataParameters(true, _floatingLicenseMaxDatabaseUsers, -1, false);
            }
        }

        public bool IsFeatureEnabled(Guid featureId)
        {
            return _enabledFeatures.Contains(featureId);
        }

        /// <summary>
        /// Each call creates a new client; every caller closes it in a finally block and aborts it
        /// on failure.
        /// </summary>
        private FloatingLicenseServiceClient CreateClient()
        {
            return new FloatingLicenseServiceClient("BasicHttpBinding_IFloatingLicenseService", _floatLicenseServiceUri);
        }

        /// <summary>
        /// Example: at 45 days the warning says 15 more days remain; above 60 days the application
        /// shuts down; at 30 or fewer nothing is shown.
        /// </summary>
        private void CheckWaitingPeriod()
        {
            var monitor = new RegistryEvaluationMonitor(_waitingEvaluationPassword);
            if (monitor.DaysInUse > 60)
            {
                Services.Get<IMessage>().ShowDialog("Floating license service was unable to connect to internet for more that 60 days, the license is automatically disabled. Try connecting to the internet and restarting both floating license service and the application.");
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (monitor.DaysInUse > 30)
            {
                Services.Get<IMessage>().ShowDialog($"Floating license service was unable to connect to internet for {monitor.DaysInUse} days. The license will be deactivated after another {60 - monitor.DaysInUse} days of offline use");
            }
        }

        /// <summary>
        /// Returns true when a lease is already held, is newly granted, or the service cannot reach
        /// its auth server; every other outcome is logged, shown in a dialog, and returns false.
        /// </summary>
        private bool GetFloatingLicense()
        {
            if (_floatingLicenseGuid != null)
            {
                return true;
            }

            FloatingLicenseServiceClient client = CreateClient();
            try
            {
                // A new id is made for each attempt and kept only if the service answers Ok.
                Guid guid = Guid.NewGuid();

                ServiceResponse response = client.GetOrRenewLicense(guid);

                if (response == ServiceResponse.Ok)
                {
                    _floatingLicenseGuid = guid;

                    // 180000 ms gives a renewal every three minutes; Elapsed fires on a
                    // thread-pool thread, not the UI thread.
                    _floatingLicenseTimer = new Timer(180000d);
                    _floatingLicenseTimer.Elapsed += FloatingLicenseTimer_Elapsed;
                    _floatingLicenseTimer.Start();

                    _floatingLicenseMaxDatabaseUsers = client.GetMaxDatabaseUsers();

                    ResetMonitor();

                    // Cleared before refilling so features from an earlier lease don't carry over.
                    _enabledFeatures.Clear();

                    try
                    {
                        // If the service lacks this operation, ActionNotSupportedException leaves
                        // the list empty instead of failing the grant.
                        _enabledFeatures.AddRange(client.GetEnabledFeatures());
                    }
                    catch (ActionNotSupportedException)
                    { }

                    return true;
                }
                
                if (response == ServiceResponse.AuthServerError)
                {
                    // No lease id is stored and no timer is started here, so the next CheckLicense
                    // asks the service again; CheckWaitingPeriod may shut the application down
                    // before that happens.
                    CheckWaitingPeriod();

                    return true;
                }

                var messsage = TranslateServiceResponse(response);

                Services.Get<ILogWriter>().Error(messsage);
                Services.Get<IMessage>().ShowDialog(messsage, Common.UI.Windows.MessageType.Error);
                return false;
            }
            // .NET's WCF reports a refused connection as a CommunicationException around the
            // HttpRequestException, where the .NET Framework's gave EndpointNotFoundException.
            catch (CommunicationException ex) when (ex is EndpointNotFoundException || ex.InnerException is System.Net.Http.HttpRequestException)
            {
                // This filtered handler must stay above the general CommunicationException
                // handler, which would otherwise catch these cases too.
                var messsage = LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.EndpointNotFound", "Text", "The floating license service count not be reached. Make sure that it is online and accessible from this computer.");

                Services.Get<ILogWriter>().Error(ex);
                Services.Get<IMessage>().ShowDialog(messsage, Common.UI.Windows.MessageType.Error);
                client.Abort();
                return false;
            }
            catch(CommunicationException ex)
            {
                var messsage = LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.CommunicationError", "Text", "The floating license service responded in an unusual way. Make sure that the floating license service URL is correct and service is up to date.");

                Services.Get<ILogWriter>().Error(ex);
                Services.Get<IMessage>().ShowDialog(messsage, ex);
                client.Abort();
                return false;
            }
            catch (Exception ex)
            {
                Services.Get<ILogWriter>().Error(ex);
                Services.Get<IMessage>().ShowDialog(ex);
                client.Abort();
                return false;
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// Turns a service response into a localized message whose last argument is the English
        /// fallback; any value not listed gets the Unknown text.
        /// </summary>
        private string TranslateServiceResponse(ServiceResponse response)
        {
            switch (response)
            {
                case ServiceResponse.Ok:
                    return "Ok";

                case ServiceResponse.LicenseNotInstalled:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.FloatingServiceResponse.LicenseNotInstalled", "Text", "Floating service does not have a valid license installed");

                case ServiceResponse.MaxUsersReached:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.FloatingServiceResponse.MaxUsersReached", "Text", "Maximum concurrent users limit reached");

                case ServiceResponse.AuthServerError:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.FloatingServiceResponse.AuthServerError", "Text", "Floating license service has trouble connecting to the auth service.");

                default:
                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.FloatingServiceResponse.Unknown", "Text", "Unknown error");
            }
        }

        /// <summary>
        /// Runs on a worker thread and sleeps 300000 ms (five minutes, matching the dialog). Unless
        /// CancelAsync was called in the meantime, it then queues Shutdown on the dispatcher,
        /// because Application must be used from its UI thread.
        /// </summary>
        private void FloatingLicenseShutdownWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            System.Threading.Thread.Sleep(300000);

            if (!worker.CancellationPending)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => System.Windows.Application.Current.Shutdown()));
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Renews the held lease under the same id. An Ok answer cancels any pending countdown; any
        /// other answer, or a thrown error, starts one.
        /// </summary>
        private void FloatingLicenseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_floatingLicenseGuid == null)
            {
                return;
            }

            FloatingLicenseServiceClient client = CreateClient();
            try
            {
                if (_floatingLicenseGuid != null)
                {
                    ServiceResponse response = client.GetOrRenewLicense(_floatingLicenseGuid.Value);
                    if (response == ServiceResponse.Ok)
                    {
                        ResetMonitor();
                        if (_floatingLicenseShutdownWorker != null)
                        {
                            // Reached only while a countdown is pending, so "restored" is shown
                            // only after an earlier failure.
                            CancelFloatingLicenseShutdown();
                        }
                    }
                    else
                    {
                        Services.Get<IMessage>().ShowDialog(TranslateServiceResponse(response));
                        DoFloatingLicenseShutdown();
                    }
                }
            }
            catch
            {
                client.Abort();
                DoFloatingLicenseShutdown();
            }
            finally
            {
                client.Close();
            }
        }

        private void CancelFloatingLicenseShutdown()
        {
            // The sleeping worker sees the cancellation only when it wakes. Nulling the field lets
            // a later failure start a fresh countdown.
            _floatingLicenseShutdownWorker.CancelAsync();
            _floatingLicenseShutdownWorker = null;            
            Services.Get<IMessage>().ShowDialog(LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.FloatingLicenseRenewedShutdownCancelled", "Text", "Floating license successfully restored"));
        }

        private void DoFloatingLicenseShutdown()
        {
            if (_floatingLicenseShutdownWorker != null)
            {
                return;
            }

            _floatingLicenseShutdownWorker = new BackgroundWorker();

            // string.Format inserts 5 into the fallback before translation, so the default text
            // says five minutes.
            Services.Get<IMessage>().ShowDialog(LanguageDictionary.Current.Translate<string>("Loc.Common.Licensing.CountNotRenewLicenseOrServiceUnavailable", "Text", string.Format("The floating license could not be renewed. The application will shut down in {0} minutes unless the connection is restored", 5)));

            _floatingLicenseShutdownWorker.WorkerSupportsCancellation = true;
            _floatingLicenseShutdownWorker.DoWork += FloatingLicenseShutdownWorker_DoWork;
            _floatingLicenseShutdownWorker.RunWorkerAsync();
        }
    }
}
