/*
 * Wraps a native speech-recognition library through P/Invoke and runs recognition sessions over a
 * 16 kHz PCM buffer. Recog logs in once through Init, then begins a session and writes the audio
 * in 512-byte chunks while the endpoint detector reports the speech state. It then polls for the
 * text every half second for up to ten seconds before ending the session. Status values come back
 * through pointers to stack locals, so the native calls write straight into the method's own
 * variables. Clear logs out of the library.
 */
using Weldania.Video.Subtitles.WinFormUI;
using System;
using System.Runtime.InteropServices;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// 讯飞引擎，需要license
    /// </summary>
    public class XunfeiRecogSession : ISubRecogTaskSession
    {
        /// <summary>
        /// 指定是否为英文
        /// </summary>
        public bool IsEnglish = false;

        /// <summary>
        /// Set after the first login attempt whether or not it succeeded, so login is tried only
        /// once per instance.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Audio status flags for AudioWrite: more chunks follow, or this is the final chunk.
        /// </summary>
        private const int MSP_AUDIO_SAMPLE_CONTINUE = 2;//continue
        private const int MSP_AUDIO_SAMPLE_LAST = 4;

        /// <summary>
        /// Endpoint-detection states; Recog compares them with values that the native calls write
        /// through pointers.
        /// </summary>
        private const int MSP_EP_LOOKING_FOR_SPEECH = 0;
        private const int MSP_EP_IN_SPEECH = 1;
        private const int MSP_EP_AFTER_SPEECH = 3;
        private const int MSP_EP_TIMEOUT = 4;
        private const int MSP_EP_ERROR = 5;
        private const int MSP_EP_MAX_SPEECH = 6;
        private const int MSP_EP_IDLE = 7;

        /// <summary>
        /// Library login and logout; within this class they are called only from Init and Clear.
        /// </summary>
        [DllImport("msc.dll", EntryPoint = "MSPLogin")]
        public extern static int Init(IntPtr pUser, IntPtr pPwd, IntPtr pParams);
        [DllImport("msc.dll", EntryPoint = "MSPLogout")]
        public extern static int Exit();
        /*
用来开始一次会话哪？会话有什么用呀？每次调用这个QISRSessionBegin,就需要调用QISRAudioWrite
来输入音频数据，然后调用QISRGetResult 来得到识别的结果，最后用QISRSessionEnd来结束一次
会话
*/
        [DllImport("msc.dll", EntryPoint = "QISRSessionBegin")]
        public extern static IntPtr SessionBegin(IntPtr grammerList, IntPtr param, IntPtr errorCode);
        [DllImport("msc.dll", EntryPoint = "QISRSessionEnd")]
        public extern static int SessionEnd(IntPtr sessionId, IntPtr hints);
        [DllImport("msc.dll", EntryPoint = "QISRAudioWrite")]
        public extern static int AudioWrite(IntPtr sessionId, IntPtr buff,
            uint length, int audioStatus, IntPtr epStatus, IntPtr recogStatus);
        [DllImport("msc.dll", EntryPoint = "QISRGetResult")]
        public extern static IntPtr GetResult(IntPtr sessionId,
            IntPtr rslt_status, int waitTime, IntPtr errorCode);

        public WinFormUI.Tasks.OnSubDetectedAction OnSubDetected { get; set; }
        public OnAudioTaskCancelCheckEvent OnTaskCancelCheck { get; set; }

        public string GetEngineName()
        {
            return "XF";
        }

        public void Stop()
        {
           
        }

        /// <summary>
        /// Logs out of any earlier login, then logs in with the app parameters, and returns whether
        /// the login succeeded.
        /// </summary>
        private bool Init()
        {
            Exit();
            IntPtr Params = Marshal.StringToHGlobalAnsi(
           "appid = YOUR_APP_ID, work_dir = .");
            int re = Init(IntPtr.Zero, IntPtr.Zero, Params);
            this._inited = true;
            if (re == 0) return true;
            return false;
        }

        public unsafe string Recog(byte[] data, string lang)
        {
            if (!this._inited) this.Init();
            int len = data.Length;
            int index = 0;
            int nChunkSize = 512;
            string result=string.Empty;
            // The outer loop runs only while more than 512 bytes remain beyond index; for a buffer
            // of 512 bytes or fewer no session starts and the empty string is returned.
            while (index < len - 512)
            {

                // Stack locals whose addresses go to the native calls: pBuf receives the
                // session-begin error code, bMsg the endpoint state, and msg the recognition
                // status.
                int pBuf = 0;
                IntPtr hMsg = (IntPtr)(&pBuf);
                int bMsg = 0;
                IntPtr pMsg = (IntPtr)(&bMsg);

                int msg = 0;
                IntPtr pStatus = (IntPtr)(&msg);

                int beginIndex = -1;
                int endIndex = -1;


                // Mandarin Chinese is used unless lang is exactly "EN"; results are plain unicode
                // text at 16000 Hz.
                string grammer_name = "language = zh_ch, accent = mandarin,";
                if (lang == "EN")
                    grammer_name = "language = en_us,";
                string outt = "sub = iat, domain = iat, " + grammer_name + " sample_rate = 16000, result_type = plain, result_encoding = unicode";
                IntPtr szSessionID = Marshal.StringToHGlobalAnsi(outt);

                IntPtr sessionID = SessionBegin(IntPtr.Zero, szSessionID, hMsg);

                // A non-zero pBuf means the session failed to begin, which ends the outer loop
                // with the current result.
                if (pBuf == 0)
                {
                    //写入音频数据
                    fixed (byte* bytes = data)
                    {
                        // i and index advance together, so index records how much audio the next
                        // pass of the outer loop skips.
                        for (int i = index; i < len; i += nChunkSize, index += nChunkSize)
                        {
                            byte* buf = bytes + i;
                            int curNum = Math.Min(len - i, nChunkSize);
                            int audioSt = MSP_AUDIO_SAMPLE_CONTINUE;

                            // The last chunk is flagged MSP_AUDIO_SAMPLE_LAST; in a 1324-byte
                            // buffer that is the 300 bytes starting at i = 1024.
                            if ((len - i) <= nChunkSize)
                            {
                                audioSt = MSP_AUDIO_SAMPLE_LAST;
                            }

                            AudioWrite(sessionID, (IntPtr)buf, (uint)curNum, audioSt, pMsg, pStatus);
                            // The first in-speech chunk sets beginIndex. Any state other than
                            // looking-for or in-speech marks the end of speech, moves index on one
                            // more chunk and stops the writing.
                            switch (bMsg)
                            {
                                case MSP_EP_LOOKING_FOR_SPEECH:
                                    break;
                                case MSP_EP_IN_SPEECH:
                                    if (beginIndex == -1) beginIndex = i;
                                    break;
                                case MSP_EP_AFTER_SPEECH:
                                case MSP_EP_ERROR:
                                case MSP_EP_MAX_SPEECH:
                                default:
                                    if (endIndex == -1)
                                    {
                                        endIndex = i;
                                        index += nChunkSize;
                                    }
                                    break;
                            }
                            if (endIndex > 0)
                            {
                                break;
                            }
                        }
                        // If no end was detected, the whole buffer counts as written.
                        if (endIndex == -1) endIndex = data.Length - 1;
                    }
                    result = string.Empty;
                    // Up to 20 polls at 500 ms intervals, so a session waits at most about 10
                    // seconds for text.
                    for (int i = 0; i < 20; i++)
                    {
                        System.Threading.Thread.Sleep(500);
                        IntPtr rslt = GetResult(sessionID, pStatus, 0, hMsg);
                        // A status of 1 discards the text, 0 or 5 takes the returned text, and any
                        // other value keeps polling.
                        if (msg == MSP_EP_IN_SPEECH)
                        {
                            result = string.Empty;
                            break;
                        }
                        else if (msg == MSP_EP_LOOKING_FOR_SPEECH || msg == MSP_EP_ERROR)
                        {
                            // Reads the result text from the native pointer; the session asked for
                            // unicode result encoding.
                            string temp = Marshal.PtrToStringAuto(rslt);
                            result = temp;
                            break;
                        }
                        else
                        {
                            Console.WriteLine("");
                        }
                    }
                    // Each session is ended before the outer loop decides whether to begin
                    // another.
                    SessionEnd(sessionID, IntPtr.Zero);
                }
                else
                {
                    break;
                }
            }
            // Each pass resets result, so only the text from the last session is returned.
            return result;
        }

        public void Clear()
        {
            // Logs out of the native library.
            Exit();
        }
    }
}
