/*
 * Drives a native speech-recognition SDK through P/Invoke to turn a 16 kHz PCM buffer into text.
 * Init creates a service handle, sets the app key and secret, and logs in. Recog sets the audio
 * format, recognition field and language, starts a recognizer and feeds the audio in 640-byte
 * chunks, appending any partial or end-of-speech text. It then stops the recognizer and appends
 * the remaining text. The handle lives in a field shared by every call on the instance and is
 * released by Clear, while uscGetResultString copies the SDK's null-terminated UTF-8 result into a
 * managed string.
 */
using Weldania.Video.Subtitles.WinFormUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// 云之声服务
    /// </summary>
    public class YunZiShengRecogSession : ISubRecogTaskSession
    {
        #region Const Part
        /// <summary>
        /// Return codes from the recognizer calls: 0 is success, 2 means partial text is ready, 100
        /// and 101 mark the start and end of speech.
        /// </summary>
        private static int USC_ASR_OK = 0;
        private static int USC_RECOGNIZER_PARTIAL_RESULT = 2;
        private static int USC_RECOGNIZER_SPEAK_BEGIN = 100;
        private static int USC_RECOGNIZER_SPEAK_END = 101;

        /// <summary>
        /// Negative codes are errors; Recog treats any negative feed result as fatal.
        /// </summary>
        private static int USC_ASR_NO_HANDLE_INPUT = -91138;
        private static int USC_ASR_INVALID_ID = -91151;
        private static int USC_ASR_INVALID_PARAMETERS = -91152;
        private static int USC_ASR_INVALID_INPUT_DATA = -91157;

        // config
                
        private static int USC_OPT_ASR_APP_KEY = 9; //主Key
        /// <summary>
        /// Option identifiers for usc_set_option; this class sets only the app key, secret,
        /// recognition field, language and input audio format.
        /// </summary>
        private static int USC_OPT_ASRUSER_ID = 14; //平台指定的端用户标识，应具有全局唯一性
        private static int USC_OPT_RECOGNITION_FIELD = 18;//(0:word,3:general,4:poi,5:song,6:medical,7:movie-tv,8: fridge)
        private static int USC_OPT_LANGUAGE_SELECT = 20; //(1:Chinese,4:English,6: Cantonese)
        private static int USC_OPT_ASR_ENGINE_PARAMETER = 104;
        private static int USC_OPT_NLU_PARAMETER = 201;
        private static int USC_OPT_USER_SECRET = 204; //次Key
        private static int USC_OPT_INPUT_AUDIO_FORMAT = 1001;
        private static int USC_OPT_PUNCTUATION_ENABLED = 1002;
        private static int USC_OPT_DECODE_FRAME_SIZE = 1003;
        private static int USC_OPT_NOISE_FILTER = 1004;
        private static int USC_OPT_RESULT_FORMAT = 1006;    //"embedded_plus"). 返回结果格式。不填则为简洁版，填入 embedded_plus 则返回详细结果。
        private static int USC_SERVICE_STATUS_SELECT = 1015; // 0x000003F7
        //Key and Value
        #region Key1		
        private static string USC_ASR_SDK_APP_KEY = "YOUR_APP_KEY";
        /// <summary>
        /// Credentials applied to the handle in Init before login.
        /// </summary>
        private static string USC_ASR_SDK_SECRET_KEY = "YOUR_SECRET_KEY";
        #endregion

        /// <summary>
        /// String values passed with the option identifiers: audio formats, recognition fields,
        /// on/off flags and language names.
        /// </summary>
        private static string AUDIO_FORMAT_PCM_16K = "pcm16k";
        private static string AUDIO_FORMAT_PCM_8K = "pcm8k";
        private static string RECOGNITION_FIELD_GENERAL = "general";
        private static string RECOGNITION_FIELD_POI = "poi";
        private static string RECOGNITION_FIELD_SONG = "song";
        private static string RECOGNITION_FIELD_MEDICAL = "medical";
        private static string RECOGNITION_FIELD_MOVIETV = "movietv";
        private static string RECOGNITION_FIELD_FRIDGE = "fridge";
        private static string USC_ENABLE = "true";
        private static string USC_DISABLED = "false";
        private static string LANGUAGE_ENGLISH = "english";
        private static string LANGUAGE_CANTONESE = "cantonese";
        private static string LANGUAGE_CHINESE = "chinese";
        #endregion
        
        /// <summary>
        /// 指定是否为英文
        /// </summary>
        public bool IsEnglish = false;

        /// <summary>
        /// Native service handle written by usc_create_service; it is zero until Init runs.
        /// </summary>
        private long handle;
        private bool _inited;
        private const int MSP_AUDIO_SAMPLE_CONTINUE = 2;//continue
        private const int MSP_AUDIO_SAMPLE_LAST = 4;

        private const int MSP_EP_LOOKING_FOR_SPEECH = 0;
        private const int MSP_EP_IN_SPEECH = 1;
        private const int MSP_EP_AFTER_SPEECH = 3;
        private const int MSP_EP_TIMEOUT = 4;
        private const int MSP_EP_ERROR = 5;
        private const int MSP_EP_MAX_SPEECH = 6;
        private const int MSP_EP_IDLE = 7;

        /// <summary>
        /// usc_create_service writes the new handle through the pointer and returns a status code.
        /// </summary>
        [DllImport("libusc.dll")]
        public extern static unsafe int usc_create_service(long* handle);

        [DllImport("libusc.dll")]
        public extern static void usc_vad_set_timeout(long handle, int frontSil, int backSil);

        [DllImport("libusc.dll")]
        public extern static int usc_login_service(long handle);
        [DllImport("libusc.dll")]
        public extern static int usc_start_recognizer(long handle);
        [DllImport("libusc.dll")]
        public extern static int usc_stop_recognizer(long handle);
        [DllImport("libusc.dll")]
        public extern static unsafe int usc_feed_buffer(long handle, byte* buffer, int len);
        [DllImport("libusc.dll")]
        public extern static IntPtr usc_get_result(long handle);
        [DllImport("libusc.dll")]
        public extern static void usc_release_service(long handle);
        [DllImport("libusc.dll")]
        public extern static int usc_set_option(long handle, int option_id, [MarshalAs(UnmanagedType.LPStr)]string value);
        [DllImport("libusc.dll")]
        public extern static int usc_set_option_str(long handle, [MarshalAs(UnmanagedType.LPStr)]string key, [MarshalAs(UnmanagedType.LPStr)]string value);
        [DllImport("libusc.dll")]
        public unsafe extern static byte* usc_get_version();
        [DllImport("libusc.dll")]
        public extern static int usc_get_result_begin_time(long handle);
        [DllImport("libusc.dll")]
        public extern static int usc_get_result_end_time(long handle);
        [DllImport("libusc.dll")]
        public unsafe extern static byte* usc_get_option(long handle, int option_id);
        [DllImport("libusc.dll")]
        public extern static void usc_clear_option(long handle, int option_id);
        [DllImport("libusc.dll")]
        public extern static int usc_cancel_recognizer(long handle);

        /// <summary>
        /// Reads the current result as a null-terminated byte string and decodes it as UTF-8. The
        /// copy stops at the terminator or once more than 1024 bytes are collected, so at most 1025
        /// bytes are decoded. A multibyte character cut at that point decodes to a replacement
        /// character.
        /// </summary>
        public static unsafe string uscGetResultString(long handle)
        {
            IntPtr result = usc_get_result(handle);

            List<byte> data = new List<byte>(256);
            byte* p = (byte*)result;
            while (*p != 0)
            {
                data.Add(*p);
                p++;
                if (data.Count > 1024) { break; }
            }
            byte[] byteBuf = data.ToArray();
            string temp = Encoding.UTF8.GetString(byteBuf);

            return temp;
        }

        /// <summary>
        /// Short tag identifying this engine among the session implementations.
        /// </summary>
        public string GetEngineName()
        {
            return "YZS";
        }

        public void Stop()
        {
           
        }

        /// <summary>
        /// Releases any previous handle, creates a new service instance, sets the key pair and logs
        /// in. On a create or login failure it returns false and leaves _inited false, so the next
        /// Recog tries again.
        /// </summary>
        private unsafe bool Init()
        {
            Exit();
            // 创建云之声服务实例
            long h;
            int ret = usc_create_service(&h);
            // The handle is stored even when creation reports an error.
            this.handle = h;
            if (ret != USC_ASR_OK)
            {
                Console.WriteLine("usc_create_service_ext error:" + ret);
                return false;
            }

            // 设置Key
            ret = usc_set_option(this.handle, USC_OPT_ASR_APP_KEY, USC_ASR_SDK_APP_KEY);
            ret = usc_set_option(this.handle, USC_OPT_USER_SECRET, USC_ASR_SDK_SECRET_KEY);

            // 登录云之声服务器
            ret = usc_login_service(this.handle);
            if (ret != USC_ASR_OK)
            {
                Console.WriteLine("usc_login_service error:" + ret);
                return false;
            }
            this._inited = true;
            return true;
        }


        public unsafe string Recog(byte[] data,string lang)
        {
            if (!this._inited) this.Init();
            
            // Format, field and language are set on every call on the shared handle, so a change
            // of lang between calls takes effect.
            int ret =usc_set_option(this.handle, USC_OPT_INPUT_AUDIO_FORMAT, AUDIO_FORMAT_PCM_16K);
            ret = usc_set_option(this.handle, USC_OPT_RECOGNITION_FIELD, RECOGNITION_FIELD_GENERAL);

            // "EN" or "en" selects English; any other value, including null, selects Chinese.
            if (lang == "EN" || lang == "en")
                ret = usc_set_option(this.handle, USC_OPT_LANGUAGE_SELECT, LANGUAGE_ENGLISH);
            else
                ret = usc_set_option(this.handle, USC_OPT_LANGUAGE_SELECT, LANGUAGE_CHINESE);
            // 开始一路语音识别
            ret = usc_start_recognizer(this.handle);
            // If the recognizer fails to start, an empty string is returned and no audio is fed.
            if (ret != USC_ASR_OK)
            {
                Console.WriteLine("usc_start_recognizer error:" + ret);
                return string.Empty;
            }

            int len = data.Length;
            int index = 0;
            // 640 bytes per feed; a 1500-byte buffer is fed as 640, 640 and 220 bytes.
            int nChunkSize = 640;

            string v = string.Empty;
            //写入音频数据
            fixed (byte* bytes = data)
            {
                for (int i = index; i < len; i += nChunkSize, index += nChunkSize)
                {
                    byte* buf = bytes + i;
                    int curNum = Math.Min(len - i, nChunkSize);

                    ret = usc_feed_buffer(this.handle, buf, curNum);
                    // Text arriving during the feed is appended in order, so the result is all
                    // partial texts followed by whatever is fetched after the stop.
                    if (ret == USC_RECOGNIZER_PARTIAL_RESULT || ret == USC_RECOGNIZER_SPEAK_END)
                    {
                        v += uscGetResultString(this.handle);
                    }
                    else if (ret < 0)
                    {
                        // Returns the text gathered so far without calling usc_stop_recognizer.
                        Console.WriteLine("usc_feed_buffer error:" + ret);
                        return v;
                    }
                }
            }

            // The remaining text is fetched and appended only when the stop returns 0.
            ret = usc_stop_recognizer(this.handle);
            if (ret == USC_ASR_OK)
            {
                v += uscGetResultString(this.handle);
            }
            else
            {
                Console.WriteLine("usc_stop_recognizer error:" + ret);
            }
            return v;
        }
        
        /// <summary>
        /// Releases the native service handle through Exit.
        /// </summary>
        public void Clear()
        {
            Exit();
        }

        /// <summary>
        /// Called by Init before it creates a new handle, and by Clear.
        /// </summary>
        private void Exit()
        {
            usc_release_service(this.handle);
        }
    }
}
