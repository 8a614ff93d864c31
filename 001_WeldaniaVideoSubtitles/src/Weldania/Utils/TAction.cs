/*
 * Void delegates taking zero to three arguments of generic types.
 */
namespace Weldania.Utils
{
    public delegate void TAction();
    public delegate void TAction<T>(T arg);
    public delegate void TAction<T1, T2>(T1 arg1, T2 arg2);
    public delegate void TAction<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
}
