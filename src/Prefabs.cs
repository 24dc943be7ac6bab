/*
 * Builds in code every prefab that the game loads from Resources under Prefab/. Register makes
 * each root inactive and files it under its own name, so scripts can clone it later, as
 * UICTRL.Create does. Obj, Add, Label and Button hang named children under a parent. GameMain
 * wires a GameBLL to its board templates, labels, tweens and buttons, and hides the templates and
 * pop-ups before the root is stored.
 */
using UnityEngine;

/// <summary>
/// Resources/Prefab 下的预设：只有脚本查找、绑定、克隆或点击的物体，空白美术，字段如检视面板所设
/// </summary>
public static class Prefabs
{
    public static void Register()
    {
        // Five of these eight roots are only a root with a blank label, built by Root itself.
        foreach (GameObject prefab in new[] { GameMain(), ShangCheng(), ChongChiTiShi1(), Root("ChongChiTiShi0", true),
            Root("ShangChuangTiShi0", true), Root("ShangChuangTiShi1", true), Root("Zhan1", true), Root("Zhan2", true) })
        {
            Resources.Add("Prefab/" + prefab.name, prefab);
        }
    }

    /// <summary>
    /// 根物体，创建时不激活，字段设好后才唤醒；label 时带一个空白标签
    /// </summary>
    public static GameObject Root(string name, bool label = false)
    {
        GameObject root = new GameObject(name);
        root.SetActive(false);
        if (label) root.AddComponent<UILabel>();
        return root;
    }

    public static GameObject Obj(string name, Transform parent)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent;
        return obj;
    }

    /// <summary>
    /// The child's name is what GameObject.Find in Program and in the tests looks up, so the names
    /// given here are part of how objects are reached.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static void Button(string functionName, Transform parent, GameObject target)
    {
        // The button is named after the method it sends, so a click on the object named SetBeiShu
        // sends SetBeiShu to the target.
        UIButtonMessage button = Add<UIButtonMessage>(functionName, parent);
        button.target = target;
        button.functionName = functionName;
    }

    static GameObject GameMain()
    {
        GameObject root = Root("GameMain");
        root.tag = "Main";
        GameBLL b = root.AddComponent<GameBLL>();
        Transform panel = Obj("Panel", root.transform).transform;
        b.grid = Add<UIGrid>("Grid", panel);
        // Columns sit 120 units apart, and a column's vertical grid stacks its pieces 120 apart
        // downwards.
        b.grid.cellWidth = 120;
        b.grid.pivot = UIWidget.Pivot.Bottom;
        UIGrid col = Add<UIGrid>("Col", b.grid.transform);
        col.arrangement = UIGrid.Arrangement.Vertical;
        col.cellHeight = 120;
        col.enabled = false;
        b.Prefab_Col = col.gameObject;
        // The column template and the piece template are children of the grid itself. Hiding them
        // below keeps them out of the grid's layout, which skips inactive children, and out of the
        // board that Program.Screen prints.
        ItemCtrl item = Add<ItemCtrl>("Item", b.grid.transform);
        item.sprite = Add<UISprite>("Sprite", item.transform);
        // This shrinks a piece from full size to nothing over 0.2 seconds once a script enables
        // it; it starts disabled so a fresh piece stays at full size.
        item.ts = item.gameObject.AddComponent<TweenScale>();
        item.ts.from = Vector3.one;
        item.ts.to = Vector3.zero;
        item.ts.duration = 0.2f;
        item.ts.enabled = false;
        b.prefab = item.gameObject;

        b.lblCount = Label("lblCount", root.transform);
        b.lblCount2 = Label("lblCount2", root.transform);
        b.lblWinFen = Label("lblWinFen", root.transform);
        b.lblGuanKa = Label("lblGuanKa", root.transform);
        b.lblDj1 = Label("lblDj1", root.transform);
        b.lblDj2 = Label("lblDj2", root.transform);
        b.lblDj3 = Label("lblDj3", root.transform);
        b.lblJB = Label("lblJB", root.transform);
        // objFeiTarget and the flying score's TweenTransform both point at lblCount at first. The
        // FenTarget on lblCount2 is what ScoreTargetIsWhereTheScoresFly clicks to send the flying
        // score to lblCount2 instead.
        b.objFeiTarget = b.lblCount.gameObject;
        FenTarget there = b.lblCount2.gameObject.AddComponent<FenTarget>();
        there.B = b;
        there.Tran = b.lblCount2.transform;

        UILabel show = Label("objShowGuanQia", root.transform);
        TweenScale grow = show.gameObject.AddComponent<TweenScale>();
        grow.duration = 0.4f;
        // When this 0.4-second Once scale ends, UITweener sends TweenFinished to the root, the
        // object that holds GameBLL.
        grow.eventReceiver = root;
        grow.callWhenFinished = "TweenFinished";
        b.objShowGuanQia = show.gameObject;

        UILabel fen = Label("lblShowFen", root.transform);
        TweenTransform fly = fen.gameObject.AddComponent<TweenTransform>();
        fly.to = b.lblCount.transform;
        fly.duration = 0.03f;
        // The flying score sends Des to its own object when its 0.03-second flight ends.
        fly.eventReceiver = fen.gameObject;
        fly.callWhenFinished = "Des";
        FenTarget target = fen.gameObject.AddComponent<FenTarget>();
        target.B = b;
        target.Tran = b.lblCount.transform;
        b.lblShowFen = fen.gameObject;

        b.objWin = Label("objWin", root.transform, "win").gameObject;
        Button("NextGuanQia", b.objWin.transform, root);
        b.objLose = Label("objLose", root.transform, "lose").gameObject;
        // ReStart gets objLose, the panel it sits in, as gameobjs.
        Add<ReStart>("ReStart", b.objLose.transform).gameobjs = b.objLose;
        Button("DanXiao", root.transform, root);
        Button("SetBeiShu", root.transform, root);
        Button("ReSetSprete", root.transform, root);
        Add<BackHome>("BackHome", root.transform);
        // These are deactivated last, after every field refers to them; Program.Show and the grid
        // layout both skip inactive objects.
        foreach (GameObject hidden in new[] { col.gameObject, b.prefab, b.objShowGuanQia, b.lblShowFen, b.objWin, b.objLose })
        {
            hidden.SetActive(false);
        }
        return root;
    }

    static GameObject ShangCheng()
    {
        GameObject root = Root("ShangCheng", true);
        ShangCheng shop = root.AddComponent<ShangCheng>();
        // i.ToString("000") names the sixteen children 001 to 016; for example, i = 5 gives 005,
        // one of the codes the shop test clicks.
        for (int i = 1; i <= 16; i++)
        {
            Add<ShengChengCTRL>(i.ToString("000"), root.transform).bll = shop;
        }
        return root;
    }

    static GameObject ChongChiTiShi1()
    {
        GameObject root = Root("ChongChiTiShi1");
        // The Camera/Anchor path is the one the shop test follows to read the notice's Label and
        // Sprite.
        Transform anchor = Obj("Anchor", Obj("Camera", root.transform).transform).transform;
        Label("Label", anchor);
        Add<UISprite>("Sprite", anchor);
        return root;
    }
}
