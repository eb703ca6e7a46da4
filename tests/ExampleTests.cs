/*
 * Runs the built example as its own dotnet process in a new temporary folder that holds only a
 * settings file, then checks the printed lines. With a 100 percent dodge chance, a stamina-buffed
 * player takes 0. With the plug-in off, no HUD line appears, the soup keeps 15/15 and the hit
 * takes the full 50.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Settings are read once a process: each case runs the example in a fresh folder with its own settings file.
public class ExampleTests
{
    static string Run(string settings, params string[] foods)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        // The stub BaseUnityPlugin reads the GUID plus .cfg under BepInEx/config, relative to the
        // working directory, so the file goes there under the plug-in's id.
        File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "Telvitia.FoodBalancing.cfg"), settings);
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        foreach (string food in foods)
        {
            start.ArgumentList.Add(food);
        }
        using Process process = Process.Start(start);
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void StaminaBuffDodgesWithTheSetChance()
    {
        string output = Run("[Stamina Buffs]\nDodgeChance = 100\n", "Honey:8:35", "Berries:5:20");
        Assert.Contains("HUD: Stamina Buff (Yellow Fork)", output);
        Assert.Contains("took 0,", output);
    }

    [Fact]
    public void SwitchedOffAppliesNoPatch()
    {
        string output = Run("[Activation]\nenabled = false\n", "Cooked meat:30:10", "Neck tail:25:8", "Soup:15:15");
        Assert.DoesNotContain("HUD:", output);
        Assert.Contains("Soup: health 15, stamina 15, burn time 0", output);
        Assert.Contains("took 50,", output);
    }
}
