/*
 * Swaps between two platforms. The active one is opaque, with its first PolygonCollider2D at
 * offset zero. The inactive one is half-transparent, with that collider offset 1000 units up, out
 * of reach. Each platform has an indicator sprite that turns red or green, and a Light2D that
 * copies the indicator's colour. Start gives the two collisionControl objects the levels initLevel
 * and switchTo, then applies startingState. toggleState flips the state and resetState restores
 * it.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class manualPlatSwitch : MonoBehaviour
{
    [SerializeField]
    public GameObject plat1;
    [SerializeField]
    public GameObject plat2;

    //What level each platform should default go to
    public int initLevel;
    public int switchTo;
    private levelData levelData;
    private readonly Color transparentColor = new Color(1f, 1f, 1f, 0.5f);
    private readonly Color normalColor = new Color(1f, 1f, 1f, 1f);
    private readonly Color indicatorNotActivatedColor = new Color(1f, 0f, 0f, .5f);
    private readonly Color indicatorActivatedColor = new Color(0f, 1f, 0f, 1f);
    private collisionControl colCon;
    private collisionControl colCon2;
    private SpriteRenderer sprite;
    private SpriteRenderer sprite2;
    [SerializeField]
    private bool startingState = true;
    private bool currentState = false; //true is 2 active, false is 1 active
    [SerializeField]
    private SpriteRenderer indicator1, indicator2;
    private Light2D light1, light2;

    // Start is called before the first frame update
    void Start()
    {
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        colCon = plat1.GetComponent<collisionControl>();
        // For plat2 the collisionControl may sit on a child, and changeState reads the collider
        // from whichever object holds it.
        colCon2 = plat2.GetComponentInChildren<collisionControl>();
        colCon.level = initLevel;
        colCon2.level = switchTo;
        light1 = indicator1.GetComponentInChildren<Light2D>();
        light2 = indicator2.GetComponentInChildren<Light2D>();
        sprite = plat1.GetComponent<SpriteRenderer>();
        sprite2 = plat2.GetComponent<SpriteRenderer>();
        resetState();
        setIndicatorPos();
    }

    public void setIndicatorPos()
    {
        // Places each indicator near the top of its parent sprite. A parent height of 4 gives a y
        // offset of 4/2 - 0.35 = 1.65.
        indicator1.transform.position = indicator1.transform.parent.position + new Vector3(0,indicator1.transform.parent.GetComponent<SpriteRenderer>().size.y / 2f - .35f, 0);
        indicator2.transform.position = indicator2.transform.parent.position + new Vector3(0,indicator2.transform.parent.GetComponent<SpriteRenderer>().size.y / 2f - .35f, 0);


        // Width is the parent width minus 1. Height is 1/9.375, about 0.107.
        indicator1.size = new Vector2(indicator1.transform.parent.GetComponent<SpriteRenderer>().size.x - 1f, 1/9.375f);
        indicator2.size = new Vector2(indicator2.transform.parent.GetComponent<SpriteRenderer>().size.x - 1f, 1 / 9.375f);

        // The child is scaled to 0.3 of the indicator's width, for example 1.5 for an indicator 5
        // units wide.
        indicator1.transform.GetChild(0).localScale = new Vector3(indicator1.size.x * .3f, 0.1f, 1f);
        indicator2.transform.GetChild(0).localScale = new Vector3(indicator2.size.x * .3f, 0.1f, 1f);
    }

    public void toggleState()
    {
        changeState(!currentState);
    }

    public void resetState()
    {
        changeState(startingState);
    }

    /// <summary>
    /// true makes plat2 solid and green-lit. false makes plat1 solid. currentState records which
    /// one so toggleState can invert it.
    /// </summary>
    private void changeState(bool state)
    {
        if (state)
        {
            sprite.color = transparentColor;
            sprite2.color = normalColor;
            indicator1.color = indicatorNotActivatedColor;
            indicator2.color = indicatorActivatedColor;
            // The collider stays enabled; only its shape is shifted 1000 units away.
            colCon.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0,1000f);
            colCon2.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0,0);
            currentState = true;
        }
        else
        {
            sprite.color = normalColor;
            sprite2.color = transparentColor;
            indicator1.color = indicatorActivatedColor;
            indicator2.color = indicatorNotActivatedColor;
            colCon.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0, 0);
            colCon2.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0,1000f);
            currentState = false;
        }

        // Both branches end here, so the lights always match the indicator colours.
        light1.color = indicator1.color;
        light2.color = indicator2.color;
    }
}
