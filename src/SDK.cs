/*
 * Seeds first-run data, applies purchase results and sends the Escape key to the Android activity.
 * PayBack reads the code saved by ShangCheng.Pay, adds the matching amount to the item count under
 * "1", "2" or "3", refreshes GameBLL if one is alive, and shows a result popup. Any result other
 * than "1" shows the failure popup instead.
 */
using UnityEngine;

public class SDK : MonoBehaviour {

    void Start()
    {

        // Runs its body only while "New" is 0, so JinBi is set to 30 once, and later starts keep
        // the stored value.
        if (PlayerPrefs.GetInt("New", 0) == 0)
        {
            PlayerPrefs.SetInt("New", 1);
            PlayerPrefs.SetInt("JinBi", 30);
        }
    }

    public void PayBack(string res)
    {
        // Only the exact string "1" takes the success branch.
        if (res == "1")
        {
            string j = string.Empty;
            int js = 0;

            // Each code maps to a key and an amount. 001 adds 1 to "1"; from 002 on, codes come in
            // threes for keys "1", "2", "3" with amounts 22, 48, 78, 112 and 150, so 006 adds 48
            // to "2". An unlisted code adds nothing and shows x0.
            if (ShangCheng.PayCode == "001")
            {
                j = "1";
                js = 1;
                // GetInt without a default returns 0 for a missing key, so the first purchase
                // counts up from zero.
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "002")
            {
                j = "1";
                js = 22;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "003")
            {
                j = "2";
                js = 22;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "004")
            {
                j = "3";
                js = 22;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "005")
            {
                j = "1";
                js = 48;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "006")
            {
                j = "2";
                js = 48;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "007")
            {
                j = "3";
                js = 48;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "008")
            {
                j = "1";
                js = 78;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "009")
            {
                j = "2";
                js = 78;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "010")
            {
                j = "3";
                js = 78;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "011")
            {
                j = "1";
                js = 112;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "012")
            {
                j = "2";
                js = 112;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "013")
            {
                j = "3";
                js = 112;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "014")
            {
                j = "1";
                js = 150;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "015")
            {
                j = "2";
                js = 150;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }
            else if (ShangCheng.PayCode == "016")
            {
                j = "3";
                js = 150;
                PlayerPrefs.SetInt(j, PlayerPrefs.GetInt(j) + js);
            }


            // Unity's null check is also true once that object is destroyed, so the labels are
            // refreshed only on a live board.
            if (GameBLL.BLL != null)
            {
                GameBLL.BLL.UpdateDaoJu();
            }


            //短信提示
            GameObject obj = UICTRL.Create("Prefab/ChongChiTiShi1", new Vector3(200, 200, 0));
            // The popup shows "x" plus the amount and an icon chosen by key; when the key stays
            // empty, the icon name stays empty too.
            obj.transform.FindChild("Camera/Anchor/Label").GetComponent<UILabel>().text = "x" + js.ToString();
            string icon = string.Empty;
            if (j=="1")
            {
                icon = "daoju-4";
            }
            else if(j =="2")
            {
                icon ="daoju-3";
            }
            if (j == "3")
            {
                icon = "daoju-2";
            }
            // Writes the new counts to disk right away instead of waiting for a normal quit.
            PlayerPrefs.Save();
            obj.transform.FindChild("Camera/Anchor/Sprite").GetComponent<UISprite>().spriteName = icon;
            obj.transform.FindChild("Camera/Anchor/Sprite").GetComponent<UISprite>().spriteName = icon;
        }
        else
        {
            UICTRL.Create("Prefab/ChongChiTiShi0", new Vector3(200, 200, 0));
        }
    }

    void Update()
    {
        // Unity reports the Android back key as Escape, so back asks the activity to exit, as
        // QuitGame does.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject up = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    up.Call("exitGame");
                }
            }
        }
    }

    void UpLoad(string res)
    {
        // Chooses the popup prefab by appending res to the name.
        UICTRL.Create("Prefab/ShangChuangTiShi" + res, new Vector3(200, 200, 0));
    }
}
