/*
 * Page groups buttons under a generated container that moves to its owner's origin when shown and
 * shifts by 300 units when hidden, reporting its id to a MenuPageMarker. MenuPageMarker shows or
 * hides the up and down arrows based on the page count. It colors them for the first, last or
 * middle page using colors given through ChangeColor, which SetActiveMarker relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Page {
    public GameObject gameObject;
    public GameObject ownerObject;
    public int id;
    public List<ExtendedButton> buttons = new List<ExtendedButton>();
    MenuPageMarker marker;
    Vector3 startingPos;
    public Page(GameObject owner, int id, MenuPageMarker pageMarker) {
        ownerObject = owner;
        marker = pageMarker;
        // Pages start stacked 300 units apart below the owner's origin: id 2 sits at y -600, which
        // Reset restores.
        gameObject = new GameObject("Page " + id, typeof(RectTransform));
        gameObject.transform.SetParent(owner.transform);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        gameObject.transform.localPosition = new Vector2(0, -300 * id);
        startingPos = gameObject.transform.localPosition;
        this.id = id;
    }

    public void AddButton(ExtendedButton inBtn, int index = -1) {
        // SetParent keeps the world position by default, so the old local position is restored to
        // keep the button at the same offset under the page.
        Vector3 prevPos = inBtn.transform.localPosition;
        inBtn.transform.SetParent(gameObject.transform);
        inBtn.transform.localPosition = prevPos;
        if (index != -1) {
            buttons.Insert(index, inBtn);
        } else {
            buttons.Add(inBtn);
        }
    }

    public void SetActive(bool active, int moveDir = -1, bool paneDisable = false) {
        if (active) {
            gameObject.transform.localPosition = Vector2.zero;
            marker.SetActiveMarker(id);
            foreach(ExtendedButton button in buttons) {
                button.EnableButton(true);
            }
        } else {
            Vector2 newPos = gameObject.transform.localPosition;
            // A moveDir of 0 moves the hidden page up and 1 moves it down; any other value, such
            // as the default -1, leaves it in place.
            if (moveDir == 0) {
                newPos.y += 300f;
            } else if (moveDir == 1) {
                newPos.y -= 300f;
            }
            gameObject.transform.localPosition = newPos;
            foreach (ExtendedButton button in buttons) {
                button.DisableButton(true, true);
            }
        }
    }

    public void Reset() {
        gameObject.transform.localPosition = startingPos;
    }
}

public class MenuPageMarker : MonoBehaviour {

    Image up, down;
    GameObject gameObject;
    int totalPages;
    int curActiveItems;
    int curItemsPerPage;
    MenuColors currentMenuColors;
    
    public void Initialize() {
        // Only active images are searched, because includeInactive is not passed.
        Image[] arrows = GetComponentsInChildren<Image>();
        foreach(Image i in arrows) {
            if (i.name.Contains("Up")) {
                up = i;
            } else if (i.name.Contains("Down")) {
                down = i;
            }
        }
    }

    public void UpdateTotalPages(int pageCount, int activeItems = -1, int itemsPerPage = -1) {
        // The arrows are hidden for one page or fewer, or when activeItems is below itemsPerPage.
        // With both at their default of -1, only the page count decides.
        if (pageCount <= 1 || activeItems < itemsPerPage) {
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);
        } else {
            up.gameObject.SetActive(true);
            down.gameObject.SetActive(true);
        }
        curActiveItems = activeItems;
        curItemsPerPage = itemsPerPage;
        totalPages = pageCount;
    }

    public void SetActiveMarker(int pageNum) {
        // Converts the zero-based page id to a page number. A number above totalPages hides both
        // arrows.
        pageNum++;
        if (pageNum <= totalPages) {
            up.gameObject.SetActive(true);
            down.gameObject.SetActive(true);
            if (pageNum == 1) {
                up.color = currentMenuColors.tertiaryColor;
                down.color = currentMenuColors.outlineColor;
            } else if (pageNum == totalPages) {
                up.color = currentMenuColors.outlineColor;
                down.color = currentMenuColors.tertiaryColor;
            } else {
                up.color = currentMenuColors.outlineColor;
                down.color = currentMenuColors.outlineColor;
            }
        } else {
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);
        }
    }

    public void ChangeColor(MenuColors inColor) {
        currentMenuColors = inColor;
    }
}
