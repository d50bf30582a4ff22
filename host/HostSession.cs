using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs the frames and turns host actions into what Unity would deliver: button clicks (a
    /// public method called by name), trigger contacts, animation events, console commands and the
    /// application's pause, focus and quit messages. There is no collision engine, so each frame
    /// the closed start door holds the balls above it, and a ball that moves below the goal's y is
    /// given the trigger contact with the goal that Unity's physics would give.
    /// </summary>
    public class HostSession
    {
        public RaceScene Scene { get; private set; }

        /// <summary>The game's server stand-in, when the run started one (its requests show in state).</summary>
        public GameServerStandIn Server { get; set; }

        /// <summary>Set by the quit action.</summary>
        public bool Quit { get; private set; }

        /// <summary>The balls below the goal line at the last frame.</summary>
        readonly HashSet<Ball> _belowGoal = new HashSet<Ball>();

        /// <summary>Goal contacts delivered, in order.</summary>
        public List<string> Finishes { get; } = new List<string>();

        public HostSession(RaceScene scene)
        {
            Scene = scene;
        }

        // ---- Frames ----

        public void Frame()
        {
            Engine.Tick();
            HoldAtDoor();
            DeliverGoalContacts();
        }

        public void Advance(float seconds)
        {
            // As Engine.Advance: as many frames as it takes for that much time to pass.
            int frames = (int)Math.Ceiling(seconds / Engine.FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        IEnumerable<Ball> RacingBalls()
        {
            return Scene.GetAll<Ball>().Where(b => b != null && b.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// While the start door is closed (no "Trigger" since its Rebind), the active balls rest
        /// on it, as its collider holds them at the start.
        /// </summary>
        void HoldAtDoor()
        {
            if (Scene.StartDoor == null || Scene.StartDoor.Triggers.Contains("Trigger")) return;
            float doorY = Scene.StartDoor.transform.position.y;
            foreach (Ball ball in RacingBalls().Where(b => b.transform.position.y < doorY))
            {
                Vector3 p = ball.transform.position;
                ball.transform.position = new Vector3(p.x, doorY, p.z);
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            }
        }

        void DeliverGoalContacts()
        {
            if (Scene.Goal == null || !Scene.Goal.activeInHierarchy) return;
            float goalY = Scene.Goal.transform.position.y;
            List<Ball> crossing = new List<Ball>();
            foreach (Ball ball in RacingBalls())
            {
                bool below = ball.transform.position.y < goalY;
                if (below && !_belowGoal.Contains(ball))
                {
                    _belowGoal.Add(ball);
                    Collider2D collider = ball.GetComponent<Collider2D>();
                    if (collider != null && collider.enabled) crossing.Add(ball);
                }
                else if (!below)
                {
                    _belowGoal.Remove(ball);
                }
            }
            // The lowest ball crossed first.
            foreach (Ball ball in crossing.OrderBy(b => b.transform.position.y))
            {
                Finishes.Add(ball.name);
                Console.WriteLine("[host] " + ball.name + " reaches the goal");
                Contact(ball.gameObject, Scene.Goal, "OnTriggerEnter2D");
            }
        }

        /// <summary>
        /// Advances until the balls racing now (or, if none is, the next race's) have all reached
        /// the goal, at most maxSeconds.
        /// </summary>
        public void Race(float maxSeconds = 120f)
        {
            int finishedBefore = Finishes.Count;
            float time = 0;
            while (time < maxSeconds)
            {
                Frame();
                time += Engine.FrameTime;
                bool anyRacing = RacingBalls().Any(b => !_belowGoal.Contains(b) && !b.GetComponent<Rigidbody2D>().isKinematic);
                if (Finishes.Count > finishedBefore && !anyRacing) break;
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[host] race: {0} balls finished in {1:0.00} s: {2}",
                Finishes.Count - finishedBefore, time, string.Join(", ", Finishes.Skip(finishedBefore))));
        }

        // ---- Contacts, messages, clicks ----

        /// <summary>
        /// A trigger contact as Unity's physics delivers it: the message goes to the behaviours of
        /// both objects, each with the other's collider.
        /// </summary>
        public void Contact(GameObject a, GameObject b, string message)
        {
            Collider2D colliderA = a.GetComponent<Collider2D>();
            Collider2D colliderB = b.GetComponent<Collider2D>();
            a.SendMessage(message, colliderB, SendMessageOptions.DontRequireReceiver);
            b.SendMessage(message, colliderA, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Calls a public method of a scene component, as a Button's persistent call does.</summary>
        public object Click(string typeName, string methodName, string arg = null)
        {
            Component target = Scene.Get(typeName);
            if (target == null) throw new ArgumentException("no component " + typeName + " in the scene");
            // A method a scene Button carries is called through that Button, as a touch calls it.
            if (Scene.ButtonCalls.TryGetValue(target.GetType().Name + "." + methodName, out Button button))
            {
                if (arg != null) throw new ArgumentException("the Button's call to " + methodName + " takes no argument");
                Press(button);
                return null;
            }
            // One argument at most, as a persistent call; parameters with defaults may follow.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == methodName && Callable(m, arg))
                .OrderBy(m => m.GetParameters().Length)
                .ThenBy(m => m.GetParameters().Length > 0 && m.GetParameters()[0].ParameterType == typeof(string) ? 1 : 0)
                .FirstOrDefault();
            if (method == null) throw new ArgumentException("no public method " + methodName + (arg == null ? "()" : "(" + arg + ")") + " on " + target.GetType().Name);
            object[] args = method.GetParameters().Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
            return method.Invoke(target, args);
        }

        /// <summary>A touch on a Button: its onClick listeners run unless it is hidden or not interactable.</summary>
        public void Press(Button button)
        {
            if (!button.gameObject.activeInHierarchy || !button.IsInteractable())
            {
                Console.WriteLine("[host] " + button.name + " refused the touch (" + (button.IsInteractable() ? "hidden" : "not interactable") + ")");
                return;
            }
            button.onClick.Invoke();
        }

        static bool Callable(MethodInfo m, string arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            int required = arg == null ? 0 : 1;
            if (ps.Length < required) return false;
            for (int i = required; i < ps.Length; i++)
            {
                if (!ps[i].IsOptional) return false;
            }
            return arg == null || CanConvert(arg, ps[0].ParameterType);
        }

        static bool CanConvert(string arg, Type type)
        {
            try
            {
                Convert(arg, type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            if (type == typeof(bool)) return bool.Parse(arg);
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        // ---- Actions ----

        /// <summary>Runs one host action line. Returns false for an unknown or failed action.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            Console.WriteLine("> " + line);
            string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (p[0].ToLowerInvariant())
                {
                    case "advance":
                        Advance(float.Parse(p[1], CultureInfo.InvariantCulture));
                        break;
                    case "frames":
                        for (int i = 0, n = int.Parse(p[1]); i < n; i++) Frame();
                        break;
                    case "click":
                        if (p.Length == 2)
                        {
                            Button button = FindObject(p[1]).GetComponent<Button>();
                            if (button == null) throw new ArgumentException("no Button on " + p[1]);
                            Press(button);
                            break;
                        }
                        object result = Click(p[1], p[2], p.Length > 3 ? string.Join(" ", p.Skip(3)) : null);
                        if (result != null) Console.WriteLine("[host] -> " + Describe(result));
                        break;
                    case "trigger":
                    case "stay":
                        Contact(FindObject(p[1]), FindObject(p[2]), p[0] == "trigger" ? "OnTriggerEnter2D" : "OnTriggerStay2D");
                        break;
                    case "anim":
                        GameObject target = FindObject(p[1]);
                        if (p.Length > 3) target.SendMessage(p[2], AnimationArgument(p[3]), SendMessageOptions.RequireReceiver);
                        else target.SendMessage(p[2], SendMessageOptions.RequireReceiver);
                        break;
                    case "console":
                        MobileConsole.CommandRunner.Run(string.Join(" ", p.Skip(1).Where(w => !w.Contains('='))),
                                                        p.Skip(1).Where(w => w.Contains('=')).ToArray());
                        break;
                    case "pause":
                        Engine.SendMessageToAll("OnApplicationPause", true);
                        break;
                    case "resume":
                        Engine.SendMessageToAll("OnApplicationPause", false);
                        break;
                    case "focus":
                        Engine.SendMessageToAll("OnApplicationFocus", bool.Parse(p[1]));
                        break;
                    case "quit":
                        Engine.SendMessageToAll("OnApplicationQuit");
                        Quit = true;
                        break;
                    case "race":
                        if (p.Length > 1) Race(float.Parse(p[1], CultureInfo.InvariantCulture));
                        else Race();
                        break;
                    case "state":
                        PrintState();
                        break;
                    default:
                        Console.WriteLine("[host] unknown action: " + p[0]);
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("[host] " + p[0] + " failed: " + e.GetType().Name + ": " + e.Message);
                if (!(e is ArgumentException)) Console.WriteLine(e.StackTrace);
                return false;
            }
        }

        /// <summary>An animation event's parameter: an int, a float, or a string.</summary>
        static object AnimationArgument(string arg)
        {
            if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            return arg;
        }

        GameObject FindObject(string name)
        {
            GameObject go = Scene.Find(name);
            if (go == null) throw new ArgumentException("no object " + name + " in the scene");
            return go;
        }

        static string Describe(object value)
        {
            if (value is RSG.IPromise || value?.GetType().Name.StartsWith("Promise") == true) return "promise";
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // ---- State ----

        public void PrintState()
        {
            Console.WriteLine("[state] texts (* = shown):");
            foreach (Text text in Scene.GetAll<Text>())
            {
                if (string.IsNullOrEmpty(text.text)) continue;
                Console.WriteLine("  " + (text.gameObject.activeInHierarchy ? "*" : " ") + " " + text.name + ": " + text.text.Replace("\n", " "));
            }
            Console.WriteLine("[state] images with a sprite (* = shown):");
            foreach (Image image in Scene.GetAll<Image>().Where(i => i.sprite != null))
            {
                Console.WriteLine("  " + (image.gameObject.activeInHierarchy ? "*" : " ") + " " + image.name + ": " + image.sprite.name);
            }
            CoinsController coins = Scene.Get<CoinsController>();
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[state] coins {0}, league total {1}, premium {2}, stage {3}, A/B group {4}, time scale {5}",
                SceneFiller.Get(coins, "_coins"), SceneFiller.Get(coins, "_totalCoins"), coins.GetPremiumMoney(),
                GameController.Instance.GetCurrentStage(), GameController.Instance.GetABTestGroup(), Time.timeScale));
            Console.WriteLine("[state] upgrades: " + string.Join(", ", Scene.Upgrades.Select(u => u.Key + " " + u.Value.Level)));
            Console.WriteLine("[state] finishes: " + string.Join(", ", Finishes));
            PrintRecord("opened urls", Application.OpenedUrls);
            PrintRecord("loaded scenes", UnityEngine.SceneManagement.SceneManager.LoadedScenes);
            PrintRecord("pending notifications", Assets.SimpleAndroidNotifications.NotificationManager.Pending);
            PrintRecord("GameAnalytics events", GameAnalyticsSDK.GameAnalytics.Events);
            PrintRecord("Unity Analytics events", UnityEngine.Analytics.Analytics.Events);
            PrintRecord("Facebook events", Facebook.Unity.FB.LoggedEvents);
            if (Server != null) PrintRecord("server requests", Server.Posted.Select(r => r.path + " " + r.body));
            PrintRecord("errors logged", Debug.Logs.Where(l => l.Contains("Error") || l.Contains("Exception")).ToList());
        }

        static void PrintRecord(string what, IEnumerable list)
        {
            List<string> items = list == null ? new List<string>() : list.Cast<object>().Select(o => System.Convert.ToString(o, CultureInfo.InvariantCulture)).ToList();
            Console.WriteLine("[state] " + what + " (" + items.Count + ")" + (items.Count > 0 ? ": " + string.Join(" | ", items.Skip(Math.Max(0, items.Count - 8))) : ""));
        }
    }
}
