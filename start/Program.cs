// The start: a console program playing the host's part. It registers the scene builders, loads
// scene 0 and runs frames while it reads the input script (a file or standard input, one command
// a line; see README.md).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scriptPath = null;
            string saveDir = Path.Combine(Directory.GetCurrentDirectory(), "save");
            bool mobile = false;
            bool dev = false;

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--script":
                        scriptPath = args[++i];
                        break;
                    case "--save":
                        saveDir = args[++i];
                        break;
                    case "--platform":
                        mobile = args[++i] == "mobile";
                        break;
                    case "--dev":
                        dev = true;
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        Console.Error.WriteLine("usage: Start [--script FILE] [--save DIR] [--platform desktop|mobile] [--dev]");
                        return 2;
                }
            }

            Directory.CreateDirectory(saveDir);
            Host.PersistentDataPath = Path.GetFullPath(saveDir);
            Host.SetPlatform(mobile ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer, mobile, dev);

            Scenes.Register();
            SceneManager.LoadScene(0);

            TextReader reader = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
            Script script = new Script();
            string line;
            int lineNumber = 0;
            while ((line = reader.ReadLine()) != null && !Host.QuitRequested)
            {
                lineNumber++;
                try
                {
                    script.Run(line);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("script line " + lineNumber + " (" + line.Trim() + "): " + e.Message);
                }
            }

            Console.Out.WriteLine("exceptions: " + Host.ExceptionCount);
            return Host.ExceptionCount > 0 ? 1 : 0;
        }
    }
}
