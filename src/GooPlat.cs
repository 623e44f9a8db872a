using UnityEngine;

/// <summary>
/// A platform that takes a goo blob whole: the cover for the goo's type shows over the platform
/// for the blob's lifetime (0 means it stays) and replaces any other cover.
/// </summary>
public class GooPlat : MonoBehaviour
{
    [System.Serializable]
    public class GooCover
    {
        public Goo.GooType gooType;
        public GameObject cover;
    }

    public GooCover[] covers = new GooCover[0];
    private float timer;

    public void SplatPlatform(Goo.GooType type, float lifeTime)
    {
        foreach (GooCover c in covers)
            c.cover.SetActive(c.gooType == type);
        timer = lifeTime;
    }

    private void Update()
    {
        if (timer <= 0)
            return;
        timer -= Time.deltaTime;
        if (timer <= 0)
            foreach (GooCover c in covers)
                c.cover.SetActive(false);
    }
}
