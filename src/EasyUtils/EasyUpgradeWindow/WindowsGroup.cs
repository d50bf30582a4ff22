/*
 * Holds the Window objects and stretches each one to fill this group whenever the group resizes,
 * its children change or the component is reset. ExecuteInEditMode makes this happen in the editor
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [ExecuteInEditMode]
    public class WindowsGroup : MonoBehaviour
    {
        /// <summary>
        /// Re-queried each time, in hierarchy order, which is the order in which UpgradeWindow
        /// pairs windows with tabs.
        /// </summary>
        internal Window[] CurrentWindows
        {
            get
            {
                return GetComponentsInChildren<Window>();
            }
        }

        private void CalculatePositionAndSize()
        {
            foreach (Window w in CurrentWindows)
            {
                RectTransform rt = (RectTransform)w.transform;

                rt.anchoredPosition = Vector2.zero;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.sizeDelta = Vector2.zero;
            }
        }

        private void OnRectTransformDimensionsChange()
        {
            CalculatePositionAndSize();
        }

        private void OnTransformChildrenChanged()
        {
            CalculatePositionAndSize();
        }

        private void Reset()
        {
            CalculatePositionAndSize();
        }
    }

}
