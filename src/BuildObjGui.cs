/*
 * Keeps the Selected marker on the item that matches BuildSystem's selected object, refreshing
 * when enabled and after Press changes the choice.
 */
using UnityEngine;

public class BuildObjGui : MonoBehaviour {

    [SerializeField] Transform[] Items;
    [SerializeField] Transform Selected;

    void OnEnable () {
        UpdateSelected();
    }

    public void UpdateSelected() {
        Selected.position = Items[BuildSystem.instantiate.selectedObject].position;
    }

    public void Press(int index) {
        BuildSystem.instantiate.ChangeObject(index);
        OnEnable();
    }
}
