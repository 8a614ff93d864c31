/*
 * Implements the team session against Setting.VideoLinksApiBasePath: teamworks/ serves task
 * messages, and teamvideos/ serves team video data, segments and member copies. Account checks go
 * to Setting.Server instead. Payloads go out as protobuf, base64-encoded into a single form field.
 * Replies are text, where success starts with OK and data follows OK:. Each call builds its own
 * Crawler, and the only shared state is the SyncVideo lock around serializing team video data.
 * Failure handling differs by method: some show the request-error box, some return false or null
 * silently, and two throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;
using System.IO;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Media;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class WebTeamSession : TeamSession
    {
        String basePath="team";

        public override TeamWorkMessageSet GetTaskMessage(String account)
        {
            String url = String.Format("{0}teamworks/{1}", Setting.VideoLinksApiBasePath, account);

            Crawler c = new Extractor.Crawler();
            var resp = c.Get(url);
            if (resp.StartsWith("OK:")) {
                String asStr = resp.Substring(3);
                TeamWorkMessageSet setlists = DeserializeFromBase64String<TeamWorkMessageSet>(asStr);
                // Stamps the account onto the deserialized set, so the set carries the account it
                // was fetched for.
                if (setlists != null) setlists.Account = account;
                return setlists;

            }
            else ShowWebRequestError();

            return null;
        }

        /// <summary>
        /// Shared by Save and Store so that two TeamVideoData serializations through this object
        /// never overlap. The network request runs outside the lock.
        /// </summary>
        private object SyncVideo = new object();
        private object SyncFile=new object();
        public override bool Save(TeamVideoData videoData)
        {
            // A null record returns false without sending anything.
            if (videoData == null) return false;

            byte[] data = null;
            lock (SyncVideo)
            {
                data = ProtoBufHelper.Serialize<TeamVideoData>(videoData);
            }

            // Sends cmd=add here, while Store sends cmd=store to the same path with the same body.
            String url = String.Format("{0}teamvideos/{1}?cmd=add", Setting.VideoLinksApiBasePath, videoData.VideoId);
            Crawler c = new Extractor.Crawler();
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(data));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            // Any reply starting with OK counts, so OK: followed by extra text also succeeds.
            if (resp.StartsWith("OK")) return true;
            return false;
        }


        public override bool RemoveTaskStateChangedMask(String taskId) {
            String url = String.Format("{0}teamvideos/{1}?cmd=removeStateChangeMask&account={2}&r={3}", Setting.VideoLinksApiBasePath, taskId,AccountSession.Instance.AccountId, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.Get(url);
            // The reply is not inspected, so true comes back whenever the GET finishes without
            // throwing.
            return true;
        }

        public override bool Store(TeamVideoData videoData)
        {
            if (videoData == null) return false;

            byte[] data = null;
            lock (SyncVideo)
            {
                data = ProtoBufHelper.Serialize<TeamVideoData>(videoData); 
            }

            String url = String.Format("{0}teamvideos/{1}?cmd=store", Setting.VideoLinksApiBasePath, videoData.VideoId);
            Crawler c = new Extractor.Crawler();
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(data));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            if (resp.StartsWith("OK")) return true;
            return false;
        }

        public override TeamVideoData Load(String videoId)
        {
            String url = String.Format("{0}teamvideos/{1}", Setting.VideoLinksApiBasePath, videoId);

            Crawler c = new Extractor.Crawler();
            var resp = c.Get(url);
            if (resp.StartsWith("OK:")) {
                String asStr = resp.Substring(3);
                // An OK: reply with nothing after it means no team data exists; it gives null
                // without an error box.
                if (String.IsNullOrEmpty(asStr)) return null;
                return DeserializeFromBase64String<TeamVideoData>(asStr);
            }
            else ShowWebRequestError();
            // Reached after the error box for any reply not starting with OK:.
            return null;
        }

        public override VideoData LoadPrivateVideoData(TeamVideoData teamVideoData,String videoId, string account) {
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, videoId, "getPrivate", account);

            Crawler c = new Extractor.Crawler();
            var resp = c.Get(url);
            if (resp.StartsWith("OK:")) {
                String asStr = resp.Substring(3);
                VideoData vData = null;
                // An empty payload means there is no private copy yet, so vData stays null.
                if (!String.IsNullOrEmpty(asStr)) vData = DeserializeFromBase64String<VideoData>(asStr);
                if (vData == null) {
                    // Falls back to a copy built from the team data for this account.
                    // teamVideoData must be non-null here, since its Finished flag is read below
                    // as well.
                    vData = teamVideoData.ToEditVideoData(account);
                }
                // The team's Finished flag always overrides whatever the private copy stored.
                vData.Finished = teamVideoData.Finished;

                return vData;
            }
            else ShowWebRequestError();
            return null;
        }

        public override VideoData LoadReviewVideoData(String videoId, string account)
        {
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, videoId, "getReview", account);

            Crawler c = new Extractor.Crawler();

            var resp = c.Get(url);
            // A reply without OK: throws an IOException here instead of showing the error box.
            if (resp.StartsWith("OK:")) {
                String asStr = resp.Substring(3);
                // The literal NULL payload means there is no review copy and returns null; an
                // empty payload also ends as null.
                if (asStr == "NULL") {
                    return null;
                }
                else {
                    VideoData vData = null;
                    if (!String.IsNullOrEmpty(asStr)) vData = DeserializeFromBase64String<VideoData>(asStr);

                    return vData;
                }
                
            }
            else throw new IOException("数据加载失败");

        }

        public override bool MergeVideoData(string videoId, string account, TeamWorkMergeSelectData mData)
        {
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, videoId, "merge", account);

            Crawler c = new Extractor.Crawler();
            // The merge selection goes in the field mergeSetting, not data.
            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "mergeSetting", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<TeamWorkMergeSelectData>(mData)));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            return resp == "OK";

        }

        public override bool DeleteVideoData(String videoId)
        {
            // The random parameter holds the current file time, so each delete URL is distinct.
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&account={3}&random={4}", Setting.VideoLinksApiBasePath, videoId, "delete", AccountSession.Instance.AccountId, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            return resp == "OK";
        }
        
        public override void Upload(VideoData vData)
        {
            // The account is stamped and Version bumped before serializing, so the upload carries
            // both.
            vData.Account = AccountSession.Instance.AccountId;
            vData.Version += 1;

            // IsTeamReview picks storeReview or storePrivate, so review and private copies go to
            // separate server commands.
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&account={3}", Setting.VideoLinksApiBasePath, vData.VideoId, vData.IsTeamReview?"storeReview":"storePrivate", AccountSession.Instance.AccountId);
            Crawler c = new Extractor.Crawler();

            var postData = CommonClassHelper.Add(new List<KeyValuePair<string, string>>(), "data", DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize<VideoData>(vData)));
            var resp = c.GetPostResponseString(new Uri(url), postData, null, Encoding.Default);
            // A null or non-OK reply rolls Version back: a failed upload that sent version 5
            // leaves 4 locally. The caller learns of the failure only through the error box.
            if (resp == null || !resp.StartsWith("OK"))
            {
                vData.Version -= 1;
                ShowWebRequestError();
            }
        }
   

        public override void PrepairLoadVideoData(VideoData video, Action<VideoData> onOk)
        {
            // Looks for the file in this order: the record's own path if that file exists, then
            // the remembered path for its id or file hash, then a file the user picks.
            if (video.VideoPath == null || !File.Exists(video.VideoPath))
            {
                String historyPath = FileHistory.Instance.GetHistoryPath(video.VideoId, video.FileHash);
                if (historyPath == null || !File.Exists(historyPath))
                {
                    // Choosing No ends here, and onOk is never called.
                    if (FrmMessageBox.Show("未找到本任务对应的视频文件，如果您已经将视频文件下载到本地，请选择 “是” 打开该文件。否则，请选择 “否” 退出本界面，联系任务发起者获得视频文件后再继续操作", "文件未找到", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        FormHelper.OpenVideoFile(null,(path) => {
                            video.VideoPath = path;
                            var hash = CommonHelper.CalcFileHash(path);
                            // The chosen file is hashed, and only a file whose hash matches
                            // FileHash is also remembered under HASH_. A different file is
                            // remembered under the video id alone, so a later lookup by the
                            // expected hash does not find it.
                            if (hash == video.FileHash) {
                                FileHistory.Instance.StoreHistoryPath(video.VideoId, hash,video.VideoPath);
                            }
                            else
                            {
                                FileHistory.Instance.StoreHistoryPath(video.VideoId, video.VideoPath);
                            }
                            if (onOk != null)
                            {
                                onOk(video);
                            }
                        }, "");
                    }
                }
                else
                {
                    // The remembered path is written back onto the record before onOk runs.
                    video.VideoPath = historyPath;
                    if (onOk != null) onOk(video);
                }
            }
            else {
                if (onOk != null) onOk(video);
            }
        }

        public override bool SetSegmentMemberStatus(string videoId, int status)
        {
            // Status 1 becomes acceptAll, and any other value, such as 0 or 2, becomes rejectAll.
            String cmd = status == 1 ? "acceptAll" : "rejectAll";
            String url=String.Format("{0}teamvideos/{1}?cmd={2}&account={3}&random={4}", Setting.VideoLinksApiBasePath, videoId, cmd, AccountSession.Instance.AccountId, DateTime.Now.ToFileTimeUtc());


            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            // Only an exact OK reply succeeds; anything else shows the error box and returns
            // false.
            if (resp != "OK")
            {
                ShowWebRequestError();
                return false;
            }
            return true;
        }

        public override bool Invite(String videoId, String segId, String account, int status) {
            // Invite, InsertSegment, UpdateSegment and DeleteSegment all send GET requests with
            // their values in the query string. Each returns false without an error box on any
            // reply other than exactly OK.
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&segId={3}&account={4}&status={5}&random={6}", Setting.VideoLinksApiBasePath, videoId, "invite", segId, account, status.ToString(), DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            if (resp != "OK") {
                return false;
            }
            return true;
        }

        public override bool InsertSegment(String videoId, String segId, String account, double start, double end) {
            // String.Format writes start and end in the current culture's number format, and the
            // random value keeps the URL unique.
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&segId={3}&account={4}&start={5}&end={6}&random={7}", Setting.VideoLinksApiBasePath, videoId, "insertSegment", segId, account, start, end, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            if (resp != "OK") {
                return false;
            }
            return true;
        }

        public override bool UpdateSegment(String videoId, String segId, String account, double start, double end) {
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&segId={3}&account={4}&start={5}&end={6}&random={7}", Setting.VideoLinksApiBasePath, videoId, "updateSegment", segId, account, start, end, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            if (resp != "OK") {
                return false;
            }
            return true;
        }

        public override bool BatchUpdateSegments(string videoId, String account, String segData)
        {
            // segData is placed into the query string as given, with no escaping in this method.
            String url =String.Format("{0}teamvideos/{1}?cmd={2}&account={3}&segData={4}&random={5}", Setting.VideoLinksApiBasePath, videoId,"batchUpdateSegments", account, segData, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            if (resp != "OK") {
                return false;
            }
            return true;
        }

        public override bool DeleteSegment(String videoId, String segId, String account)
        {
            String url = String.Format("{0}teamvideos/{1}?cmd={2}&segId={3}&account={4}&random={5}", Setting.VideoLinksApiBasePath, videoId, "deleteSegment", segId, account, DateTime.Now.ToFileTimeUtc());

            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            if (resp != "OK")
            {
                return false;
            }
            return true;
        }

        public override bool CheckAccount(string account)
        {
            // Sent to Setting.Server rather than to the video links API path.
            String url = Setting.Server + "?cmd=checkAccount&id=" + account + "&r=" + DateTime.Now.ToFileTimeUtc();
            Crawler c = new Extractor.Crawler();
            var resp = c.GetResponseString(new Uri(url));
            // There are three outcomes: the server's exact user-not-found reply gives false,
            // lowercase ok gives true, and any other reply throws.
            if (resp == "error-用户不存在") return false;
            if (resp == "ok") return true;
            throw new Exception("查询失败");
        }
    }
}
