/*
 * Lays out the tab strip as a GridLayoutGroup with one fixed row, whose cell height follows this
 * RectTransform's height. It exposes the Tab components below it, in hierarchy order, so
 * UpgradeWindow can pair them with windows. ExecuteInEditMode makes the resize and children
 * callbacks fire in the editor too.
 */
using EasyUtils.EasyUpgradeWindow;
using UnityEngine;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [RequireComponent(typeof(GridLayoutGroup)), ExecuteInEditMode]
    public class TabsGroup : MonoBehaviour
    {
        private GridLayoutGroup _gridLayoutGroup;

        /// <summary>
        /// Fetches the GridLayoutGroup on first use and caches it; RequireComponent keeps one on
        /// this object.
        /// </summary>
        private GridLayoutGroup gridLayoutGroup
        {
            get
            {
                if (_gridLayoutGroup == null)
                {
                    _gridLayoutGroup = GetComponent<GridLayoutGroup>();
                }

                return _gridLayoutGroup;
            }
        }

        /// <summary>
        /// Re-queried on each access, so it reflects the current children; UpgradeWindow pairs
        /// these by index with WindowsGroup.CurrentWindows.
        /// </summary>
        internal Tab[] CurrentTabs
        {
            get
            {
                return GetComponentsInChildren<Tab>();
            }
        }

        private Vector2 Size
        {
            get
            {
                return ((RectTransform)transform).rect.size;
            }
        }
        
        private void CalculateSpacing()
        {
            
        }

        private void OnValidate()
        {
            CalculateSpacing();
        }

        private void OnRectTransformDimensionsChange()
        {
            CalculateSpacing();

            // Keeps the cell width but matches the cell height to the strip, e.g. a 100-wide cell
            // in a 60-high strip becomes 100 by 60.
            gridLayoutGroup.cellSize = new Vector2(gridLayoutGroup.cellSize.x, Size.y);
        }

        private void OnTransformChildrenChanged()
        {
            CalculateSpacing();
        }
        
        private void Reset()
        {
            // One fixed row puts every tab side by side; cells start 100 wide and as tall as the
            // strip.
            gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            gridLayoutGroup.constraintCount = 1;
            gridLayoutGroup.cellSize = new Vector2(100, Size.y);
        }
    }
}
