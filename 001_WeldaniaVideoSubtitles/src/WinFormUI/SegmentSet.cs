using System;
using System.Collections.Generic;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The segments of a team task, kept in order of Start, with the same view rules as
    /// SubtitleSet: OnChanged is held back while ForbiddenFireEvents is on, OnSegChanged relays
    /// each segment's own change.
    /// </summary>
    public class SegmentSet
    {
        readonly List<SegmentInfo> _items;

        public event Action<SegmentSet, EventArgs> OnChanged;
        public event Action<SegmentInfo, EventArgs> OnSegChanged;

        public bool ForbiddenFireEvents { get; set; }

        public TeamVideoData VData { get; set; }

        public SegmentSet() : this(new List<SegmentInfo>())
        {
        }

        SegmentSet(List<SegmentInfo> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public SegmentInfo this[int index]
        {
            get { return _items[index]; }
        }

        public bool Contains(SegmentInfo item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(SegmentInfo item)
        {
            return _items.IndexOf(item);
        }

        public void Add(SegmentInfo item)
        {
            int i = _items.Count;
            while (i > 0 && _items[i - 1].Start > item.Start) i--;
            _items.Insert(i, item);
            item.OnChanged += Item_OnChanged;
            FireOnChangedEvent();
        }

        public void Remove(SegmentInfo item)
        {
            if (!_items.Remove(item)) return;
            item.OnChanged -= Item_OnChanged;
            FireOnChangedEvent();
        }

        public void Sort()
        {
            _items.Sort();
        }

        public void UpdateNum()
        {
            for (int i = 0; i < _items.Count; i++)
                _items[i].Num = i;
            FireOnChangedEvent();
        }

        /// <summary>
        /// The segment at time t (Start &lt;= t &lt; End), or null.
        /// </summary>
        public SegmentInfo FindCurrent(double t)
        {
            return _items.Find(x => x.Start <= t && t < x.End);
        }

        public SegmentSet FindForTable(int start, int count)
        {
            start = Math.Max(0, start);
            count = Math.Max(0, Math.Min(count, _items.Count - start));
            var set = new SegmentSet(_items.GetRange(Math.Min(start, _items.Count), count));
            set.VData = VData;
            return set;
        }

        /// <summary>
        /// The page that holds the segment at t, or else the next one, or else the last.
        /// </summary>
        public int FindPage(double t, int pageSize)
        {
            if (pageSize <= 0 || _items.Count == 0) return 0;
            int i = _items.FindIndex(x => x.End > t);
            if (i < 0) i = _items.Count - 1;
            return i / pageSize;
        }

        /// <summary>
        /// Invitations over all segments, the inviter's own included.
        /// </summary>
        public int GetMemberCount()
        {
            int n = 0;
            foreach (var seg in _items)
                if (seg.Members != null) n += seg.Members.Count;
            return n;
        }

        /// <summary>
        /// False once any other account has accepted (Status 1) a segment of the task.
        /// </summary>
        public bool CanSafeDelete()
        {
            foreach (var seg in _items)
            {
                if (seg.Members == null) continue;
                foreach (var m in seg.Members)
                    if (m.Account != AccountSession.Instance.AccountId && m.Status == 1) return false;
            }
            return true;
        }

        public void FireOnChangedEvent()
        {
            if (!ForbiddenFireEvents && OnChanged != null) OnChanged(this, EventArgs.Empty);
        }

        void Item_OnChanged(SegmentInfo sender, EventArgs e)
        {
            if (OnSegChanged != null) OnSegChanged(sender, e);
        }
    }
}
