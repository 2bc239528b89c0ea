/*
 * Switches between two platforms so that one is solid and the other faded, with red or green
 * indicator bars and lights that fade in. Start caches components, sets each platform's
 * collisionControl level, sets the flag from startingState and runs a first switch;
 * changeStatePublic handles every later one.
 */
using DG.Tweening;
using UnityEngine;

public class platSwitch : MonoBehaviour
{
    [SerializeField] private bool startingState = true;
    private bool state = true;
    public float interval;
    public int initLevel;
    public int switchTo;
    [SerializeField] private GameObject plat1;
    [SerializeField] private GameObject plat2;
    private levelData levelData;
    private collisionControl colCon;
    private collisionControl colCon2;
    private SpriteRenderer sprite;
    private SpriteRenderer sprite2;
    [SerializeField] private SpriteRenderer indicator1;
    [SerializeField] private SpriteRenderer indicator2;
    private UnityEngine.Experimental.Rendering.Universal.Light2D light1;
    private UnityEngine.Experimental.Rendering.Universal.Light2D light2;
    private DG.Tweening.Tween lightTween1;
    private DG.Tweening.Tween lightTween2;
    private readonly Color transparentColor = new Color(1, 1, 1, 0.5f);
    private readonly Color normalColor = new Color(1, 1, 1, 1);
    private readonly Color indicatorNotActivatedColor = new Color(1, 0, 0, 0.5f);
    private readonly Color indicatorActivatedColor = new Color(0, 1, 0, 1);
    private readonly Color almostindicatorNotActivatedColor = new Color(1, 0.5f, 0, 1);
    private readonly Color almostindicatorActivatedColor = new Color(1, 1, 0, 0.5f);

    private void Start()
    {
        levelData = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>();
        colCon = plat1.GetComponent<collisionControl>();
        // plat2's collisionControl may sit on a child object, while its SpriteRenderer is read
        // from plat2 itself.
        colCon2 = plat2.GetComponentInChildren<collisionControl>();
        colCon.level = initLevel;
        colCon2.level = switchTo;
        sprite = plat1.GetComponent<SpriteRenderer>();
        sprite2 = plat2.GetComponent<SpriteRenderer>();

        // Start calls changeStatePublic once, which flips state, so the value is inverted here:
        // startingState true gives state false, changeState then makes plat1 solid and sets state
        // back to true.
        if (startingState) { state = false; }

        light1 = indicator1.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        light2 = indicator2.GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
        changeStatePublic();
        setIndicatorPos();
    }

    public void setIndicatorPos()
    {
        // Places each indicator half its parent sprite's height above the parent's position,
        // lowered by 0.35: a parent 2 units tall gives 2/2 - 0.35 = 0.65.
        indicator1.transform.position = indicator1.transform.parent.position + new Vector3(0, indicator1.transform.parent.GetComponent<SpriteRenderer>().size.y / 2 - 0.35f, 0);
        indicator2.transform.position = indicator2.transform.parent.position + new Vector3(0, indicator2.transform.parent.GetComponent<SpriteRenderer>().size.y / 2 - 0.35f, 0);

        // Indicator width is the parent sprite width minus 1, so 4 becomes 3, at a fixed height.
        indicator1.size = new Vector2(indicator1.transform.parent.GetComponent<SpriteRenderer>().size.x - 1, 0.1066667f);
        indicator2.size = new Vector2(indicator2.transform.parent.GetComponent<SpriteRenderer>().size.x - 1, 0.1066667f);
    }

    public void changeStatePublic()
    {
        changeState();
        // Stops running light tweens tagged with this object's instance ID, so a quick re-switch
        // does not leave an older tween driving the same light.
        DG.Tweening.DOTween.Kill(gameObject.GetInstanceID());
        DG.Tweening.DOTween.Kill(gameObject.GetInstanceID());

        light1.intensity = 0;
        light2.intensity = 0;
        // changeState has just recolored the indicators, so the lights take the new colors only
        // because it runs first.
        light1.color = indicator1.color;
        light2.color = indicator2.color;

        // Each light fades from intensity 0 to 1 over 3.3 seconds.
        lightTween1 = DG.Tweening.DOTween.To(() => light1.intensity, x => light1.intensity = x, 1, 3.3f);
        lightTween2 = DG.Tweening.DOTween.To(() => light2.intensity, x => light2.intensity = x, 1, 3.3f);
        lightTween1.SetId(gameObject.GetInstanceID());
        lightTween2.SetId(gameObject.GetInstanceID());
    }

    private void changeState()
    {
        if (state)
        {
            sprite.color = transparentColor;
            sprite2.color = normalColor;
            indicator1.color = indicatorNotActivatedColor;
            indicator2.color = indicatorActivatedColor;
            // The inactive platform's first PolygonCollider2D is shifted 1000 units up so it no
            // longer matches the visible platform, and the active one is put back at offset zero.
            colCon.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0, 1000);
            colCon2.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0, 0);
        } else
        {
            sprite.color = normalColor;
            sprite2.color = transparentColor;
            indicator1.color = indicatorActivatedColor;
            indicator2.color = indicatorNotActivatedColor;
            colCon.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0, 0);
            colCon2.gameObject.GetComponents<PolygonCollider2D>()[0].offset = new Vector2(0, 1000);
        }
        state = !state;
    }
}
