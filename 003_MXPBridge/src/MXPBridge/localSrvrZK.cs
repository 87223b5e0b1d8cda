using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MXPBridge
{
    public class localSrvrZK
    {
        private XRelay _xRelay;

        public localSrvrZK(XRelay xRelay)
        {
            _xRelay = xRelay;
        }

        public void ZkMain(string zkAddr)
        {
            if (zkAddr.Length < 7)
            {
                _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Error, zkAddr too short" + Environment.NewLine);
                return;
            }

            _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Waiting for connection from ZK Access..." + Environment.NewLine);

            bool waitingForFirstResult = true;

            while (waitingForFirstResult && _xRelay.serverIsLive())
            {
                while (_xRelay.serverIsLive() && _xRelay.zkServerIsPaused())
                {
                    Thread.Sleep(300);
                }

                if (!_xRelay.serverIsLive()) { return; }

                string loginResult = getLoginResult();

                loginResult = loginResult.Replace("[{", "[" + Environment.NewLine + "{");
                loginResult = loginResult.Replace("}", "}" + Environment.NewLine);

                _xRelay.UpdateStatus(iniTags.MSGBOX_always, loginResult + Environment.NewLine);

                waitingForFirstResult = false;

                int pollFrequency;

                if (!int.TryParse(_xRelay.thread_getStr(5), out pollFrequency)) { pollFrequency = iniFileMX._zkPollFrq; }

                safeCpuSleep(pollFrequency, 200);
            }
        }

        private string getLoginResult()
        {
            string loginResult = "(no login result)";

            string user = _xRelay.zkLoginUserPass("USER");
            string pass = _xRelay.zkLoginUserPass("PASS");

            string url = "http://" + _xRelay.thread_getStr(4) + "/iaccess/ProcessAccData/?type=all&logid=0&step=100";

            string postData = "username=" + user + "&password=" + pass;

            byte[] postBytes = Encoding.UTF8.GetBytes(postData);

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = postBytes.Length;

                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                    StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));

                    loginResult = reader.ReadToEnd();

                    reader.Close();
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): " + ex.ToString() + Environment.NewLine);
            }

            return loginResult;
        }

        private void ZKParser()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + _xRelay.thread_getStr(4) + "/iaccess/ProcessAccData/?type=all&logid=0&step=100");

            request.MaximumAutomaticRedirections = 4;
            request.MaximumResponseHeadersLength = 4;
            request.Credentials = CredentialCache.DefaultCredentials;

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Content length is: " + response.ContentLength + Environment.NewLine);
            _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Content type is: " + response.ContentType + Environment.NewLine);

            Stream receiveStream = response.GetResponseStream();

            StreamReader reader = new StreamReader(receiveStream, Encoding.UTF8);

            _xRelay.UpdateStatus(iniTags.MSGBOX_always, "Response stream received." + Environment.NewLine);
            _xRelay.UpdateStatus(iniTags.MSGBOX_always, reader.ReadToEnd() + Environment.NewLine);

            response.Close();
            reader.Close();
        }

        public void safeCpuSleep(int totalSleep_ms, int maxSleepSlice_ms)
        {
            if (totalSleep_ms < maxSleepSlice_ms && _xRelay.serverIsLive())
            {
                Thread.Sleep(totalSleep_ms);
                return;
            }

            int sleepSlice = totalSleep_ms / 10;

            if (sleepSlice > maxSleepSlice_ms) { sleepSlice = maxSleepSlice_ms; }

            DateTime start = DateTime.Now;

            while (start.AddMilliseconds(totalSleep_ms) > DateTime.Now && _xRelay.serverIsLive())
            {
                Thread.Sleep(sleepSlice);
            }
        }
    }
}
