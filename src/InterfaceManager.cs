/*
 * Handles pointer hover. Each LateUpdate casts a ray from the mouse through the main camera, up to
 * 1000 units, records the hovered object and draws a line from the Player-tagged object to the hit
 * point. Start finds the player and the selection marker, throwing if either is missing, creates
 * the InputRay, and then loads Scene1 additively. The menu key toggles the spec panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DORRATEC;
using UnityEngine.SceneManagement;

public class InterfaceManager : MonoBehaviour
{
    internal enum InterfaceSection { Main, Selector };

    GameObject player;

    public const float MaxInputDistance = 1000f;
    public GameObject HoveredObject;
    public InputRay inputRay;

    public LineRenderer LineRenderer;
    public GameObject SelectedObject;
    public GameObject SelectionObject;

    Renderer selectionObjectRenderer;

    InterfaceSection Section;

    public LoadSpecPanelController loadSpecPanelController;

    void OnEnable()
    {
        loadSpecPanelController.Show(false);
    }
	public bool IsUsingUI () {
        return EventSystem.current.currentSelectedGameObject != null;
    }

    void FindInterfaceObjects () {
        player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) {
            throw new System.InvalidOperationException("Player not found");
		}

        if (SelectionObject == null) {
            throw new System.InvalidOperationException("Selection Object not defined");
        }
        selectionObjectRenderer = SelectionObject.GetComponent<Renderer>();
        selectionObjectRenderer.material.color = Color.red;
	}

    public void HideSelection () {
		SelectionObject.SetActive (false);
	}

    public void ShowSelection (Vector3 point)
    {
        
        // X and Z come from the last hit stored in inputRay, and Y is fixed at 0.00001 so the
        // marker sits just above y = 0.
        SelectionObject.transform.position = new Vector3(inputRay.hit.point.x , 0.00001f,inputRay.hit.point.z);
        SelectionObject.SetActive(true);
    }
    void LateUpdate()
    {
        if (SceneManager.GetActiveScene().isLoaded)
        {
            // Input handling None UI
            if (inputRay.CheckHit(Camera.main.ScreenPointToRay(Input.mousePosition)))
            {
                // HoveredObject is left unchanged when the hit object is named SelectionModel, so
                // the marker itself never becomes hovered.
                if (HoveredObject != inputRay.hit.collider.gameObject && inputRay.hit.collider.gameObject.name != "SelectionModel")
                {
                    HoveredObject = inputRay.hit.collider.gameObject;
                }
            
                ShowInputRayLine();
            }
            else
            {
                HoveredObject = null;
                if (LineRenderer != null)
                {
                    LineRenderer.enabled = false;
                }
            }
            Debug.DrawRay(inputRay.ray.origin, inputRay.ray.origin + inputRay.ray.direction * inputRay.MaxInputDistance, Color.red, 0.1f);
        }
        
    }

    void OnGUI () {
        
    }
    
	/// <summary>
	/// Draws from the player found in FindInterfaceObjects, so it relies on Start having completed.
	/// </summary>
	void ShowInputRayLine()
	{

		LineRenderer.SetPosition(0, player.transform.position);
        LineRenderer.SetPosition(1, inputRay.hit.point);
        LineRenderer.enabled = true;
    }

	void Start ()
	{
		FindInterfaceObjects ();
        // Replacing the serialized inputRay here sets its range to MaxInputDistance, whatever the
        // inspector held.
        inputRay = new InputRay(MaxInputDistance);
        SceneManager.LoadScene("Scene1", LoadSceneMode.Additive);
	}

    void Update () {
        if (Input.GetKeyDown(Constants.KEY_BINDING_MENU)) {
                loadSpecPanelController.Toggle();
		}      
    }
}
