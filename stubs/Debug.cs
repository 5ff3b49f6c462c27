// Stand-in for the host's Core.Debug logger: the library only calls LogError, which goes to
// standard error here.
namespace Core
{
    public static class Debug
    {
        public static void LogError(string message)
        {
            System.Console.Error.WriteLine(message);
        }
    }
}
