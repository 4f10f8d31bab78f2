// The start: does the Unity player's part. It loads the map scene and runs its first second of frames, then takes
// each argument in turn as a click or a setting, runs the frames until the click's work is done, and prints what a
// person would see change. Debug.Log lines show as they come.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

Dictionary<string, string> Seen(MapScene scene)
{
    var seen = new Dictionary<string, string>();
    foreach (var t in Host.All<Transform>())
    {
        var p = t.localPosition;
        seen[Path(t)] = (t.gameObject.activeSelf ? "shown" : "hidden") + (p.x == 0 && p.y == 0 && p.z == 0 ? "" : $" at ({p.x}, {p.y}, {p.z})");
    }
    foreach (var text in Host.All<Text>())
        seen[Path(text.transform) + " text"] = text.text;
    foreach (var image in Host.All<Image>())
        seen[Path(image.transform) + " image"] = (image.enabled ? "" : "off, ") + (image.sprite?.name ?? "no sprite");
    foreach (var key in new[] { "Coin", "Gem", "Heart" })
        seen["saved " + key] = PlayerPrefs.GetInt(key).ToString();
    seen["active scene"] = SceneManager.GetActiveScene().buildIndex.ToString();
    scene.mixer.GetFloat("isSound", out float level);
    seen["mixer isSound"] = level.ToString();
    return seen;
}

void Report(Dictionary<string, string> before, Dictionary<string, string> now)
{
    var changed = before.Keys.Union(now.Keys).Where(key => before.GetValueOrDefault(key) != now.GetValueOrDefault(key)).ToList();
    foreach (var key in changed)
        Console.WriteLine($"  {key}: {before.GetValueOrDefault(key) ?? "(none)"} -> {now.GetValueOrDefault(key) ?? "(gone)"}");
    if (changed.Count == 0)
        Console.WriteLine("  (nothing on screen changed)");
}

var map = MapScene.Load();
var seen = Seen(map);
Console.WriteLine("== map scene loaded");
Host.Run(1);
Report(seen, seen = Seen(map));
foreach (var arg in args)
{
    Console.WriteLine("== " + arg);
    if (!map.Click(arg))
        Console.WriteLine("  unknown argument: " + arg);
    Host.Run(4);
    Report(seen, seen = Seen(map));
}
