/*
 * Builds a readable path string for a Transform and holds fixed log category and title names.
 */
using UnityEngine;
using CitrusFramework;


public class DebugUtility
{
    /// <summary>
    /// Walks up through the parents, so the leaf name comes first and every name ends with a slash:
    /// c under p under root r gives "c/p/r/".
    /// </summary>
    public static string FullObjPath(Transform t)
    {
        if (t == null)
            return string.Empty;
        return t.name + "/" + FullObjPath(t.parent);
    }
}

public class LogUtility
{
    public const string CategoryUser = "UserLog";
    public const string CategorySocial = "SocialLog";

    public const string TitleUid = "user";
    public const string SocialId = "social";
}
