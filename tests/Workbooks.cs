using System;
using System.IO;
using Engine;

// GameConfig is one shared instance, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the shipped workbooks (002_Engine/Resources) and the tests' own (tests/Data).
/// </summary>
static class Workbooks
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    static string FindRoot(string dir)
    {
        return File.Exists(Path.Combine(dir, "Game.csproj")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/', '\\')));
    }

    public static Stream Open(string path)
    {
        return new MemoryStream(File.ReadAllBytes(Path.Combine(Root, path)));
    }

    public static Stream Res(string name)
    {
        return Open("002_Engine/Resources/" + name + ".bytes");
    }

    public static Stream Test(string name)
    {
        return Open("tests/Data/" + name + ".bytes");
    }

    /// <summary>
    /// A new player with 1000 credits, after loading the shipped Game workbook.
    /// </summary>
    public static User NewUser()
    {
        GameConfig.Instance.LoadConfig(Res("Game"));
        var user = new User();
        user.EnsureSetup();
        user.Credits = 1000;
        return user;
    }
}
