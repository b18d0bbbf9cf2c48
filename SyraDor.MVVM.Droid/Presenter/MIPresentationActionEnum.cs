/*
 * Names three presentation actions; with no explicit values, ClearStack is 0.
 */
namespace SyraDor.MVVM.Droid.Presenter
{
    public enum MIPresentationActionEnum
    {
        ClearStack,
        ClearTop,
        Replace,
    }
}
