/*
 * Runs one level of a tap-to-clear tile game on a GameRow by GameCol board. GetGuanQia picks the
 * target score and number of tile kinds, SetGuanKa shows a level banner, and StartGame builds the
 * board as ItemCtrl tiles grouped under per-column grids. The first tap flood-fills a group of
 * tiles with the same ID and marks it; a second tap inside that group runs DestroyItem, which
 * scores, removes and compacts tiles, then checks for a win or a loss. ArryItem, listDestroyItem
 * and isCanTap form the shared state, and the static GameCount keeps its value across levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class GameBLL : MonoBehaviour
{
    public GameObject prefab;
    public GameObject Prefab_Col;
    public UIGrid grid;

    public int GameRow = 11;//行
    public int GameCol = 7;//列

    public int WinFen = 3000;
    /// <summary>
    /// Indexed [row, col]; null marks an empty cell, and each tile's Row and Col are kept equal to
    /// its indices here.
    /// </summary>
    ItemCtrl[,] ArryItem;//全部精灵 按行列排序好
    ItemCtrl[,] ArryItemTemp;//消除过后的
    public UILabel lblCount;
    public UILabel lblCount2;
    /// <summary>
    /// Static, so the total carries over when a new GameMain replaces this one; ReStart subtracts
    /// GameCountGuanQia from it.
    /// </summary>
    public static  int GameCount = 0;//总分数
    /// <summary>
    /// Grows as soon as tiles are scored in DestroyItem, whereas GameCount grows only when a score
    /// label's Des calls AddFen.
    /// </summary>
    public int GameCountGuanQia;//关卡分数
    int clickC = 0;
    public GameObject lblShowFen;
    /// <summary>
    /// Starts at GameRow * GameCol and drops by one for each destroyed tile; the level ends when it
    /// reaches zero.
    /// </summary>
    public int MaxItemCount;//可消除的数量

    public UILabel lblWinFen;
    public UILabel lblGuanKa;
    public int GuanKa = 1;
    public GameObject objFeiTarget;
    public GameObject objShowGuanQia;
    GameObject objShowGuanQiaClone;
    /// <summary>
    /// False while a tap is being handled or DestroyItem runs, so any tap that arrives then is
    /// ignored.
    /// </summary>
    public bool isCanTap = true;
    GameObject[] Cols;
    /// <summary>
    /// The currently marked group; it holds tiles from the selecting tap until the destroying tap.
    /// </summary>
    List<ItemCtrl> listDestroyItem = new List<ItemCtrl>();
    /// <summary>
    /// When true, a single tile can be marked and destroyed. DanXiao sets it, and a destroy of
    /// exactly one tile clears it.
    /// </summary>
    public bool IsDanXiao = false;
    /// <summary>
    /// Used as the exclusive upper bound of Random.Range, so tile IDs run from 1 to StyleCount - 1.
    /// </summary>
    public int StyleCount = 3;
    /// <summary>
    /// Per-tile score factor in DestroyItem; SetBeiShu raises it to 1.5.
    /// </summary>
    public float BeiShu = 1;

    public GameObject objWin;
    public GameObject objLose;
    

    public UILabel lblJB;
    
    /// <summary>
    /// One shared delay between scored tiles, reused for each yield instead of allocating a new
    /// one.
    /// </summary>
    private WaitForSeconds waitF = new WaitForSeconds(0.04f);
    public static GameBLL BLL;
    void Awake()
    {
        // Static handle that SDK.PayBack uses to refresh the item counts.
        BLL = this;
   }
	// Use this for initialization
	void Start () {
        lblCount2.text = lblCount.text = GameCount.ToString();

        UpdateDaoJu();
	}

    public void UpdateDaoJu()
    {
        // Item counts are kept in PlayerPrefs under "1", "2" and "3". DanXiao, SetBeiShu and
        // ReSetSprete spend from them, and SDK.PayBack adds to them.
        lblDj1.text = PlayerPrefs.GetInt("1", 0).ToString();
        lblDj2.text = PlayerPrefs.GetInt("2", 0).ToString();
        lblDj3.text = PlayerPrefs.GetInt("3", 0).ToString();
    }

    public void AddFen(int f)
    {
        GameCount += f;
        lblCount2.text = lblCount.text = GameCount.ToString();
    }

    /// <param name="winF">胜利分数</param>
    /// <param name="gk">关卡数</param>
    public void SetGuanKa(int winF, int gk, int styleC)
    {
        // Resets the level score and stores the settings. styleC is raised by one because
        // StyleCount is an exclusive Random.Range bound, so styleC 3 yields IDs 1 to 3.
        GameCountGuanQia = 0;
        lblCount2.text = lblCount.text = GameCount.ToString();
        WinFen = winF;
        GuanKa = gk;
        StyleCount = styleC;
        StyleCount++;
        lblWinFen.text = WinFen.ToString();
        lblGuanKa.text = GuanKa.ToString();
        // Clones the banner label under the template's parent; StartGame destroys this clone when
        // the board is built.
        objShowGuanQiaClone = Instantiate(objShowGuanQia, Vector3.zero, Quaternion.identity) as GameObject;
        objShowGuanQiaClone.GetComponent<UILabel>().text = string.Format("{0}", gk);
        objShowGuanQiaClone.transform.parent = objShowGuanQia.transform.parent;
        objShowGuanQiaClone.transform.localPosition = Vector3.left * 50;
        objShowGuanQiaClone.transform.localScale = Vector3.one;
        objShowGuanQiaClone.SetActive(true);

    }

    public void TweenFinished()
    {
        StartGame();
    }

    public void SetFenTarget(Transform trans)
    {
        // Points the label template's TweenTransform at trans, so score labels cloned from the
        // template afterwards carry this target.
        lblShowFen.GetComponent<TweenTransform>().to = trans;
    }

    public void StartGame()
    {
        Destroy(objShowGuanQiaClone);
        // Both fields start as the same array; DestroyItem later builds a new ArryItemTemp and
        // reassigns ArryItem.
        ArryItemTemp = ArryItem = new ItemCtrl[GameRow, GameCol];
        Cols = new GameObject[GameCol];
        GameObject item;
        int _id = 0;
        MaxItemCount = GameRow * GameCol;
        // Rows are created from GameRow - 1 down to 0, so _id, which becomes MID, counts up from
        // the highest row index. With 11 rows and 7 columns, row 10 holds MIDs 0 to 6 and row 0
        // holds 70 to 76.
        for (int row = GameRow - 1; row >= 0; row--)
        {

            for (int col = 0; col < GameCol; col++)
            {
                item = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                ItemCtrl ctrl = item.GetComponent<ItemCtrl>();
                ctrl.InIt(Random.Range(1, StyleCount), row, col, _id);
                ctrl.OnTap = OnTap;
                ArryItem[row, col] = ctrl;
                item.transform.parent = prefab.transform.parent;
                item.transform.localScale = Vector3.one;
                item.name = (9999 - _id) + string.Empty;
                item.SetActive(true);
                _id++;
            }
        }
        // Moves each column's tiles, highest row index first, under a new column object whose
        // UIGrid arranges them, and then enables the outer grid.
        for (int col = 0; col < GameCol; col++)
        {
            GameObject column = Instantiate(Prefab_Col, Vector3.zero, Quaternion.identity) as GameObject;
            column.transform.parent = Prefab_Col.transform.parent;
            column.transform.localScale = Vector3.one;
            column.SetActive(true);
            for (int row = GameRow - 1; row >= 0; row--)
            {
                if (ArryItem[row, col] != null)
                {
                    ArryItem[row, col].transform.parent = column.transform;
                }
            }
            column.GetComponent<UIGrid>().enabled = true;
            column.GetComponent<UIGrid>().repositionNow = true;
            Cols[col] = column;
        }
        // Hides the templates so that only the clones, each activated explicitly, stay visible.
        Prefab_Col.SetActive(false);
        prefab.SetActive(false);
        grid.enabled = true;
    }

    IEnumerator DestroyItem()
    {
        //顺序销毁
        listDestroyItem = listDestroyItem.OrderBy(p => p.MID).ToList();
        // Tiles are scored in MID order, and each is worth 5 more than the one before, times
        // BeiShu. Three tiles at BeiShu 1 give 5, 10 and 15. At 1.5 they give 8, 15 and 22,
        // because Mathf.RoundToInt rounds halves to even.
        int Fen = 5;

        // More than 12 tiles show one effect prefab and 7 to 12 show another; each effect is
        // destroyed after one second.
        if (listDestroyItem.Count > 12)
        {
            Destroy(UICTRL.Create("Prefab/Zhan1", Vector3.up * 100),1);
        }
        else if (listDestroyItem.Count > 6)
        {
            Destroy(UICTRL.Create("Prefab/Zhan2", Vector3.up * 100), 1);
        }
        foreach (ItemCtrl item in listDestroyItem)
        {
            // This first pass only hides tiles and spawns score labels; the cells stay occupied
            // until the loop below.
            item.Hide();

            GameObject objFen = Instantiate(lblShowFen, Vector3.zero, Quaternion.identity) as GameObject;
            // The label is placed three levels above the tile, outside its column, so it is not
            // arranged with the tiles.
            objFen.transform.parent = item.transform.parent.parent.parent;
            objFen.transform.localPosition = objFen.transform.localScale =  Vector3.one;
            objFen.SetActive(true);
            objFen.transform.position = item.transform.position;
            objFen.GetComponent<UILabel>().text = (Mathf.RoundToInt(Fen * BeiShu)).ToString();
            // SendMessage passes the same value to a SetFen receiver on the label, such as
            // FenTarget, whose Des later adds it to GameCount.
            objFen.SendMessage("SetFen", Mathf.RoundToInt(Fen* BeiShu));
            GameCountGuanQia += Mathf.RoundToInt(Fen * BeiShu);
            Fen += 5;
            yield return waitF;
        }
        // Removing from the front until the list is empty also leaves listDestroyItem cleared for
        // the next selection.
        while (listDestroyItem.Count != 0)
        {
            MaxItemCount--;
            ArryItem[listDestroyItem[0].Row, listDestroyItem[0].Col] = null;
            // The tile is detached before Destroy because Destroy takes effect only at the end of
            // the frame; without this, the column's childCount below would still count the tile.
            listDestroyItem[0].transform.parent = null;
            Destroy(listDestroyItem[0].gameObject);
            listDestroyItem.RemoveAt(0);
        }

        //重新整合排序
        ArryItemTemp = new ItemCtrl[GameRow, GameCol];
        // Compacts the board. Within each column, tiles keep their order but slide to the lowest
        // rows, and columns left empty are skipped so later columns shift left. For example, a
        // column with tiles at rows 0, 2 and 3 ends with them at 0, 1 and 2; if column 2 empties,
        // column 3 becomes column 2.
        int row = 0;
        int col = 0;
        bool restCol = true;
        for (int i = 0; i < GameCol; i++)
        {
            row = 0;
            restCol = true;
            for (int j = 0; j < GameRow; j++)
            {
                if (ArryItem[j, i] != null)
                {
                    ArryItemTemp[row, col] = ArryItem[j, i];
                    ArryItemTemp[row, col].Row = row;
                    ArryItemTemp[row, col].Col = col;
                    row++;
                    restCol = false;
                }
            }
            if (!restCol)
            {
                col++;
            }
        }
        ArryItem = ArryItemTemp;
        //显示处理  销毁空的列
        bool reCol = false;
        for (int i = 0; i < GameCol; i++)
        {
            if (Cols[i] == null) continue;
            if (Cols[i].transform.childCount == 0)
            {
                // The column is detached first for the same reason: Destroy only takes effect at
                // the end of the frame.
                Cols[i].transform.parent = null;
                Destroy(Cols[i]);
                Cols[i] = null;
                reCol = true;
            }
        }
        //如果有列删除。则重新排序下列
        if (reCol)
        {
            // Because Destroy is deferred, grid.gameObject can still be reached on the next line.
            // The new UIGrid is given a 120-wide horizontal layout pivoted at the bottom.
            Destroy(grid);
            grid = grid.gameObject.AddComponent<UIGrid>();
            grid.cellWidth = 120;
            grid.pivot = UIWidget.Pivot.Bottom;
            grid.arrangement = UIGrid.Arrangement.Horizontal;
        }
        //判断是否还能消除
        bool isCanDest = false;
        // Stops at the first tile that has a neighbour with the same ID; setting i to GameRow ends
        // the outer loop after the break.
        for (int i = 0; i < GameRow; i++)
        {
            for (int j = 0; j < GameCol; j++)
            {
                if (ArryItem[i, j] != null)
                {
                    if (IsCanDestroy(ArryItem[i, j]))
                    {
                        isCanDest = true;
                        i = GameRow;
                        break;
                    }
                }
            }
        }
        // The level ends when no pair is left or the board is empty. The result compares WinFen
        // with the running total GameCount.
        if (!isCanDest || MaxItemCount <= 0)
        {
            if (WinFen <= GameCount)
            {
                objWin.SetActive(true);
            }
            else
            {
                objLose.SetActive(true);
            }
        }

        isCanTap = true;
    }

    /// <summary>
    /// 清除选中
    /// </summary>
    void ClearDestroy()
    {
        foreach (ItemCtrl ctrl in listDestroyItem)
        {
            ctrl.UnSelect();
        }
        listDestroyItem.Clear();
    }
    /// <summary>
    /// 处理点击物体
    /// </summary>
    void OnTap(ItemCtrl Sender)
    {
        // isCanTap stays false for the whole tap. Each path sets it back except the destroy path,
        // where DestroyItem sets it at its end.
        if (!isCanTap) return;

        isCanTap = false;
        //如果已经播放到动画

        if (listDestroyItem.Count > 1 || (IsDanXiao && listDestroyItem.Count==1))
        {

            //在当前消除列表里。则消除当前点击的物体以及消除列表中的物体
            if (listDestroyItem.Count(p => p.MID == Sender.MID) != 0)
            {
                // Tapping a tile already in the marked group destroys the group. A one-tile group
                // can only exist under IsDanXiao, which is cleared here.
                if(listDestroyItem.Count==1)
                {
                    IsDanXiao = false;
                }

                StartCoroutine(DestroyItem());
            }
            //否则 更换选取新的物体
            else
            {
                // Tapping outside the group replaces it with the tapped tile's group, which is
                // marked only if it is large enough for the current mode.
                ClearDestroy();
                FindNear(Sender);
                if ((listDestroyItem.Count > 1 && !IsDanXiao) || (IsDanXiao && listDestroyItem.Count == 1))
                {
                    foreach (ItemCtrl ctrl in listDestroyItem)
                    {
                        ctrl.Select();
                    }
                }

                isCanTap = true;
            }
        }
        else
        {
            //没有可以消除的

            listDestroyItem.Clear();
            // With no group marked, the tapped tile's group is collected; without IsDanXiao, a
            // single tile is dropped and nothing is marked.
            FindNear(Sender);
            if (listDestroyItem.Count <= 1 && !IsDanXiao)
            {
                listDestroyItem.Clear();
                isCanTap = true;
                return;
            }
            foreach (ItemCtrl ctrl in listDestroyItem)
            {
                ctrl.Select();
            }

            isCanTap = true;
        }
    }

    /// <summary>
    /// 判断是否有可消除的，修改前调用
    /// </summary>
    bool IsCanDestroy(ItemCtrl Sender)
    {
        // Returns true when any of the four orthogonal neighbours that lie inside the board holds
        // a tile with the same ID.
        int _r = Sender.Row;
        int _c = Sender.Col;
        int _ID = Sender.ID;

        int col = _c;
        int row = _r;
        col = _c + 1;
        if (col < GameCol)
        {
            ItemCtrl item = ArryItem[row, col];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    return true;
                }
            }
        }
        col = _c - 1;
        if (col > -1)
        {
            ItemCtrl item = ArryItem[_r, col];
            if (item != null)
            {

                if (item.ID == _ID)
                {
                    return true;
                }
            }
        }
        row = _r + 1;
        if (row < GameRow)
        {
            ItemCtrl item = ArryItem[row, _c];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    return true;
                }
            }
        }
        row = _r - 1;
        if (row > -1)
        {
            ItemCtrl item = ArryItem[row, _c];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    return true;
                }
            }
        }
        return  false;
    }

    void FindNear(ItemCtrl Sender)
    {
        // Depth-first flood fill. It adds Sender, then recurses into each orthogonal neighbour
        // inside the board that has the same ID and is not yet listed (matched by MID), so each
        // tile of the connected group is collected once.
        if (Sender == null) return;
        listDestroyItem.Add(Sender);
        int _r = Sender.Row;
        int _c = Sender.Col;
        int _ID = Sender.ID;

        int col = _c;
        int row = _r;
        col = _c + 1;
        if (col < GameCol)
        {
            ItemCtrl item = ArryItem[row, col];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    if (listDestroyItem.Count(p => p.MID == item.MID) == 0)
                    {
                        FindNear(item);
                    }
                }
            }
        }
        col = _c - 1;
        if (col > -1)
        {
            ItemCtrl item = ArryItem[_r, col];
            if (item != null)
            {

                if (item.ID == _ID)
                {
                    if (listDestroyItem.Count(p => p.MID == item.MID) == 0)
                    {
                        FindNear(item);
                    }
                }
            }
        }
        row = _r + 1;
        if (row < GameRow)
        {
            ItemCtrl item = ArryItem[row, _c];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    if (listDestroyItem.Count(p => p.MID == item.MID) == 0)
                    {
                        FindNear(item);
                    }
                }
            }
        }
        row = _r - 1;
        if (row > -1)
        {
            ItemCtrl item = ArryItem[row, _c];
            if (item != null)
            {
                if (item.ID == _ID)
                {
                    if (listDestroyItem.Count(p => p.MID == item.MID) == 0)
                    {
                        FindNear(item);
                    }
                }
            }
        }
    }

    public void ReSetSprete()
    {
        // Needs at least 5 stored under "3" and spends one; otherwise it opens the shop prefab and
        // leaves the board unchanged.
        int is_0 = PlayerPrefs.GetInt("3", 0);
        if (is_0 >= 5)
        {
            PlayerPrefs.SetInt("3", is_0 - 1);
            PlayerPrefs.Save();
            UpdateDaoJu();
        }
        else
        {
            UICTRL.Create("Prefab/ShangCheng", Vector3.right*200);
            return;

        }
        // The marked group is cleared only when no destroy is running, since DestroyItem is still
        // working through that list. The remaining tiles then get new random IDs.
        if (isCanTap) ClearDestroy();
        for (int row = 0; row < GameRow; row++)
        {

            for (int col = 0; col < GameCol; col++)
            {
                if (ArryItem[row, col] != null)
                {
                    ArryItem[row, col].ReId(Random.Range(1, StyleCount));
                }
            }
        }
    }

    /// <summary>
    /// The target score is 2000 plus a per-band step times (gq - 1), and the number of tile kinds
    /// rises with the band. gq 3 gives 2000 + 2200 * 2 = 6400 with IDs 1 to 3; gq 12 gives 2000 +
    /// 2000 * 11 = 24000 with IDs 1 to 5.
    /// </summary>
    public void GetGuanQia(int gq)
    {
        if (gq <= 5)
        {        
            SetGuanKa(2000 + 2200 * (gq - 1), gq, 3);
        }
        else if (gq <= 10)
        {
            SetGuanKa(2000 + 2000 * (gq - 1), gq, 4);
        }
        else if (gq <= 15)
        {
            SetGuanKa(2000 + 2000 * (gq - 1), gq, 5);
        }
        else if (gq <= 20)
        {
            SetGuanKa(2000 + 2300 * (gq - 1), gq, 5);
        }
        else if (gq <= 30)
        {
            SetGuanKa(2000 + 2300 * (gq - 1), gq, 6);
        }
        else if (gq <= 40)
        {
            SetGuanKa(2000 + 2300 * (gq - 1), gq, 7);
        }
        else
        {
            SetGuanKa(2000 + 3000 * (gq - 1), gq, 7);
        }
    }

    public void SetBeiShu()
    {
        // Once BeiShu is 1.5, further calls return before spending. It needs at least 10 stored
        // under "2" and spends one; otherwise it opens the shop.
        if (BeiShu == 1.5f) return;
        //处理
        int is_0 = PlayerPrefs.GetInt("2", 0);
        if (is_0 >= 10)
        {
            PlayerPrefs.SetInt("2", is_0 - 1);
            PlayerPrefs.Save();
            UpdateDaoJu();
        }
        else
        {
            UICTRL.Create("Prefab/ShangCheng", Vector3.right * 200);
            return;
        }

        BeiShu = 1.5f;
    }

    public void DanXiao()
    {
        // Spends one from key "1"; with none left, it opens the shop instead and leaves IsDanXiao
        // false.
        if (IsDanXiao) return;

        //处理
        int is_0 = PlayerPrefs.GetInt("1", 0);
        if (is_0 >= 1)
        {
            PlayerPrefs.SetInt("1", is_0 - 1);
            PlayerPrefs.Save();
            UpdateDaoJu();
        }
        else
        {
            UICTRL.Create("Prefab/ShangCheng", Vector3.right * 200);
            return;

        }
        IsDanXiao = true;
    }


    public void NextGuanQia()
    {
        // The new GameMain is set to the next level before this object is destroyed; GameCount is
        // static, so it carries over.
        GameObject game = UICTRL.Create("Prefab/GameMain", Vector3.zero);
        game.GetComponent<GameBLL>().GetGuanQia(GuanKa + 1);
        Destroy(gameObject);
    }
    public UILabel lblDj1;
    public UILabel lblDj2;
    public UILabel lblDj3;
}
