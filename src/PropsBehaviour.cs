/*
 * Base for props holding a Rigidbody2D, with empty init and physics-step hooks.
 */
using UnityEngine;

public class PropsBehaviour : MonoBehaviour {
    [SerializeField, HideInInspector] protected Rigidbody2D _rigidbody2D;
    
    public virtual void PropsInit() {

    }

    public virtual void PropsFixedUpdate() {

    }
}
