// Starts Shooting Fish as Unity would load its scene, then reads one command a line from standard
// input: wait S, click NAME, tap X Y, back, look. --developer turns developer mode on.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ShootingFish.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlayerPrefs.UseFile(Path.Combine(Directory.GetCurrentDirectory(), "shootingfish.prefs"));
            var host = new Host(SceneBuilder.Build(args.Contains("--developer")));
            Console.WriteLine("Shooting Fish started; commands: wait S, click NAME, tap X Y, back, look");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string said = host.Run(line);
                if (said != "") Console.WriteLine(said.TrimEnd());
            }
        }
    }
}
