/*
 * On click, starts a purchase using this GameObject's name as the pay code.
 */
using UnityEngine;

public class ShengChengCTRL : MonoBehaviour {

    public ShangCheng bll;
	void OnClick()
    {

        bll.Pay(name);
    }
}
