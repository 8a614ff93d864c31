// Stands in for the team routes of the video-links API at Setting.VideoLinksApiBasePath, in the
// shapes WebTeamSession reads: reads answer "OK:" + Base64 protobuf, writes "OK", refusals
// "error-<message>". Each team task (TeamVideoData) is kept in teams/<id>.dat with, in teams/<id>/,
// every member's private copy (private/<account>.dat), the merged review copy (review.dat) and the
// accounts whose list shows the task as changed (changed.txt). The segment rules: a segment has
// Start < End and overlaps no other; only the creator cuts segments, merges, reviews and deletes;
// a segment another account accepted is not deleted; only a known account is invited.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Weldania.Video.Subtitles.Serialize;

namespace StandInService
{
    /// <summary>
    /// Answer splits the URL path, taking the last part as the task id and the part before it as
    /// the route, and does all its work under Store.Sync, so no other request runs between a
    /// command's reads and rewrites of the task files. A teamworks request lists, through Messages,
    /// the tasks of the account named by the id. A teamvideos request loads the task and dispatches
    /// on cmd, and a request with no cmd returns the task itself. Add and store replace the whole
    /// task but carry over each known member's Status from the stored copy; acceptAll, rejectAll,
    /// invite and the segment commands change the stored task in place and save it. Many writes
    /// then add the other accounts involved to changed.txt through Changed, which unions the file
    /// with them and rewrites it, and removeStateChangeMask takes the caller out again.
    /// UpdateSegments checks the resulting times sorted by start: segments 0–10 and 10–20 pass,
    /// while 0–10 with 5–15 fail as overlapping.
    /// </summary>
    public class TeamHandler : Handler
    {
        const string Base = "http://videolinks.subtitles.example:5000/api/";

        public override IEnumerable<string> Urls
        {
            get { return new[] { Base + "teamworks/", Base + "teamvideos/" }; }
        }

        public override Reply Answer(Request req)
        {
            string[] path = req.Url.AbsolutePath.Split('/');
            string id = Uri.UnescapeDataString(path[path.Length - 1]);
            string account = req.Query["account"];
            lock (Store.Sync)
            {
                if (path[path.Length - 2] == "teamworks") return Ok(Messages(id));
                TeamVideoData team = Load<TeamVideoData>(TeamPath(id));
                string cmd = req.Query["cmd"];
                if (cmd == "add" || cmd == "store")
                {
                    TeamVideoData data = ProtoBufHelper.DeSerialize<TeamVideoData>(DataHelper.ConvertFromBase64String(req.Form["data"]));
                    if (data == null || data.VideoId != id) return Error("没有任务数据");
                    if (cmd == "add" ? team != null : team == null || team.Account != data.Account) return Error(cmd == "add" ? "任务已存在" : "任务不存在");
                    // The members' answers are the server's: they come in through acceptAll, rejectAll and invite.
                    foreach (SegmentData s in data.Segments ?? new List<SegmentData>())
                    {
                        SegmentData old = team == null || team.Segments == null ? null : team.Segments.Find(o => o.Id == s.Id);
                        if (old == null || old.Members == null || s.Members == null) continue;
                        foreach (SegmentMemberData m in s.Members)
                        {
                            SegmentMemberData known = old.Members.Find(k => k.Account == m.Account);
                            if (known != null) m.Status = known.Status;
                        }
                    }
                    Save(TeamPath(id), data);
                    Changed(id, Members(data).Where(a => a != data.Account).ToArray());
                    return Reply.Text("OK");
                }
                if (cmd == null) return Ok(team);
                if (team == null) return Error("任务不存在");
                bool owner = account == team.Account;
                SegmentData seg = team.Segments == null ? null : team.Segments.Find(s => s.Id == req.Query["segId"]);
                switch (cmd)
                {
                    case "removeStateChangeMask":
                        File.WriteAllLines(ChangedPath(id), ReadChanged(id).Where(a => a != account).ToArray());
                        return Reply.Text("OK");
                    case "getPrivate":
                        VideoData mine = Load<VideoData>(PrivatePath(id, account));
                        if (mine != null) mine.EditableClips = team.ToEditVideoData(account).EditableClips;
                        return Ok(mine);
                    case "getReview":
                        if (!owner) return Error("您不是任务发起者");
                        VideoData review = Load<VideoData>(ReviewPath(id));
                        return review == null ? Reply.Text("OK:NULL") : Ok(review);
                    case "merge":
                        if (!owner) return Error("您不是任务发起者");
                        return Merge(team, ProtoBufHelper.DeSerialize<TeamWorkMergeSelectData>(DataHelper.ConvertFromBase64String(req.Form["mergeSetting"])));
                    case "delete":
                        if (!owner) return Error("您不是任务发起者");
                        File.Delete(TeamPath(id));
                        if (Directory.Exists(TeamDir(id))) Directory.Delete(TeamDir(id), true);
                        return Reply.Text("OK");
                    case "storeReview":
                    case "storePrivate":
                        VideoData video = ProtoBufHelper.DeSerialize<VideoData>(DataHelper.ConvertFromBase64String(req.Form["data"]));
                        if (video == null) return Error("没有字幕数据");
                        if (team.Finished == 1) return Error("任务已经结束");
                        if (cmd == "storeReview")
                        {
                            if (!owner) return Error("您不是任务发起者");
                            Save(ReviewPath(id), video);
                            return Reply.Text("OK");
                        }
                        if (team.ToEditVideoData(account).EditableClips.Count == 0) return Error("您没有接受该任务的邀请");
                        Save(PrivatePath(id, account), video);
                        Changed(id, team.Account);
                        return Reply.Text("OK");
                    case "acceptAll":
                    case "rejectAll":
                        if (!team.ContainMember(account)) return Error("您并没有受邀参加该任务");
                        team.SetMatchedSegmentsStatus(account, cmd == "acceptAll" ? 1 : -1);
                        Save(TeamPath(id), team);
                        Changed(id, team.Account);
                        return Reply.Text("OK");
                    case "invite":
                        return Invite(team, seg, account, int.Parse(req.Query["status"]));
                    case "insertSegment":
                    case "updateSegment":
                        if (!owner) return Error("您不是任务发起者");
                        if (cmd == "insertSegment")
                        {
                            if (seg != null) return Error("片段已存在");
                            seg = new SegmentData { Id = req.Query["segId"], Members = new List<SegmentMemberData>() };
                        }
                        else if (seg == null) return Error("片段不存在");
                        return UpdateSegments(team, new[] { seg }, new[] { Time(req.Query["start"]) }, new[] { Time(req.Query["end"]) });
                    case "batchUpdateSegments":
                        if (!owner) return Error("您不是任务发起者");
                        string[] sp = (req.Query["segData"] ?? "").Split('|');
                        int n = sp.Length / 3;
                        var segs = new SegmentData[n];
                        double[] starts = new double[n], ends = new double[n];
                        for (int i = 0; i < n; i++)
                        {
                            segs[i] = team.Segments == null ? null : team.Segments.Find(s => s.Id == sp[3 * i]);
                            if (segs[i] == null) return Error("片段不存在");
                            starts[i] = Time(sp[3 * i + 1]);
                            ends[i] = Time(sp[3 * i + 2]);
                        }
                        return UpdateSegments(team, segs, starts, ends);
                    case "deleteSegment":
                        if (!owner) return Error("您不是任务发起者");
                        if (seg == null) return Error("片段不存在");
                        if (seg.Members != null && seg.Members.Exists(m => m.Account != account && m.Status == 1)) return Error("已经有用户接受了该片段的邀请，无法删除该片段");
                        team.Segments.Remove(seg);
                        Save(TeamPath(id), team);
                        Changed(id, Members(team).Where(a => a != account).ToArray());
                        return Reply.Text("OK");
                }
                return Error("未知命令");
            }
        }

