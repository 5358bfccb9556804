/*
 * Runs the game headless from typed commands. Boot clears the statics of the assembly that defines
 * Game, points the engine at the asset tree and the save folder, copies each child of the launcher
 * scene into the scene and runs one frame. Run then turns each command into engine time, a button
 * click, a slider value, a joystick direction or a key press, most of them followed by one
 * Engine.Step so the game reacts before the next command. FindActive resolves the paths those
 * commands name, and Screen prints the active UI and a world summary using the same Name#N paths
 * that FindActive accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Loads the launcher scene, runs frames and carries out the typed commands a person gives.
    /// Tests start the game through this class too.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// Boot casts the loaded asset to a GameObject, and each of its direct children becomes a
        /// scene root.
        /// </summary>
        public const string LauncherAsset = "Assets/GameMain/Launcher.unity";
        /// <summary>
        /// Made absolute once, in the constructor, so a later change of working directory does not
        /// move the saves.
        /// </summary>
        private readonly string _saveFolder;

        public GameHost(string saveFolder)
        {
            _saveFolder = Path.GetFullPath(saveFolder);
        }

        public static string FindAssetRoot()
        {
            // Walks up from the working directory first and then from the application's base
            // directory, returning the first "src" folder that holds Assets/GameMain. For example,
            // started two folders below the repository root, it tests each ancestor's src folder
            // until it reaches the root's.
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var src = Path.Combine(dir.FullName, "src");
                    if (Directory.Exists(Path.Combine(src, "Assets", "GameMain")))
                    {
                        return src;
                    }
                }
            }
            // Reached only when no ancestor of either start has such a folder.
            throw new DirectoryNotFoundException("src/Assets/GameMain not found above " + Directory.GetCurrentDirectory());
        }

        public void Boot()
        {
            Directory.CreateDirectory(_saveFolder);
            // Statics are reset before the engine reset and before any launcher object is created,
            // so new components see the starting state and not what an earlier Boot in the same
            // process left behind.
            ResetGameStatics();
            Engine.Reset();
            Engine.AssetRoot = FindAssetRoot();
            Engine.SaveFolder = _saveFolder;
            var launcher = (GameObject)AssetStore.Load(LauncherAsset);
            for (int i = 0; i < launcher.transform.childCount; i++)
            {
                var root = launcher.transform.GetChild(i).gameObject;
                // Instantiate adds "(Clone)" to a copy's name, so the source name is restored;
                // FindActive and Screen match objects by name.
                UnityEngine.Object.Instantiate(root).name = root.name;
            }
            // One frame runs so the new objects start before the first command is read.
            Engine.Step();
        }

        /// <summary>
        /// Gives the game's statics the values a new process has, so a second start in the same
        /// process (the tests) begins as a real restart does.
        /// </summary>
        private static void ResetGameStatics()
        {
            foreach (var type in typeof(Game).Assembly.GetTypes())
            {
                // Open generic definitions are skipped because their static fields cannot be read
                // or set without type arguments.
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constants and readonly fields are left alone. Every other static field gets
                    // its type's default value: zero or false for value types, null for
                    // references.
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                if (type.TypeInitializer != null)
                {
                    // Running the type initializer again re-applies static field initialisers and
                    // static constructor bodies. Types without one keep the defaults just set.
                    type.TypeInitializer.Invoke(null, null);
                }
            }
        }

        /// <summary>Carries out one typed command and returns what it prints.</summary>
        public string Run(string line)
        {
            // Empty entries are dropped, so "tap  A" is the same as "tap A". The line must not be
            // blank, because parts[0] needs at least one word; Program skips blank lines before
            // calling.
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "wait":
                    Engine.RunFor(ParseFloat(parts[1]));
                    return "";
                case "tap":
                    return Tap(parts[1]);
                case "drag":
                    return Drag(parts[1], ParseFloat(parts[2]));
                case "stick":
                    // Sets the held direction without running a frame; the next wait or step sees
                    // it.
                    Stick(new Vector2(ParseFloat(parts[1]), ParseFloat(parts[2])));
                    return "";
                case "key":
                    // The argument must be a KeyCode member name, matched case-sensitively by
                    // Enum.Parse, for example "key Escape". One frame runs after the press.
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
                    Engine.Step();
                    return "";
                case "screen":
                    return Screen();
                default:
                    // Unrecognised commands are reported as text instead of throwing.
                    return "unknown command: " + parts[0];
            }
        }

        private static float ParseFloat(string s)
        {
            // Invariant culture makes "0.5" parse the same on every machine locale.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The active object at PATH: its first name may sit at any depth, the rest is a child path.
        /// A segment "Name#N" takes the Nth (from 0) active object of that name, for rows that share one.
        /// </summary>
        public static GameObject FindActive(string path)
        {
            var parts = path.Split('/');
            var first = parts[0];
            // skip is the N of a "Name#N" first segment, and 0 without one.
            var skip = TakeIndex(ref first);
            foreach (var go in Engine.SceneObjects)
            {
                // Because of short-circuiting, skip-- runs only for active objects with a matching
                // name. With "Row#1", the first active Row is passed over. If the chosen object's
                // child path fails, later matches are tried too, since skip is then below zero.
                if (go.name != first || !go.activeInHierarchy || skip-- > 0)
                {
                    continue;
                }
                var t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    // Any segment that finds nothing sets t to null and ends the walk.
                    t = FindChild(t, parts[i]);
                }
                // Transform.Find also returns inactive children, so the final object's own active
                // state is checked here.
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static int TakeIndex(ref string name)
        {
            var mark = name.LastIndexOf('#');
            int index;
            // NumberStyles.None accepts digits only. "Row#", "Row#-1" and "Row# 2" therefore keep
            // the whole name and give index 0.
            if (mark < 0 || !int.TryParse(name.Substring(mark + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
            {
                return 0;
            }
            // The suffix is cut only after a successful parse: "Row#2" becomes "Row" with index 2.
            name = name.Substring(0, mark);
            return index;
        }

        private static Transform FindChild(Transform t, string part)
        {
            var name = part;
            var index = TakeIndex(ref name);
            // An unchanged name means there was no usable index, so a plain child lookup is used.
            if (name == part)
            {
                return t.Find(part);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i);
                // index-- runs only for active children with the right name, so "Row#1" returns
                // the second active Row child.
                if (child.name == name && child.gameObject.activeInHierarchy && index-- == 0)
                {
                    return child;
                }
            }
            return null;
        }

        private string Tap(string path)
        {
            var go = FindActive(path);
            var button = go == null ? null : go.GetComponent<Button>();
            if (button == null)
            {
                return "no active button at " + path;
            }
            // Only the component's enabled flag is checked. A disabled button is not clicked, but
            // a frame still runs.
            if (!button.enabled)
            {
                Engine.Step();
                return "button disabled: " + path;
            }
            // Listeners are invoked directly, with no pointer events, and then one frame runs.
            button.onClick.Invoke();
            Engine.Step();
            return "";
        }

        private string Drag(string path, float value)
        {
            var go = FindActive(path);
            var slider = go == null ? null : go.GetComponent<Slider>();
            if (slider == null)
            {
                return "no active slider at " + path;
            }
            // Unity clamps the value to the slider's range and raises onValueChanged when the
            // value changes.
            slider.value = value;
            Engine.Step();
            return "";
        }

        private static void Stick(Vector2 direction)
        {
            // Every Joystick in the scene receives the same direction.
            foreach (var go in Engine.SceneObjects)
            {
                var joystick = go.GetComponent<Joystick>();
                if (joystick != null)
                {
                    joystick.Held = direction;
                }
            }
            // Any non-zero direction counts as a finger held down, so "stick 0 0" releases it.
            Input.FingerDown = direction != Vector2.zero;
        }

        /// <summary>What a person sees: the splash, every open form's active texts, buttons, sliders and sprites, then the world.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var go in Engine.SceneObjects)
            {
                // Active root-level objects with a UILoading component are printed first, with no
                // bracketed header.
                if (go.transform.parent == null && go.activeInHierarchy && go.GetComponent<UILoading>() != null)
                {
                    Describe(go.transform, go.name, sb);
                }
            }
            foreach (var form in UnityGameFramework.Runtime.GameEntry.GetComponent<UnityGameFramework.Runtime.UIComponent>().OpenForms)
            {
                // The header is printed even when the form is inactive; Describe then adds nothing
                // beneath it.
                sb.AppendLine("[" + form.Instance.name + "]");
                Describe(form.Instance.transform, form.Instance.name, sb);
            }
            sb.Append(World());
            // Removes the trailing newline.
            return sb.ToString().TrimEnd();
        }

        private static void Describe(Transform t, string path, StringBuilder sb)
        {
            // An inactive object hides its whole subtree.
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            var shown = new List<string>();
            var text = t.GetComponent<Text>();
            var tmpText = t.GetComponent<TMPro.TMP_Text>();
            if (text != null || tmpText != null)
            {
                // Text and TMP_Text are both Graphics, so one variable reads the colour; Text wins
                // when an object has both.
                Graphic graphic = text != null ? text : tmpText;
                // Only an exact Color.red match is marked " (red)".
                shown.Add("\"" + (text != null ? text.text : tmpText.text) + "\"" + (graphic.color.Equals(Color.red) ? " (red)" : ""));
            }
            var button = t.GetComponent<Button>();
            if (button != null)
            {
                shown.Add(button.enabled ? "button" : "button(disabled)");
            }
            var slider = t.GetComponent<Slider>();
            if (slider != null)
            {
                // Two decimals in invariant culture: a value of 0.5 prints "slider 0.50".
                shown.Add("slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            var image = t.GetComponent<Image>();
            if (image != null)
            {
                shown.Add(image.sprite != null ? "sprite " + image.sprite.name : "image");
            }
            // An object with none of these components prints no line, but its children are still
            // walked.
            if (shown.Count > 0)
            {
                sb.AppendLine("  " + path + ": " + string.Join(", ", shown));
            }
            var active = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeInHierarchy).ToList();
            var seen = new Dictionary<string, int>();
            foreach (var child in active)
            {
                // Rows that share a name are printed as the "Name#N" a tap takes.
                int n;
                // n counts earlier active siblings with the same name: the first Row gets 0, the
                // second gets 1.
                seen[child.name] = n = seen.TryGetValue(child.name, out n) ? n + 1 : 0;
                // The suffix appears only when several active siblings share a name. A lone Row
                // prints as "Row", which FindChild resolves with a plain lookup.
                var shared = active.Count(c => c.name == child.name) > 1;
                Describe(child, path + "/" + child.name + (shared ? "#" + n : ""), sb);
            }
        }

        private static string World()
        {
            // Any missing link, from the procedure manager down to the scene, yields "world: no
            // battle".
            var procedure = TelroDor.GameEntry.Procedure == null ? null : TelroDor.GameEntry.Procedure.CurrentProcedure as ProcedureMain;
            var scene = procedure == null || procedure.GetGame() == null ? null : procedure.GetGame().GetScene();
            if (scene == null)
            {
                return "world: no battle";
            }
            var player = scene.GetPlayer();
            var monsters = Engine.SceneObjects.Where(go => go.activeInHierarchy && go.CompareTag("Monster")).ToList();
            // Shows "loading" until the player has a root. Example output: "at (1.25, -3.00) hp
            // 80/100 on ground Tile3"; the 0.# format prints 80.5 as "80.5" and 80 as "80".
            var where = player == null || player.GetRoot() == null ? "loading" : string.Format(CultureInfo.InvariantCulture,
                "at ({0:0.00}, {1:0.00}) hp {2:0.#}/{3:0.#} on ground {4}", player.GetRoot().position.x, player.GetRoot().position.y,
                player.CurHp, player.GetAttributeFieldValue("MaxHp"), Ground(player.GetRoot().position));
            // Omitted when there is no player root or no active object tagged Monster. The
            // distance is Vector3.Distance, so z is included.
            var nearest = player == null || player.GetRoot() == null || monsters.Count == 0 ? "" : string.Format(CultureInfo.InvariantCulture,
                " (nearest {0:0.0} away)", monsters.Min(m => Vector3.Distance(m.transform.position, player.GetRoot().position)));
            return string.Format(CultureInfo.InvariantCulture, "world: time {0:0.0}s, player {1}, monsters {2}{3}, drops {4}",
                scene.GameTime, where, monsters.Count, nearest, scene.GetAllDropItem().Count);
        }

        /// <summary>The map tile (a child of the SceneRoot object, 10.24 units square) the player stands on, or "none".</summary>
        private static string Ground(Vector3 at)
        {
            // Uses the first active SceneRoot-tagged object; without one the result is "none".
            var root = Engine.SceneObjects.FirstOrDefault(go => go.activeInHierarchy && go.CompareTag("SceneRoot"));
            for (int i = 0; root != null && i < root.transform.childCount; i++)
            {
                var tile = root.transform.GetChild(i);
                // A tile matches when the point is within half of 10.24 on both axes, inclusive. A
                // point exactly on a shared edge, such as x 5.12 between tiles at 0 and 10.24,
                // goes to the earlier child.
                if (Math.Abs(at.x - tile.position.x) <= 5.12f && Math.Abs(at.y - tile.position.y) <= 5.12f)
                {
                    return tile.name;
                }
            }
            return "none";
        }
    }
}
