/*
 * One board tile. ID picks its sprite, Row and Col mirror its cell in GameBLL's array, MID stays
 * fixed as its identity, and clicks are passed to the OnTap delegate that GameBLL assigns.
 */
using UnityEngine;

public class ItemCtrl : MonoBehaviour
{
    public UISprite sprite;//显示的图片
    
    public int ID;//物体ID
    public int Row;//物体所在行
    public int Col;//物体所在列
    public delegate void dele_Click(ItemCtrl Sender);
    public dele_Click OnTap;
    public int MID;//唯一ID
    TweenRotation tr;
    public  TweenScale ts;


    public void InIt(int id , int row, int col, int mid)
    {
        MID = mid;
        ID = id;
        Row = row;
        Col = col;
        sprite.spriteName = id.ToString();
    }


    /// <summary>
    /// Changes only the kind and sprite; MID, Row and Col stay as they are.
    /// </summary>
    public void ReId(int id)
    {
        ID = id;
        sprite.spriteName = id.ToString();
    }

	void OnClick()
    {
        OnTap(this);
    }

    //开始选中
    public void Select()
    {
        // Adds a ping-pong rotation tween from 0 to 180 degrees; UnSelect destroys the tween held
        // in tr and resets the rotation.
        tr = sprite.gameObject.AddComponent<TweenRotation>();
        tr.from = Vector3.zero;
        tr.to = new Vector3(0, 0, 180);
        tr.style = UITweener.Style.PingPong;
    }
    //取消选中
    public void UnSelect()
    {
        Destroy(tr);
        sprite.transform.rotation = Quaternion.identity;
    }

    public void Hide()
    {
        // Enabling the preset TweenScale plays it; GameBLL destroys the object later.
        ts.enabled = true;
    }



}
