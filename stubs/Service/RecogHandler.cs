// Stands in for the recognition servers the automatic jobs post to, doing the work with Debian's
// programs: speech with pocketsphinx_continuous and its US English model (the only one packaged,
// so every language is heard as English), after ffmpeg has made 16 kHz mono audio of what came;
// pictures with tesseract (English data). Keys and tokens are taken and not checked.
// - the maker's speech server (Setting.ZYSpeechRecogUrl, ZYRecogTask): form lang and data, the MP3
//   in Base64 with '/' as '$' and '+' as '#'; replies the words heard.
// - the maker's OCR server (Setting.ZYOCRUrl, WorkspaceHelper.Recog): form lang and data, the
//   picture in Base64; replies the text read, its lines joined by spaces.
// - Baidu's recognition (BaiduSession, plain http): the raw 16 kHz PCM as the body, ?lan&cuid&token;
//   replies {"err_no":0,"err_msg":"success.","result":["..."]}. The program reaches it only with a
//   token from Baidu's https token endpoint, which no stand-in can answer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Web;

namespace StandInService
{
    public class RecogHandler : Handler
    {
        public override IEnumerable<string> Urls
        {
            get
            {
                return new[] { "http://video.service.example:83/SpeakRecog.ashx", "http://video.service.example:83/recog.ashx",
                    "http://vop.baidu.com/server_api" };
            }
        }

        public override Reply Answer(Request req)
        {
            string tmp = Path.Combine(Path.GetTempPath(), "stand-in-" + Guid.NewGuid().ToString("N"));
            try
            {
                if (req.Url.Host == "vop.baidu.com")
                {
                    File.WriteAllBytes(tmp, req.Body);
                    string text = Hear("-f s16le -ar 16000 -ac 1 -i \"" + tmp + "\"", tmp);
                    return new Reply { ContentType = "application/json; charset=utf-8", Body = System.Text.Encoding.UTF8.GetBytes(
                        "{\"err_no\":0,\"err_msg\":\"success.\",\"sn\":\"" + Guid.NewGuid() + "\",\"result\":[\"" + HttpUtility.JavaScriptStringEncode(text) + "\"]}") };
                }
                string data = req.Form["data"];
                if (string.IsNullOrEmpty(data)) return Reply.Text(string.Empty);
                File.WriteAllBytes(tmp, Convert.FromBase64String(data.Replace('$', '/').Replace('#', '+')));
                if (req.Url.AbsolutePath.EndsWith("SpeakRecog.ashx", StringComparison.OrdinalIgnoreCase))
                    return Reply.Text(Hear("-i \"" + tmp + "\"", tmp));
                return Reply.Text(string.Join(" ", Run("tesseract", "\"" + tmp + "\" stdout -l eng").Split(new[] { '\n', '\f' }, StringSplitOptions.RemoveEmptyEntries)).Trim());
            }
            finally
            {
                File.Delete(tmp);
                File.Delete(tmp + ".wav");
            }
        }

        /// <summary>
        /// The words pocketsphinx hears in the audio ffmpeg reads with these input options, one
        /// utterance after another.
        /// </summary>
        static string Hear(string input, string tmp)
        {
            Run("ffmpeg", "-v error -y " + input + " -ar 16000 -ac 1 \"" + tmp + ".wav\"");
            string heard = Run("pocketsphinx_continuous", "-infile \"" + tmp + ".wav\" -logfn /dev/null");
            return string.Join(" ", heard.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)).Trim();
        }

        static string Run(string program, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true };
            // tesseract's threads only slow one small picture down, many times over.
            psi.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1";
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(program + " failed (" + p.ExitCode + ")");
                return output;
            }
        }
    }
}
