// Stand-in game server: the asset-bundle files (/assets/). Each bundle is the prefab text the engine stand-in's
// AssetBundle reads, built from src/Resources: for AssetBundlePrefab/NAME_AssetBundlePrefab.prefab (the client's own
// fallback list) a root NAME whose children are the listed prefabs. The hash list, the resource path list and the
// version are computed from those bundles.
using System.IO.Hashing;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

public static class AssetApi
{
    record Bundle(byte[] Bytes, Dictionary<string, string> Paths);

    public static void Map(WebApplication app, State s)
    {
        var bundles = Load(Resources());
        // With wrong=1 the hash list names a CRC that does not match the bundle's data (wrong=0 undoes it).
        app.MapPost("/_control/bundle_crc", async (HttpRequest req) =>
        {
            var f = await Program.Form(req);
            lock (s.Lock)
                s.WrongCrc = f.GetValueOrDefault("wrong") == "1";
            return "ok";
        });
        // With name=FILE the hash list starts with a package FILE that is not a bundle (an empty name removes it).
        app.MapPost("/_control/bundle_extra", async (HttpRequest req) =>
        {
            var f = await Program.Form(req);
            lock (s.Lock)
                s.ExtraPackage = f.GetValueOrDefault("name");
            return "ok";
        });
        app.MapGet("/assets/{file}", (string file) =>
        {
            string list;
            lock (s.Lock)
                list = (string.IsNullOrEmpty(s.ExtraPackage) ? "" : s.ExtraPackage + ",0,1,0\n") + string.Concat(bundles.Select(b => HashLine(b.Key, b.Value.Bytes, s.WrongCrc)));
            return file switch
            {
                "version.txt" => Results.Text(Crc32.HashToUInt32(Encoding.UTF8.GetBytes(list)).ToString()),
                "asset_bundle_hash_list.txt" => Results.Text(list),
                "resource_path_list.txt" => Results.Text(JsonSerializer.Serialize(bundles.ToDictionary(b => b.Key, b => b.Value.Paths))),
                _ => file.EndsWith(".unity3d") && bundles.TryGetValue(file[..^8], out var b) ? Results.Bytes(b.Bytes) : Results.NotFound(),
            };
        });
    }

    /// <summary>name,crc,version,size; the version follows the data, so a changed bundle is fetched again.</summary>
    static string HashLine(string name, byte[] bytes, bool wrongCrc)
    {
        uint crc = Crc32.HashToUInt32(bytes);
        return $"{name}.unity3d,{(wrongCrc ? crc ^ 1 : crc)},{crc >> 1},{bytes.Length}\n";
    }

    static Dictionary<string, Bundle> Load(string resources)
    {
        var bundles = new Dictionary<string, Bundle>();
        foreach (var list in Directory.GetFiles(Path.Combine(resources, "AssetBundlePrefab"), "*_AssetBundlePrefab.prefab").Order())
        {
            var name = Path.GetFileName(list)[..^"_AssetBundlePrefab.prefab".Length];
            var text = new StringBuilder(name + "\n");
            var paths = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(File.ReadAllText(list), @"@([^,\]\s]+)"))
            {
                var file = Path.Combine(resources, m.Groups[1].Value + ".prefab");
                if (!File.Exists(file))
                    continue;
                foreach (var line in File.ReadAllLines(file))
                    text.Append("  ").Append(line).Append('\n');
                paths[Path.GetFileName(m.Groups[1].Value)] = m.Groups[1].Value + ".prefab";
            }
            bundles[name] = new Bundle(Encoding.UTF8.GetBytes(text.ToString()), paths);
        }
        return bundles;
    }

    /// <summary>src/Resources of the repository the server was built in.</summary>
    static string Resources()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "CraneGame.sln")))
                return Path.Combine(dir.FullName, "src", "Resources");
        throw new DirectoryNotFoundException("no src/Resources above " + AppContext.BaseDirectory);
    }
}
