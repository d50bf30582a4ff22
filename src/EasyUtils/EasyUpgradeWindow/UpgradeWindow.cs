/*
 * Pairs each Tab under a TabsGroup with the Window at the same index under a WindowsGroup, and
 * keeps at most one pair selected. Awake finds both groups, builds the pairs, then selects the
 * first. Later, a tab click comes back through the tab's onClick delegate into OnClickTab. That
 * method tells every tab and onToggleTab listener whether it is shown, then ToggleTo brings the
 * chosen window to the front and activates only the chosen tab's toggledObj. In the editor, Reset
 * creates either group if it is absent and splits this area between them.
 */
using System;
using System.Collections.Generic;
using EasyUtils.EasyUpgradeWindow;
using UnityEngine;
using UnityEngine.Events;

namespace EasyUtils.EasyUpgradeWindow
{
    public class UpgradeWindow : MonoBehaviour
    {
        [SerializeField] private Transform _shownTabHolder;

        /// <summary>
        /// One entry per tab/window pair, in pairing order; these indices are the ones passed to
        /// onToggleTab.
        /// </summary>
        private List<Frame> _frames;

        private TabsGroup _tabsGroup;
        private WindowsGroup _windowsGroup;

        private Frame _currentShownFrame;

        [Serializable]
        private class Frame
        {
            internal bool shown;
            internal Tab tab;
            internal int startingObjIndex;
            internal Window window;
        }

        /// <summary>
        /// On each selection it is invoked once for every pair, with that pair's index and whether
        /// it is now shown.
        /// </summary>
        public UnityAction<int, bool> onToggleTab;

        private Vector2 Size
        {
            get
            {
                return ((RectTransform)transform).rect.size;
            }
        }

        private bool _shownFrameSet = false;

        private void Awake()
        {
            if (_shownTabHolder == null)
            {
                _shownTabHolder = transform;
            }

            if (_frames == null)
            {
                _frames = new List<Frame>();
            }

            _tabsGroup = GetComponentInChildren<TabsGroup>();
            _windowsGroup = GetComponentInChildren<WindowsGroup>();

            // Both groups must exist among this object's children by this point, since pairing
            // reads from each of them.
            CreateInitialTabs();

        }

        private void CreateInitialTabs()
        {
            // Pairs only as many as the shorter list has: 3 tabs and 2 windows give 2 frames, and
            // the third tab's onClick stays unset. Each condition re-queries the hierarchy.
            for (int i = 0; i < _tabsGroup.CurrentTabs.Length && i < _windowsGroup.CurrentWindows.Length; i++)
            {
                CreateFrame(_tabsGroup.CurrentTabs[i], _windowsGroup.CurrentWindows[i]);
            }

            // With no frames, the loop in OnClickTab does nothing and ToggleTo returns early
            // because index 0 is out of range.
            OnClickTab(0);
        }


        private void OnClickTab(Tab clicked_tab)
        {
            // A tab that is not in any frame gives -1. Every frame is then marked hidden, and
            // ToggleTo does nothing.
            OnClickTab(_frames.FindIndex(f => f.tab == clicked_tab));
        }

        private void OnClickTab(int clicked_index)
        {
            for (int i = 0; i < _frames.Count; i++)
            {
                bool shown = i == clicked_index;

                if (onToggleTab != null)
                    onToggleTab.Invoke(i, shown);
                _frames[i].shown = shown;
                _frames[i].tab.Toggle(shown);
            }

            // Runs after the loop, so listeners and tabs already have the new state when the
            // window is brought forward and the toggled objects are switched.
            ToggleTo(clicked_index);
        }
        
        private void ToggleTo(int clicked_index)
        {
            if (clicked_index < 0 || clicked_index >= _frames.Count)
                return;

            Frame frame = _frames[clicked_index];

            // Moving the window last among its siblings draws it above the other windows under the
            // same parent.
            frame.window.transform.SetAsLastSibling();

            // Every toggledObj is deactivated first, so the chosen one ends up the only active
            // one.
            foreach (Frame f in _frames)
            {
                f.shown = false;
                f.tab.toggledObj.SetActive(false);
            }

            frame.shown = true;
            frame.tab.toggledObj.SetActive(true);

            _currentShownFrame = frame;
        }

        private void CreateFrame(Tab tab, Window window)
        {
            Frame f = new Frame();

            f.tab = tab;
            // Each tab reports its clicks to the window that holds it.
            f.tab.onClick = OnClickTab;
            f.startingObjIndex = tab.toggledObj.transform.GetSiblingIndex();

            // Every toggled object starts hidden until ToggleTo activates the selected one.
            f.tab.toggledObj.SetActive(false);
            f.window = window;

            _frames.Add(f);
        }

        private void Reset()
        {
            TabsGroup tabsGroup = GetComponentInChildren<TabsGroup>();
            WindowsGroup winGroup = GetComponentInChildren<WindowsGroup>();

            // A missing group is created under this object, then positioned below along with the
            // other group.
            if (tabsGroup == null)
            {
                tabsGroup = AddGroup("[TABS_GROUP]", typeof(TabsGroup), transform) as TabsGroup;
            }

            if (winGroup == null)
            {
                winGroup = AddGroup("[WINDOW_GROUP]", typeof(WindowsGroup), transform) as WindowsGroup;
            }

            if (tabsGroup == null)
            {
                Debug.LogErrorFormat("Error : no TabsGroup window found");
                return;
            }

            if (winGroup == null)
            {
                Debug.LogErrorFormat("Error : no WindowGroup window found");
                return;
            }

            // Tabs take the top third and windows the bottom two thirds. In a 300-high window, the
            // tabs group spans the top edge and is 100 high, and the windows group spans the
            // bottom edge and is 200 high.
            TrySetPosition(tabsGroup.transform as RectTransform, new Vector2(0, 1), new Vector2(1, 1), new Vector2(0.5f, 1), new Vector2(0, Size.y / 3));
            TrySetPosition(winGroup.transform as RectTransform, new Vector2(0, 0), new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(0, Size.y / 3 * 2));
        }

        private void TrySetPosition(RectTransform group_rect_transform, Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector2 size)
        {
            group_rect_transform.anchorMin = anchor_min;
            group_rect_transform.anchorMax = anchor_max;
            group_rect_transform.pivot = pivot;
            group_rect_transform.sizeDelta = size;

            // Set last, after anchors and pivot, so the group sits flush against the edge it is
            // anchored to.
            group_rect_transform.anchoredPosition = Vector2.zero;
        }

        public static Component AddGroup(string go_name, Type type, Transform parent)
        {
            // Builds a bare UI object with a RectTransform, parented under parent with unit scale
            // and zero local position, then adds the requested component and returns it.
            GameObject go = new GameObject();

            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.name = go_name;

            return go.AddComponent(type);
        }
    }
}
