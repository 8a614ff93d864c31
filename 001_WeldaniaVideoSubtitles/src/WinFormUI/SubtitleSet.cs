using System;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The editor's subtitles, kept in order of Start. OnChanged tells the views that the set
    /// changed and is held back while ForbiddenFireEvents is on; OnSubtitleAdded, OnSubtitleRemoved
    /// and OnSubtitleChanged carry each change of the data (the session keeps the project in step
    /// with them) and always fire. The Find methods return views that share the subtitles but not
    /// the events.
    /// </summary>
    public class SubtitleSet
    {
        readonly List<SubtitleInfo> _items;

        public event Action<SubtitleSet, EventArgs> OnChanged;
        public event Action<SubtitleInfo, EventArgs> OnSubtitleChanged;
        public event Action<SubtitleInfo, EventArgs> OnSubtitleAdded;
        public event Action<SubtitleInfo, EventArgs> OnSubtitleRemoved;
        public event Action<SubtitleInfo> OnClick;

        public bool ForbiddenFireEvents { get; set; }

        public SubtitleSet() : this(new List<SubtitleInfo>())
        {
        }

        SubtitleSet(List<SubtitleInfo> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public SubtitleInfo this[int index]
        {
            get { return _items[index]; }
        }

        public bool Contains(SubtitleInfo item)
        {
            return _items.Contains(item);
        }

        public int IndexOf(SubtitleInfo item)
        {
            return _items.IndexOf(item);
        }

        public void Add(SubtitleInfo item)
        {
            Insert(item);
            FireChanged();
        }

        /// <summary>
        /// Adds each subtitle in its place by Start; updateNum renumbers the set afterwards.
        /// </summary>
        public void AddRange(List<SubtitleInfo> items, bool updateNum)
        {
            foreach (var item in items)
                Insert(item);
            if (updateNum) Renumber();
            FireChanged();
        }

        void Insert(SubtitleInfo item)
        {
            // After the last subtitle that starts no later than this one.
            int i = _items.Count;
            while (i > 0 && _items[i - 1].Start > item.Start) i--;
            _items.Insert(i, item);
            item.OnChanged += Item_OnChanged;
            if (OnSubtitleAdded != null) OnSubtitleAdded(item, EventArgs.Empty);
        }

        public void Remove(SubtitleInfo item)
        {
            if (!_items.Remove(item)) return;
            item.OnChanged -= Item_OnChanged;
            if (OnSubtitleRemoved != null) OnSubtitleRemoved(item, EventArgs.Empty);
            FireChanged();
        }

        /// <summary>
        /// Empties the set without OnSubtitleRemoved: the data behind it is cleared or replaced
        /// by whoever clears it.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _items)
                item.OnChanged -= Item_OnChanged;
            _items.Clear();
            FireChanged();
        }

        public void UpdateNum()
        {
            Renumber();
            FireChanged();
        }

        void Renumber()
        {
            for (int i = 0; i < _items.Count; i++)
                _items[i].Num = i;
        }

        /// <summary>
        /// The subtitles that overlap start..end, edges included.
        /// </summary>
        public SubtitleSet Find(double start, double end)
        {
            return new SubtitleSet(_items.FindAll(x => x.End >= start && x.Start <= end));
        }

        /// <summary>
        /// The subtitle shown at time t (Start &lt;= t &lt; End), or null.
        /// </summary>
        public SubtitleInfo FindCurrent(double t)
        {
            return _items.Find(x => x.Start <= t && t < x.End);
        }

        /// <summary>
        /// count subtitles from index start on, fewer at the end of the set.
        /// </summary>
        public SubtitleSet FindForTable(int start, int count)
        {
            start = Math.Max(0, start);
            count = Math.Max(0, Math.Min(count, _items.Count - start));
            return new SubtitleSet(_items.GetRange(Math.Min(start, _items.Count), count));
        }

        /// <summary>
        /// The page that holds the subtitle playing at t, or else the next one to play, or else
        /// the last subtitle.
        /// </summary>
        public int FindPage(double t, int pageSize)
        {
            if (pageSize <= 0 || _items.Count == 0) return 0;
            int i = _items.FindIndex(x => x.End > t);
            if (i < 0) i = _items.Count - 1;
            return i / pageSize;
        }

        /// <summary>
        /// The subtitles whose raw or translated text holds keyword, ignoring case; an empty
        /// keyword gives the set itself.
        /// </summary>
        public SubtitleSet FindSet(string keyword)
        {
            if (string.IsNullOrEmpty(keyword)) return this;
            return new SubtitleSet(_items.FindAll(x => Has(x.TextRaw, keyword) || Has(x.TextTranslated, keyword)));
        }

        static bool Has(string text, string keyword)
        {
            return text != null && text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public SubtitleInfo GetPreSubtitle(SubtitleInfo sub)
        {
            int i = _items.IndexOf(sub);
            return i > 0 ? _items[i - 1] : null;
        }

        public SubtitleInfo GetNextSubtitle(SubtitleInfo sub)
        {
            int i = _items.IndexOf(sub);
            return i >= 0 && i < _items.Count - 1 ? _items[i + 1] : null;
        }

        /// <summary>
        /// Joins sub onto the subtitle before it, which keeps its start, takes sub's end and the
        /// texts of both; sub leaves the set.
        /// </summary>
        public void LeftMerge(SubtitleInfo sub)
        {
            var pre = GetPreSubtitle(sub);
            if (pre != null) Merge(pre, sub);
        }

        /// <summary>
        /// Joins the subtitle after sub onto sub, which keeps its start, takes the other's end
        /// and the texts of both; the other leaves the set.
        /// </summary>
        public void RightMerge(SubtitleInfo sub)
        {
            var next = GetNextSubtitle(sub);
            if (next != null) Merge(sub, next);
        }

        void Merge(SubtitleInfo first, SubtitleInfo second)
        {
            first.End = second.End;
            first.TextRaw = Join(first.TextRaw, second.TextRaw);
            first.TextTranslated = Join(first.TextTranslated, second.TextTranslated);
            Remove(second);
            UpdateNum();
        }

        static string Join(string a, string b)
        {
            if (string.IsNullOrEmpty(a)) return b;
            if (string.IsNullOrEmpty(b)) return a;
            return a + " " + b;
        }

        /// <summary>
        /// Sets the times of sub, double.MinValue leaving one as it is. The start stops at the
        /// end of the subtitle before and at 0, the end at the start of the one after; a change
        /// that would leave no time between them is dropped.
        /// </summary>
        public void AdjustTimeChecked(SubtitleInfo sub, double start, double end)
        {
            int i = _items.IndexOf(sub);
            double s = start == double.MinValue ? sub.Start : start;
            double e = end == double.MinValue ? sub.End : end;
            if (i > 0) s = Math.Max(s, _items[i - 1].End);
            if (i >= 0 && i < _items.Count - 1) e = Math.Min(e, _items[i + 1].Start);
            s = Math.Max(0, s);
            if (s < e) sub.SetTime(s, e);
        }

        /// <summary>
        /// Shifts every subtitle by delta seconds; a shift that would take the first one before 0
        /// is cut to start it at 0.
        /// </summary>
        public void AdjustTimeline(double delta)
        {
            if (_items.Count == 0) return;
            if (_items[0].Start + delta < 0) delta = -_items[0].Start;
            foreach (var item in _items)
                item.SetTime(item.Start + delta, item.End + delta);
            FireChanged();
        }

        public void ClearContents(bool clearRaw, bool clearTranslated)
        {
            foreach (var item in _items)
            {
                if (clearRaw) item.TextRaw = string.Empty;
                if (clearTranslated) item.TextTranslated = string.Empty;
            }
            FireChanged();
        }

        /// <summary>
        /// Percent of subtitles with raw text, rounded down.
        /// </summary>
        public int RawRate
        {
            get { return Rate(true); }
        }

        /// <summary>
        /// Percent of subtitles with a translation, rounded down.
        /// </summary>
        public int TransRate
        {
            get { return Rate(false); }
        }

        int Rate(bool raw)
        {
            if (_items.Count == 0) return 0;
            int n = _items.FindAll(x => !string.IsNullOrWhiteSpace(raw ? x.TextRaw : x.TextTranslated)).Count;
            return n * 100 / _items.Count;
        }

        public void ClickOneSubtitle(SubtitleInfo sub)
        {
            if (OnClick != null) OnClick(sub);
        }

        void Item_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            if (OnSubtitleChanged != null) OnSubtitleChanged(sender, e);
        }

        void FireChanged()
        {
            if (!ForbiddenFireEvents && OnChanged != null) OnChanged(this, EventArgs.Empty);
        }
    }
}
