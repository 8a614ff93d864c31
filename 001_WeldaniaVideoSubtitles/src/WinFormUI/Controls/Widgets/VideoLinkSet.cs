/*
 * A list of VideoLink overlays for one video, with callbacks a caller can set for update, add,
 * delete and preview. Select marks exactly one link as selected. Add(set) turns each stored mark
 * into the subclass its Type code names and copies its timing, text, url and position. It keeps
 * the mark itself as Data and then sorts the whole list by Start.
 */
using System;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class VideoLinkSet : List<VideoLink>
    {
        public string VideoId { get; set; }

        public Action<VideoLink> OnUpdate { get; set; }
        public Action<VideoLink> OnAdd { get; set; }
        public Action<VideoLink> OnDelete { get; set; }
        public Action<VideoLink> OnPreview { get; set; }

        /// <summary>
        /// Passing null, or a link that is not in the list, clears every selection.
        /// </summary>
        public void Select(VideoLink link)
        {
            foreach (var lk in this)
            {
                lk.Selected = (lk == link);
            }

        }

        public void Add(Serialize.VideoMarkSetData set)
        {
            if (set != null && set.Marks != null)
            {
                foreach (var mark in set.Marks)
                {
                    VideoLink vl = null;
                    // These type codes match the ones AllocVideoMarkData assigns, and any unknown
                    // code becomes an InfoVideoLink.
                    switch (mark.Type)
                    {
                        case 0:
                            {
                                vl = new InfoVideoLink();
                                break;
                            }
                        case 1:
                            {
                                vl = new MapVideoLink();
                                break;
                            }
                        case 2:
                            {
                                vl = new OutLinkVideoLink();
                                break;
                            }
                        case 3:
                            {
                                vl = new BuyVideoLink();
                                break;
                            }
                        default:
                            {
                                vl = new InfoVideoLink();
                                break;
                            }
                    }
                    vl.Start = mark.Start;
                    vl.End = mark.End;
                    vl.Text = mark.Text;
                    vl.Url = mark.Url;
                    vl.XPos = mark.XPos;
                    vl.YPos = mark.YPos;
                    vl.Data = mark;
                    // Because vl is a VideoLink, this call resolves to List.Add rather than to
                    // this overload, so there is no recursion.
                    this.Add(vl);
                }
            }
            // Sort runs even when set or its Marks is null, so the existing links are still
            // re-sorted by Start.
            this.Sort();
        }
    }


   
}
