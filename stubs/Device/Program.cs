// Stand-in measuring unit, console entry: dotnet run --project stubs/Device -- [address ...] (127.x only).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Device
{
    public static class Program
    {
        /// <summary>
        /// Serves one unit per address (default 127.0.0.1; a 16x4 pair is 127.0.0.1 127.0.0.2). A line
        /// "n" on standard input presses button n of the first unit.
        /// </summary>
        public static void Main(string[] args)
        {
            var units = new List<Unit>();
            foreach (var address in args.Length > 0 ? args : new[] { "127.0.0.1" })
            {
                var unit = new Unit(address);
                unit.Start();
                units.Add(unit);
                Console.WriteLine($"Unit {unit.Serial} on {address}, ports 2755 2757 2758 2759 2760");
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (int.TryParse(line.Trim(), out var button))
                    units[0].Press(button);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
