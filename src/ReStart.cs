/*
 * Restarts the current level. It subtracts the old level's score from the static total, builds a
 * new GameMain at the same level, then destroys the old board (found by the "Main" tag) and
 * gameobjs.
 */
using UnityEngine;

public class ReStart : MonoBehaviour {

    public GameObject gameobjs;
    void OnClick()
    {
        GameBLL old_B = GameObject.FindGameObjectWithTag("Main").GetComponent<GameBLL>();
        GameObject game = UICTRL.Create("Prefab/GameMain", Vector3.zero);
        GameBLL B = game.GetComponent<GameBLL>();
        GameBLL.GameCount -= old_B.GameCountGuanQia;
        B.GameCountGuanQia = 0;
        B.GetGuanQia(old_B.GuanKa);
        Destroy(old_B.gameObject);
        Destroy(gameobjs);
    }
}
