using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A database file that a test writes and edits, and the player's scene running on it.</summary>
public class Race
{
    public static readonly string[] Codes = { "AAA", "BBB", "CCC", "DDD", "EEE", "FFF" };
    public readonly Dictionary<string, object> td = new Dictionary<string, object>();
    public readonly Dictionary<string, object> pts = new Dictionary<string, object>();
    public readonly Dictionary<string, object> gtlatcl = new Dictionary<string, object>();
    public readonly Dictionary<string, object> llptm = new Dictionary<string, object>();
    public readonly string file;
    public Scene scene;
    public Game game => scene.game;

    /// <summary>A green-flag race on lap 3 of 10, car n in position n, each passing timing line 5 a second apart.</summary>
    public Race(int cars)
    {
        file = Path.Combine(Path.GetTempPath(), "race-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".json");
        td["lb_st"] = "G";
        td["lb_evno"] = "7";
        td["lb_evcd"] = "R2";
        td["lb_cl"] = 3;
        td["lb_ttlp"] = 10;
        var ch = new Dictionary<string, object>();
        var ss = new Dictionary<string, object>();
        for (int n = 1; n <= cars; n++)
        {
            Car(n, "cd", Codes[n - 1]);
            Car(n, "no", (10 * n).ToString());
            Car(n, "pos", n);
            Car(n, "clp", 3);
            Car(n, "isinpit", "N");
            Car(n, "apts", "Y");
            Car(n, "u", Pass(5, 1, 1000 + n, 8));
            ch[n.ToString()] = new Dictionary<string, object> { ["code"] = Codes[n - 1], ["no"] = 10 * n, ["pts"] = 100 - 10 * n };
            ss[n.ToString()] = 10 * (cars + 1 - n);
            gtlatcl[n + "_gtatcl_1"] = n - 1;
            llptm[n + "_llptm_1"] = 60 + n;
        }
        pts["ss"] = ss;
        pts["ch"] = ch;
    }

    public static Dictionary<string, object> Pass(int s, int seq, double tod, double tnxt) =>
        new Dictionary<string, object> { ["s"] = s, ["seq"] = seq, ["t"] = tnxt, ["td"] = tod, ["tnxt"] = tnxt };

    public void Car(int n, string key, object value) => td[n + "_" + key] = value;

    public void Write() => File.WriteAllText(file, JsonSerializer.Serialize(new { td, pts, gtlatcl, llptm }));

    /// <summary>Writes the file, builds the player's scene on it, on a screen of the given height, and runs the given seconds.</summary>
    public Race Start(float seconds = 1, int screenHeight = 1920)
    {
        Write();
        scene = Scene.Build(file, screenHeight);
        Engine.Run(seconds);
        return this;
    }

    /// <summary>Edits the database file, as the timing system would, and runs the given seconds.</summary>
    public void Edit(Action<Race> edit, float seconds = 0.5f)
    {
        edit(this);
        Write();
        Engine.Run(seconds);
    }

    public global::Car CarOf(string code) => game.cars.First(c => c.cd.code == code);

    /// <summary>The leaderboard's rows from the top of the screen down.</summary>
    public List<CarButton> Rows() => game.ui.buttons.Select(b => b.GetComponent<CarButton>())
        .OrderByDescending(b => ((RectTransform)b.transform).anchoredPosition.y).ToList();

    public void NoErrors() => Assert.Empty(Engine.exceptions);
}
