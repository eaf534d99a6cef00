// Stand-in for the namespaces MEC (More Effective Coroutines) and RootMotion.FinalIK (not available here): files import them without using them.
namespace MEC
{
	internal static class Placeholder { }
}

namespace RootMotion.FinalIK
{
	internal static class Placeholder { }
}