        /// <summary>
        /// The tasks the account created or was invited to and has not wholly rejected; Mask 1
        /// while an invitation waits for its answer, 2 when the task changed since it last looked.
        /// </summary>
        TeamWorkMessageSet Messages(string account)
        {
            var set = new TeamWorkMessageSet { Account = account, Messages = new List<TeamWorkMessage>() };
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(TeamPath("x")), "*.dat"))
            {
                TeamVideoData team = Load<TeamVideoData>(file);
                if (team.Account != account && !team.ContainMemberWithoutFullRejected(account)) continue;
                TeamWorkMessage msg = team.ToMessage();
                msg.IsEditable = team.ToEditVideoData(account).EditableClips.Count > 0;
                msg.Mask = (team.ContainMemberInvitePending(account) ? 1 : 0) | (ReadChanged(team.VideoId).Contains(account) ? 2 : 0);
                set.Messages.Add(msg);
            }
            set.Messages.Sort((a, b) => b.Time.CompareTo(a.Time));
            return set;
        }

        /// <summary>
        /// Status -99 takes the invitation back; any other sets the account's answer, inviting it
        /// when it is not a member of the segment yet.
        /// </summary>
        Reply Invite(TeamVideoData team, SegmentData seg, string account, int status)
        {
            if (seg == null) return Error("片段不存在");
            if (Store.GetAccount(account) == null) return Error("用户不存在");
            if (seg.Members == null) seg.Members = new List<SegmentMemberData>();
            SegmentMemberData member = seg.Members.Find(m => m.Account == account);
            if (status == -99)
            {
                if (member != null) seg.Members.Remove(member);
            }
            else if (member != null) member.Status = status;
            else seg.Members.Add(new SegmentMemberData { Account = account, Status = status });
            Save(TeamPath(team.VideoId), team);
            Changed(team.VideoId, account == team.Account ? new string[0] : new[] { account });
            if (account != team.Account && status != 0 && status != -99) Changed(team.VideoId, team.Account);
            return Reply.Text("OK");
        }

        /// <summary>
        /// Gives the segments their new times (a new one is added) only when every segment then
        /// has Start &lt; End and none overlaps another.
        /// </summary>
        Reply UpdateSegments(TeamVideoData team, SegmentData[] segs, double[] starts, double[] ends)
        {
            var times = new Dictionary<SegmentData, double[]>();
            foreach (SegmentData s in team.Segments ?? new List<SegmentData>()) times[s] = new[] { s.Start, s.End };
            for (int i = 0; i < segs.Length; i++) times[segs[i]] = new[] { starts[i], ends[i] };
            var sorted = times.Values.OrderBy(t => t[0]).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                if (double.IsNaN(sorted[i][0]) || sorted[i][0] < 0 || sorted[i][0] >= sorted[i][1]) return Error("片段时间无效");
                if (i > 0 && sorted[i][0] < sorted[i - 1][1]) return Error("片段时间重叠");
            }
            if (team.Segments == null) team.Segments = new List<SegmentData>();
            foreach (KeyValuePair<SegmentData, double[]> kv in times)
            {
                kv.Key.Start = kv.Value[0];
                kv.Key.End = kv.Value[1];
                if (!team.Segments.Contains(kv.Key)) team.Segments.Add(kv.Key);
            }
            team.Segments.Sort((a, b) => a.Start.CompareTo(b.Start));
            Save(TeamPath(team.VideoId), team);
            Changed(team.VideoId, Members(team).Where(a => a != team.Account).ToArray());
            return Reply.Text("OK");
        }

        /// <summary>
        /// The review copy takes, in each chosen segment, the subtitles lying wholly inside it from
        /// the chosen member's private copy, in place of what it held there; the rest of an earlier
        /// review copy is kept.
        /// </summary>
        Reply Merge(TeamVideoData team, TeamWorkMergeSelectData select)
        {
            if (select == null || select.Selects == null || select.Selects.Count == 0) return Error("请先选择主译");
            VideoData review = Load<VideoData>(ReviewPath(team.VideoId));
            if (review == null)
            {
                review = team.ToEditVideoData(team.Account);
                review.EditableClips = null;
                review.IsTeamReview = true;
            }
            foreach (KeyValuePair<string, string> kv in select.Selects)
            {
                SegmentData seg = team.Segments == null ? null : team.Segments.Find(s => s.Id == kv.Key);
                if (seg == null) return Error("片段不存在");
                Func<SubtitleData, bool> inside = sub => sub.Start >= seg.Start && sub.End <= seg.End;
                review.Subtitles.RemoveAll(sub => inside(sub));
                VideoData mine = Load<VideoData>(PrivatePath(team.VideoId, kv.Value));
                if (mine != null && mine.Subtitles != null) review.Subtitles.AddRange(mine.Subtitles.Where(inside));
            }
            review.Sort();
            Save(ReviewPath(team.VideoId), review);
            return Reply.Text("OK");
        }

        static IEnumerable<SegmentMemberData> MemberData(TeamVideoData team)
        {
            return (team.Segments ?? new List<SegmentData>()).Where(s => s.Members != null).SelectMany(s => s.Members);
        }

        static IEnumerable<string> Members(TeamVideoData team)
        {
            return MemberData(team).Select(m => m.Account).Distinct();
        }

        static double Time(string value)
        {
            double t;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out t) ? t : double.NaN;
        }

        static Reply Ok<T>(T data) where T : class
        {
            return Reply.Text("OK:" + (data == null ? "" : DataHelper.ConvertToBase64String(ProtoBufHelper.Serialize(data))));
        }

        static Reply Error(string msg)
        {
            return Reply.Text("error-" + msg);
        }

        string TeamDir(string id)
        {
            return Path.Combine(Store.Dir, "teams", Store.SafeName(id));
        }

        string TeamPath(string id)
        {
            return Store.PathOf("teams", Store.SafeName(id) + ".dat");
        }

        string PrivatePath(string id, string account)
        {
            return Store.PathOf("teams", Store.SafeName(id), "private", Store.SafeName(account) + ".dat");
        }

        string ReviewPath(string id)
        {
            return Store.PathOf("teams", Store.SafeName(id), "review.dat");
        }

        string ChangedPath(string id)
        {
            return Store.PathOf("teams", Store.SafeName(id), "changed.txt");
        }

        List<string> ReadChanged(string id)
        {
            return File.Exists(ChangedPath(id)) ? File.ReadAllLines(ChangedPath(id)).ToList() : new List<string>();
        }

        void Changed(string id, params string[] accounts)
        {
            File.WriteAllLines(ChangedPath(id), ReadChanged(id).Union(accounts).ToArray());
        }

        static T Load<T>(string path) where T : class
        {
            return File.Exists(path) ? ProtoBufHelper.DeSerialize<T>(File.ReadAllBytes(path)) : null;
        }

        static void Save<T>(string path, T data)
        {
            File.WriteAllBytes(path, ProtoBufHelper.Serialize(data));
        }
    }
}
