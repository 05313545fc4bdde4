// The scene that SpawnDices' comments describe, built in code since scenes are not written, and
// the taps on its controls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    // The prefabs, in the order of SpawnDices.Dices: the index the count buttons pass.
    public static readonly string[] Names = { "d4", "d6", "d8", "d10", "d12", "d20", "d100", "attack", "defblack", "defgray", "defbrown", "powred", "powyellow", "powgreen" };
    /// <summary>
    /// Report names the plays of Sounds[i] by SoundNames[i], and the constructor adds the sources
    /// in this order, so index 0 is roll, 1 is click and 2 is kick.
    /// </summary>
    static readonly string[] SoundNames = { "roll", "click", "kick" };
    /// <summary>
    /// Maps the word after tilt to the reading that Do puts in Input.deviceOrientation; Do refuses
    /// any other word.
    /// </summary>
    static readonly Dictionary<string, DeviceOrientation> Tilts = new Dictionary<string, DeviceOrientation>
    {
        ["left"] = DeviceOrientation.LandscapeLeft,
        ["right"] = DeviceOrientation.LandscapeRight,
        ["portrait"] = DeviceOrientation.Portrait,
        ["flat"] = DeviceOrientation.FaceUp,
    };

    public readonly SpawnDices Spawner;
    /// <summary>
    /// Every die starts switched on with the label "1". These are the scene's values before Start;
    /// a save read at Start can replace them, as the tests show.
    /// </summary>
    public readonly Toggle[] Toggles = Names.Select(_ => new Toggle { isOn = true }).ToArray();
    public readonly Text[] Labels = Names.Select(_ => new Text { text = "1" }).ToArray();
    public readonly AudioSource[] Sounds;

    public Scene()
    {
        // Engine state is static, so this must come first. Without it, dice, waiting routines,
        // time scale and screen settings left by an earlier Scene would carry into this one.
        Engine.Reset();
        var spawner = new GameObject("Spawner");
        Sounds = SoundNames.Select(_ => spawner.AddComponent<AudioSource>()).ToArray();
        Spawner = spawner.AddComponent<SpawnDices>();
        // The prefabs are made with new, so they never enter Engine.Scene and
        // FindGameObjectsWithTag cannot find them; only Instantiate's copies reach the table. Each
        // carries the Rigidbody whose force Report sums.
        Spawner.Dices = Names.Select(name =>
        {
            var prefab = new GameObject(name) { tag = "Dice" };
            prefab.AddComponent<Rigidbody>();
            return prefab;
        }).ToArray();
        // Each die's toggle and label go to the fields named after it (DropDefBlack, DefBlackText).
        for (var i = 0; i < Names.Length; i++)
        {
            Wire("Drop" + Names[i], Toggles[i]);
            Wire(Names[i] + "Text", Labels[i]);
        }
        // Only the DnD panel starts open, so a scene with no save shows the DnD set.
        Spawner.PanelDnD = new GameObject("PanelDnD");
        Spawner.PanelDescent = Closed("PanelDescent");
        Spawner.Settings = Closed("Settings");
        Spawner.PanelAbout = Closed("PanelAbout");
    }

    // The engine's first calls to the spawner.
    public void Start()
    {
        // Awake comes before Start, as in the engine. Do's commands expect both to have run.
        Engine.Send(Spawner, "Awake");
        Engine.Send(Spawner, "Start");
    }

    /// <summary>
    /// The lookup ignores case, which turns Dropd4 into the field DropD4. If no field matches,
    /// GetField returns null and SetValue throws, so the constructor fails.
    /// </summary>
    void Wire(string field, object value) =>
        typeof(SpawnDices).GetField(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).SetValue(Spawner, value);

    static GameObject Closed(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Taps the control that a command stands for, then runs one fixed frame (wait: that many
    /// seconds of them). Returns what is wrong with the command, or null.
    /// </summary>
    public string Do(string line)
    {
        // Repeated spaces are dropped and words past the second are ignored. A blank line leaves
        // the command empty, which reaches the switch and comes back as unknown.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var command = words.Length > 0 ? words[0] : "";
        var argument = words.Length > 1 ? words[1] : "";
        var frames = 1;
        if (command is "plus" or "minus")
        {
            // plus and minus take a numeric index into Names, from 0 to 13; toggle takes the die's
            // name instead.
            if (!int.TryParse(argument, out var index) || index < 0 || index >= Names.Length)
                return $"{command} needs a die index from 0 to {Names.Length - 1}";
            if (command == "plus") Spawner.Plus(index); else Spawner.Minus(index);
        }
        else if (command == "toggle")
        {
            var index = Array.IndexOf(Names, argument);
            if (index < 0) return "toggle needs a die: " + string.Join(" ", Names);
            Toggles[index].isOn = !Toggles[index].isOn;
        }
        else if (command == "tilt")
        {
            if (!Tilts.TryGetValue(argument, out var reading)) return "tilt needs left, right, portrait or flat";
            // The command only sets the reading. Anything that follows from it happens in the
            // fixed frame run below.
            Input.deviceOrientation = reading;
        }
        else if (command == "wait")
        {
            if (!double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                return "wait needs a number of seconds";
            // Each frame lasts 0.02 s, so wait 0.3 gives 15 frames and wait 0 gives none. Each
            // frame advances Time.time by 0.02 times timeScale, so while timeScale is 0 a wait
            // moves no time.
            frames = (int)Math.Round(seconds / Engine.FixedDeltaTime);
        }
        else
        {
            Action tap = command switch
            {
                "dnd" => Spawner.EnableDnD,
                "descent" => Spawner.EnableDescent,
                "roll" => Spawner.Spawn,
                "kick" => Spawner.KickDices,
                "about" => Spawner.AboutPanel,
                "settings" => Spawner.ShowSettings,
                _ => null,
            };
            if (tap == null) return "unknown command: " + line.Trim();
            tap();
        }
        // Each accepted command except wait runs exactly one frame after its tap. FixedUpdate runs
        // in that frame, and routines whose time has come resume.
        for (var i = 0; i < frames; i++)
            Engine.FixedFrame(Spawner);
        return null;
    }

    // What a person sees and hears; the sounds are those played since the last report.
    public string Report()
    {
        // Lists the active panels in a fixed order, whatever order they were opened in.
        var panels = new[] { Spawner.PanelDnD, Spawner.PanelDescent, Spawner.Settings, Spawner.PanelAbout }.Where(p => p.activeSelf).Select(p => p.name);
        var dice = Names.Select((name, i) => name + " " + Labels[i].text + (Toggles[i].isOn ? "" : " off"));
        var table = GameObject.FindGameObjectsWithTag("Dice");
        // Adds up the force of every die on the table; an empty table gives (0.0, 0.0, 0.0).
        var force = table.Aggregate(new Vector3(), (sum, die) => sum + die.GetComponent<Rigidbody>().force);
        var sounds = Sounds.SelectMany((sound, i) => sound.plays.Select(delay =>
            delay > 0 ? SoundNames[i] + " after " + delay.ToString(CultureInfo.InvariantCulture) + " s" : SoundNames[i])).ToList();
        // Clearing makes the next report show only new sounds. The tests never call Report, so
        // their play counts build up.
        foreach (var sound in Sounds)
            sound.plays.Clear();
        return "panels: " + string.Join(", ", panels) + "\ndice: " + string.Join(", ", dice)
            + "\ntable: " + string.Join(", ", table.GroupBy(die => die.name).Select(g => g.Count() + " " + g.Key)) + "; force " + force
            + "\nsounds: " + string.Join(", ", sounds)
            + "\ntime scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture) + ", screen " + Screen.orientation;
    }
}
