/*
 * Menu button that swaps its lozenge material to show selection and reports its tool to the game
 * manager when selected.
 */
using UnityEngine;

public class SceneMenuButton : MonoBehaviour 
{
    public Material[] lozengeCols;
    public GameObject lozenge;
    public GameManager.eFingerTool buttonAction;

    private bool selected;

    public void SelectButton(bool select)
    {
        selected = select;
        // lozengeCols[1] is the selected look and [0] the normal one; deselecting sends nothing to
        // the game manager.
        lozenge.renderer.material = lozengeCols[selected ? 1 : 0];
        if (select)
        {
           GameManager.sInst.SceneMenuButtonPressed(buttonAction);
        }
    }
	
	// Use this for initialization
	void Start () 
	{
         selected = false;
         lozenge.renderer.material = lozengeCols[0];		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
