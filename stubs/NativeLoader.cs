// Stand-in for the protector's string loader. The strings it hides stay hidden: each call gives a
// placeholder that names only the number asked for.
namespace Host.Loading
{
	public static class NativeLoader
	{
		public static string DecryptString(int n)
		{
			return "#" + n;
		}
	}
}
