using UnityEngine;

/// <summary>
/// One cell of goo, owned by the splat that placed it; it removes itself through that splat
/// once its lifetime runs out (0 means it stays).
/// </summary>
public class GooTile : MonoBehaviour
{
    private int gooID;
    private SpreadDir spreadDir;
    private GooSplat splatHolder;
    private float lifeTime;

    public void Initialize(int inGooID, SpreadDir inSpreadDir, GooSplat holder, float inLifeTime)
    {
        gooID = inGooID;
        spreadDir = inSpreadDir;
        lifeTime = inLifeTime;
        holder.AddToWatchList(this);
    }

    private void Update()
    {
        if (lifeTime <= 0)
            return;
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0)
            splatHolder.DestroyGoo(this);
    }

    public void SetSplatHolder(GooSplat holder)
    {
        splatHolder = holder;
    }

    public GooSplat GetSplatHolder()
    {
        return splatHolder;
    }

    public int GetGooID()
    {
        return gooID;
    }

    public SpreadDir GetSpreadDir()
    {
        return spreadDir;
    }

    // No tile behaviour reads the end mark.
    public void SetEndTile(bool isEnd)
    {
    }
}
