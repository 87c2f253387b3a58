// Stand-in for the Unity player: starts the engine stand-in, loads scene 0, reads one command a line
// from standard input and prints the screen after each (see README.md for the commands).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

Console.OutputEncoding = System.Text.Encoding.UTF8;
Engine.Start(typeof(GameBootstrap).Assembly);
PrintScreen();
string line;
// Game time moves only while a command runs frames, and nothing happens between lines, unlike the
// Unity player, whose frames run on the real clock.
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "quit") break;
    if (Run(words)) PrintScreen();
}

static bool Run(string[] words)
{
    string arg(int i) => i < words.Length ? words[i] : "";
    switch (words[0])
    {
        case "press":
            if (!Keys(arg(1), out var pressed)) return false;
            Engine.Press(pressed);
            return true;
        case "hold":
            if (!Keys(arg(1), out var held)) return false;
            if (!Number(arg(2), out var seconds)) return false;
            Engine.Hold(seconds, held);
            return true;
        case "mouse":
            if (!Number(arg(1), out var dx) || !Number(arg(2), out var dy)) return false;
            Engine.Mouse(dx, dy);
            return true;
        case "wait":
            if (!Number(arg(1), out var wait)) return false;
            Engine.Run(wait);
            return true;
        case "click":
            if (Engine.Click(arg(1))) return true;
            Console.WriteLine($"no active, interactable button named '{arg(1)}'");
            return false;
        default:
            Console.WriteLine($"unknown command: {string.Join(' ', words)}");
            return false;
    }
}

static bool Keys(string text, out KeyCode[] keys)
{
    var names = text.Split('+');
    keys = new KeyCode[names.Length];
    for (int i = 0; i < names.Length; i++)
        if (!Enum.TryParse(names[i], out keys[i]) || keys[i] == KeyCode.None || !Enum.IsDefined(keys[i]))
        {
            Console.WriteLine($"unknown key: {names[i]}");
            return false;
        }
    return true;
}

static bool Number(string text, out float value)
{
    if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return true;
    Console.WriteLine($"not a number: '{text}'");
    return false;
}

static void PrintScreen()
{
    Console.WriteLine($"---- {Time.time:F2} s");
    foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        Console.WriteLine(text.text);
    var player = GameObject.FindGameObjectWithTag("Player");
    if (player) Console.WriteLine("Player at " + player.transform.position);
}
