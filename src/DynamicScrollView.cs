/*
 * Base for scrollable grids that are rebuilt from scratch. InitializeList destroys the grid's
 * current children, scrolls to the top, asks the subclass's InitializeNewItem for an item at each
 * position, places it in the grid, and then sizes the scroll content to the resulting rows. The ad
 * placeholder follows banner visibility.
 */
using Assets.scripts.Kernel.Advertising;
using Assets.scripts.Kernel.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Position management for gallery
/// </summary>
public abstract class DynamicScrollView : JigsawBehaviour, IAdBannerVisibilityDependent
{
    public GameObject ItemPrototype;
    public GridLayoutGroup gridLayout;
    public RectTransform scrollContent;
    public ScrollRect scrollRect;
    public GameObject AdsPlaceHolder;

    protected abstract GameObject InitializeNewItem(int position);

    private void ClearOldElement()
    {
        // Children are collected first because detaching them inside the loop would shift the
        // indices.
        var transforms = new List<Transform>();
        for (int i = 0; i < gridLayout.transform.childCount; i++)
        {
            Transform child = gridLayout.transform.GetChild(i);
            transforms.Add(child);
        }

        foreach (var item in transforms)
        {
            DestroyItem(item);
        }
    }

    private static void DestroyItem(Transform child)
    {
        // Detaching at once matters because Destroy waits until the end of the frame, and
        // SetContentSize counts the grid's children right after.
        child.SetParent(null);
        Destroy(child.gameObject);
    }

    public void SetContentSize()
    {
        // Each cell takes the prototype's size.
        gridLayout.cellSize = ItemPrototype.GetComponent<RectTransform>().sizeDelta;
        // Row count is the item count divided by the column constraint, rounded up. For example, 7
        // items in 3 columns give 3 rows; with 100-unit cells and 10 spacing the height is 3·100 +
        // 2·10 = 320. With zero items the height is 0.
        var cellOfEveryRow = (float)gridLayout.transform.childCount / gridLayout.constraintCount;
        var countOfRow = (float)Math.Ceiling(cellOfEveryRow);
        var height = Math.Max(0f, (countOfRow * gridLayout.cellSize.y) + ((countOfRow - 1) * gridLayout.spacing.y));
        scrollContent.sizeDelta = new Vector2(scrollContent.rect.width, height);
    }

    protected void InitializeList(int itemCount)
    {
        ClearOldElement();
        BackToTop();

        for (int i = 0; i < itemCount; ++i)
        {
            var item = InitializeNewItem(i);
            // Each item is named after its position.
            item.name = i.ToString();
            item.transform.SetParent(gridLayout.transform);
            // Resets the scale after reparenting so items keep unit scale.
            item.transform.localScale = Vector3.one;
            item.SetActive(true);
        }

        SetContentSize();
    }

    private void BackToTop()
    {
        // (0, 1) is the top-left of the scroll area.
        scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public void OnVisibilityChanged(bool visible)
    {
        if (this.AdsPlaceHolder != null)
        {
            this.AdsPlaceHolder.SetActive(visible);
        }
    }
}
