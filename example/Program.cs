// The start: does Unity's part for the game in src/ and no more. It registers the prefabs and scene 0 (the menu),
// opens scene 0, then reads commands from standard input, one a line: "click NAME" clicks the active object of that
// name, "back" releases the Android back key. After each line it runs frames until every coroutine and Once tween
// has ended, and prints the screen as text. It ends at the end of its input or when the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Open();
        Console.Write(Screen());
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2);
            if (words[0] == "back") Input.Release(KeyCode.Escape);
            else if (words[0] != "click" || words.Length < 2 || !Click(words[1]))
            {
                Console.WriteLine("commands: click NAME (an active object's name), back");
                continue;
            }
            Settle();
            Console.Write(Screen());
        }
    }

    public static void Open()
    {
        Prefabs.Register();
        Application.scenes[0] = Menu;
        Application.LoadLevel(0);
        Settle();
    }

    // scene 0: the UI root, the sound, the SDK object and the menu
    static void Menu()
    {
        GameObject root = Prefabs.Root("UI Root");
        root.AddComponent<UICTRL>();
        AudioCtrl audio = Prefabs.Add<AudioCtrl>("AudioCtrl", root.transform);
        audio.audioBG = Source(audio, audio.bg = new AudioClip { name = "bg" }, true);
        audio.audioTap = Source(audio, audio.tap = new AudioClip { name = "tap" }, false);
        audio.audioDes = Source(audio, audio.des = new AudioClip { name = "des" }, false);
        Prefabs.Add<SDK>("SDK", root.transform);
        Transform menu = Prefabs.Obj("Menu", root.transform).transform;
        StartGame start = Prefabs.Add<StartGame>("Start", menu);
        start.des = menu.gameObject;
        start.gameObject.AddComponent<ClickTap>();
        GameObject music = Prefabs.Add<UISprite>("Music", menu).gameObject;
        music.AddComponent<AudioClick>();
        music.AddComponent<ClickTap>();
        Prefabs.Add<QuitGame>("Quit", menu);
        Prefabs.Add<ClickQuite>("Exit", menu);
        root.SetActive(true);
    }

    static AudioSource Source(AudioCtrl audio, AudioClip clip, bool loop)
    {
        AudioSource source = audio.gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        return source;
    }

    public static bool Click(string name)
    {
        GameObject obj = GameObject.Find(name);
        if (obj == null) return false;
        obj.SendMessage("OnClick");
        return true;
    }

    public static void Settle()
    {
        int frames = 0;
        do Application.Frame(); while (Application.Busy && ++frames < 10000);
    }

    // each active label and sprite, the board (top row first, * selected), the sounds playing and the buttons
    public static string Screen()
    {
        var screen = new StringBuilder("----\n");
        var buttons = new List<string>();
        Show(UICTRL.Ctrl.transform, screen, buttons);
        if (GameBLL.BLL != null)
        {
            Transform grid = GameBLL.BLL.grid.transform;
            var cols = Enumerable.Range(0, grid.childCount).Select(grid.GetChild)
                .Where(c => c.gameObject.activeSelf && c.GetComponent<UIGrid>() != null).ToList();
            for (int row = GameBLL.BLL.GameRow - 1; row >= 0 && cols.Count > 0; row--)
            {
                screen.AppendLine(string.Join(" ", cols.Select(c => Piece(c, c.childCount - 1 - row))));
            }
        }
        AudioCtrl a = AudioCtrl.Ctrl;
        var sounds = new[] { a.audioBG, a.audioTap, a.audioDes }.Where(s => s.isPlaying).Select(s => s.clip.name);
        screen.AppendLine("sounds: " + string.Join(" ", sounds));
        return screen.AppendLine("buttons: " + string.Join(" ", buttons)).ToString();
    }

    static string Piece(Transform col, int index)
    {
        if (index < 0) return "   .   ";
        ItemCtrl item = col.GetChild(index).GetComponent<ItemCtrl>();
        return item.name + ":" + item.sprite.spriteName + (item.sprite.GetComponent<TweenRotation>() != null ? "*" : " ");
    }

    static void Show(Transform t, StringBuilder screen, List<string> buttons)
    {
        GameObject g = t.gameObject;
        if (!g.activeInHierarchy || g.GetComponent<ItemCtrl>() != null) return;
        UILabel label = g.GetComponent<UILabel>();
        UISprite sprite = g.GetComponent<UISprite>();
        if (label != null) screen.AppendLine(g.name + ": " + label.text);
        if (sprite != null) screen.AppendLine(g.name + ": " + sprite.spriteName);
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        if (g.GetComponents<MonoBehaviour>().Any(c => c.GetType().GetMethod("OnClick", any) != null)) buttons.Add(g.name);
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), screen, buttons);
    }
}
