/*
 * Holds one timed segment with its members and the active member account, and converts it to and
 * from Serialize.SegmentData. Changes to Num, Start and End raise OnChanged. Num raises it only
 * when the value differs, while Start and End raise it on every set. CompareTo orders segments by
 * Start.
 */
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using System;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SegmentInfo:IComparable<SegmentInfo>
    {
        public string Id;

        public int Num
        {
            get { return _num; }
            set
            {
                if (value == _num) return;
                _num = value;
                if (OnChanged != null)
                    OnChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Num is zero-based, and NumString and ToString show it one-based, so Num 0 displays as
        /// "1".
        /// </summary>
        public string NumString
        {
            get
            {
                return (Num + 1).ToString();
            }
        }

        public double Start
        {
            get { return _start; }
            set
            {
                _start = value;
                if (OnChanged != null)
                    OnChanged(this, EventArgs.Empty);
            }
        }
        public string StartStr
        {
            get
            {
                return CommonHelper.FormatTimeToMiniSeconds(Start);
            }
        }
        public string EndStr
        {
            get
            {
                return CommonHelper.FormatTimeToMiniSeconds(End);
            }
        }

        public double End
        {
            get { return _end; }
            set
            {
                _end = value;
                if (OnChanged != null)
                    OnChanged(this, EventArgs.Empty);
            }
        }

        public double Duration
        {
            get { return _end - _start; }
        }

        public string ActiveMemberAccount { get; set; }

        /// <summary>
        /// The current account is kept if it is still a member with Status above 0. Otherwise the
        /// first member with Status above 0 becomes active. If there is none, or there are no
        /// members, the active account becomes null.
        /// </summary>
        public void ResetActiveAccount()
        {
            if (Members == null || Members.Count == 0)
            {
                ActiveMemberAccount = null;
                return;
            }
            else
            {
                if (!string.IsNullOrEmpty(ActiveMemberAccount))
                {
                    foreach (var item in Members)
                    {
                        if (item.Status <= 0)
                            continue;
                        if (item.Account == ActiveMemberAccount)
                        {
                            return;
                        }
                    }
                }

                ActiveMemberAccount = null;

                foreach (var item in Members)
                {
                    if (item.Status <= 0)
                        continue;

                    ActiveMemberAccount = item.Account;
                    return;
                }
            }
        }

        int _num;
        double _start;
        double _end;

        public List<Serialize.SegmentMemberData> Members = new List<Serialize.SegmentMemberData>();

        public SegmentInfo()
        {
            // The Id is the new Guid as 32 lowercase hex digits, with no dashes.
            Id = Guid.NewGuid().ToString().ToLower().Replace("-", "");
        }

        public static SegmentInfo CreateFrom(Serialize.SegmentData data)
        {
            var seg = new SegmentInfo();
            seg.Id = data.Id;
            seg.Start = data.Start;
            seg.End = data.End;
            // The Members list is shared with data, not copied, so edits on either side show in
            // both. ToSegmentData shares it the same way.
            if (data.Members != null)
                seg.Members = data.Members;

            return seg;
        }

        public delegate void ChangedEventHandler(SegmentInfo sender, EventArgs e);
        public event ChangedEventHandler OnChanged;

        public int CompareTo(SegmentInfo other)
        {
            return this.Start.CompareTo(other.Start);
        }

        public Serialize.SegmentData ToSegmentData()
        {
            var data = new Serialize.SegmentData();
            data.Id = Id;
            data.Members = Members;
            data.Start = Start;
            data.End = End;
            return data;
        }


        public override string ToString()
        {
            return string.Format("{0}({1}-{2})",(Num+1).ToString(),StartStr,EndStr);
        }

        /// <summary>
        /// Unlike ResetActiveAccount, this fills the account only when none is set, and it doesn't
        /// check that an existing account still has an active status.
        /// </summary>
        public void AutoSetActiveAcount()
        {
            if (ActiveMemberAccount != null) return;
            if (Members != null)
            {
                foreach (var item in Members)
                {
                    if (item.Status > 0)
                    {
                        ActiveMemberAccount = item.Account;
                        return;
                    }
                }
            }
        }

        public UCSegmentBand UI;
    }
}
