/*
 * Drives one preview camera per level. It compares its level with HandMovement.level, enables the
 * camera and routes it into one of three render textures, then tells the MeshControl on the object
 * tagged 2 which preview material to show in this camera's slot. updateRenderTextures resizes all
 * three textures together and matches the main camera's aspect.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class cameraController : MonoBehaviour
{
    private int level;
    [SerializeField] private bool isThree;

    public RenderTexture Render1;
    public RenderTexture Render2;
    public RenderTexture Render3;

    private Camera cam;
    private Camera mainCam;
    // Start is called before the first frame update
    void Start()
    {
        // The level number comes from the grandparent object's name, which must parse as an
        // integer or int.Parse throws.
        level = int.Parse(transform.parent.parent.name);

        cam = GetComponent<Camera>();
        if (GameObject.FindGameObjectsWithTag("MainCamera").Length != 0)
        {
            mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            cam.aspect = mainCam.aspect;
        }
        
        // The renderer index is the saved LightQuality preference, which is 0 when the key has
        // never been set.
        GetComponent<UniversalAdditionalCameraData>().SetRenderer(PlayerPrefs.GetInt("LightQuality"));
        
        updateCameras();
    }

    public void updateCameras()
    {
        level = int.Parse(transform.parent.parent.name);
        if (GameObject.FindGameObjectWithTag("Hand") == null)
            return;
        
        if(cam == null)
            cam = GetComponent<Camera>();

        int previewMaterial = 0;

        // Example with isThree at HandMovement.level 1: the level 1 camera renders to Render1,
        // level 2 to Render2 and level 3 to Render3. A camera two levels below the current one
        // uses Render2. A disabled camera leaves previewMaterial at 0.
        if (HandMovement.level == level)
        {
            cam.enabled = true;
            cam.targetTexture = Render1;
        }
        else if (HandMovement.level + 1 == level)
        {
            cam.enabled = true;
            cam.targetTexture = Render2;
            previewMaterial = 1;
        }
        else if (isThree && HandMovement.level + 2 == level)
        {
            cam.enabled = true;
            cam.targetTexture = Render3;
            previewMaterial = 2;
        }
        else if (isThree && HandMovement.level - 2 == level)
        {
            cam.enabled = true;
            cam.targetTexture = Render2;
            previewMaterial = 1;
        }
        else if (GameObject.Find("1") != null)
        {
            cam.enabled = false;
        }
        else
        {
            if (isThree)
            {
                cam.enabled = true;
                cam.targetTexture = Render3;
                previewMaterial = 2;
            }
            else
            {
                cam.enabled = true;
                cam.targetTexture = Render2;
                previewMaterial = 1;
            }
        }

        // Camera names Cam1 to Cam3 map to preview slots 0 to 2.
        if (this.name == "Cam1")
            GameObject.FindGameObjectWithTag("2").GetComponent<MeshControl>().setPreviewMat(0, previewMaterial);

        if(this.name == "Cam2")
            GameObject.FindGameObjectWithTag("2").GetComponent<MeshControl>().setPreviewMat(1, previewMaterial);

        if(this.name == "Cam3")
            GameObject.FindGameObjectWithTag("2").GetComponent<MeshControl>().setPreviewMat(2, previewMaterial);
    }

    public void updateRenderTextures(int width, int height)
    {
        if (mainCam == null)
        {
            mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            mainCam.ResetAspect();
        }

        cam.aspect = mainCam.aspect;
        // Render textures must be released before their size can change, and Create allocates them
        // again.
        Render1.Release();
        Render2.Release();
        Render3.Release();
        Render1.width = width;
        Render1.height = height;
        Render2.width = width;
        Render2.height = height;
        Render3.width = width;
        Render3.height = height;
        Render1.Create();
        Render2.Create();
        Render3.Create();
    }
}
