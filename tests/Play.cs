/*
 * Base for every test class. Each instance gets its own temporary data folder through
 * ARCHER_DATA_DIR, resets the static host, store and ad flags, and seeds Random with 7. Dispose
 * fails the test if the host logged any error, then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a scene as the player does, with its own saved prefs and seeded random draws.
public abstract class Play : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "archer-test-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("ARCHER_DATA_DIR", dir);
        Host.Echo = false;
        Store.paid = false;
        Advertisement.nextResult = ShowResult.Failed;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Assert.Empty(Host.Errors);
        Directory.Delete(dir, true);
    }

    protected static void Load(string scene) { Host.LoadScene(scene); Host.Frame(); }
    /// <summary>
    /// Returns null for a missing or inactive object; Get does not check whether the object is
    /// active.
    /// </summary>
    protected static GameObject Obj(string path) { var g = GameObject.Find(path); return g != null && g.activeInHierarchy ? g : null; }
    protected static T Get<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }
    protected static string Text(string path) { return Get<Text>(path).text; }
    protected static bool Printed(string part) { return Host.Output.Any(l => l.Contains(part)); }
}
