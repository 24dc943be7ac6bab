/*
 * Keeps the last awoken UICTRL in Ctrl; Create clones a Resources prefab under it at a local
 * position with unit scale, so Ctrl must have awoken first.
 */
using UnityEngine;

public class UICTRL : MonoBehaviour
{
    public static UICTRL Ctrl;

    void Awake()
    {
        Ctrl = this;
    }

    /// <summary>
    /// 在界面根下创建预设
    /// </summary>
    public static GameObject Create(string path, Vector3 pos)
    {
        GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
        obj.transform.parent = Ctrl.transform;
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;
        return obj;
    }
}
