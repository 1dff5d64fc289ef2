/*
 * The engine's part of the game as a console program: sets the folders, registers the scenes,
 * prefabs and assets, loads the first scene (Logo, or the one named on the command line), then
 * reads one command a line from standard input until its end or Application.Quit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
    public static class Program {
        /// <summary>
        /// Main resolves the folders from the GAME_DATA and GAME_SAVE environment variables. It
        /// registers scenes and prefabs before the first LoadScene, so the name it loads is one
        /// Scenes.Register has already added. It then hands each input line to Run. Without a
        /// command-line argument the first scene is Logo.
        /// </summary>
        public static void Main(string[] args) {
            var data = Environment.GetEnvironmentVariable("GAME_DATA");
            // An unset or empty GAME_DATA falls back to the program's own folder, and Resources
            // and StreamingAssets are both taken under whichever folder wins.
            if(string.IsNullOrEmpty(data)) data = AppContext.BaseDirectory;
            var save = Environment.GetEnvironmentVariable("GAME_SAVE");
            // A relative "save" becomes a full path against the current working directory at the
            // PersistentDataPath line.
            if(string.IsNullOrEmpty(save)) save = "save";

            World.Output = Console.WriteLine;
            World.ResourcesPath = Path.Combine(Path.GetFullPath(data), "Resources");
            World.StreamingAssetsPath = Path.Combine(Path.GetFullPath(data), "StreamingAssets");
            World.PersistentDataPath = Path.GetFullPath(save);
            // DataPath is resolved against the working directory, not against the GAME_DATA
            // folder.
            World.DataPath = Path.GetFullPath("Data");

            Scenes.Register();
            Prefabs.Register();
            World.LoadScene(args.Length > 0 ? args[0] : "Logo");

            string line;
            // QuitRequested is checked before each read, so once a command causes a quit no
            // further line is consumed. Trim also drops a trailing carriage return from
            // Windows-style input.
            while(!World.QuitRequested && (line = Console.ReadLine()) != null) {
                Run(line.Trim());
            }
        }

        // One typed command.
        public static void Run(string line) {
            // Blank lines are ignored rather than reported as unknown commands.
            if(line.Length == 0) return;
            // The command is the text before the first space and the rest is everything after it,
            // trimmed. For example, "click Canvas/Buttons/Start" gives command "click" and rest
            // "Canvas/Buttons/Start".
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch(command) {
                case "wait":
                    float seconds;
                    // Invariant culture makes "0.5" parse the same whatever the system locale, and
                    // a value that fails to parse runs no time at all.
                    if(float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) World.Run(seconds);
                    else Say("wait needs seconds: " + line);
                    break;
                // click, enter and exit differ only in which World function queues the event.
                case "click": Pointer(rest, World.Click); break;
                case "enter": Pointer(rest, World.Enter); break;
                case "exit": Pointer(rest, World.Exit); break;
                case "scroll": {
                    // The step is taken after the last space, so the path before it may itself
                    // contain spaces. For example, "scroll Display -1.5" gives path "Display" and
                    // dy -1.5.
                    var last = rest.LastIndexOf(' ');
                    float dy;
                    if(last < 0 || !float.TryParse(rest.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out dy)) {
                        Say("scroll needs a path and a step: " + line);
                        break;
                    }
                    Pointer(rest.Substring(0, last).Trim(), go => World.Scroll(go, dy));
                    break;
                }
                // key presses and then runs one frame, while hold and release only change key
                // state and leave the next frame to a later command.
                case "key": Key(rest, k => { World.PressKey(k); World.Step(); }); break;
                case "hold": Key(rest, World.HoldKey); break;
                case "release": Key(rest, World.ReleaseKey); break;
                case "type": Type(rest); break;
                case "show": Show(rest); break;
                default: Say("unknown command: " + line); break;
            }
        }

        static void Say(string text) {
            World.Output("host: " + text);
        }

        static GameObject Find(string path) {
            // An empty path is never handed to GameObject.Find and is reported as "(no path)".
            var go = path.Length == 0 ? null : GameObject.Find(path);
            if(go == null) Say("nothing at " + (path.Length == 0 ? "(no path)" : path));
            return go;
        }

        // Queues a pointer event and runs the frame that delivers it.
        static void Pointer(string path, Func<GameObject, bool> send) {
            var go = Find(path);
            if(go == null) return;
            // When send reports that the event cannot reach the object, no frame is run.
            if(!send(go)) {
                Say("cannot reach " + path);
                return;
            }
            World.Step();
        }

        static void Key(string name, Action<KeyCode> action) {
            KeyCode key;
            // Enum.TryParse is case-sensitive here, so the name must match a KeyCode member
            // exactly, such as "Space" or "Return".
            if(!Enum.TryParse(name, out key)) {
                Say("no key " + name);
                return;
            }
            action(key);
        }

        // Sets an InputField's text and ends the edit, as a player typing into it would.
        static void Type(string rest) {
            // The path ends at the first space, so unlike scroll it cannot contain spaces. The
            // text after it keeps its inner spaces and may be empty.
            var space = rest.IndexOf(' ');
            var path = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? string.Empty : rest.Substring(space + 1);
            var go = Find(path);
            if(go == null) return;
            var field = go.GetComponent<InputField>();
            // Typing is refused when the object has no InputField, the field is not interactable,
            // or any CanvasGroup from the object up to its root blocks input.
            if(field == null || !field.interactable || !Reachable(go.transform)) {
                Say("cannot type into " + path);
                return;
            }
            field.text = text;
            // Setting text does not end the edit, so onEndEdit is raised by hand with the same
            // text, and a frame then runs so handlers' effects settle.
            field.onEndEdit.Invoke(text);
            World.Step();
        }

        // No CanvasGroup on it or above turns input off.
        static bool Reachable(Transform t) {
            // The walk starts at the object itself and returns false at the first group that is
            // either not interactable or not blocking raycasts.
            for(; t != null; t = t.parent) {
                var group = t.GetComponent<CanvasGroup>();
                if(group != null && (!group.interactable || !group.blocksRaycasts)) return false;
            }
            return true;
        }

        static void Show(string path) {
            GameObject top = null;
            // When a path is given but not found, Find has already reported it and nothing is
            // printed. An empty path prints every active root instead.
            if(path.Length > 0 && (top = Find(path)) == null) return;
            World.Output("scene " + Application.loadedLevelName);
            if(top != null) {
                Print(top.transform);
            } else {
                // A copy of Roots is iterated, and destroyed (null) or inactive roots are skipped.
                foreach(var root in World.Roots.ToArray()) {
                    if(root != null && root.activeSelf) Print(root.transform);
                }
            }
            // Audio is listed across all roots, including inactive ones and those outside the
            // printed path. GetComponentsInChildren(true) also reaches inactive children.
            foreach(var root in World.Roots.ToArray()) {
                if(root == null) continue;
                foreach(var source in root.GetComponentsInChildren<AudioSource>(true)) {
                    if(!source.isPlaying) continue;
                    // One-shot clips are listed by name. When there are none, the source's own
                    // clip is shown, or "-" when it has none.
                    var clips = source.oneShotClips.Select(c => c.name).ToList();
                    if(clips.Count == 0) clips.Add(source.clip != null ? source.clip.name : "-");
                    World.Output("audio " + PathOf(source.transform) + " clip=" + string.Join(",", clips) +
                        " volume=" + F(source.volume) + (source.panStereo != 0f ? " pan=" + F(source.panStereo) : string.Empty));
                }
            }
        }

        // One line for this object, then its active children depth-first.
        static void Print(Transform t) {
            // A line reads, for example, "Canvas/Buttons/Start Image=- a=1.00 Button i=True": the
            // path, then one part for each of these components present.
            var line = PathOf(t);
            var text = t.GetComponent<Text>();
            if(text != null) line += " Text=\"" + (text.text ?? string.Empty).Replace("\n", "\\n") + "\"";
            var image = t.GetComponent<Image>();
            if(image != null) line += " Image=" + Picture(image.sprite) + " a=" + F(image.color.a);
            var raw = t.GetComponent<RawImage>();
            if(raw != null) line += " RawImage=" + (raw.texture != null ? raw.texture.name : "-") + " a=" + F(raw.color.a);
            var group = t.GetComponent<CanvasGroup>();
            if(group != null) line += " CanvasGroup a=" + F(group.alpha) + " i=" + group.interactable + " b=" + group.blocksRaycasts;
            var button = t.GetComponent<Button>();
            if(button != null) line += " Button i=" + button.interactable;
            var field = t.GetComponent<InputField>();
            if(field != null) line += " InputField=\"" + (field.text ?? string.Empty).Replace("\n", "\\n") + "\" i=" + field.interactable;
            World.Output(line);

            // Only children with activeSelf set are visited, so an inactive object hides its whole
            // subtree.
            for(var i = 0; i < t.childCount; i++) {
                var child = t.GetChild(i);
                if(child.gameObject.activeSelf) Print(child);
            }
        }

        // A sprite made from bytes has no name: its size tells it apart.
        static string Picture(Sprite sprite) {
            if(sprite == null) return "-";
            // An unnamed 256×128 sprite prints as "(256x128)".
            return sprite.name != "" ? sprite.name : "(" + sprite.rect.width + "x" + sprite.rect.height + ")";
        }

        static string PathOf(Transform t) {
            var path = t.name;
            // Parent names are prepended up to the root, giving for example
            // "Canvas/Panel/Data2/Memo".
            for(var p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
            return path;
        }

        static string F(float value) {
            // Two decimals with invariant culture, so 0.5 prints as "0.50" and 1 as "1.00".
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
