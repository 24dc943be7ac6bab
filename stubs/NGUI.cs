// Stand-in for NGUI, the UI kit of the game's scripts: a small working replacement with only the members that the
// scripts and the prefabs call. Labels and sprites hold their text and sprite name, grids lay their children out,
// tweens move their object frame by frame, and a button message sends a click on to a method. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement;
    public UIWidget.Pivot pivot;
    public float cellWidth = 200, cellHeight = 200;
    public bool repositionNow;

    void Start() { Reposition(); }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    // the active children in a row (or a column downwards), one cell apart
    void Reposition()
    {
        int i = 0;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform child = transform.GetChild(c);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(i * cellWidth, 0, 0) : new Vector3(0, -i * cellHeight, 0);
            i++;
        }
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }
    public Style style;
    public float duration = 1;
    public GameObject eventReceiver;
    public string callWhenFinished;
    float elapsed;

    // a Once tween that ends disables itself and sends callWhenFinished to its eventReceiver
    protected void Update()
    {
        elapsed += Time.deltaTime;
        float f = elapsed / duration;
        Sample(style == Style.Once ? System.Math.Min(f, 1) : style == Style.Loop ? f % 1 : 1 - System.Math.Abs(f % 2 - 1));
        if (style != Style.Once || f < 1) return;
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
    }

    protected abstract void Sample(float factor);
}

public class TweenScale : UITweener
{
    public Vector3 from, to = Vector3.one;
    protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float factor) { transform.rotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public class TweenTransform : UITweener
{
    public Transform from, to;
    Vector3? start;

    protected override void Sample(float factor)
    {
        Vector3 a = from != null ? from.position : (start ??= transform.position);
        transform.position = Vector3.Lerp(a, to.position, factor);
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    void OnClick() { target.SendMessage(functionName); }
}
