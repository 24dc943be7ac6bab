/*
 * Holds a score value for a floating score label. SetFen stores it, Des adds it to the total and
 * removes the object, and OnClick points the label template's tween at Tran.
 */
using UnityEngine;

public class FenTarget : MonoBehaviour
{
    public Transform Tran;
    public GameBLL B;
    public int Fen;
    public void OnClick()
    {
        B.SetFenTarget(Tran);
    }

    public void SetFen(int f)
    {
        Fen = f;
    }

    public void Des()
    {
        B.AddFen(Fen);
        Destroy(gameObject);
    }
}
