/*
 * Holds four independent boolean flags and a string list; Items returns that same list, so callers
 * change it in place.
 */
using System.Collections.Generic;

namespace LauncherSupport;

internal sealed class FlagSet
{
    private readonly List<string> items = new List<string>();

    public bool Visible { get; set; }

    public bool Active { get; set; }

    public bool Locked { get; set; }

    public bool Ready { get; set; }

    public List<string> Items => items;
}
