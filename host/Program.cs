using System;
using UnityEngine.SceneManagement;

// The start: does Unity's part. Loads the main menu, then runs one typed command a line.
internal static class Program
{
    private static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        UnityEngine.Engine.RunFrame(1f / 60f);
        Console.WriteLine("Main menu loaded; commands as in README.md.");
        string line;
        while ((line = Console.ReadLine()) != null)
            Commands.Run(line);
    }
}
