/*
 * Stretches the attached image to the main camera's full pixel size whenever enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnightBonusStart : MonoBehaviour
{
    private void OnEnable()
    {
        var image = this.GetComponent<Image>();

        image.rectTransform.sizeDelta = Camera.main.pixelRect.size;
    }


}
