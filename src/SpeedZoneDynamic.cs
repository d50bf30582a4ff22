/*
 * Editor helper: ticking _validate rotates the sprite to the effector's force angle, then unticks
 * itself like a one-shot button.
 */
using UnityEngine;

public class SpeedZoneDynamic : MonoBehaviour {
    [SerializeField] private bool _validate = false;
    [SerializeField] private Transform _spriteTransform;
    [SerializeField] private AreaEffector2D _areaEffector2D;

    private void OnValidate() {
        if (!_validate) return;
        _validate = false;
        _spriteTransform.eulerAngles =  Vector3.forward * _areaEffector2D.forceAngle;
    }
}
