/*
 * Drives the game the way a player would, through Program's clicks and the back key, and adds
 * direct PlayerPrefs and board setup. Checks cover labels, PlayerPrefs, objects found by name and
 * clones placed under the UI root. Open wipes saved data, the billing answer and the quit flag
 * before loading scene 0, since nothing else resets the engine between tests. Lay turns the dealt
 * board into a known one so each test knows which pieces group. Click and the helpers built on it
 * run frames until the game settles, so the assertions after them see finished results.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Through the start's scene 0 and prefabs, one test after another: the engine is static.
public class GameTests
{
    static void Open()
    {
        PlayerPrefs.DeleteAll();
        Billing.AnswerPaidInTest(false);
        Application.quit = false;
        Program.Open();
    }

    static GameBLL NewGame()
    {
        Open();
        Click("Start");
        return GameBLL.BLL;
    }

    static void Click(string name)
    {
        // The name doubles as the assertion message, so a failed lookup names the missing object.
        Assert.True(Program.Click(name), name);
        Program.Settle();
    }

    // row 0 is the bottom row, as in GameBLL
    static ItemCtrl Piece(int row, int col) { return GameObject.Find((9999 - (10 - row) * 7 - col).ToString()).GetComponent<ItemCtrl>(); }

    /// <summary>
    /// Pieces are found by name, counting down from 9999: Piece(0, 0) is 9999 - 70 - 0 = 9929 and
    /// Piece(10, 6) is 9999 - 0 - 6 = 9993.
    /// </summary>
    static void Tap(int row, int col) { Click(Piece(row, col).name); }

    static void Clear(int row, int col)
    {
        // The first tap selects the piece's group and the second clears it, as the selection and
        // clear tests show.
        Tap(row, col);
        Tap(row, col);
    }

    // clears the top pair and so ends level 1, the total being given before
    static GameBLL EndLevel(int total)
    {
        GameBLL b = NewGame();
        // The two kind-3 pieces on the top row are the only group. At 5 and 10 points for the two
        // pieces, a total of 1985 lands on the level-1 target of 2000, while 1000 stops at 1015.
        Lay((10, 0), (10, 1));
        // Set after NewGame, because starting a game zeroes the total.
        GameBLL.GameCount = total;
        Clear(10, 0);
        return b;
    }

    // with that many of the prop, on a known board
    static GameBLL UseProp(string button, string prop, int count, params (int, int)[] threes)
    {
        GameBLL b = NewGame();
        // Set after NewGame so the count is in place when the button is clicked.
        PlayerPrefs.SetInt(prop, count);
        Lay(threes);
        Click(button);
        return b;
    }

    /// <summary>
    /// The 77 names 9923 to 9999 cover the whole 11-by-7 board; cleared pieces no longer Find and
    /// are dropped.
    /// </summary>
    static ItemCtrl[] Pieces() { return Enumerable.Range(9923, 77).Select(n => GameObject.Find(n.ToString())).Where(g => g != null).Select(g => g.GetComponent<ItemCtrl>()).ToArray(); }

    // kinds 1 and 2 in a checkerboard (no group), kind 3 at the places given
    static void Lay(params (int row, int col)[] threes)
    {
        // (row + col) % 2 + 1 alternates kinds 1 and 2 in both directions, so no two touching
        // pieces share a kind, and Lay() with no places leaves no group.
        for (int row = 0; row < 11; row++)
            for (int col = 0; col < 7; col++) Piece(row, col).ReId((row + col) % 2 + 1);
        foreach (var (row, col) in threes) Piece(row, col).ReId(3);
    }

    /// <summary>
    /// A selected piece is one whose sprite carries a TweenRotation, the same mark Program.Screen
    /// prints as *.
    /// </summary>
    static string[] Selected() { return Pieces().Where(p => p.sprite.GetComponent<TweenRotation>() != null).Select(p => p.name).OrderBy(n => n).ToArray(); }

    /// <summary>
    /// Counts the clones that scripts placed directly under the UI root, named after the prefab
    /// with (Clone).
    /// </summary>
    static int Shown(string prefab) { return Enumerable.Range(0, UICTRL.Ctrl.transform.childCount).Count(i => UICTRL.Ctrl.transform.GetChild(i).name == prefab + "(Clone)"); }

    static (int, int)[] Column(int col, int rows) { return Enumerable.Range(0, rows).Select(r => (r, col)).ToArray(); }

    [Fact]
    public void NewGameStartsAtLevelOneFromZero()
    {
        // Set before the game starts, to show that starting one resets the total to 0.
        GameBLL.GameCount = 2500;
        GameBLL b = NewGame();
        Assert.Equal(("2000", "1", "0", 0), (b.lblWinFen.text, b.lblGuanKa.text, b.lblCount.text, GameBLL.GameCount));
        Assert.Equal(0, Shown("objShowGuanQia"));
        Assert.Null(GameObject.Find("Start"));
        Assert.Equal(77, Pieces().Count(p => p.ID >= 1 && p.ID <= 3));
        Assert.False(b.objWin.activeSelf);
    }

    [Fact]
    public void LevelTableHasEachBranch()
    {
        GameBLL b = NewGame();
        foreach (var (level, target, kinds) in new[] { (1, 2000, 3), (6, 12000, 4), (11, 22000, 5), (16, 36500, 5), (21, 48000, 6), (31, 71000, 7), (41, 122000, 7) })
        {
            b.GetGuanQia(level);
            // Each level listed falls in a different branch of GetGuanQia, and StyleCount is
            // expected to be one above the kind count given.
            Assert.Equal((target.ToString(), level.ToString(), kinds + 1), (b.lblWinFen.text, b.lblGuanKa.text, b.StyleCount));
        }
    }

    [Fact]
    public void SelectionTakesATouchingGroupOfTwoOrMore()
    {
        NewGame();
        // This lays a group of three, 9929, 9936 and 9935, and a group of two, 9993 and 9986;
        // (5,5) is alone, so tapping it selects nothing.
        Lay((0, 0), (1, 0), (1, 1), (10, 6), (9, 6));
        Tap(5, 5);
        Assert.Empty(Selected());
        Tap(0, 0);
        Assert.Equal(new[] { "9929", "9935", "9936" }, Selected());
        // Only the two are expected afterwards, so a new tap replaces the earlier selection rather
        // than adding to it.
        Tap(10, 6);
        Assert.Equal(new[] { "9986", "9993" }, Selected());
    }

    [Fact]
    public void ClearScoresFallsClosesUpAndEndsInALoss()
    {
        GameBLL b = NewGame();
        // Column 0 plus (0,1) and (1,1) make one group of 13, and 455 is 5 × (1 + 2 + … + 13) = 5
        // × 91.
        Lay(Column(0, 11).Concat(new[] { (0, 1), (1, 1) }).ToArray());
        ItemCtrl falls = Piece(2, 1), moves = Piece(0, 2);
        Transform emptied = Piece(0, 0).transform.parent;
        Clear(0, 0);
        Assert.Equal(5 * 91, GameBLL.GameCount);
        Assert.Equal(("455", "455", 455), (b.lblCount.text, b.lblCount2.text, b.GameCountGuanQia));
        // Column 1 drops two rows, and every column shifts one left into the emptied column 0, so
        // (2,1) ends at (0,0) and (0,2) ends at (0,1).
        Assert.Equal((0, 0, 0, 1), (falls.Row, falls.Col, moves.Row, moves.Col));
        Assert.Equal(1, Shown("Zhan1"));
        Assert.Equal(64, Pieces().Length);
        // A destroyed Unity object compares equal to null, so the emptied column is gone, not just
        // hidden.
        Assert.True(emptied == null);
        Assert.Equal(6, Enumerable.Range(0, b.grid.transform.childCount).Count(i => b.grid.transform.GetChild(i).gameObject.activeSelf));
        // Dropping two rows and shifting one column keeps kinds 1 and 2 alternating, so no group
        // is left and the level is lost at 455.
        Assert.Equal((false, true), (b.objWin.activeSelf, b.objLose.activeSelf));
    }

    [Fact]
    public void WinThenNextLevel()
    {
        GameBLL b = EndLevel(1985);
        Assert.True(b.objWin.activeSelf);
        Click("NextGuanQia");
        // The old GameBLL was destroyed when the next level loaded, so BLL is read again.
        Assert.True(b == null);
        Assert.Equal(("4200", "2", "2000"), (GameBLL.BLL.lblWinFen.text, GameBLL.BLL.lblGuanKa.text, GameBLL.BLL.lblCount.text));
    }

    [Fact]
    public void RestartTakesThisLevelsPointsOff()
    {
        GameBLL b = EndLevel(1000);
        Click("ReStart");
        Assert.True(b == null);
        // 1015 goes back to 1000, because the 15 earned in this level is taken off.
        Assert.Equal(("1000", "1", 1000), (GameBLL.BLL.lblCount.text, GameBLL.BLL.lblGuanKa.text, GameBLL.GameCount));
        Assert.Null(GameObject.Find("objLose"));
    }

    [Fact]
    public void PropsWithTooFewOpenTheShopAndTakeNothing()
    {
        GameBLL b = NewGame();
        // Each count is one short of what the working tests use: 0 of 1, 9 of 10 and 4 of 5. Prop
        // 1 is 0 after Open's DeleteAll.
        PlayerPrefs.SetInt("2", 9);
        PlayerPrefs.SetInt("3", 4);
        foreach (string prop in new[] { "DanXiao", "SetBeiShu", "ReSetSprete" }) Click(prop);
        Assert.Equal(3, Shown("ShangCheng"));
        Assert.Equal((0, 9, 4, false, 1f), (PlayerPrefs.GetInt("1"), PlayerPrefs.GetInt("2"), PlayerPrefs.GetInt("3"), b.IsDanXiao, b.BeiShu));
    }

    [Fact]
    public void DanXiaoClearsALonePiece()
    {
        GameBLL b = UseProp("DanXiao", "1", 1);
        Assert.Equal(("0", 0), (b.lblDj1.text, PlayerPrefs.GetInt("1")));
        // With the prop on, the lone piece at (5,5) is cleared for 5 points, though it forms no
        // group.
        Clear(5, 5);
        Assert.Equal((5, 76, false), (GameBLL.GameCount, Pieces().Length, b.IsDanXiao));
    }

    [Fact]
    public void SetBeiShuScoresOneAndAHalf()
    {
        GameBLL b = UseProp("SetBeiShu", "2", 10, Column(0, 7));
        Clear(0, 0);
        // The expected terms are 1.5 × 5k for k = 1 to 7, with halves going to the even number:
        // 7.5 gives 8, 22.5 gives 22, 37.5 gives 38 and 52.5 gives 52.
        Assert.Equal(("9", 8 + 15 + 22 + 30 + 38 + 45 + 52), (b.lblDj2.text, GameBLL.GameCount));
        Assert.Equal(1, Shown("Zhan2"));
    }

    [Fact]
    public void ReSetSpreteGivesNewKindsAndDropsTheSelection()
    {
        GameBLL b = NewGame();
        PlayerPrefs.SetInt("3", 5);
        Lay((0, 0), (1, 0));
        Tap(0, 0);
        Click("ReSetSprete");
        Assert.Equal(("4", 4), (b.lblDj3.text, PlayerPrefs.GetInt("3")));
        // 2 - (row + col) % 2 is the other kind from the one Lay gave, so at least one piece
        // changed kind.
        Assert.Contains(Pieces(), p => p.ID == 2 - (p.Row + p.Col) % 2);
        // The board is relaid without kind 3 so nothing groups. A tap that then clears nothing
        // shows that the selection made before the reshuffle was dropped.
        Lay();
        Tap(0, 0);
        Assert.Equal(77, Pieces().Length);
    }

    [Fact]
    public void ShopUnpaidShowsTheFailureAndPaidAddsProps()
    {
        NewGame();
        Click("DanXiao");
        // Billing answers unpaid here, so the failure notice ChongChiTiShi0 appears and prop 1
        // stays 0.
        Click("001");
        Assert.Equal((1, 0), (Shown("ChongChiTiShi0"), PlayerPrefs.GetInt("1")));
        Billing.AnswerPaidInTest(true);
        foreach (var (code, prop, count, icon) in new[] { ("005", "1", 48, "daoju-4"), ("003", "2", 22, "daoju-3"), ("004", "3", 22, "daoju-2") })
        {
            Click(code);
            // The newest notice is the last child of the UI root.
            Transform notice = UICTRL.Ctrl.transform.GetChild(UICTRL.Ctrl.transform.childCount - 1);
            Assert.Equal("x" + count, notice.FindChild("Camera/Anchor/Label").GetComponent<UILabel>().text);
            Assert.Equal(icon, notice.FindChild("Camera/Anchor/Sprite").GetComponent<UISprite>().spriteName);
            Assert.Equal(count, PlayerPrefs.GetInt(prop));
        }
        Assert.Equal("48", GameBLL.BLL.lblDj1.text);
    }

    [Fact]
    public void MusicTurnsEverySoundOffAndOn()
    {
        Open();
        AudioCtrl a = AudioCtrl.Ctrl;
        // With both fields nulled, reading audioTap after the click shows that the music toggle
        // fills it in again.
        a.audioTap = a.audioDes = null;
        UISprite music = GameObject.Find("Music").GetComponent<UISprite>();
        Assert.Equal((true, "anjian-8"), (a.audioBG.isPlaying, music.spriteName));
        Program.Click("Music");
        Assert.Equal((false, false, "anjian-9"), (a.audioBG.isPlaying, a.audioTap.isPlaying, music.spriteName));
        Program.Click("Music");
        Assert.Equal((true, true, "anjian-8"), (a.audioBG.isPlaying, a.audioTap.isPlaying, music.spriteName));
    }

    [Fact]
    public void BackHomeOpensTheMenu()
    {
        NewGame();
        Click("BackHome");
        Assert.True(GameBLL.BLL == null);
        Assert.NotNull(GameObject.Find("Start"));
    }

    [Fact]
    public void QuitButtonsAndTheBackKeyEndTheGame()
    {
        foreach (string how in new[] { "Quit", "Exit", "back" })
        {
            // Open runs again each time, since every way leaves the game quit and Open clears the
            // flag.
            Open();
            if (how == "back") Input.Release(KeyCode.Escape);
            else Program.Click(how);
            Program.Settle();
            Assert.True(Application.quit, how);
        }
    }

    [Fact]
    public void FirstRunGivesThirtyOnceAndUploadShowsItsNotice()
    {
        Open();
        Assert.Equal(30, PlayerPrefs.GetInt("JinBi"));
        PlayerPrefs.SetInt("JinBi", 5);
        // Reloading scene 0 keeps the 5, so the 30 coins are not given again on a second load.
        Application.LoadLevel(0);
        Program.Settle();
        Assert.Equal(5, PlayerPrefs.GetInt("JinBi"));
        GameObject.Find("SDK").SendMessage("UpLoad", "1");
        Assert.Equal(1, Shown("ShangChuangTiShi1"));
    }

    [Fact]
    public void ScoreTargetIsWhereTheScoresFly()
    {
        GameBLL b = NewGame();
        Click("lblCount2");
        Assert.True(b.lblShowFen.GetComponent<TweenTransform>().to == b.lblCount2.transform);
    }
}
