/*
 * Takes raw dialogue and description text at construction; when Analyze is called, it splits each
 * with the inherited DialogueSplitter and returns both arrays.
 */
using Weldania.Video.Subtitles;
using Weldania.Video.Subtitles.Ass;

namespace Ass2Srt
{
    /// <summary>
    /// ass字幕格式的分析，主要提取出ass中的对白和描述信息
    /// </summary>
    class AssAnalyzerForAss : AssAnalyzer
    {
        private string strDialogues;
        private string strDescriptions;
        private bool DoubleOrSingle;

        public AssAnalyzerForAss(string strDialogues, string strDescriptions,
            bool DoubleOrSingle)
        {
            this.strDialogues = strDialogues;
            this.strDescriptions = strDescriptions;
            this.DoubleOrSingle = DoubleOrSingle;
        }

        /// <summary>
        /// The out parameters come in the reverse of the constructor's order, descriptions first
        /// and then dialogues, so callers must not swap them.
        /// </summary>
        public void Analyze(out string[] oDescriptions, out string[] oDialogues)
        {

            string[] strDialogueArray = DialogueSplitter(strDialogues);
            string[] strDescriptionArray = DialogueSplitter(strDescriptions);


            oDialogues = strDialogueArray;
            oDescriptions = strDescriptionArray;
        }
    }
}
