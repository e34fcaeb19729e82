// The host's part on the engine stand-in: creates the game object, as a scene would, then reads one
// command a line from standard input, feeds the keyboard and mouse, runs the frames at 60 per second of
// game time and prints the texts on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Picks a game class from the single argument and puts it on a root object. Each input line then
// goes to Run, which sets control states on the stub keyboard and mouse and steps whole frames.
// Run and Show are local functions, so they share root, keys and mouse with the top-level code.
Type game = args.Length == 1 && args[0] == "NightCamp" ? typeof(QuaneVel.NightCamp)
    : args.Length == 1 && args[0] == "CampPrototype" ? typeof(FireEatsWords.CampPrototype) : null;
// Exit code 2 means a bad argument; reaching the end of input returns 0.
if (game == null) { Console.Error.WriteLine("usage: dotnet run --project example -- NightCamp|CampPrototype"); return 2; }
var keyboard = Keyboard.current = new Keyboard();
var mouse = Mouse.current = new Mouse();
mouse.position.Set(new Vector2(640, 360));
var keys = new Dictionary<string, ButtonControl>
{
    ["w"] = keyboard.wKey, ["a"] = keyboard.aKey, ["s"] = keyboard.sKey, ["d"] = keyboard.dKey,
    ["up"] = keyboard.upArrowKey, ["down"] = keyboard.downArrowKey, ["left"] = keyboard.leftArrowKey, ["right"] = keyboard.rightArrowKey,
    ["shift"] = keyboard.leftShiftKey, ["e"] = keyboard.eKey, ["f"] = keyboard.fKey, ["r"] = keyboard.rKey,
    ["space"] = keyboard.spaceKey, ["escape"] = keyboard.escapeKey
};
// Constructing the object adds the game component and runs its Awake at once, so the game is set
// up before any command is read.
var root = new GameObject(args[0], game);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] word = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (word.Length == 0 || word[0].StartsWith('#')) continue;
    if (!Run(word)) Console.WriteLine("cannot read: " + line);
}
return 0;

bool Run(string[] word)
{
    float Number(int i) => float.Parse(word[i], CultureInfo.InvariantCulture);
    void Frames(int count) { for (int i = 0; i < count; i++) EngineLoop.RunFrame(1f / 60); }
    // Game time is rounded to whole frames: 0.5 s gives 30 frames, while 0.005 s gives 0 and runs
    // nothing.
    void Seconds(float seconds) => Frames(Mathf.RoundToInt(seconds * 60));
    try
    {
        // Matching on the word count too means a command with extra or missing words falls to
        // default.
        switch (word[0], word.Length)
        {
            case ("wait", 2): Seconds(Number(1)); return true;
            case ("hold", 3):
                // For example, hold w+shift 1 holds both keys for 60 frames; an unknown name
                // throws during conversion, before any key is set, so no key stays down.
                var held = Array.ConvertAll(word[1].Split('+'), name => keys[name]);
                foreach (var key in held) key.Set(true);
                Seconds(Number(2));
                foreach (var key in held) key.Set(false);
                return true;
            case ("press", 2): keys[word[1]].Set(true); Frames(1); keys[word[1]].Set(false); return true;
            case ("click", 3):
                mouse.position.Set(new Vector2(Number(1), Number(2)));
                // The second frame lets the game see the release on a frame of its own.
                mouse.leftButton.Set(true); Frames(1); mouse.leftButton.Set(false); Frames(1);
                return true;
            case ("down", 3): mouse.position.Set(new Vector2(Number(1), Number(2))); mouse.leftButton.Set(true); Frames(1); return true;
            case ("move", 3): mouse.position.Set(new Vector2(Number(1), Number(2))); Frames(1); return true;
            case ("up", 1): mouse.leftButton.Set(false); Frames(1); return true;
            case ("show", 1): Show(root.transform); return true;
            default: return false;
        }
    }
    catch (Exception e) when (e is FormatException || e is KeyNotFoundException) { return false; }
}

void Show(Transform item)
{
    // Stopping here hides the whole subtree of an inactive object.
    if (!item.gameObject.activeSelf) return;
    if (item.GetComponent<Text>() is { enabled: true } text && !string.IsNullOrEmpty(text.text)) Console.WriteLine(text.text.Replace("\n", " / "));
    foreach (Transform child in item) Show(child);
}
