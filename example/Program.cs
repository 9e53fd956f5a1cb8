/*
 * Lists the available display layouts, or switches to the one named as the first argument. Returns
 * 1 when the switch fails and 0 otherwise.
 */
using System;
using Solvimex.Display;

// Prints the available display layouts with the current one marked; with a key, switches to it.
class Program
{
    static int Main(string[] args)
    {
        using (DisplayManager manager = new DisplayManager())
        {
            string current = null;
            manager.GetAvailableDisplayKeys(ref current);
            if (args.Length > 0)
            {
                if (!manager.RestoreDisplayState(args[0]))
                {
                    Console.WriteLine("cannot switch to " + args[0]);
                    return 1;
                }
                // The keys are queried again, so the printed key is the one current after the
                // switch.
                manager.GetAvailableDisplayKeys(ref current);
                Console.WriteLine(current);
                return 0;
            }
            foreach (string key in manager.GetAvailableDisplayKeys(ref current))
            {
                // current is filled by the same call that returns the keys, so the marker matches
                // this list.
                Console.WriteLine((key == current ? "* " : "  ") + key);
            }
        }
        return 0;
    }
}
