// The start: does the host's part of the Unity player headless, showing the UI as text and taking touches as typed commands.
using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static Process server;
    static PosixSignalRegistration[] signals;

    static int Main(string[] args)
    {
        string scene = "InitScene", serverUrl = null, data = null, device = null, scenes = null, resources = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            if (i + 1 == args.Length)
            {
                Console.WriteLine("error: option " + args[i] + " needs a value");
                return 2;
            }
            switch (args[i])
            {
                case "--scene": scene = args[i + 1]; break;
                case "--server": serverUrl = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--device": device = args[i + 1]; break;
                case "--scenes": scenes = args[i + 1]; break;
                case "--resources": resources = args[i + 1]; break;
                default: Console.WriteLine("error: unknown option " + args[i]); return 2;
            }
        }

        string repo = FindRepo();
        EngineHost.ResourcesRoot = Path.GetFullPath(resources ?? Path.Combine(repo, "src", "Resources"));
        EngineHost.ScenesRoot = Path.GetFullPath(scenes ?? Path.Combine(repo, "src", "Scenes"));
        EngineHost.DataPath = Path.GetFullPath(data ?? Path.Combine(repo, ".playerdata"));
        Directory.CreateDirectory(EngineHost.DataPath);
        EngineHost.DeviceId = device ?? DeviceId(EngineHost.DataPath);

        AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
        Console.CancelKeyPress += (s, e) => StopServer();
        signals = new[] { PosixSignal.SIGTERM, PosixSignal.SIGHUP }.Select(sig => PosixSignalRegistration.Create(sig, c => StopServer())).ToArray();
        if (serverUrl == null)
            serverUrl = StartServer(repo);
        if (!serverUrl.EndsWith("/"))
            serverUrl += "/";
        Environment.SetEnvironmentVariable("CRANE_SERVER_URL", serverUrl);

        try
        {
            EngineHost.LoadFirstScene(scene);
            EngineHost.RunFor(1f);
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            if (line == "quit")
                break;
            try
            {
                float seconds = Run(line);
                EngineHost.RunFor(seconds);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        StopServer();
        Environment.Exit(0);
        return 0;
    }

    // ---- start-up ----

    static string FindRepo()
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "CraneGame.sln")))
                    return dir.FullName;
            }
        }
        return Directory.GetCurrentDirectory();
    }

    static string DeviceId(string dataPath)
    {
        string file = Path.Combine(dataPath, "device_id");
        if (File.Exists(file))
        {
            string id = File.ReadAllText(file).Trim();
            if (id.Length > 0)
                return id;
        }
        string made = Guid.NewGuid().ToString("N");
        File.WriteAllText(file, made);
        return made;
    }

    static string StartServer(string repo)
    {
#if DEBUG
        const string configuration = "Debug";
#else
        const string configuration = "Release";
#endif
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string url = "http://127.0.0.1:" + port;

        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false, WorkingDirectory = repo };
        string dll = Path.Combine(repo, "stubs", "GameServer", "bin", configuration, "net10.0", "GameServer.dll");
        if (File.Exists(dll))
            info.ArgumentList.Add(dll);
        else
        {
            foreach (var a in new[] { "run", "--project", Path.Combine(repo, "stubs", "GameServer"), "--no-build", "-c", configuration, "--" })
                info.ArgumentList.Add(a);
        }
        info.ArgumentList.Add("--urls");
        info.ArgumentList.Add(url);
        server = Process.Start(info);
        server.OutputDataReceived += (s, e) => { };
        server.ErrorDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();

        using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until && !server.HasExited)
            {
                try
                {
                    if (http.GetAsync(url + "/").Result.IsSuccessStatusCode)
                        return url + "/";
                }
                catch (Exception)
                {
                }
                Thread.Sleep(200);
            }
        }
        Console.WriteLine("error: the game server did not start");
        return url + "/";
    }

    static void StopServer()
    {
        var p = Interlocked.Exchange(ref server, null);
        if (p == null)
            return;
        try
        {
            if (!p.HasExited)
                p.Kill(true);
        }
        catch (Exception)
        {
        }
    }

    // ---- commands; each returns how long to run frames afterwards ----

    static float Run(string line)
    {
        string rest = line;
        string cmd = Next(ref rest);
        switch (cmd)
        {
            case "show":
                foreach (var root in EngineHost.RootObjects.ToList())
                {
                    if (root != null && root.activeInHierarchy)
                        Show(root, 0).ForEach(Console.WriteLine);
                }
                break;
            case "tap":
                Pointer(Find(Next(ref rest)), true, true, true);
                break;
            case "press":
                Pointer(Find(Next(ref rest)), true, false, false);
                break;
            case "release":
                Pointer(Find(Next(ref rest)), false, true, false);
                break;
            case "type":
                {
                    var go = Find(Next(ref rest));
                    var field = Usable<InputField>(go);
                    if (field == null)
                        break;
                    string text = rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest;
                    field.text = text;
                    field.onEndEdit.Invoke(field.text);
                    break;
                }
            case "select":
                {
                    var go = Find(Next(ref rest));
                    var dropdown = Usable<Dropdown>(go);
                    if (dropdown == null)
                        break;
                    int index = int.Parse(Next(ref rest), CultureInfo.InvariantCulture);
                    if (index < 0 || index >= dropdown.options.Count)
                        Console.WriteLine("error: " + go.name + " has no option " + index + " (" + dropdown.options.Count + " options)");
                    else
                        dropdown.value = index;
                    break;
                }
            case "toggle":
                {
                    var go = Find(Next(ref rest));
                    if (go == null)
                        break;
                    var toggle = go.GetComponent<Toggle>();
                    if (Handlers<IPointerClickHandler>(go).Any(h => h != (object)toggle))
                        Pointer(go, true, true, true);
                    else if (Usable<Toggle>(go) != null)
                        toggle.isOn = !toggle.isOn;
                    break;
                }
            case "drag":
                {
                    var go = Find(Next(ref rest));
                    float dx = float.Parse(Next(ref rest), CultureInfo.InvariantCulture);
                    float dy = float.Parse(Next(ref rest), CultureInfo.InvariantCulture);
                    if (Touchable(go))
                        Drag(go, dx, dy);
                    break;
                }
            case "collide":
                {
                    var first = Find(Next(ref rest));
                    var second = first != null ? Find(Next(ref rest)) : null;
                    if (second == null)
                        break;
                    // As the physics engine: no contact without an enabled collider on each side.
                    var still = new[] { first, second }.FirstOrDefault(g => !g.GetComponentsInChildren<Collider>(true).Any(c => c.enabled));
                    if (still != null)
                    {
                        Console.WriteLine("error: " + still.name + " has no enabled collider");
                        break;
                    }
                    second.SendMessage("OnCollisionEnter", new Collision(first), SendMessageOptions.DontRequireReceiver);
                    first.SendMessage("OnCollisionEnter", new Collision(second), SendMessageOptions.DontRequireReceiver);
                    break;
                }
            case "wait":
                return float.Parse(Next(ref rest), CultureInfo.InvariantCulture);
            default:
                Console.WriteLine("error: unknown command " + cmd);
                break;
        }
        return 1f;
    }

    // Pops the next word (or "quoted words") off the front of `rest`.
    static string Next(ref string rest)
    {
        rest = rest.TrimStart();
        if (rest.Length == 0)
            throw new ArgumentException("missing argument");
        int end;
        string word;
        if (rest[0] == '"' && (end = rest.IndexOf('"', 1)) > 0)
        {
            word = rest.Substring(1, end - 1);
            end++;
        }
        else
        {
            end = rest.IndexOfAny(new[] { ' ', '\t' });
            if (end < 0)
                end = rest.Length;
            word = rest.Substring(0, end);
        }
        rest = rest.Substring(end).Trim();
        return word;
    }

    // ---- finding objects ----

    static IEnumerable<GameObject> Active(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
            yield break;
        yield return go;
        foreach (var child in Children(go))
            foreach (var d in Active(child))
                yield return d;
    }

    static IEnumerable<GameObject> Children(GameObject go)
    {
        var t = go.transform;
        var list = new List<GameObject>();
        for (int i = 0; i < t.childCount; i++)
            list.Add(t.GetChild(i).gameObject);
        return list;
    }

    static string PathOf(GameObject go)
    {
        var t = go.transform;
        string path = go.name;
        for (var p = t.parent; p != null; p = p.parent)
            path = p.gameObject.name + "/" + path;
        return path;
    }

    static GameObject Find(string name)
    {
        // "NAME#N" picks the N-th (from 1, in tree order) of several objects of that name or path.
        int hash = name.LastIndexOf('#'), nth;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) && nth > 0)
            name = name.Substring(0, hash);
        else
            nth = 0;
        var all = EngineHost.RootObjects.ToList().SelectMany(Active);
        List<GameObject> found;
        if (name.Contains("/"))
        {
            string full = name.TrimStart('/');
            found = all.Where(go => { var p = PathOf(go); return p == full || (!name.StartsWith("/") && p.EndsWith("/" + full)); }).ToList();
        }
        else
            found = all.Where(go => go.name == name).ToList();
        if (found.Count == 1 && nth <= 1 || nth > 0 && nth <= found.Count)
            return found[Math.Max(nth, 1) - 1];
        if (found.Count == 0)
            Console.WriteLine("error: no object named " + name);
        else
            Console.WriteLine("error: " + found.Count + " objects named " + name + ": " + string.Join(", ", found.Select(PathOf)));
        return null;
    }

    static List<T> Handlers<T>(GameObject go)
    {
        return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.enabled)).Cast<T>().ToList();
    }

    // The object's T when it is there and takes input; otherwise an error line and null.
    static T Usable<T>(GameObject go) where T : Selectable
    {
        if (go == null)
            return null;
        var c = go.GetComponent<T>();
        if (c == null)
            Console.WriteLine("error: " + go.name + " has no " + typeof(T).Name);
        else if (!c.IsActive() || !c.IsInteractable())
            Console.WriteLine("error: " + go.name + " is not interactable");
        else
            return c;
        return null;
    }

    // ---- touches: what the EventSystem sends for a touch on exactly this object ----

    static PointerEventData Touch(GameObject go)
    {
        Vector2 at = go.transform.position;
        var hit = new RaycastResult { gameObject = go, worldPosition = go.transform.position, screenPosition = at };
        return new PointerEventData(EventSystem.current)
        {
            pointerId = -1, button = PointerEventData.InputButton.Left, position = at, pressPosition = at,
            pointerPress = go, rawPointerPress = go, pointerEnter = go, eligibleForClick = true, clickCount = 1,
            clickTime = Time.unscaledTime, pointerCurrentRaycast = hit, pointerPressRaycast = hit,
        };
    }

    static void Send<T>(GameObject go, Action<T> call)
    {
        foreach (var h in Handlers<T>(go))
        {
            try
            {
                call(h);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    static bool Touchable(GameObject go)
    {
        if (go != null && !Handlers<IEventSystemHandler>(go).Any())
            Console.WriteLine("error: " + go.name + " takes no touches");
        return go != null && Handlers<IEventSystemHandler>(go).Any();
    }

    static void Pointer(GameObject go, bool down, bool up, bool click)
    {
        if (!Touchable(go))
            return;
        var e = Touch(go);
        if (down)
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        if (up)
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
        if (click)
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
    }

    static void Drag(GameObject go, float dx, float dy)
    {
        const int steps = 5;
        var e = Touch(go);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        e.eligibleForClick = false;
        e.dragging = true;
        e.pointerDrag = go;
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
        for (int i = 0; i < steps; i++)
        {
            e.delta = new Vector2(dx / steps, dy / steps);
            e.position = new Vector2(e.position.x + dx / steps, e.position.y + dy / steps);
            Send<IDragHandler>(go, h => h.OnDrag(e));
            EngineHost.RunFrame();
        }
        Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
        e.dragging = false;
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
    }

    // ---- show ----

    // The lines for this object and those below it; an object with nothing to show keeps a bare name line only when something below it is shown.
    static List<string> Show(GameObject go, int depth)
    {
        var lines = new List<string>();
        foreach (var child in Children(go))
        {
            if (child.activeInHierarchy)
                lines.AddRange(Show(child, depth + 1));
        }
        string line = Describe(go);
        if (line != null || lines.Count > 0)
            lines.Insert(0, new string(' ', depth * 2) + (line ?? go.name));
        return lines;
    }

    static string Quote(string s)
    {
        return "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
    }

    static string Describe(GameObject go)
    {
        var comps = go.GetComponents<Component>().Where(c => c != null).ToList();
        Component uiBtn = comps.FirstOrDefault(c => IsNamed(c.GetType(), "UIBtn"));
        Component webView = comps.FirstOrDefault(c => IsNamed(c.GetType(), "UniWebView"));
        var text = go.GetComponent<Text>();
        string label = null;
        string kind;
        if (go.GetComponent<InputField>() is InputField input)
        {
            kind = "InputField";
            var placeholder = input.placeholder as Text;
            label = input.text.Length > 0 || placeholder == null ? Quote(input.text) : "(" + Quote(placeholder.text) + ")";
        }
        else if (go.GetComponent<Dropdown>() is Dropdown dropdown)
        {
            kind = "Dropdown";
            int i = dropdown.value;
            label = i >= 0 && i < dropdown.options.Count ? Quote(dropdown.options[i].text) + " (" + i + ")" : "(none)";
        }
        else if (go.GetComponent<Slider>() is Slider slider)
        {
            kind = "Slider";
            label = slider.value.ToString("0.###", CultureInfo.InvariantCulture);
        }
        else if (go.GetComponent<Toggle>() is Toggle toggle)
        {
            kind = "Toggle";
            label = toggle.isOn ? "on" : "off";
        }
        else if (go.GetComponent<Button>() != null || uiBtn != null)
        {
            kind = go.GetComponent<Button>() != null ? "Button" : "UIBtn";
            var first = go.GetComponentsInChildren<Text>().FirstOrDefault(t => t.enabled);
            if (first != null)
                label = Quote(first.text);
        }
        else if (text != null && text.enabled)
        {
            kind = "Text";
            label = Quote(text.text);
        }
        else if (webView != null)
        {
            kind = "UniWebView";
            label = Quote(Member(webView, "url") as string ?? "");
        }
        else
            return null;

        bool disabled = comps.OfType<Selectable>().Any(s => !s.IsInteractable()) || (uiBtn != null && (!((Behaviour)uiBtn).enabled || Member(uiBtn, "interactable") is false));
        return go.name + " [" + kind + "]" + (label != null ? " " + label : "") + (disabled ? " [disabled]" : "");
    }

    static bool IsNamed(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            if (type.Name == name)
                return true;
        }
        return false;
    }

    static object Member(object target, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
        var type = target.GetType();
        try
        {
            var p = type.GetProperty(name, flags);
            if (p != null && p.GetIndexParameters().Length == 0)
                return p.GetValue(target);
            return type.GetField(name, flags)?.GetValue(target);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
