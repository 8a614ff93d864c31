/*
 * Void delegates of zero or one argument; InvokeAction takes the first.
 */
namespace Weldania.Utils.WinForm
{
    public delegate void Action();
    public delegate void Action<T>(T arg);
}
