// The start: runs the game as Unity would, from commands typed one a line (see README.md).
using System;

string Option(string name)
{
    var at = Array.IndexOf(args, name);
    return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
}
Host.Start(Option("--scene") == "Game" ? 1 : 0, Option("--cohort"));
string line;
while ((line = Console.ReadLine()) != null)
    Host.Do(line);
