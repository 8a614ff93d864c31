/*
 * Defines the team-work operations as virtual methods that throw NotImplementedException in this
 * class. They cover task messages, shared team video data, segment assignment, private and review
 * copies, and account checks. The static Instance is a WebTeamSession, which overrides them with
 * server calls, so callers go through Instance. AsynGetTaskMessage wraps whichever GetTaskMessage
 * override the object has in an AsyncInvoke.
 */
using System;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Media;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class TeamSession : BaseSession
    {

        public String Account
        {
            get
            {
                // Reads the current account id on every access instead of caching it.
                return AccountSession.Instance.AccountId;
            }
        }


        public void AsynGetTaskMessage(String account, Utils.TAction<TeamWorkMessageSet> onComplete, Utils.TAction<Exception> onException) {
            // The delegate calls the virtual GetTaskMessage, so on a WebTeamSession it performs
            // the web request. onComplete and onException are registered as the handlers for the
            // result and for a thrown exception.
            new AsyncInvoke<TeamWorkMessageSet>(() => {
                return GetTaskMessage(account);
            }).OnComplete(onComplete)
            .OnException(onException)
            .AsyncRun();
        }

        public virtual TeamWorkMessageSet GetTaskMessage(String account) {
            throw new NotImplementedException();
        }

        public virtual bool Save(TeamVideoData vData) {
            throw new NotImplementedException();
        }


        public virtual bool Store(TeamVideoData vData) {
            throw new NotImplementedException();
        }

        public virtual bool RemoveTaskStateChangedMask(String taskId) {
            throw new NotImplementedException();
        }


        public virtual bool Invite(String videoId, String segId, String account, int status) {
            throw new NotImplementedException();
        }

        public virtual bool DeleteSegment(String videoId, String segId, String account) {
            throw new NotImplementedException();
        }

        public virtual bool InsertSegment(String videoId, String segId, String account, double start, double end) {
            throw new NotImplementedException();
        }

        public virtual bool UpdateSegment(String videoId, String segId, String account, double start, double end) {
            throw new NotImplementedException();
        }

        public virtual bool BatchUpdateSegments(string videoId, String account, String segData) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// WebTeamSession uses teamVideoData to build a private copy when the server has none, and
        /// to copy its Finished flag.
        /// </summary>
        public virtual VideoData LoadPrivateVideoData(TeamVideoData teamVideoData, String videoId, String account) {
            throw new NotImplementedException();
        }

        public virtual VideoData LoadReviewVideoData(String videoId, string account) {
            throw new NotImplementedException();
        }

        public virtual bool MergeVideoData(String videoId, String account, TeamWorkMergeSelectData mData) {
            throw new NotImplementedException();
        }

        public virtual void Upload(VideoData vData) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// WebTeamSession maps status 1 to accepting all and any other value to rejecting all.
        /// </summary>
        public virtual bool SetSegmentMemberStatus(string videoId, int status) {
            throw new NotImplementedException();
        }


        public virtual TeamVideoData Load(String videoId) {
            throw new NotImplementedException();
        }

        public virtual bool DeleteVideoData(String videoId) {
            throw new NotImplementedException();
        }

        public virtual bool CheckAccount(String account) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// onOk receives the video once it has a usable path; in WebTeamSession it is never called
        /// if the user declines to pick a file.
        /// </summary>
        public virtual void PrepairLoadVideoData(VideoData video, Action<VideoData> onOk) {
            throw new NotImplementedException();
        }

        public static TeamSession Instance = new WebTeamSession();

        
    }
}
