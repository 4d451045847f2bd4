// What is on the screen: the live objects active in the hierarchy, walked from the roots in creation
// order, children in order. A path is the names from the root joined by "/"; among siblings of the
// same name the second and later get "#2", "#3"... so every path is one object.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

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

    /// <summary>Prints each active text mesh's text, each active button and each active sprite's name,
    /// one a line: `path = "text"`, `path = <button>`, `path = [sprite]`, and the width a clipped
    /// sprite shows (a bar): `path = <clip 0.50>`; empty texts and sprites show nothing and are left out.</summary>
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
            if (item != null && item.enabled)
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
                Console.WriteLine(o.Key + " = <clip " + Tk2d.ClipWidth(clipped).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ">");
            }
        }
    }

    /// <summary>The first active, enabled UI item whose object is named so or whose path ends in "/" + name.
    /// None: prints the names of those there are.</summary>
    public static tk2dUIItem Button(string name)
    {
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, GameObject> o in Active())
        {
            tk2dUIItem item = o.Value.GetComponent<tk2dUIItem>();
            if (item == null || !item.enabled)
            {
                continue;
            }
            if (o.Value.name == name || o.Key.EndsWith("/" + name, StringComparison.Ordinal) || Player.PathOf(o.Value).EndsWith("/" + name, StringComparison.Ordinal))
            {
                return item;
            }
            names.Add(o.Key);
        }
        Console.WriteLine("no active button " + name + "; active buttons: " + string.Join(", ", names));
        return null;
    }
}
