// The host's side of play: the typed commands, run frame by frame against the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Commands
{
    /// <summary>Runs frames for that much game time.</summary>
    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60f); i > 0 && !Host.quitRequested; i--) Host.Frame();
    }

    /// <summary>Clicks the centre of the button with that text; false where no button has it.</summary>
    public static bool Click(string label)
    {
        Drawn button = Host.drawn.FirstOrDefault(d => d.kind == "Button" && d.text == label);
        if (button == null) return false;
        Host.Click(button.rect.center);
        Host.Frame();
        Host.Frame();
        return true;
    }

    public static void Key(KeyCode key)
    {
        Host.PressKey(key);
        Host.Frame();
        Host.Frame();
    }

    /// <summary>A touch on the field in world units: Began, Moved over a few frames, Ended.</summary>
    public static void Drag(float x1, float z1, float x2, float z2)
    {
        for (int step = 0; step <= 4; step++)
        {
            float t = step / 4f;
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x1 + (x2 - x1) * t, 0f, z1 + (z2 - z1) * t));
            Host.AddTouch(new Vector2(p.x, p.y), step == 0 ? TouchPhase.Began : step == 4 ? TouchPhase.Ended : TouchPhase.Moved);
            Host.Frame();
        }
    }

    /// <summary>What the last frame drew: [button], (box), {texture}; then the sounds since the last call.</summary>
    public static string Screen()
    {
        string screen = string.Join(" ", Host.drawn.Select(d => d.kind == "Button" ? "[" + d.text + "]" : d.kind == "Box" ? "(" + d.text + ")" : "{" + d.text + "}"));
        if (Host.sounds.Count > 0) screen += "\nsounds: " + string.Join(", ", Host.sounds);
        Host.sounds.Clear();
        return screen;
    }

    /// <summary>The field as the screen shows it: balls, bar, bricks by colour, boxes, obstacles.</summary>
    public static string Show()
    {
        List<string> lines = new List<string>();
        List<GameObject> live = Host.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (BallControl ball in live.Select(o => o.GetComponent<BallControl>()).Where(b => b != null))
        {
            lines.Add("ball at " + At(ball.transform.position) + " direction " + At(ball.direct.normalized) + " speed " + Number(ball.vanToc));
        }
        UserPlayer bar = GameManager.instance.user;
        if (bar != null && bar.gameObject.activeInHierarchy)
        {
            lines.Add("bar at " + At(bar.transform.position) + " angle " + Number(bar.transform.eulerAngles.y) + " length " + Number(bar.transform.localScale.x));
        }
        lines.Add("bricks: " + string.Join(", ", live.Select(o => o.GetComponent<gach>()).Where(g => g != null)
            .GroupBy(g => g.mau).OrderBy(g => g.Key).Select(g => g.Count() + " of colour " + g.Key)));
        lines.Add("boxes: " + string.Join(" ", live.Where(o => o.tag == "Box").Select(o => At(o.transform.position))));
        lines.Add("obstacles: " + string.Join(" ", live.Where(o => o.tag == "Wall").Select(o => At(o.transform.position))));
        return string.Join("\n", lines);
    }

    static string At(Vector3 v) { return "(" + Number(v.x) + ", " + Number(v.z) + ")"; }
    static string Number(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
}
