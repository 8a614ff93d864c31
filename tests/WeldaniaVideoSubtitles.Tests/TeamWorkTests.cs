/*
 * Checks the team workflow end to end through TeamSession: inviting, accepting or rejecting,
 * uploading, merging for review, deleting, and the segment rules. Two signed-in sessions, A as
 * owner and B as member, take turns as AccountSession.Instance before each call, and the replaced
 * instance is put back after every test. NewTask gives each test its own task, and
 * EditFromMemberTab opens B's copy through the task list UI the way a click would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// Team work through TeamSession against the stand-in service, two accounts taking turns as
    /// AccountSession.Instance.
    /// </summary>
    public class TeamWorkTests : IClassFixture<StandInServiceFixture>, IDisposable
    {
        /// <summary>
        /// Field initializers run in written order, so this must stay first to capture the instance
        /// before the SignIn calls replace it.
        /// </summary>
        private readonly AccountSession _old = AccountSession.Instance;
        private readonly AccountSession _b = SignIn("team-b");
        /// <summary>
        /// A signs in last, so every test starts with the owner as the current instance.
        /// </summary>
        private readonly AccountSession _a = SignIn("team-a");
        private readonly TeamSession _team = TeamSession.Instance;

        /// <summary>
        /// The new session becomes the current instance before it signs in, and the assertion fails
        /// the test at construction if it does not come online.
        /// </summary>
        private static AccountSession SignIn(string account)
        {
            var session = AccountSession.Instance = new AccountSession();
            session.SignIn(account, "pw", null, null);
            Assert.True(session.IsOnline);
            return session;
        }

        /// <summary>
        /// xUnit makes a new class instance per test and disposes it afterwards, so this undoes the
        /// SignIn swaps after each test.
        /// </summary>
        public void Dispose()
        {
            AccountSession.Instance = _old;
        }

        /// <summary>
        /// A new task of account A with segments 0-10 and 10-20.
        /// </summary>
        private string NewTask()
        {
            AccountSession.Instance = _a;
            // A fresh id per call keeps tests apart, since the class fixture is shared by all
            // tests in the class.
            var vData = new TeamVideoData { VideoId = Guid.NewGuid().ToString("N"), Title = "clip", Account = "team-a", LangFrom = "EN", LangTo = "CN", CreatedAt = DateTime.Now };
            Assert.True(_team.Save(vData));
            // The segments s1 [0,10] and s2 [10,20] touch at 10, and the overlap and editability
            // checks below rely on these exact bounds.
            Assert.True(_team.InsertSegment(vData.VideoId, "s1", "team-a", 0, 10));
            Assert.True(_team.InsertSegment(vData.VideoId, "s2", "team-a", 10, 20));
            return vData.VideoId;
        }

        private TeamWorkMessage Task(string account, string id)
        {
            // Gives null when the account's list has no message for this task or when Messages
            // itself is null.
            return _team.GetTaskMessage(account).Messages?.FirstOrDefault(m => m.VideoId == id);
        }

        /// <summary>
        /// The member's own copy of the task, opened with the edit button of its row in the task
        /// list's "tasks I take part in" tab.
        /// </summary>
        private VideoData EditFromMemberTab(string id)
        {
            // Stays null unless the edit click reaches OnLoadVideo.
            VideoData opened = null;
            using (var list = new UCTaskList { Width = 900, Height = 400, OnLoadVideo = v => opened = v })
            {
                list.UpdateDisplay();
                // Switches the header to the accepted-tasks tab before the rows are loaded.
                Ui.Get<TaskListCmdHeader>(list, "_header").OnSwitchToMyTasksAccepted(null);
                // What UpdateTasks hands on once the service answers.
                Ui.Call(list, "LoadTeamWorkMessageSet", _team.GetTaskMessage("team-b"));
                // Single fails the test if B's row for this task is missing or appears twice.
                var row = Ui.Get<List<ListRow>>(list, "_list").OfType<TeamWorkRow>().Single(r => r.TeamWork.VideoId == id);
                // The row gets a width and an Update before its edit button is read and checked
                // for visibility.
                row.Width = list.Width;
                row.Update();
                var edit = Ui.Get<ListHeaderImageButton>(row, "_btnEdit");
                Assert.True(edit.Visible);
                edit.OnClick(edit);
            }
            return opened;
        }

        [Fact]
        public void Invite_Accept_Store_ThenOwnerMergesForReview()
        {
            string id = NewTask();
            // An unknown account fails both the check and the invite.
            Assert.False(_team.CheckAccount("team-nobody"));
            Assert.False(_team.Invite(id, "s1", "team-nobody", 0));
            Assert.True(_team.Invite(id, "s1", "team-b", 0));

            AccountSession.Instance = _b;
            Assert.True(Task("team-b", id).IsInvitePending);
            // Status 1 accepts B's invited segments; -1 rejects them in the next test.
            Assert.True(_team.SetSegmentMemberStatus(id, 1));
            Assert.True(Task("team-b", id).IsEditable);
            VideoData mine = EditFromMemberTab(id);
            // B's copy is limited to s1: 5 lies in [0,10], while 15 lies in s2, which is not B's.
            Assert.True(mine.IsTimeEditable(5));
            Assert.False(mine.IsTimeEditable(15));
            var sub = new SubtitleData { Id = "x", Start = 1, End = 2 };
            sub.Add(new SubtitleContentData { Key = "CN", Value = "你好" });
            mine.Add(sub);
            _team.Upload(mine);

            AccountSession.Instance = _a;
            Assert.True(Task("team-a", id).IsStateChanged);
            Assert.Null(_team.LoadReviewVideoData(id, "team-a"));
            // The selection takes B's version of s1, so the review holds B's subtitle.
            Assert.True(_team.MergeVideoData(id, "team-a", new TeamWorkMergeSelectData { Selects = new Dictionary<string, string> { { "s1", "team-b" } } }));
            VideoData review = _team.LoadReviewVideoData(id, "team-a");
            Assert.True(review.IsTeamReview);
            Assert.Equal("你好", review.Subtitles.Single()["CN"].Value);
        }

        [Fact]
        public void RejectedInvitation_AndDeletedTask_LeaveTheLists()
        {
            string id = NewTask();
            Assert.True(_team.Invite(id, "s1", "team-b", 0));
            AccountSession.Instance = _b;
            Assert.True(_team.SetSegmentMemberStatus(id, -1));
            // After a rejection the task no longer appears in B's list.
            Assert.Null(Task("team-b", id));

            AccountSession.Instance = _a;
            Assert.NotNull(Task("team-a", id));
            Assert.True(_team.DeleteVideoData(id));
            Assert.Null(Task("team-a", id));
            Assert.Null(_team.Load(id));
        }

        [Fact]
        public void Segments_InsertUpdateDelete_RefuseOverlapAndAcceptedSegments()
        {
            string id = NewTask();
            // [15,25] overlaps s2 [10,20], so the insert is refused.
            Assert.False(_team.InsertSegment(id, "s3", "team-a", 15, 25));
            // Stretching s1 to 12 would overlap s2 from 10 to 12; shrinking it to 8 is accepted.
            Assert.False(_team.UpdateSegment(id, "s1", "team-a", 0, 12));
            Assert.True(_team.UpdateSegment(id, "s1", "team-a", 0, 8));
            // The string lists id|start|end triples; s1 ending at 15 overlaps s2 starting at 9,
            // while 0-9 and 9-20 only share an endpoint and pass.
            Assert.False(_team.BatchUpdateSegments(id, "team-a", "s1|0|15|s2|9|20"));
            Assert.True(_team.BatchUpdateSegments(id, "team-a", "s1|0|9|s2|9|20"));

            Assert.True(_team.Invite(id, "s2", "team-b", 0));
            AccountSession.Instance = _b;
            // A member cannot add segments even in the free range 30-40.
            Assert.False(_team.InsertSegment(id, "s3", "team-b", 30, 40));
            Assert.True(_team.SetSegmentMemberStatus(id, 1));

            AccountSession.Instance = _a;
            // s2 has a member who accepted it and cannot be deleted; s1 has none.
            Assert.False(_team.DeleteSegment(id, "s2", "team-a"));
            Assert.True(_team.DeleteSegment(id, "s1", "team-a"));
            SegmentData left = _team.Load(id).Segments.Single();
            Assert.Equal("s2", left.Id);
            // The start of 9 comes from the batch update above.
            Assert.Equal(9, left.Start);
        }
    }
}
