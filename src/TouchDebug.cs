/*
 * Each frame it raycasts from the mouse into the scene and, when the hit object is a child of the
 * dough, stores that DoughModifier's point info. OnGUI draws the text in a box at the cursor.
 */
using UnityEngine;

public class TouchDebug : MonoBehaviour {
    public GameObject dough;
    string debugData;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        debugData = "";

        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(r, out hit)) {
            if (hit.transform.parent == dough.transform) {
                debugData = hit.transform.gameObject.GetComponent<DoughModifier>().GetPointInfo(hit.point);
            }
        }
    }

    void OnGUI() {
        if (debugData.Length > 0) {
            // Y is flipped because mouse coordinates start at the bottom left and GUI coordinates
            // at the top left.
            GUI.Button(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 200, 120), debugData);
        }
    }
}
