// Stand-in for MvvmCross's log: the IMvxLog that view models take in their constructors.
namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
    }

    public class MvxLog : IMvxLog
    {
    }
}
