/*
 * Tests VideoData and TeamVideoData on their own: the project file round trip through
 * AccountSession, the protobuf and Base64 encoding read back by BaseSession, and how editable
 * clips limit the times that may be edited. Sub and Clips build the input data, and the team tests
 * show how member status decides clips, pending invites and list membership.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class VideoDataTests
    {
        /// <summary>
        /// Each subtitle carries an EN original and a CN translation whose ids derive from its own
        /// id, for example "a" gives "ar" and "at".
        /// </summary>
        static SubtitleData Sub(string id, double start, double end, string raw, string translated)
        {
            var sd = new SubtitleData { Id = id, Start = start, End = end, MaskColor = -16776961 };
            sd.Add(new SubtitleContentData { Id = id + "r", Key = "EN", Value = raw });
            sd.Add(new SubtitleContentData { Id = id + "t", Key = "CN", Value = translated });
            return sd;
        }

        /// <summary>
        /// The bounds are read in start/end pairs, so Clips(10, 20, 30, 40) gives [10,20] and
        /// [30,40]; an odd count would run past the array.
        /// </summary>
        static VideoData Clips(params double[] bounds)
        {
            var v = new VideoData { EditableClips = new List<SegmentData>() };
            for (int i = 0; i < bounds.Length; i += 2)
                v.EditableClips.Add(new SegmentData { Start = bounds[i], End = bounds[i + 1] });
            return v;
        }

        // The editor saves the project file under data/<account>/ and reads it back after a restart.
        [Fact]
        public void ProjectFileKeepsSubtitlesTranslationsTimingsAndStyle()
        {
            // A unique account name gives each run its own data folder, which the finally block
            // removes.
            string account = "test" + Guid.NewGuid().ToString("N");
            var video = new VideoData { VideoId = "v1", Title = "clip", VideoPath = "/tmp/clip.mp4", FileHash = "h", LangFrom = "EN", LangTo = "CN" };
            video.Add(Sub("b", 3.25, 4.5, "world", "世界"));
            // Added out of order, so the check after Sort shows "a" (start 1.125) before "b"
            // (start 3.25).
            video.Add(Sub("a", 1.125, 2.75, "hello", "你好"));
            // Zero border and margins differ from a new style's defaults, so they must be stored too.
            video.SubStyle = new SubtitleStyle { Title = "mine", FontName = "Arial", FontSize = 30, FontColor = -65536, BorderColor = -16777216, BorderThickness = 0, FontAlign = "Left", MarginLeft = 0, MarginBottom = 40 };
            try
            {
                new AccountSession { AccountId = account }.Save(video);
                VideoData back = AccountSession.Load(account, "v1");

                Assert.NotNull(back);
                Assert.Equal(new[] { "clip", "/tmp/clip.mp4", "h", "EN", "CN" }, new[] { back.Title, back.VideoPath, back.FileHash, back.LangFrom, back.LangTo });
                back.Sort();
                Assert.Equal(2, back.Subtitles.Count);
                Assert.Equal(new[] { "a", "b" }, new[] { back.Subtitles[0].Id, back.Subtitles[1].Id });
                // These times have exact binary forms, so exact equality holds after the round
                // trip.
                Assert.Equal(1.125, back.Subtitles[0].Start);
                Assert.Equal(2.75, back.Subtitles[0].End);
                Assert.Equal(-16776961, back.Subtitles[0].MaskColor);
                Assert.Equal("hello", back.Subtitles[0]["EN"].Value);
                Assert.Equal("世界", back.Subtitles[1]["CN"].Value);
                SubtitleStyle s = back.SubStyle;
                Assert.Equal(video.SubStyle.Id, s.Id);
                // MarginRight and MarginTop were never set and come back as 10, while the zero
                // values set above survive.
                Assert.Equal(new object[] { "mine", "Arial", 30, -65536, -16777216, 0, "Left", 0, 10, 10, 40 },
                    new object[] { s.Title, s.FontName, s.FontSize, s.FontColor, s.BorderColor, s.BorderThickness, s.FontAlign, s.MarginLeft, s.MarginRight, s.MarginTop, s.MarginBottom });
            }
            finally
            {
                // Both path spellings are removed, because a backslash is only a separator on
                // Windows.
                foreach (string dir in new[] { Path.Combine("data", account), "data\\" + account })
                    if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // A team task goes to the server as Base64 protobuf and comes back through BaseSession.
        [Fact]
        public void TeamTaskSurvivesTheServerEncoding()
        {
            var task = new TeamVideoData { VideoId = "t1", Account = "owner", LangFrom = "EN", LangTo = "CN", Segments = new List<SegmentData>() };
            task.Segments.Add(new SegmentData { Id = "s1", Start = 0, End = 10, Members = new List<SegmentMemberData> { new SegmentMemberData { Account = "ann", Status = -1 } } });

            // Serialize to protobuf, convert to Base64, then decode the way the session reads a
            // server reply.
            var back = new BaseSession().DeserializeFromBase64String<TeamVideoData>(DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize(task)));

            Assert.Equal("owner", back.Account);
            Assert.Equal(10, back.Segments[0].End);
            Assert.Equal("ann", back.Segments[0].Members[0].Account);
            Assert.Equal(-1, back.Segments[0].Members[0].Status);
        }

        [Fact]
        public void WithoutClipsEveryTimeIsEditable()
        {
            var v = new VideoData();
            // l starts at 1 to show that, without clips, GetStartEnd leaves l alone and sets r to
            // the end, 8.
            double l = 1, r = 0;
            v.GetStartEnd(5, 8, ref l, ref r);
            double il, ir;
            v.GetItemStartEnd(5, out il, out ir);

            Assert.True(v.IsTimeEditable(123));
            Assert.Equal(new[] { 1d, 8d }, new[] { l, r });
            // -1 marks that no clip contains the time.
            Assert.Equal(-1, il);
        }

        [Fact]
        public void ClipsLimitEditingToTheirRanges()
        {
            VideoData v = Clips(10, 20, 30, 40);
            // l starts at 12 inside [10,20], so it stays 12 while the end of 25 is cut to the clip
            // end, 20.
            double l = 12, r = 0, l2 = 0, r2 = 0, il, ir, xl, xr;
            v.GetStartEnd(15, 25, ref l, ref r);
            // The start of 25 lies in the gap between the clips, so l2 becomes -1.
            v.GetStartEnd(25, 28, ref l2, ref r2);
            v.GetItemStartEnd(35, out il, out ir);
            v.GetItemStartEnd(25, out xl, out xr);

            // 20 counts as editable because it is the clip's end, while 25 lies in the gap.
            Assert.True(v.IsTimeEditable(20));
            Assert.False(v.IsTimeEditable(25));
            Assert.Equal(new[] { 12d, 20d }, new[] { l, r });
            Assert.Equal(-1, l2);
            Assert.Equal(new[] { 30d, 40d }, new[] { il, ir });
            Assert.Equal(-1, xl);
        }

        // Accepting a team task gives the member an editable copy limited to its approved segments.
        [Fact]
        public void AcceptedSegmentsBecomeTheEditableClips()
        {
            var task = new TeamVideoData { VideoId = "t1", LangFrom = "EN", LangTo = "CN", Segments = new List<SegmentData>() };
            task.Segments.Add(new SegmentData { Id = "s1", Start = 0, End = 10, Members = new List<SegmentMemberData> { new SegmentMemberData { Account = "ann" } } });
            task.Segments.Add(new SegmentData { Id = "s2", Start = 10, End = 20, Members = new List<SegmentMemberData> { new SegmentMemberData { Account = "bob", Status = 1 } } });

            // ann's entry sets no Status, so it counts as pending and yields no clips.
            Assert.Empty(task.ToEditVideoData("ann").EditableClips);
            Assert.True(task.ContainMemberInvitePending("ann"));

            // Accepting changes only ann's entries, so the copy gets s1 alone and s2, which is
            // bob's, stays out.
            task.SetMatchedSegmentsStatus("ann", 1);
            VideoData edit = task.ToEditVideoData("ann");

            Assert.False(task.ContainMemberInvitePending("ann"));
            Assert.True(edit.IsTeamWork);
            Assert.Equal(new[] { 0d, 10d }, new[] { edit.EditableClips[0].Start, edit.EditableClips[0].End });
            Assert.Single(edit.EditableClips);
            Assert.False(edit.IsTimeEditable(15));
        }

        [Fact]
        public void MemberWhoRejectedEverySegmentLeavesTheTaskList()
        {
            var task = new TeamVideoData { Segments = new List<SegmentData>() };
            task.Segments.Add(new SegmentData { Members = new List<SegmentMemberData> { new SegmentMemberData { Account = "ann", Status = 1 }, new SegmentMemberData { Account = "bob" } } });

            // ann rejects here, while bob's entry keeps no Status.
            task.SetMatchedSegmentsStatus("ann", -1);

            // A member who rejected every segment still counts as a member but is left out by the
            // check behind the task list.
            Assert.True(task.ContainMember("ann"));
            Assert.False(task.ContainMemberWithoutFullRejected("ann"));
            Assert.True(task.ContainMemberWithoutFullRejected("bob"));
            Assert.False(task.ContainMember("carl"));
        }
    }
}
