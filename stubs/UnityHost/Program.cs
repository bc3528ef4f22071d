// The host example standing in for Unity's player: options, the frame loop, and the typed commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace UnityHost
{
    public static class Program
    {
        public const string EntrySceneName = "ApplicationEntry";

        static readonly ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
        static volatile bool s_InputClosed;

        public static float FrameSeconds { get; private set; } = 1f / 30f;

        static void Usage()
        {
            Console.WriteLine("usage: dotnet run --project stubs/UnityHost [-- [--data <folder>] [--scene <first scene>] [--fps <frames per second>]]");
            Console.WriteLine("  --data   Application.dataPath, created if missing (default ./GameData)");
            Console.WriteLine("  --scene  the first scene (default " + EntrySceneName + ", the GameObject with ApplicationEntryScenes); any scene of the table may be named");
            Console.WriteLine("  --fps    frames a second (default 30)");
            Console.WriteLine("commands on stdin, one a line:");
            foreach (string line in Commands.Help)
            {
                Console.WriteLine("  " + line);
            }
        }

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
            string firstScene = EntrySceneName;
            int fps = 30;
            for (int i = 0; i < args.Length; ++i)
            {
                string a = args[i];
                if ((a == "--data" || a == "-d") && i + 1 < args.Length) { dataPath = Path.GetFullPath(args[++i]); }
                else if ((a == "--scene" || a == "-s") && i + 1 < args.Length) { firstScene = args[++i]; }
                else if (a == "--fps" && i + 1 < args.Length && int.TryParse(args[i + 1], out int f) && f > 0) { fps = f; ++i; }
                else if (a == "--help" || a == "-h") { Usage(); return 0; }
                else { Console.Error.WriteLine("unknown option: " + a); Usage(); return 2; }
            }
            FrameSeconds = 1f / fps;
            if (!SceneTable.IsKnown(firstScene))
            {
                Console.WriteLine("unknown scene: " + firstScene + " (known: " + string.Join(", ", SceneTable.Names) + ")");
                return 2;
            }

            Directory.CreateDirectory(dataPath);
            UnityRuntime.DataPath = dataPath;
            Assembly game = SceneTable.GameAssembly;
            UnityRuntime.ResourcesPath = Path.Combine(Path.GetDirectoryName(game.Location), "Resources");
            UnityRuntime.SceneBuilder = SceneTable.Build;

            Console.WriteLine("UnityHost: data " + dataPath + ", resources " + UnityRuntime.ResourcesPath + ", first scene " + firstScene + ", " + fps + " fps");
            Console.WriteLine("UnityHost: commands: show, click, type, call, add, key, wait, quit (help lists them)");

            var reader = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
            reader.Start();

            HostDriver.Create();
            UnityRuntime.LoadScene(firstScene);

            return Run();
        }

        static void ReadInput()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    s_Lines.Enqueue(line);
                }
            }
            catch (Exception)
            {
            }
            s_InputClosed = true;
        }

        static int Run()
        {
            var clock = Stopwatch.StartNew();
            double nextFrame = 0;
            double waitUntil = 0;
            var commands = new Commands();

            while (true)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (now < nextFrame)
                {
                    Thread.Sleep(Math.Max(1, (int)((nextFrame - now) * 1000)));
                    continue;
                }
                nextFrame = Math.Max(nextFrame + FrameSeconds, now);

                // one command at most between two frames; `wait` holds the next ones back while frames run
                if (now >= waitUntil && !HostDriver.Busy)
                {
                    if (s_Lines.TryDequeue(out string line))
                    {
                        float wait;
                        if (!commands.Execute(line, out wait))
                        {
                            return Exit("quit");
                        }
                        if (wait > 0)
                        {
                            waitUntil = now + wait;
                        }
                    }
                    else if (s_InputClosed)
                    {
                        return Exit("end of input");
                    }
                }

                // The step is always FrameSeconds, however long the frame took, and a late frame
                // schedules the next one from the current time instead of catching up; Unity's
                // player instead measures each frame's real duration for Time.deltaTime.
                UnityRuntime.Step(FrameSeconds);
                commands.AfterFrame();
                Console.Out.Flush();

                if (UnityRuntime.QuitRequested)
                {
                    return Exit("Application.Quit");
                }
            }
        }

        public static int Exit(string why)
        {
            try
            {
                UnityRuntime.Quit();
            }
            catch (Exception e)
            {
                Console.WriteLine("quit: " + e.Message);
            }
            foreach (string l in UnityRuntime.TakeLog())
            {
                Console.WriteLine("log: " + l);
            }
            Console.WriteLine("UnityHost: exit (" + why + ")");
            Console.Out.Flush();
            return 0;
        }
    }

    /// <summary>
    /// Runs the host's actions inside a frame, as Unity's EventSystem handles input inside its Update:
    /// a click whose handler loads a level sees that load deferred to the end of the frame, like in Unity.
    /// </summary>
    public class HostDriver : MonoBehaviour
    {
        public const string ObjectName = "(UnityHost)";
        static readonly Queue<Action> s_Actions = new Queue<Action>();
        static HostDriver s_Driver;

        public static bool Busy { get { return s_Actions.Count > 0; } }

        public static void Create()
        {
            var go = new GameObject(ObjectName);
            s_Driver = go.AddComponent<HostDriver>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        public static void Post(Action action)
        {
            if (s_Driver == null)
            {
                Create();
            }
            s_Actions.Enqueue(action);
        }

        void Update()
        {
            while (s_Actions.Count > 0)
            {
                Action a = s_Actions.Dequeue();
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message);
                    UnityRuntime.LogException(inner);
                }
            }
        }
    }
}
