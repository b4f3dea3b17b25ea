// The start: does the host's part. Builds the scene, then reads one command a line and prints
// the screen after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Outfit7.Sdk;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // Width over height, 9:16 unless --aspect says otherwise.
        float aspect = 9f / 16f;
        int at = Array.IndexOf(args, "--aspect");
        if (at >= 0 && at + 1 < args.Length)
            aspect = float.Parse(args[at + 1], CultureInfo.InvariantCulture);

        GameScene scene = new GameScene(aspect);
        scene.Wait(1f / 60f);
        Console.WriteLine(scene.Screen());

        string line;
        while (!UnityEngine.Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
                continue;
            if (line == "quit")
                break;
            Console.WriteLine("> " + line);
            string error = Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Console.WriteLine(error ?? scene.Screen());
        }
    }

    /// <summary>
    /// Runs one command; returns a line saying what was wrong with it, or null.
    /// </summary>
    public static string Run(GameScene scene, string[] words)
    {
        if (words.Length != 2)
            return "unknown command: " + string.Join(" ", words);
        switch (words[0])
        {
            case "wait":
                if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "wait takes seconds: " + words[1];
                scene.Wait(seconds);
                return null;
            case "focus":
            case "pause":
                if (!bool.TryParse(words[1], out bool value))
                    return words[0] + " takes true or false";
                Host.SendMessage(words[0] == "focus" ? "OnApplicationFocus" : "OnApplicationPause", value);
                return null;
            case "sfx":
                if (words[1] != "on" && words[1] != "off")
                    return "sfx takes on or off";
                NativeInterface.AppSettings.SetSfxEnabled(words[1] == "on");
                return null;
        }

        // OBJECT METHOD: what a UI button or an event trigger calls.
        GameObject target = scene.Find(words[0]);
        if (target == null)
            return "unknown object: " + words[0];
        MonoBehaviour script = target.GetComponent<MonoBehaviour>();
        MethodInfo method = script?.GetType().GetMethod(words[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        if (method == null)
            return "unknown method: " + words[0] + " " + words[1];
        try
        {
            // Event triggers hand in their event data; the scripts don't read it.
            method.Invoke(script, method.GetParameters().Select(p => (object)null).ToArray());
        }
        catch (TargetInvocationException e)
        {
            // As the engine does, the exception is reported and the game goes on.
            return "exception in " + words[0] + " " + words[1] + ": " + e.InnerException.Message;
        }
        return null;
    }
}
