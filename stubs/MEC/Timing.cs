// Stand-in for MEC (More Effective Coroutines): src only imports the namespace and calls none of it.
namespace MEC
{
    public static class Timing { }
}
