/*
 * Runs the start gate: Play fires the door animation and disables the listed area effectors, while
 * Reset rebinds the animator to its default state and re-enables them. OnValidate rebuilds the
 * list from the children on each editor change.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartBehaviour : MonoBehaviour {
    [SerializeField] private Animator _startDoorAnimator;
    [SerializeField] private List<AreaEffector2D> _areaEffector2Ds;


    public void Play() {
        _startDoorAnimator.SetTrigger("Trigger");

        for (var i = 0; i < _areaEffector2Ds.Count; i++) {
            _areaEffector2Ds[i].enabled = false;
        }
    }

    public void Reset() {
        _startDoorAnimator.Rebind();
        
        for (var i = 0; i < _areaEffector2Ds.Count; i++) {
            _areaEffector2Ds[i].enabled = true;
        }
    }

    private void OnValidate() {
        _areaEffector2Ds.Clear();
        AreaEffector2D[] effectors = GetComponentsInChildren<AreaEffector2D>();

        for (int i = 0; i < effectors.Length; i++) _areaEffector2Ds.Add(effectors[i]);
    }
}
