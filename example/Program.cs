// The start: builds the scene, then reads one command a line and prints the screen after each.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument the save folder is "save" under the working directory, made absolute;
        // CreateDirectory leaves an existing folder as it is, so a rerun keeps its saves.
        string save = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(save);
        GameScene.Build(save);
        string line;
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting only at the first space keeps the rest whole, so "click New Game" gives
            // the command "click" and the rest "New Game".
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            if (words[0] == "") continue;
            if (words[0] == "quit") break;
            string said = Run(words[0], rest);
            // Run gives null when the command was done, and only then is the screen printed.
            // Otherwise its message is printed instead, and the recorded sounds wait for the next
            // screen.
            Console.WriteLine(said ?? Commands.Screen());
        }
    }

    /// <summary>Runs one command; returns a line where it could not be done.</summary>
    static string Run(string command, string rest)
    {
        string[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] values = new float[numbers.Length];
        bool numeric = true;
        // With no words after the command, the loop never runs and numeric stays true. The count
        // checks below are therefore what turn away a bare "wait" or "drag".
        for (int i = 0; i < numbers.Length; i++) numeric &= float.TryParse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
        switch (command)
        {
            case "click":
                return Commands.Click(rest) ? null : "no button: " + rest;
            case "key":
                if (!Enum.TryParse(rest, out KeyCode key)) return "no key: " + rest;
                Commands.Key(key);
                return null;
            case "drag":
                if (!numeric || values.Length != 4) return "drag takes X1 Z1 X2 Z2";
                Commands.Drag(values[0], values[1], values[2], values[3]);
                return null;
            case "wait":
                if (!numeric || values.Length != 1) return "wait takes SECONDS";
                Commands.Wait(values[0]);
                return null;
            case "show":
                Console.WriteLine(Commands.Show());
                return null;
            default:
                return "unknown command: " + command;
        }
    }
}
