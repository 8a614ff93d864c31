
/*
 * Declares the player operations used here: pause state, total time, pausing, seeking a range and
 * redrawing.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public interface IPlayer
    {
  
        bool Paused { get; }

        double TotalTime { get; }
       

        void Pause();

        void Seek(double start, double end, bool pause = true);

        void UpdateDisplay();
       
    }

}
