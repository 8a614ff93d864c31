/*
 * Declares a recognition task that receives a list of subtitles and reports each recognised
 * segment through OnSubRecoged with its start, end and text. It also exposes init, start, stop, a
 * finished count and a stop command, plus delegates for cancel checks and text filtering.
 */
using System;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public delegate void OnSubDetectedAction(double start, double end, string text);
    public delegate bool OnAudioTaskCancelCheckEvent();

    public delegate string TextFilterFunc(String text, SubtitleInfo info);

    public interface IRecogTask
    {
        string Name { get; }
        
        Langs Lang { get; set; }

        OnSubDetectedAction OnSubRecoged { get; set; }

        bool Init();

        void Recog(List<SubtitleInfo> subtitles);

        void Stop();

        void Start();

        int GetFinishedCount();

        Stop StopCmd { get; set; }
    }

}
