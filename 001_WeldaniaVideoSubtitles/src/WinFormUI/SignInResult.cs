/*
 * Carries a sign-in outcome: the account, a result flag with a message, and, for subtitle
 * recognition, speech recognition, auto-alignment and auto-translation, whether each feature is
 * enabled plus a prompt text for it.
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SignInResult
    {
        public String account { get; set; }
        public bool result { get; set; }
        public String msg { get; set; }


        public bool isSubRegOpen { get; set; }                    //字幕识别功能    是否开通  
        public string subRegMsg { get; set; }                   //提示

        public bool isAudioRegOpen { get; set; }                  //语音识别功能是否开通  
        public string audioRegMsg { get; set; }                //提示

        public bool isAlignOpen { get; set; }                  //自动对齐功能是否开通  
        public string alignMsg { get; set; }                //提示

        public bool isAutoTranslateOpen { get; set; }                  //自动翻译功能是否开通
        public string autoTranslateMsg { get; set; }                //提示


    }

}
