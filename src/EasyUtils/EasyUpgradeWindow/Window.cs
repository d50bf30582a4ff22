/*
 * On reset, stretches the window to fill its parent: anchors at the corners, zero offset and zero
 * size delta.
 */
using UnityEngine;

namespace EasyUtils.EasyUpgradeWindow
{
    public class Window : MonoBehaviour
    {
        public void Reset()
        {
            RectTransform rt = (RectTransform)transform;

            rt.anchoredPosition = Vector2.zero;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
        }
    }
}
