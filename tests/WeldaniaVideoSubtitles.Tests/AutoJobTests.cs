/*
 * Checks that engine code strings kept in static AccountSession settings pick the matching session
 * class and thread count, that recognised text is cleaned, that Youdao-shaped and yeekit-shaped
 * JSON replies give their text, and that the sensitive-word form finds listed words. The engine
 * tests change process-wide static state, so each one restores the value it found in a finally
 * block. The private matcher is reached by reflection on a form whose constructor never runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Weldania.Video.Subtitles;
using Weldania.Video.Subtitles.SubRecog;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;
using YD = Weldania.Video.Subtitles.Json.YDTranslateJsons;
using ZY = Weldania.Video.Subtitles.Json.ZYTranslateJsons;

namespace WeldaniaVideoSubtitles.Tests
{
    public class AutoJobTests
    {
        /// <summary>
        /// The session class alone does not fix the thread count: "XF" and "ZYZD" both give a
        /// XunfeiRecogSession, but with 1 and 4 threads.
        /// </summary>
        [Theory]
        [InlineData("BD", typeof(BaiduSession), 4)]
        [InlineData("GO", typeof(GoogleSpeechSession), 4)]
        [InlineData("XF", typeof(XunfeiRecogSession), 1)]
        [InlineData("ZYZD", typeof(XunfeiRecogSession), 4)]
        public void SpeechEngine_IsChosenByItsCode(string code, Type session, int threads)
        {
            // The setting is static and shared by every test in the process; restoring it in
            // finally keeps a failed assertion from leaving another engine chosen for later tests.
            string old = AccountSession.SpeechRecogEngine;
            try
            {
                AccountSession.SpeechRecogEngine = code;
                var factory = new SpeechRecogTaskSessionFactory();
                Assert.IsType(session, factory.CreateSession());
                Assert.Equal(threads, factory.GetMaxThreadCount());
            }
            finally
            {
                AccountSession.SpeechRecogEngine = old;
            }
        }

        [Theory]
        [InlineData("YD", typeof(YDTranslateSession))]
        [InlineData("ZY", typeof(ZYTranslateSession))]
        [InlineData("ZYZD", typeof(ZiDongSession))]
        public void TranslateEngine_IsChosenByItsCode_DefaultZiDong(string code, Type session)
        {
            string old = AccountSession.TranslateEngine;
            try
            {
                AccountSession.TranslateEngine = code;
                Assert.IsType(session, new TranslateTaskSessionFactory().CreateSession());
            }
            finally
            {
                AccountSession.TranslateEngine = old;
            }
        }

        /// <summary>
        /// Traced cases: " 好的。" loses its space and its end mark; "啊！" loses its mark, and the
        /// single character left becomes empty; "hello world." loses only its final period.
        /// </summary>
        [Theory]
        [InlineData(" 好的。", "好的")]
        [InlineData("啊！", "")]
        [InlineData("hello world.", "hello world")]
        public void RecognitionResult_LosesOneEndMark_AndSingleCharacters(string text, string expected)
        {
            Assert.Equal(expected, CommonHelper.FilterText(text, null));
        }

        [Fact]
        public void TranslationReplies_GiveTheirText_AndNothingOnError()
        {
            Assert.Equal("你好", JsonConvert.DeserializeObject<YD.TranslateResult>("{\"errorCode\":0,\"query\":\"hi\",\"translation\":[\"你好\"]}").GetTranslation());
            // A non-zero errorCode gives an empty string even though the reply still carries a
            // translation, so the error code outweighs the text.
            Assert.Equal("", JsonConvert.DeserializeObject<YD.TranslateResult>("{\"errorCode\":20,\"translation\":[\"x\"]}").GetTranslation());
            Assert.Equal("hello", JsonConvert.DeserializeObject<ZY.TranslateResult>("{\"translation\":[{\"translated\":[{\"text\":\"hello\"}]}]}").GetTranslation());
        }

        [Fact]
        public void SensitiveCheck_MatchesListedWordsInLowercasedText()
        {
            // GetUninitializedObject makes the form without running its constructor, so no window
            // or controls exist; only FilterWords is set before the private Match is invoked.
            var form = (FrmSensitivePartDetect)FormatterServices.GetUninitializedObject(typeof(FrmSensitivePartDetect));
            var match = typeof(FrmSensitivePartDetect).GetMethod("Match", BindingFlags.NonPublic | BindingFlags.Instance);
            form.FilterWords = new List<string> { "kill", "Gun" };

            // "KILL" is found because the subtitle text is lowercased before comparing, while the
            // listed "Gun" misses "a gun" because list entries are compared as written; empty text
            // matches nothing.
            Assert.True((bool)match.Invoke(form, new object[] { new SubtitleInfo { TextRaw = "They KILL it" } }));
            Assert.False((bool)match.Invoke(form, new object[] { new SubtitleInfo { TextRaw = "a gun" } }));
            Assert.False((bool)match.Invoke(form, new object[] { new SubtitleInfo { TextRaw = "" } }));
        }
    }
}
