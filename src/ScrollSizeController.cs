/*
 * Sizes the cells of a child GridLayoutGroup so that a chosen number of rows and columns exactly
 * fills this RectTransform. It uses either the integer counts or the float counts.
 */
using UnityEngine;

public class ScrollSizeController : MonoBehaviour
{
    public bool IsUsedInt = true;

    [Range(1, 10)]
    public int IntRowCount = 1;

    [Range(1, 10)]
    public int IntColomnsCount = 1;

    [Range(1, 10)]
    public float FloatRowCount = 1;

    [Range(1, 10)]
    public float FloatColomnsCount = 1;

    void Start()
    {
        float rowCount = 1;
        float colomnsCount = 1;
        if (IsUsedInt)
        {
            rowCount = IntRowCount;
            colomnsCount = IntColomnsCount;
        }
        else
        {
            rowCount = FloatRowCount;
            colomnsCount = FloatColomnsCount;
        }
        UnityEngine.UI.GridLayoutGroup gridLayoutGroup = GetComponentInChildren<UnityEngine.UI.GridLayoutGroup>();
        RectTransform rt = GetComponent<RectTransform>();
        // Takes the width left after the gaps between columns and splits it evenly; for example, a
        // width of 500 with spacing 10 and 3 columns gives (500 - 20) / 3 = 160.
        gridLayoutGroup.cellSize = new Vector2((rt.rect.width - gridLayoutGroup.spacing.x * (colomnsCount - 1)) / colomnsCount,
          (rt.rect.height - gridLayoutGroup.spacing.y * (rowCount - 1)) / rowCount);
    }

    /// <summary>
    /// Returns the number of cells on one page from the integer counts; for example, 4 columns by 3
    /// rows gives 12.
    /// </summary>
    public int GetIntSize()
    {
        return IntColomnsCount * IntRowCount;
    }

    public float GetFloatSize()
    {
        return FloatColomnsCount * FloatRowCount;
    }
}
