// Stand-in measuring unit: console entry.
namespace Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
