using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: runs the engine stand-in's frame loop from the first scene and reads commands from
/// standard input, one a line (see README). It does the host's part and holds no game logic.
/// </summary>
public static class Program
{
    public const float Step = 1f / 30f;

    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        EngineLoop.Log += l => { bSceneChanged |= l.StartsWith("scene "); Console.WriteLine(l); };
        Scenes.Register();
        SceneManager.LoadScene(Scenes.First);
        Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                if (!Run(words)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                Console.Error.WriteLine(e.InnerException ?? e);
            }
        }
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                Tap();
                break;
            case "key":
                Input.SetKey(Enum.Parse<KeyCode>(words[1]));
                Frame();
                break;
            case "click":
                Click(Page(), words[1], words.Skip(2).ToArray());
                Frame();
                break;
            case "show":
                foreach (var l in Show(Page())) Console.WriteLine(l);
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    public static void Wait(float seconds)
    {
        for (float t = 0; t < seconds - Step / 2; t += Step) Frame();
    }

    /// <summary>Mouse button down, then up, one frame each.</summary>
    public static void Tap()
    {
        Input.SetMouseButton(true);
        Frame();
        Input.SetMouseButton(false);
        Frame();
    }

    /// <summary>The page on top.</summary>
    public static UIMgr Page() => UIMgr.focused;

    static bool bSceneChanged;
    static List<UIMgr> listShown = new List<UIMgr>();

    /// <summary>One frame; a page opened over the scene's page during it is printed as a popup.</summary>
    public static void Frame()
    {
        bSceneChanged = false;
        EngineLoop.Step(Step);
        foreach (var page in UIMgr.listPage.Where(p => p != null && !listShown.Contains(p)))
            if (!bSceneChanged) Console.WriteLine("popup " + page.gameObject.name);
        listShown = UIMgr.listPage.ToList();
    }

    /// <summary>What a scene's button does: calls METHOD on the page, or on PATH reached through fields and list indexes.</summary>
    public static object Click(object target, string path, params string[] args)
    {
        var parts = path.Split('.');
        foreach (var part in parts.Take(parts.Length - 1))
        {
            var name = part.Split('[')[0];
            target = Member(target, name);
            if (part.Contains('['))
            {
                string strIdx = part.Split('[', ']')[1];
                target = target is IDictionary dict
                    ? dict[Parse(strIdx, dict.GetType().GetGenericArguments()[0])]
                    : ((IList)target)[int.Parse(strIdx)];
            }
        }
        MethodInfo Find(object o) => o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == parts[^1] && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
        // A button on an object calls the method on whichever of its components has it.
        var go = target as GameObject ?? (target as Component)?.gameObject;
        if (Find(target) == null && go != null)
            target = go.GetComponents<Component>().FirstOrDefault(c => Find(c) != null) ?? target;
        var method = Find(target) ?? throw new MissingMethodException(target.GetType().Name, parts[^1]);
        // A button that is not interactable takes no tap: the object's own Button, or the one its component holds.
        var btn = parts.Length == 1 ? null : go?.GetComponent<Button>() ?? target.GetType().GetFields().Select(f => f.GetValue(target)).OfType<Button>().FirstOrDefault();
        if (btn != null && !btn.interactable)
        {
            Console.WriteLine("refused: " + path + " (not interactable)");
            return null;
        }
        var values = method.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        return method.Invoke(target, values);
    }

    static object Member(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
            var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    static object Parse(string s, Type t) =>
        t.IsEnum ? Enum.Parse(t, s) : t == typeof(string) ? s : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

    /// <summary>The screen as text: every active Text that shows something, with its path and alpha, then the active panels.</summary>
    public static string[] Show(UIMgr page)
    {
        var texts = EngineLoop.Roots.Where(r => r.activeInHierarchy).SelectMany(r => r.transform.GetComponentsInChildren<Text>(false)).Where(t => t.text != "")
            .Select(t => $"{PathOf(t.transform)} \"{t.text}\" alpha {t.color.a.ToString("0.00", CultureInfo.InvariantCulture)}{(t.color.r == t.color.g && t.color.g == t.color.b && t.color.r < 1 ? " gray" : "")}");
        var panels = page == null ? Enumerable.Empty<string>() : page.transform.Cast<Transform>()
            .Where(c => c.gameObject.activeSelf && c.GetComponent<Camera>() == null).Select(c => "panel " + PathOf(c));
        return texts.Concat(panels).ToArray();
    }

    static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
}
