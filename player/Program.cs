// The host program: plays the engine's and the page's part (being written).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
