/*
 * Begins a new game: resets the static total, creates GameMain, sends it GetGuanQia with level 1
 * and destroys des.
 */
using UnityEngine;

public class StartGame : MonoBehaviour {
    public GameObject des;
    void OnClick()
    {
        GameBLL.GameCount = 0;
       GameObject game = UICTRL.Create("Prefab/GameMain", Vector3.zero);
        //游戏开始  进去第一关
        game.SendMessage("GetGuanQia", 1);
        Destroy(des);
    }
}
