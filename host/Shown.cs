// What is on the screen: the live objects active in the hierarchy, walked from the roots in creation
// order, children in order. A path is the names from the root joined by "/"; among siblings of the
// same name the second and later get "#2", "#3"... so every path is one object.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIns;
using UnityEngine;
using Wellezo.Core.Util;

static class Shown
{
    static IEnumerable<KeyValuePair<string, GameObject>> Active()
    {
        List<KeyValuePair<string, GameObject>> all = new List<KeyValuePair<string, GameObject>>();
        Walk(Player.Roots(), "", all);
        return all;
    }

    static void Walk(List<GameObject> objects, string parent, List<KeyValuePair<string, GameObject>> into)
    {
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (GameObject go in objects)
        {
            int n;
            seen[go.name] = n = seen.TryGetValue(go.name, out n) ? n + 1 : 1;
            if (!go.activeSelf)
            {
                continue;
            }
            string path = parent + go.name + (n > 1 ? "#" + n : "");
            into.Add(new KeyValuePair<string, GameObject>(path, go));
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                children.Add(go.transform.GetChild(i).gameObject);
            }
            Walk(children, path + "/", into);
        }
    }

    /// <summary>Prints each active text mesh's text, each button a touch reaches, each active sprite's name,
    /// the width a clipped sprite shows (a bar), each active progress bar's value, each drawn payline
    /// trail and each sound playing, one a line: `path = "text"`, `path = <button>`, `path = [sprite]`,
    /// `path = <clip 0.50>`, `path = <bar 0.50>`, `path = ~x,y x,y ...~` (the points the line is laid
    /// through), `path = (sound)` or `(sound 30%)` below full volume; empty texts and sprites and
    /// silent sounds show nothing and are left out.</summary>
    public static void Show()
    {
        Console.WriteLine("== " + Player.LoadedScene + " at " + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s");
        foreach (KeyValuePair<string, GameObject> o in Active())
        {
            tk2dTextMesh text = o.Value.GetComponent<tk2dTextMesh>();
            if (text != null && Tk2d.Text(text) != "")
            {
                Console.WriteLine(o.Key + " = \"" + Tk2d.Text(text).Replace("\n", "\\n") + "\"");
            }
            tk2dUIItem item = o.Value.GetComponent<tk2dUIItem>();
            if (item != null && Tk2d.Touchable(item))
            {
                Console.WriteLine(o.Key + " = <button>");
            }
            tk2dBaseSprite sprite = o.Value.GetComponent<tk2dBaseSprite>();
            if (sprite != null && Tk2d.SpriteName(sprite) != "")
            {
                Console.WriteLine(o.Key + " = [" + Tk2d.SpriteName(sprite) + "]");
            }
            tk2dClippedSprite clipped = sprite as tk2dClippedSprite;
            if (clipped != null)
            {
                Console.WriteLine(o.Key + " = <clip " + Tk2d.ClipWidth(clipped).ToString("0.00", CultureInfo.InvariantCulture) + ">");
            }
            Trail trail = o.Value.GetComponent<Trail>();
            if (trail != null && trail.Points.Count > 0 && trail.requiredPoints != null)
            {
                Console.WriteLine(o.Key + " = ~" + string.Join(" ", Array.ConvertAll(trail.requiredPoints, p => p.position.x.ToString("0", CultureInfo.InvariantCulture) + "," + p.position.y.ToString("0", CultureInfo.InvariantCulture))) + "~");
            }
            tk2dUIProgressBar bar = o.Value.GetComponent<tk2dUIProgressBar>();
            if (bar != null)
            {
                Console.WriteLine(o.Key + " = <bar " + bar.Value.ToString("0.00", CultureInfo.InvariantCulture) + ">");
            }
            foreach (AudioSource audio in Player.Playing(o.Value))
            {
                if (audio.volume > 0)
                {
                    Console.WriteLine(o.Key + " = (" + audio.clip.name + (audio.volume < 1 ? " " + (int)Math.Round(audio.volume * 100) + "%" : "") + ")");
                }
            }
        }
    }

    /// <summary>The first UI item a touch reaches whose object is named so or whose path is name or ends in "/" + name.
    /// None: prints the names of those there are.</summary>
    public static tk2dUIItem Button(string name)
    {
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, GameObject> o in Active())
        {
            tk2dUIItem item = o.Value.GetComponent<tk2dUIItem>();
            if (item == null || !Tk2d.Touchable(item))
            {
                continue;
            }
            if (o.Value.name == name || o.Key == name || o.Key.EndsWith("/" + name, StringComparison.Ordinal) || Player.PathOf(o.Value).EndsWith("/" + name, StringComparison.Ordinal))
            {
                return item;
            }
            names.Add(o.Key);
        }
        Console.WriteLine("no active button " + name + "; active buttons: " + string.Join(", ", names));
        return null;
    }
}
