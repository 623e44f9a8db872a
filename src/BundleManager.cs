using System.Collections;

/// <summary>
/// Asset bundles are not used: everything loads from Resources, so each load is done at once.
/// </summary>
public static class BundleManager
{
    public static IEnumerator LoadBundle(string bundleName)
    {
        yield break;
    }

    public static IEnumerator LoadBundlesForScene(string sceneName)
    {
        yield break;
    }

    public static bool IsLoading()
    {
        return false;
    }
}
