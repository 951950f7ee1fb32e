// Stand-in for the Branch deep-link plug-in: the app was opened by no link, so the first referring objects are empty.
public static class Branch
{
    public static BranchUniversalObject getFirstReferringBranchUniversalObject() { return new BranchUniversalObject(); }
    public static BranchLinkProperties getFirstReferringBranchLinkProperties() { return new BranchLinkProperties(); }
}

public class BranchUniversalObject
{
    public string ToJsonString() { return "{}"; }
}

public class BranchLinkProperties
{
    public string ToJsonString() { return "{}"; }
}
