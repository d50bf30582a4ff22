using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using UnityEngine;

//Controller Template for a Pattern
//Implementation of PatternController is compulsory
//If unused, please keep the override even if they're empty for clarity
//You might need to create an init function if special elements need initializations
public class SpawnerController : PatternSpawner.PatternController {
    [SerializeField] private List<PropsBehaviour> _listPropsBehaviours = new List<PropsBehaviour>();
    private int _propsCount = 0;

    public override void Init() {
        
        // The count is taken once here. Later changes to the list do not update it.
        _propsCount = _listPropsBehaviours.Count;

        for (var i = 0; i < _listPropsBehaviours.Count; i++) {
            _listPropsBehaviours[i].PropsInit();
        }
    }

    public override void PatternFixedUpdate() {
        for (var i = 0; i < _listPropsBehaviours.Count; i++) {
            _listPropsBehaviours[i].PropsFixedUpdate();
        }
    }

    /// <summary>
    /// Turning the object off and on again replays OnDisable and OnEnable on the segment and its
    /// children, so each spawn starts from a fresh enabled state.
    /// </summary>
    protected override void AfterSpawn() {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    protected override void BeforeDespawn() {
        // Shifts the segment 300 units along x before hiding it, so it leaves the play area even
        // if something still reads its position.
        MyTransform.position += new Vector3(300, 0, 0);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs in the editor. The list is rebuilt from every PropsBehaviour in the children, so
    /// entries added by hand are replaced. If several children are tagged END, the last one found
    /// wins. If none is tagged, EndObject keeps its previous value.
    /// </summary>
    private void OnValidate() {
        _listPropsBehaviours.Clear();

        foreach (var child in GetComponentsInChildren<PropsBehaviour>()) {
            _listPropsBehaviours.Add(child);
        }

        MyTransform = transform;

        foreach (var child in gameObject.GetChildren()) {
            if (child.CompareTag("END")) {
                EndObject = child.transform;
            }
        }
    }
}
