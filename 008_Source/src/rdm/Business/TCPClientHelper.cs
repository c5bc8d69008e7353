/*
 * Opens a TcpClient with a time limit by running the blocking TcpClient constructor on a
 * background thread and waiting for it with Thread.Join. The worker reports its outcome through
 * shared fields, which Connect resets first and reads after the wait. Depending on those fields,
 * Connect returns the client, rethrows the connection exception or throws a TimeoutException.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Helps with TCP communication.</summary>
    public class TcpClientHelper
    {
        readonly string _hostname;
        readonly int _port;
        readonly int _timeout_milliseconds;

        bool _succeeded = false;
        TcpClient _tcpclientValue = default(TcpClient);
        Exception _exceptionValue = null;

        /// <summary>Constructor.</summary>
        public TcpClientHelper(string hostname, int port, int timeout_milliseconds)
        {
            _hostname = hostname;
            _port = port;
            _timeout_milliseconds = timeout_milliseconds;
        }

        ///<summary>Connecting to the host.</summary>
        public TcpClient Connect()
        {
            _succeeded = false;
            _exceptionValue = null;

            //
            //  Creating a thread.
            //
            Thread thread = new Thread(BeginConnect);
            // A background thread does not keep the process alive while a connection attempt is
            // still blocked.
            thread.IsBackground = true;
            thread.Start();
            bool joinValue = thread.Join(_timeout_milliseconds);

            // The fields are checked in this order: success first, then a stored exception; if
            // neither is set, the wait expired.
            if (_succeeded)
            {
                thread.Abort();
                return _tcpclientValue;
            }
            else if (_exceptionValue != null)
            {
                thread.Abort();
                throw _exceptionValue;
            }
            else
            {
                thread.Abort();
                throw new TimeoutException(string.Format("Connecting to '{0}' on port {1} timed out.", _hostname, _port));
            }
        }//Connect

        /// <summary>Beginning the connection.</summary>
        protected void BeginConnect()
        {
            try
            {
                _tcpclientValue = new TcpClient(_hostname, _port);
                _succeeded = true;
            }
            catch (Exception ex)
            {
                _exceptionValue = ex;
            }
        }//BeginConnect
    }
}
