/*
 * A clickable tab. Its Button's clicks go to the onClick delegate that the owning UpgradeWindow
 * assigns. The window calls Toggle to say whether this tab is the selected one, and subclasses can
 * react through OnShow and OnHide.
 */
using EasyUtils.EasyUpgradeWindow;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EasyUtils.EasyUpgradeWindow
{
    [RequireComponent(typeof(Button))]
    public class Tab : MonoBehaviour
    {
        /// <summary>
        /// Set by the UpgradeWindow that holds this tab.
        /// </summary>
        internal UnityAction<Tab> onClick;
        [SerializeField] internal GameObject toggledObj;
        private Button _togglebttn;

        private bool _isShown;
        
        private void Awake()
        {
            _togglebttn = GetComponent<Button>();
            // Switches off the Button's built-in transition; Reset does the same when the
            // component is reset in the editor.
            _togglebttn.transition = Selectable.Transition.None;
            _togglebttn.onClick.AddListener(OnClick);
        }
        
        private void OnClick()
        {
            // Clicks do nothing until a delegate is assigned, which UpgradeWindow.CreateFrame
            // does.
            if (onClick != null)
                onClick.Invoke(this);
        }

        internal void Toggle(bool value)
        {
            _isShown = value;
            if (value)
                OnShow();
            else
                OnHide();
        }

        protected virtual void OnShow()
        {
            
        }

        protected virtual void OnHide()
        {
            
        }
        
        private void Reset()
        {
            Button button = GetComponent<Button>();

            if (button != null)
                button.transition = Selectable.Transition.None;
        }
    }
}
