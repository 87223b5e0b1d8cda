/*
 * Sends plain-text emails over SMTP, using the host and port given at construction and the SSL
 * flag, user and password read from FormMain each time a client is built. open() builds an
 * SmtpClient with a 10 second timeout and optional credentials, and
 * ensureOpenAndUsingCorrectAuthAndSSL rebuilds it when the form's settings no longer match those
 * captured. sendEmail uses the existing client or creates a temporary one, which it closes after a
 * successful send. A pair of static ticket counters, shared by all instances, makes each sendEmail
 * call wait for earlier calls to finish.
 */
using System;

namespace MXPBridge
{
    internal class EmailSender
    {
        private string _hostString = null;
        private int _port = 0;
        private string _emailFromAddress = "youremail@xyz.com";
        /// <summary>
        /// Settings captured by the last open(); ensureOpenAndUsingCorrectAuthAndSSL compares them
        /// with the form to detect a change.
        /// </summary>
        public bool _currentlySSL = false;
        public string _currentUser = "";
        public string _currentPass = "";
        private System.Net.Mail.SmtpClient _smtpClient = null;
        /// <summary>
        /// Each call takes _nextTicketNumber and may proceed only once _goTicketNumber has reached
        /// it.
        /// </summary>
        private static ulong _nextTicketNumber = 0;
        private static ulong _goTicketNumber = 0;


        /// <summary>
        /// A null or empty from-address keeps the field's default. Without openConnection the
        /// client stays null, so each sendEmail opens a temporary client and closes it after
        /// sending.
        /// </summary>
        public EmailSender(string hostServerStr, int port, string emailFromAddress, bool openConnection)
        {
            _hostString = hostServerStr;
            _port = port;

            if (emailFromAddress != null && emailFromAddress.Length > 0)
            {
                _emailFromAddress = emailFromAddress;
            }
            if (openConnection)
            {
                open();
            }
        }

        public bool open()
        {
            _currentlySSL = FormMain._this.checkBxEmailSSL;
            _currentUser = FormMain._this.textBoxEmailUser_Text;
            _currentPass = FormMain._this.textBoxEmailPass_Text;

            try
            {
                _smtpClient = new System.Net.Mail.SmtpClient(_hostString, _port);
                if (_smtpClient == null)
                {
                    return false;
                }
                _smtpClient.Timeout = 10000;
                if (_currentlySSL)
                {
                    // EnableSsl is only ever set to true here; when SSL is off, the client's
                    // default is left unchanged.
                    _smtpClient.EnableSsl = _currentlySSL;
                }

                // Credentials are set only when both user and password are non-empty.
                if (_currentUser != null && _currentPass != null && _currentUser.Length > 0 && _currentPass.Length > 0)
                {
                    _smtpClient.UseDefaultCredentials = false;
                    _smtpClient.Credentials = new System.Net.NetworkCredential(_currentUser, _currentPass);
                }
            }
            catch (Exception exc)
            {
                MessageBoxCP.Show(exc.Message, "EmailSender open() Exception");
                return false;
            }

            return true;
        }

        public bool ensureOpenAndUsingCorrectAuthAndSSL()
        {
            bool needToOpen = false;

            if (_smtpClient == null)
            {
                needToOpen = true;
            }
            else
            {
                // User and password are compared after ToUpper, so a change in letter case alone,
                // such as "Bob" becoming "BOB", does not reopen the client.
                if (_currentlySSL != FormMain._this.checkBxEmailSSL ||
                    !_currentUser.ToUpper().Equals(FormMain._this.textBoxEmailUser_Text.ToUpper()) ||
                    !_currentPass.ToUpper().Equals(FormMain._this.textBoxEmailPass_Text.ToUpper()))
                {
                    close();
                    needToOpen = true;
                }
            }
            // True when no reopen was needed; otherwise the result of open().
            return ((needToOpen == false) || open());
        }

        public void close()
        {
            if (_smtpClient != null)
            {
                // Only drops the reference, so the next open() builds a fresh client.
                _smtpClient = null;
            }
        }

        public string sendEmail(string toEmailAddr, string txtSubject, string txtBody)
        {
            // Example: the first call gets ticket 0 while the go counter is 0 and runs at once. A
            // second call arriving meanwhile gets ticket 1 and polls every second until the go
            // counter becomes 1.
            ulong myTicketNumber = _nextTicketNumber++;

            while (myTicketNumber > _goTicketNumber)
            {
                System.Threading.Thread.Sleep(1000);
            }
            string err = null;

            try
            {
                bool needToClose = false;
                bool okSoFar = true;
                if (_smtpClient == null)
                {
                    // The return value is not checked; the _smtpClient test below decides whether
                    // to send.
                    open();
                    needToClose = true;
                }
                else
                {
                    okSoFar = ensureOpenAndUsingCorrectAuthAndSSL();
                }

                if (okSoFar && _smtpClient != null)
                {
                    System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(_emailFromAddress, toEmailAddr, txtSubject, txtBody);
                    _smtpClient.Send(msg);
                    if (needToClose)
                    {
                        close();
                    }
                }
                else
                {
                    // This failure is reported only through the message box; err stays null.
                    MessageBoxCP.Show("smtpClient Error. Email not sent.", "Email Error");
                }
            }
            catch (Exception exc)
            {
                err = "Error sending email: " + exc.ToString();
            }

            // Runs on every path, including failures, so the holder of the next ticket can
            // proceed.
            _goTicketNumber++;

            // Null means no exception was caught.
            return err;
        }
    }
}
