/*
 * Base for hub pages: the controller calls Init once to hand itself in, then calls OnDisplay
 * before showing a page and OnClose after hiding it, and subclasses override these hooks.
 */
using UnityEngine;

namespace AlreNor.Hub
{
    public abstract class AbstractPage : MonoBehaviour
    {
        protected HubPageController pageController;

        [SerializeField] protected GameObject Loader;

        public abstract string Name { get; }

        public void Init(HubPageController controller)
        {
            pageController = controller;
            AfterInit();
                   
        }

        protected virtual void AfterInit()
        {
            
        }

        public virtual void OnDisplay()
        {
            
        }

        public virtual void OnClose()
        {

        }
    }
}
