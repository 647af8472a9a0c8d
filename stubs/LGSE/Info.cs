// Stand-in for the studio engine's console log (LGSE Info): messages written to the console.
using System;
using Microsoft.Xna.Framework;

namespace LGSE
{
    public static class Info
    {
        static readonly (ConsoleColor console, Color color)[] colors =
        {
            (ConsoleColor.Gray, Color.Gray), (ConsoleColor.Red, Color.Red), (ConsoleColor.Green, Color.Green),
            (ConsoleColor.Blue, Color.Blue), (ConsoleColor.Yellow, Color.Yellow), (ConsoleColor.Cyan, Color.Cyan),
            (ConsoleColor.Magenta, Color.Magenta), (ConsoleColor.White, Color.White)
        };

        public static void Write(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>Writes in the console colour nearest to the given one (black shows as grey).</summary>
        public static void Write(string message, Color color)
        {
            ConsoleColor nearest = ConsoleColor.Gray;
            float best = float.MaxValue;
            foreach (var (console, c) in colors)
            {
                float distance = (c.ToVector3() - color.ToVector3()).LengthSquared();
                if (distance < best) { best = distance; nearest = console; }
            }
            Console.ForegroundColor = nearest;
            Console.WriteLine(message);
            Console.ResetColor();
        }

        public static void WriteError(string message)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Error.WriteLine(message);
            Console.ResetColor();
        }
    }
}
