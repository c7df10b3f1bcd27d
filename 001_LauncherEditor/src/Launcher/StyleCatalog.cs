/*
 * Holds a fixed list of style keys, each paired with a display string from StringTable, and
 * answers whether a name is one of those keys, ignoring case. The first sixteen keys are the
 * StringTable.BP() key, which ElementAnimator treats as no animation, plus the fifteen keys its
 * branch chains handle. Most of the remaining keys are names that NormalizeStyle folds onto those
 * fifteen.
 */
using System;
using System.Collections.Generic;
using Localization;

namespace Launcher;

/// <summary>
/// Known motion style catalog — (key, display name) pairs in render order.
/// </summary>
internal static class StyleCatalog
{
    /// <summary>(Key, DisplayName) pairs in render order.</summary>
    public static IReadOnlyList<(string Key, string Display)> Styles => styles;
    /// <summary>
    /// The list has thirty-one entries and is built once when the type initializes.
    /// StringTable.aKG() is the one later key that NormalizeStyle does not name. If
    /// TextEffectBuilder treats it as a motion style, it animates as StringTable.dm(); otherwise it
    /// matches no branch and starts nothing.
    /// </summary>
    private static readonly IReadOnlyList<(string, string)> styles =
    [
        (StringTable.BP(), StringTable.aCT()),
        (StringTable.aCU(), StringTable.aCt()),
        (StringTable.Cb(), StringTable.aCv()),
        (StringTable.aCX(), StringTable.aCw()),
        (StringTable.aCZ(), StringTable.aCy()),
        (StringTable.CC(), StringTable.aca()),
        (StringTable.acc(), StringTable.acC()),
        (StringTable.aBc(), StringTable.acE()),
        (StringTable.acf(), StringTable.acF()),
        (StringTable.CB(), StringTable.acH()),
        (StringTable.aaY(), StringTable.aci()),
        (StringTable.dm(), StringTable.acK()),
        (StringTable.acl(), StringTable.acL()),
        (StringTable.acn(), StringTable.acN()),
        (StringTable.acp(), StringTable.acP()),
        (StringTable.CJ(), StringTable.acR()),
        (StringTable.aKG(), StringTable.acs()),
        (StringTable.aKc(), StringTable.acu()),
        (StringTable.acX(), StringTable.acw()),
        (StringTable.aKC(), StringTable.acy()),
        (StringTable.ajz(), StringTable.aDa()),
        (StringTable.aKF(), StringTable.aDc()),
        (StringTable.aKd(), StringTable.aDe()),
        (StringTable.aKe(), StringTable.aDg()),
        (StringTable.aKB(), StringTable.aDI()),
        (StringTable.aKb(), StringTable.aDK()),
        (StringTable.aKA(), StringTable.aDM()),
        (StringTable.aKD(), StringTable.aDO()),
        (StringTable.aKf(), StringTable.aDQ()),
        (StringTable.aKE(), StringTable.aDS()),
        (StringTable.aKa(), StringTable.aDU()),
    ];
    /// <summary>
    /// A linear scan with an ordinal ignore-case comparison, which is looser than ElementAnimator's
    /// case-sensitive branch tests. A null style matches no key and yields false.
    /// </summary>
    public static bool ContainsStyle(string style)
    {
        foreach (var entry in Styles)
        {
            if (string.Equals(entry.Key, style, StringComparison.OrdinalIgnoreCase)
                )
            {
                return true;
            }
        }
        return false;
    }
}
