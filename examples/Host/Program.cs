// The start: it does Unity's part. It sets up the scenes, loads MainMenu and runs frames. Each line on standard input is
// the player's input: a button name (such as Cancel) is pressed for one frame; "Type.Method [argument]" is a click on a
// menu button, calling that public method on the scene's object of that type. After each line a second of frames runs.
// At the end of input the application quits, and so the settings are saved.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Engine.Run(1);
        string line;
        while (Engine.running && (line = System.Console.ReadLine()) != null)
        {
            Input(line.Trim());
            Engine.Run(1);
        }
        if (Engine.running) Application.Quit();
    }

    public static void Input(string line)
    {
        int dot = line.IndexOf('.');
        if (dot < 0)
        {
            Engine.Press(line);
            return;
        }

        // --- a click: the type, the method and its one argument, if any ---
        string[] call = line.Substring(dot + 1).Split(' ', 2);
        System.Type type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == line.Substring(0, dot));
        Object target = type == null ? null : Object.FindObjectOfType(type);
        MethodInfo method = type?.GetMethod(call[0]);
        if (target == null || method == null)
        {
            System.Console.Error.WriteLine("Nothing to click: " + line);
            return;
        }
        method.Invoke(target, method.GetParameters().Select(p => call.Length < 2 ? p.DefaultValue : System.Convert.ChangeType(call[1], p.ParameterType)).ToArray());
    }
}
