/*
 * Holds one tutorial's screen images, lays them out in a horizontal row on Initialize, and answers
 * the tutorial menu's queries about screen count and positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectTutorialObject : MonoBehaviour
{
    public float spacingBetweenImages = 200;
    [HideInInspector]
    public float progressToPosition;
    public Image[] tutorialScreens;

    private Vector2 endPos;
    private Vector2 startPos;
    private bool initialized = false;
    private Animator anim;
    private MenuObjectTutorial tutorialMenu;

    private void Start()
    {
        startPos = transform.localPosition;

        if (!initialized)
        {
            Initialize();
        }
    }


    public void Initialize()
    {
        tutorialMenu = transform.root.GetComponentInChildren<MenuObjectTutorial>(true);
        anim = GetComponent<Animator>();
        OrganizeScreens();
        initialized = true;
    }


    public void SetEndPos(Vector2 newEndPos)
    {
        endPos = newEndPos;
        // Records the current position as the start before the Move To End Pos animation plays.
        startPos = transform.localPosition;
        anim.Play("Move To End Pos");
    }


    public void OrganizeScreens()
    {
        Vector3 newPos = Vector3.zero;
        float width = 0;
        if (tutorialScreens.Length > 0)
        {
            width = tutorialScreens[0].rectTransform.rect.width;
            for (int i = 0; i < tutorialScreens.Length; i++)
            {
                // Spacing is added once for any screen after the first, not once per gap: with
                // width 400 and spacing 200, screens land at 0, 600 and 1000.
                newPos.x = width * i + ((i > 0 ? spacingBetweenImages : 0));
                tutorialScreens[i].transform.localPosition = newPos;
                newPos = Vector3.zero;
            }
        }
    }

    
    public void ReachedEndPos()
    {
        startPos = endPos;
    }


    void Update()
    {

    }


    public int GetNumScreens()
    {
        return tutorialScreens.Length;
    }


    /// <summary>
    /// No bounds check, so index must lie between 0 and GetNumScreens() minus one.
    /// </summary>
    public Vector3 GetPosAtIndex(int index)
    {
        return tutorialScreens[index].transform.localPosition;
    }


    public float GetTutorialScreensWidth()
    {
        // Returns 0 for zero or one screen, even though a single screen has a width.
        if (tutorialScreens.Length > 1)
        {
            return tutorialScreens[0].rectTransform.rect.width;
        }
        return 0;
    }
}
