/*
 * Shifts the background layers sideways against the child camera's offset from the parent, with
 * deeper layer indices moving less.
 */
using UnityEngine;

public class backgrounds : MonoBehaviour
{
	public int parallaxLayers;
	public float parallaxSubtlety;
	private GameObject cam;
    private levelData levelData;
    private Vector3 camPos;
	private Vector3 parentPos;

	void Start()
	{
		parentPos = transform.parent.position;
		cam = GetComponentInChildren<Camera>().gameObject;
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
    }

	void Update()
	{
    	parentPos = transform.parent.position;
    	camPos = cam.transform.position;
		Vector3 camDif = camPos - parentPos;
		// Child 0 is skipped. For example, a camera offset of 6 with subtlety 2 moves layer 1 by
		// -3 and layer 2 by -1.5; each layer keeps its y and has z set to 0.
		for (int i = 1; i < parallaxLayers; i++)
		{
			transform.GetChild(i).position = new Vector3(camDif.x * -1 / (i * parallaxSubtlety) + parentPos.x,
			transform.GetChild(i).position.y, 0);
		}
	}
}
