/*
 * Tracks failures reported by the notifier and by subscription sync, and decides when they stop
 * processing. Network-type failures (a WebException, or a SoapException whose message contains
 * "timeout") raise a shared counter. Reaching the threshold, or any failure while Initilizing is
 * true, flags the reporting source, records the exception and calls
 * MainForm.ExceptionCausedProcessStop. ReportSuccess resets the counter and, if a source was
 * flagged, clears the flags and the form's error status. Initilizing starts as true, so any
 * reported failure stops processing until a caller sets it to false.
 */
using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace ElbeVel
{
    public class WebServiceExceptionHandler
    {
        private bool showErrorBalloon = true;

        private bool initilizing = true;

        private string exceptionMessage;

        private Exception currentException;

        private MainForm mainForm;

        private bool syncHasError;

        private bool notifierHasError;

        private WebServiceExceptionType wsExType;

        private bool errorStatusVisible;

        private int exceptionCount;

        public string ExceptionMessage
        {
            get { return exceptionMessage; }
        }

        /// <summary>
        /// True while either source is flagged; only ReportException sets the flags, and only
        /// ReportSuccess or ForceClearErrors clears them.
        /// </summary>
        public bool HasError
        {
            get { return syncHasError || notifierHasError; }
        }

        public WebServiceExceptionType WSExectionType
        {
            get { return wsExType; }
        }

        public bool ErrorStatusVisible
        {
            get { return errorStatusVisible; }
            set { errorStatusVisible = value; }
        }

        public bool ShowErrorBalloon
        {
            get { return showErrorBalloon; }
            set { showErrorBalloon = value; }
        }

        public bool Initilizing
        {
            get { return initilizing; }
            set { initilizing = value; }
        }

        public Exception CurrentException
        { get { return currentException; } }

        public WebServiceExceptionHandler(MainForm mainForm)
        {
            exceptionMessage = "";
            this.mainForm = mainForm;
            errorStatusVisible = false;
            exceptionCount = 0;
        }

        public void ReportException(WebServiceExceptionSource source, Exception ex)
        {
            // The lock serialises reports coming from different sources, because the counter, the
            // flags and the current exception are shared.
            lock (this)
            {
                bool isHttpExeption = false;
                NGConnectionException ngconException = null;
                GarbeBex.Util.Logger.Error("Exception Reported - " + source.ToString() + ": ", ex);
                if (ex is WebException)
                {
                    isHttpExeption = true;
                    //check if internet is connected
                    if (!HasError)
                    {
                        // The connection check runs only while no source is flagged; when its
                        // result is not null, it is recorded in place of the original exception.
                        ngconException = ConnectTester.CheckStatusCode(ex as WebException, false);
                    }
                }
                else if ((ex as SoapException) != null && ex.Message.Contains("timeout"))
                {
                    isHttpExeption = true;
                }

                // Other exception types are logged but do not raise the counter, so they stop
                // processing only while Initilizing is true.
                if (isHttpExeption)
                {
                    exceptionCount++;
                }

                // The stop fires on the third counted error and on each one after it until a success
                // resets the count, while during start-up any reported exception stops processing.
                if (exceptionCount >= 3 || initilizing)
                {
                    // A source other than NOTIFIER or SYNCSUBS sets no flag, so HasError can stay
                    // false even though processing has been stopped.
                    if (source == WebServiceExceptionSource.NOTIFIER)
                    {
                        notifierHasError = true;
                    }
                    else if (source == WebServiceExceptionSource.SYNCSUBS)
                    {
                        syncHasError = true;
                    }

                    GarbeBex.Util.Logger.Info("EXCEPTION THRESHOLD REACHED - shutting down processing");
                    if (ngconException != null)
                    {
                        currentException = ngconException;
                    }
                    else
                    {
                        currentException = ex;
                    }

                    mainForm.ExceptionCausedProcessStop(CurrentException);
                }
            }
        }


        public void ReportException(WebServiceExceptionSource source, string wsServiceCall, System.ComponentModel.AsyncCompletedEventArgs acex)
        {
            GarbeBex.Util.Logger.Error("Exception Reported - " + source.ToString() + ": " + wsServiceCall);
            // Logs the name of the failed service call, then applies the same counting to the
            // completion's Error.
            ReportException(source, acex.Error);
        }

        public void ReportSuccess(WebServiceExceptionSource source)
        {
            // The flags, the current exception and the form's error status are cleared only when
            // an error was flagged, but the counter is reset on every success.
            if (HasError)
            {
                lock (this)
                {
                    syncHasError = false;
                    notifierHasError = false;
                    currentException = null;
                    mainForm.ClearErrorStatus();
                }
            }

            lock (this)
            {
                exceptionCount = 0;
            }
        }

        public void ForceClearErrors()
        {
            // Clears the flags and the current exception but leaves the counter and the form's
            // error status as they are.
            syncHasError = false;
            notifierHasError = false;
            currentException = null;
        }
    }
}
